using System;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// An installed program.
    /// </summary>
    public class SoftwareItem
    {
        private string displayName;
        private string publisher;
        private string appVersion;

        /// <summary>
        /// Name of the program.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Publisher of the program.
        /// </summary>
        public string Publisher
        {
            get { return publisher; }
        }

        /// <summary>
        /// Version of the program.
        /// </summary>
        public string AppVersion
        {
            get { return appVersion; }
        }

        /// <summary>
        /// Stores the program's name, publisher and version.
        /// </summary>
        public SoftwareItem(string displayName, string publisher, string appVersion)
        {
            this.displayName = displayName;
            this.publisher = publisher;
            this.appVersion = appVersion;
        }
    }
}
