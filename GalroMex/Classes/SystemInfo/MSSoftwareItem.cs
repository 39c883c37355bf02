using System;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// An installed program of Microsoft.
    /// </summary>
    public class MSSoftwareItem : SoftwareItem
    {
        /// <summary>
        /// Stores the program's name, publisher and version.
        /// </summary>
        public MSSoftwareItem(string displayName, string publisher, string appVersion)
            : base(displayName, publisher, appVersion)
        {
        }
    }
}
