using System;
using System.IO;

namespace GalroMex
{
    /// <summary>
    /// Checks that the maintenance pages run before they apply fixes.
    /// </summary>
    public class csTasks
    {
        /// <summary>
        /// Disk space check before the updates: true when the system drive has no less than
        /// 15 percent of its space free.
        /// </summary>
        public Boolean has15PercentFreeDiskSpace()
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
            return drive.AvailableFreeSpace * 100 >= drive.TotalSize * 15;
        }
    }
}
