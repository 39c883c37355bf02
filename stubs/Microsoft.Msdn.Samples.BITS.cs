// Stand-in for Microsoft.Msdn.Samples.BITS, the managed wrapper of the Background Intelligent Transfer Service.
using System;

namespace Microsoft.Msdn.Samples.BITS
{
    public class Manager
    {
    }

    public class Job
    {
    }

    public class JobEventArgs : EventArgs
    {
    }

    public class JobErrorEventArgs : EventArgs
    {
    }
}
