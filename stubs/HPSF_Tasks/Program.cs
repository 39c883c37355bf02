// Stand-in for HPSF_Tasks.exe, the support framework's SoftPaq installer (a program of the product that
// is not in this repository), which the "HP SoftPaq Installer" task runs. It installs each SoftPaq listed
// in the FixableIssues file named by its argument, from TempDirectory + ExecutableName with its silent
// arguments, and writes each item's result back to that file. The item's success code gives Success, or
// GoodNoReboot (which the assistant takes as fixed once the computer restarts) when the SoftPaq needs a
// restart, as its restart code does; any other code, or a missing installer, gives Failed. An item with
// no installer (an HPU update) is NA. The item being installed is published in the HPSF Progress key, at step
// "2", for the fix page's progress.
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using HP.ActiveSupportLibrary.Issues;

namespace HPSF_Tasks
{
    class Program
    {
        static int Main(string[] args)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FixableIssues[]));
            FixableIssues[] issues;
            using (FileStream reader = File.OpenRead(args[0]))
            {
                issues = (FixableIssues[])serializer.Deserialize(reader);
            }

            foreach (FixableIssues issue in issues)
            {
                new HP.ActiveSupportLibrary.ActiveSupportLibrary().setActionProgress(issue.IssueID, "2", "");
                issue.Result = install(issue);
            }

            using (StreamWriter writer = new StreamWriter(args[0]))
            {
                serializer.Serialize(writer, issues);
            }
            return 0;
        }

        /// <summary>
        /// Runs the issue's installer silently and tells how it ended.
        /// </summary>
        private static FixableIssues.IssueResult install(FixableIssues issue)
        {
            if (string.IsNullOrEmpty(issue.ExecutableName))
            {
                return FixableIssues.IssueResult.NA;
            }

            string installer = issue.TempDirectory + issue.ExecutableName;
            if (!File.Exists(installer))
            {
                return FixableIssues.IssueResult.Failed;
            }

            using (Process process = Process.Start(installer, issue.SilentInstall))
            {
                process.WaitForExit();
                string code = process.ExitCode.ToString();
                if (code == issue.ReturnGoodReboot || (code == issue.RetrunGoodNoReboot && issue.RebootRequired))
                {
                    return FixableIssues.IssueResult.GoodNoReboot;
                }
                return code == issue.RetrunGoodNoReboot ? FixableIssues.IssueResult.Success : FixableIssues.IssueResult.Failed;
            }
        }
    }
}
