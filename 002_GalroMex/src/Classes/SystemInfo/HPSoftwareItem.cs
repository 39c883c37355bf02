using System;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// An installed program.
    /// </summary>
    public class HPSoftwareItem
    {
    }
}
