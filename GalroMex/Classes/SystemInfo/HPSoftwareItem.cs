using System;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// An installed program of the vendor.
    /// </summary>
    public class HPSoftwareItem : SoftwareItem
    {
        /// <summary>
        /// Stores the program's name, publisher and version.
        /// </summary>
        public HPSoftwareItem(string displayName, string publisher, string appVersion)
            : base(displayName, publisher, appVersion)
        {
        }
    }
}
