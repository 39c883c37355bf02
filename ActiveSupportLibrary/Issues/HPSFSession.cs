using System;
using System.IO;
using System.Xml;

namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// Record of one use of the assistant: what was launched, done and found, saved when it closes.
    /// </summary>
    public class HPSFSession
    {
        public enum LaunchPoint
        {
            Startup,
            Other,
            Unknown,
            DESKTOP,
            NotSet,
            CornerHelper,
            SIL_P_Component,
            GetAssist,
            StartMainPageFromSystemDependency
        }

        public enum ResourceLaunchEnum
        {
            Startup,
            CommandLine,
            Contact,
            LaunchedFromTroubleshootCategory,
            LaunchedFromTroubleshootCategoryView
        }

        public enum ResourceResultEnum
        {
            Success,
            Failed,
            Pass,
            Fail,
            Succeeded,
            UnknownCompletion,
            LaunchFailed
        }

        public enum AnalysisTypeEnum
        {
            ManualScan,
            TuneupScan,
            AnalysisSchedule
        }

        public enum ActionImportanceEnum
        {
            CRITICAL,
            IMPORTANT,
            TIP,
            Critical,
            Recommended,
            Optional,
            Info,
            Tip
        }

        public enum ActionSourceEnum
        {
            UPDATE,
            REPAIR,
            ActiveCheckup,
            HPU,
            Manual,
            AutomaticMaintenance
        }

        public enum ActionStatusEnum
        {
            DETECT,
            ACTION,
            Resolved,
            Ignored,
            Successful
        }

        public enum ActionTypeEnum
        {
            UPDATE,
            IGNORE,
            TIP,
            HELP,
            HealthCheck,
            SoftPaq,
            Update,
            InformationOnly,
            Advisory,
            UpdateOrSetting,
            Solution
        }

        public enum AssistTimeFrameEnum
        {
            MoreThanSixMonthsAgo,
            PastWeekToSixMonths,
            LastWeek
        }

        public enum ResourceTypeEnum
        {
            NotAvailable
        }

        /// <summary>
        /// Folder of the assistant's files in the user's application data, ending with a separator.
        /// </summary>
        private static readonly string UserDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\MellaDor\HP Active Support\";

        /// <summary>
        /// The session saved while SoftPaqs install; while it exists, the restart task is kept.
        /// </summary>
        private static readonly string TempSessionFile = UserDataPath + "HPSF_SPInstall.xml";

        /// <summary>
        /// Folder of the saved session records, one file per session, ending with a separator.
        /// </summary>
        public static readonly string SessionsPath = UserDataPath + @"Sessions\";

        // The record: <SESSION LaunchPoint Start [End]> with one ASSIST, ANALYSIS, RESOURCE or
        // ACTION element per add, each attribute named after the property it holds.
        private XmlDocument record;
        private bool closed;

        /// <summary>
        /// Starts a new session launched from the given point.
        /// </summary>
        public HPSFSession(LaunchPoint launchPoint)
        {
            start(launchPoint);
        }

        /// <summary>
        /// Starts a session, taking up the one saved by saveTempSession when loadTempSession is true.
        /// </summary>
        public HPSFSession(bool loadTempSession)
        {
            if (loadTempSession)
            {
                record = ActiveSupportLibrary.loadXml(TempSessionFile);
                if (record != null)
                {
                    return;
                }
            }

            start(LaunchPoint.Unknown);
        }

        /// <summary>
        /// Begins an empty record launched from the given point, starting now.
        /// </summary>
        private void start(LaunchPoint launchPoint)
        {
            record = new XmlDocument();
            XmlElement session = record.CreateElement("SESSION");
            session.SetAttribute("LaunchPoint", launchPoint.ToString());
            session.SetAttribute("Start", DateTime.Now.ToString("s"));
            record.AppendChild(session);
        }

        /// <summary>Contact used for assistance: a contact service name, "Phone", "HPRemoteText" or "HPRemoteVoice".</summary>
        public string AssistContact { get; set; }

        /// <summary>Category of the problem described.</summary>
        public SupportCategories AssistCategory { get; set; }

        /// <summary>When the problem began.</summary>
        public AssistTimeFrameEnum AssistTimeFrame { get; set; }

        /// <summary>Country of the assistance request.</summary>
        public string AssistLocation { get; set; }

        /// <summary>Problem description as typed.</summary>
        public string AssistProblemText { get; set; }

        /// <summary>Length of the assistance, as days.hours.minutes.seconds.</summary>
        public string AssistDuration { get; set; }

        /// <summary>Time the assistance began.</summary>
        public DateTime AssistDurationTime { get; set; }

        /// <summary>1 for a new request, 0 for an existing case.</summary>
        public int AssistNewRequest { get; set; }

        /// <summary>1 when an analysis ran for the request.</summary>
        public int AssistAnalysis { get; set; }

        /// <summary>1 when contact information was given.</summary>
        public int AssistInformation { get; set; }

        /// <summary>1 when the session ended normally and the survey was offered, else 0.</summary>
        public int AssistSurvey { get; set; }

        /// <summary>Survey id of the assistance.</summary>
        public string AssistSurveyID { get; set; }

        /// <summary>Case id of the remote assistance.</summary>
        public string AssistSessionCaseID { get; set; }

        /// <summary>What started the analysis.</summary>
        public AnalysisTypeEnum AnalysisType { get; set; }

        /// <summary>Seconds spent reaching the server.</summary>
        public string AnalysisServer { get; set; }

        /// <summary>Seconds spent downloading.</summary>
        public string AnalysisDownload { get; set; }

        /// <summary>Seconds spent gathering system data.</summary>
        public string AnalysisGather { get; set; }

        /// <summary>Seconds spent analyzing.</summary>
        public string AnalysisAnalyze { get; set; }

        /// <summary>Seconds spent reporting.</summary>
        public string AnalysisReport { get; set; }

        /// <summary>Name of the resource launched.</summary>
        public string ResourceName { get; set; }

        /// <summary>Where the resource was launched from.</summary>
        public ResourceLaunchEnum ResourceLaunch { get; set; }

        /// <summary>Kind of the resource.</summary>
        public ResourceTypeEnum ResourceType { get; set; }

        /// <summary>Type of the resource as the configuration names it.</summary>
        public string ResourceTypeString { get; set; }

        /// <summary>"1" when the resource has its own UI, else "0".</summary>
        public string ResourceIsCustomUI { get; set; }

        /// <summary>Outcome of the resource.</summary>
        public ResourceResultEnum ResourceResult { get; set; }

        /// <summary>Length of the resource's run.</summary>
        public string ResourceDuration { get; set; }

        /// <summary>Time the resource was launched.</summary>
        public DateTime ResourceDurationTime { get; set; }

        /// <summary>GUID of the issue acted on.</summary>
        public string ActionGuid { get; set; }

        /// <summary>Name of the issue acted on.</summary>
        public string ActionName { get; set; }

        /// <summary>SoftPaq that fixes the issue, if any.</summary>
        public string ActionSoftPaq { get; set; }

        /// <summary>Importance of the issue.</summary>
        public ActionImportanceEnum ActionImportance { get; set; }

        /// <summary>Outcome of the action.</summary>
        public FixableIssues.IssueResult ActionResult { get; set; }

        /// <summary>What found the issue.</summary>
        public ActionSourceEnum ActionSource { get; set; }

        /// <summary>State of the action.</summary>
        public ActionStatusEnum ActionStatus { get; set; }

        /// <summary>Kind of the action.</summary>
        public ActionTypeEnum ActionType { get; set; }

        /// <summary>
        /// Adds the Assist values to the session.
        /// </summary>
        public void addGetAssistInfo()
        {
            addRecord("ASSIST", "AssistContact", "AssistCategory", "AssistTimeFrame", "AssistLocation", "AssistProblemText", "AssistDuration",
                "AssistNewRequest", "AssistAnalysis", "AssistInformation", "AssistSurvey", "AssistSurveyID", "AssistSessionCaseID");
        }

        /// <summary>
        /// Adds the Analysis values to the session.
        /// </summary>
        public void addAnalysisInfo()
        {
            addRecord("ANALYSIS", "AnalysisType", "AnalysisServer", "AnalysisDownload", "AnalysisGather", "AnalysisAnalyze", "AnalysisReport");
        }

        /// <summary>
        /// Adds the Resource values to the session; with no duration set, the time since
        /// ResourceDurationTime, as days.hours.minutes.seconds.
        /// </summary>
        public void addResourceInfo()
        {
            XmlElement resource = addRecord("RESOURCE", "ResourceName", "ResourceLaunch", "ResourceType", "ResourceTypeString", "ResourceIsCustomUI", "ResourceResult", "ResourceDuration");
            if (string.IsNullOrEmpty(ResourceDuration))
            {
                TimeSpan duration = DateTime.Now - ResourceDurationTime;
                resource.SetAttribute("ResourceDuration", duration.Days + "." + duration.Hours + "." + duration.Minutes + "." + duration.Seconds);
            }
        }

        /// <summary>
        /// Adds the Action values to the session.
        /// </summary>
        public void addActionInfo()
        {
            addRecord("ACTION", "ActionGuid", "ActionName", "ActionSoftPaq", "ActionImportance", "ActionResult", "ActionSource", "ActionStatus", "ActionType");
        }

        /// <summary>
        /// Sets the result of the action recorded for the issue.
        /// </summary>
        public void updateActionStatus(string issueId, FixableIssues.IssueResult result)
        {
            lock (record)
            {
                foreach (XmlElement action in record.DocumentElement.SelectNodes("ACTION"))
                {
                    if (action.GetAttribute("ActionGuid") == issueId)
                    {
                        action.SetAttribute("ActionResult", result.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Saves the session so that a restart can take it up.
        /// </summary>
        public void saveTempSession()
        {
            save(UserDataPath, TempSessionFile);
        }

        /// <summary>
        /// Deletes the session saved by saveTempSession.
        /// </summary>
        public void deleteTempSession()
        {
            if (File.Exists(TempSessionFile))
            {
                File.Delete(TempSessionFile);
            }
        }

        /// <summary>
        /// Saves the session's record and, unless keepOpen, ends the session.
        /// </summary>
        public void closeSaveSession(bool keepOpen)
        {
            if (closed)
            {
                return;
            }

            lock (record)
            {
                record.DocumentElement.SetAttribute("End", DateTime.Now.ToString("s"));
                save(SessionsPath, SessionsPath + DateTime.Parse(record.DocumentElement.GetAttribute("Start")).ToString("yyyyMMddHHmmss") + ".xml");
            }
            closed = !keepOpen;
        }

        /// <summary>
        /// Appends a record of the named properties' values, with the time it was added.
        /// </summary>
        private XmlElement addRecord(string kind, params string[] properties)
        {
            lock (record)
            {
                XmlElement entry = record.CreateElement(kind);
                foreach (string property in properties)
                {
                    entry.SetAttribute(property, Convert.ToString(GetType().GetProperty(property).GetValue(this, null)));
                }
                entry.SetAttribute("Time", DateTime.Now.ToString("s"));
                record.DocumentElement.AppendChild(entry);
                return entry;
            }
        }

        /// <summary>
        /// Writes the session to the file, creating its folder.
        /// </summary>
        private void save(string folder, string file)
        {
            lock (record)
            {
                Directory.CreateDirectory(folder);
                record.Save(file);
            }
        }
    }
}
