using System;
using System.IO;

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

        public enum IssueType
        {
            SoftPaq,
            HPU
        }

        /// <summary>GUID of the issue.</summary>
        public string IssueID { get; set; }

        /// <summary>Symptom shown for the issue.</summary>
        public string Title { get; set; }

        /// <summary>Description of the issue.</summary>
        public string Description { get; set; }

        /// <summary>Whether the fix is a SoftPaq or an HPU update.</summary>
        public IssueType Type { get; set; }

        /// <summary>SoftPaq that fixes the issue, "HPU" for an HPU update.</summary>
        public string SoftPaq { get; set; }

        /// <summary>File name of the SoftPaq's installer.</summary>
        public string ExecutableName { get; set; }

        /// <summary>Address the installer is downloaded from.</summary>
        public string Location { get; set; }

        /// <summary>Folder the installer is downloaded to.</summary>
        public string TempDirectory { get; set; }

        /// <summary>Arguments that install the SoftPaq silently.</summary>
        public string SilentInstall { get; set; }

        /// <summary>True when the installation needs a restart.</summary>
        public bool RebootRequired { get; set; }

        /// <summary>Installer return code for success with no restart.</summary>
        public string RetrunGoodNoReboot { get; set; }

        /// <summary>Installer return code for failure with no restart.</summary>
        public string ReturnFailNoReboot { get; set; }

        /// <summary>Installer return code for success that needs a restart.</summary>
        public string ReturnGoodReboot { get; set; }

        /// <summary>True for a BIOS SoftPaq installed apart from the others.</summary>
        public bool IsBiosException { get; set; }

        /// <summary>Outcome of the installation.</summary>
        public IssueResult Result { get; set; }

        /// <summary>
        /// Hands the serialized list of issues at the given path to the installer task, which
        /// installs them from %TEMP%\FixableIssues.xml and writes their results back there.
        /// </summary>
        public void writeSerializedFile(string path)
        {
            File.Copy(path, Environment.GetEnvironmentVariable("temp") + "\\FixableIssues.xml", true);
        }
    }
}
