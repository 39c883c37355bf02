using System;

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
    }
}
