/*
 * Exercises how HPSFSession persists a session. One test builds a session, adds assist, analysis,
 * resource and action entries, closes it and checks the saved record. The other saves a temp
 * session, resumes it, changes an action's result and deletes the temp file before closing. A
 * saved record is named by its start time to the second, so SavedRecord tries each second from
 * just before the test up to now. It remembers the file it finds so that Dispose can delete it
 * along with any temp session left behind.
 */
using System;
using System.IO;
using System.Xml;
using HP.ActiveSupportLibrary.Issues;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The session record, in the files the assistant keeps it in.
    /// </summary>
    public class SessionTests : IDisposable
    {
        // The temp session, where App_Exit looks for it.
        private readonly string tempSession = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MellaDor\\HP Active Support\\HPSF_SPInstall.xml";
        /// <summary>
        /// SavedRecord begins its scan here; the one-second margin extends the scanned range
        /// backwards.
        /// </summary>
        private readonly DateTime started = DateTime.Now.AddSeconds(-1);
        /// <summary>
        /// Set by SavedRecord once a record is found, so Dispose deletes only the file this test
        /// produced; it stays null when no record was found.
        /// </summary>
        private string record;

        public void Dispose()
        {
            // A test can fail before it removes the temp file, so the file is deleted here if it
            // is still present.
            if (File.Exists(tempSession))
            {
                File.Delete(tempSession);
            }
            if (record != null)
            {
                File.Delete(record);
            }
        }

        /// <summary>
        /// The record that closeSaveSession wrote for a session started during the test.
        /// </summary>
        private XmlElement SavedRecord()
        {
            // Each step adds one second and formats to the whole second, e.g. a start of
            // 10:00:05.4 and a now of 10:00:07.1 try the files ending 100005.xml and 100006.xml,
            // then stop.
            for (DateTime start = started; start <= DateTime.Now; start = start.AddSeconds(1))
            {
                string file = HPSFSession.SessionsPath + start.ToString("yyyyMMddHHmmss") + ".xml";
                if (File.Exists(file))
                {
                    record = file;
                    XmlDocument doc = new XmlDocument();
                    // The stream is closed right after loading, so Dispose can delete the file
                    // later.
                    using (FileStream stream = File.OpenRead(file))
                    {
                        doc.Load(stream);
                    }
                    return doc.DocumentElement;
                }
            }
            // Null means no file exists for any second in the range.
            return null;
        }

        [Fact]
        public void ClosedSessionIsSavedWithItsRecords()
        {
            HPSFSession session = new HPSFSession(HPSFSession.LaunchPoint.DESKTOP);
            session.AssistContact = "Phone";
            session.AssistCategory = SupportCategories.Networking;
            session.addGetAssistInfo();
            session.AnalysisType = HPSFSession.AnalysisTypeEnum.TuneupScan;
            session.AnalysisGather = "7";
            session.addAnalysisInfo();
            session.ResourceName = "DiskCleanup";
            session.ResourceResult = HPSFSession.ResourceResultEnum.Pass;
            session.ResourceDurationTime = DateTime.Now - new TimeSpan(1, 2, 3, 4);
            session.addResourceInfo();
            session.ActionGuid = "{G1}";
            session.ActionStatus = HPSFSession.ActionStatusEnum.DETECT;
            session.addActionInfo();
            // This must run before SavedRecord, which finds the record by the file name formed
            // from its start time.
            session.closeSaveSession(false);

            XmlElement saved = SavedRecord();
            Assert.Equal("DESKTOP", saved.GetAttribute("LaunchPoint"));
            Assert.NotEqual("", saved.GetAttribute("End"));
            // Each entry is a child element found by its identifying attribute, and enum values
            // are stored by name, e.g. SupportCategories.Networking as "Networking".
            Assert.Equal("Networking", ((XmlElement)saved.SelectSingleNode("ASSIST[@AssistContact='Phone']")).GetAttribute("AssistCategory"));
            Assert.Equal("7", ((XmlElement)saved.SelectSingleNode("ANALYSIS[@AnalysisType='TuneupScan']")).GetAttribute("AnalysisGather"));
            XmlElement resource = (XmlElement)saved.SelectSingleNode("RESOURCE[@ResourceName='DiskCleanup']");
            Assert.Equal("Pass", resource.GetAttribute("ResourceResult"));
            Assert.Equal("1.2.3.4", resource.GetAttribute("ResourceDuration"));
            Assert.Equal("DETECT", ((XmlElement)saved.SelectSingleNode("ACTION[@ActionGuid='{G1}']")).GetAttribute("ActionStatus"));
        }

        [Fact]
        public void TempSessionIsTakenUpAfterTheInstallsAndDeleted()
        {
            HPSFSession session = new HPSFSession(HPSFSession.LaunchPoint.CornerHelper);
            session.ActionGuid = "{G2}";
            session.ActionResult = FixableIssues.IssueResult.ERROR_SUCCESS;
            session.addActionInfo();
            session.saveTempSession();
            Assert.True(File.Exists(tempSession));

            // The true argument resumes the saved temp session, which is why the saved record
            // still shows the first session's CornerHelper launch point.
            HPSFSession resumed = new HPSFSession(true);
            // Replaces the ERROR_SUCCESS result that action {G2} carried in the temp session with
            // Failed.
            resumed.updateActionStatus("{G2}", FixableIssues.IssueResult.Failed);
            // The temp file is deleted before closing, so the saved record does not depend on that
            // file still existing.
            resumed.deleteTempSession();
            Assert.False(File.Exists(tempSession));
            resumed.closeSaveSession(false);

            XmlElement saved = SavedRecord();
            Assert.Equal("CornerHelper", saved.GetAttribute("LaunchPoint"));
            Assert.Equal("Failed", ((XmlElement)saved.SelectSingleNode("ACTION[@ActionGuid='{G2}']")).GetAttribute("ActionResult"));
        }
    }
}
