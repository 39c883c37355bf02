namespace GalroMex.Classes.General
{
    /// <summary>
    /// This class manages the objects used in the Driver-Softpaq Download class.
    /// </summary>
    public class DownloadItem
    {
        private string location;
        private string description;
        private string title;
        private string executableName;
        private string silentInstall;
        private string _IssueID;
        private bool _RebootRequired;
        private string _ReturnGoodNoReboot;
        private string _ReturnGoodReboot;
        private string _ReturnFailNoReboot;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="location">The path to the executable</param>
        /// <param name="description">The item's description</param>
        /// <param name="title">The item's title</param>
        /// <param name="executable">The name of the executable</param>
        /// <param name="silentinstall">The flags to make it when installing</param>
        /// <param name="issueId">The issue identifier</param>
        /// <param name="retGoodNoReboot">The ID needed to send success with no reboot</param>
        /// <param name="retGoodReboot">The ID needed to send success with reboot</param>
        /// <param name="retFailNoReboot">The ID needed to send failure with no reboot</param>
        /// <param name="rebootrequired">states if there is a post install reboot required</param>
        public DownloadItem(string location, string description, string title, string executable, string silentinstall, string issueId, string retGoodNoReboot, string retGoodReboot, string retFailNoReboot, bool rebootrequired)
        {
            this.Location = location;
            this.Description = description;
            this.Title = title;
            this.ExecutableName = executable;
            this.SilentInstall = silentinstall;
            this.RebootRequired = rebootrequired;
            this.IssueID = issueId;
            // The property name is spelled RetrunGoodNoReboot; it sets _ReturnGoodNoReboot, and
            // callers must use that spelling.
            this.RetrunGoodNoReboot = retGoodNoReboot;
            this.ReturnGoodReboot = retGoodReboot;
            this.ReturnFailNoReboot = retFailNoReboot;
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public DownloadItem()
        {

        }

        /// <summary>
        /// Gets or sets location
        /// </summary>
        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets title
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>
        /// Gets or sets ExecutableName
        /// </summary>
        public string ExecutableName
        {
            get { return this.executableName; }
            set { this.executableName = value; }
        }

        /// <summary>
        /// Gets or sets SilentInstall
        /// </summary>
        public string SilentInstall
        {
            get { return this.silentInstall; }
            set { this.silentInstall = value; }
        }

        /// <summary>
        /// Gets and sets the Issue ID
        /// </summary>
        public string IssueID
        {
            get { return _IssueID; }
            set { _IssueID = value; }
        }

        /// <summary>
        /// Gets and sets the return code for sending success with no reboot
        /// </summary>
        public string RetrunGoodNoReboot
        {
            get { return _ReturnGoodNoReboot; }
            set { _ReturnGoodNoReboot = value; }
        }

        /// <summary>
        /// Gets and sets the return code for sending success with reboot
        /// </summary>
        public string ReturnGoodReboot
        {
            get { return _ReturnGoodReboot; }
            set { _ReturnGoodReboot = value; }
        }

        /// <summary>
        /// Gets and sets the return code for sending failure with no reboot
        /// </summary>
        public string ReturnFailNoReboot
        {
            get { return _ReturnFailNoReboot; }
            set { _ReturnFailNoReboot = value; }
        }

        /// <summary>
        /// Gets and sets the RebootRequired 
        /// </summary>
        public bool RebootRequired
        {
            get { return _RebootRequired; }
            set { _RebootRequired = value; }
        }
    }
}
