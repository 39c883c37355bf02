using System;

namespace HP.ActiveSupportLibrary.Issues
{
    /// <summary>
    /// An issue that an update or repair can fix, as handed to the installer task.
    /// </summary>
    public class FixableIssues
    {
        public enum IssueResult
        {
            ERROR_SUCCESS,
            Success,
            GoodNoReboot,
            NA,
            Failed,
            NotFixed,
            Ignore_Always,
            Ignore_EveryMonth,
            Ignore_Every3Months,
            ProblemFixed,
            ProblemNotFixed,
            FIXFAILED
        }
    }
}
