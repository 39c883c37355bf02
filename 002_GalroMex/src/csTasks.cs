using System;

namespace GalroMex
{
    /// <summary>
    /// Scheduled tasks that the maintenance pages start.
    /// </summary>
    public class csTasks
    {
    }
}
