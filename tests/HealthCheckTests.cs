/*
 * Runs health check scans against a temporary three-issue catalogue. The constructor saves and
 * removes the catalogue, the scan results, the packages file and the SoftPaq log, then writes the
 * catalogue and one text file per GUID. Dispose puts back each saved file, deletes the text files,
 * the per-GUID settings and the flag file, and removes the guid folder if it is left empty. An
 * issue counts as detected when its DETECT program exits non-zero, so "test ! -e flag" is detected
 * only while the flag file exists. Results are read back through csSettings, dsActiveCheckRes and
 * the written XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using GalroMex;
using GalroMex.Data;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Health check scans over a test catalogue, written where the scan reads the shipped one: /bin/false is
    /// detected, /bin/true is clear, and the third issue is detected while a flag file exists and its solution
    /// removes it. The files and issue states the tests touch are put back afterwards.
    /// </summary>
    public class HealthCheckTests : IDisposable
    {
        /// <summary>
        /// The GUIDs are new for every test instance, so ignored, failed and pending settings never
        /// collide with shipped issues or earlier runs.
        /// </summary>
        private readonly string detected = Guid.NewGuid().ToString();
        private readonly string clear = Guid.NewGuid().ToString();
        private readonly string fixable = Guid.NewGuid().ToString();
        private readonly string flag = Path.Combine(Path.GetTempPath(), "hc-flag-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Maps each file path to its previous bytes, or to null when the file did not exist, so
        /// Dispose can put back the exact prior state.
        /// </summary>
        private readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();
        private readonly ActiveSupportLibrary library = new ActiveSupportLibrary();
        private readonly csSettings settings = new csSettings();

        private static readonly string Catalogue = ActiveSupportLibrary.AppPath + "HCIssues.xml";
        private static readonly string Results = ActiveSupportLibrary.AssetAgentPath + "issueresult2.xml";
        private static readonly string SoftPaqLog = ActiveSupportLibrary.DataPath + "hc_softpaqs.xml";

        public HealthCheckTests()
        {
            foreach (string file in new[] { Catalogue, Results, ActiveSupportLibrary.AssetAgentPath + "hpupackages.xml", SoftPaqLog })
            {
                // Existing files are removed so the scan starts without results, packages or log
                // entries from earlier runs.
                saved[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
                if (saved[file] != null)
                {
                    File.Delete(file);
                }
            }
            File.WriteAllText(Catalogue, "<ISSUES>"
                + "<ISSUE GUID='" + detected + "' SEVERITY='Recommended' CATEGORY='Performance' INFOURL='HC_Test' AUTOSOLUTION=''><DETECT PROGRAM='/bin/false'/></ISSUE>"
                + "<ISSUE GUID='" + clear + "' SEVERITY='Critical' CATEGORY='Software' INFOURL='HC_Test' AUTOSOLUTION=''><DETECT PROGRAM='/bin/true'/></ISSUE>"
                + "<ISSUE GUID='" + fixable + "' SEVERITY='Critical' CATEGORY='Software' INFOURL='HC_Test' AUTOSOLUTION='Script'>"
                + "<DETECT PROGRAM='/usr/bin/test' ARGUMENTS='! -e " + flag + "'/><SOLUTION PROGRAM='/bin/rm' ARGUMENTS='-f " + flag + "'/></ISSUE>"
                + "</ISSUES>");
            // CreateDirectory does nothing if the folder already exists, so shipped text files are
            // left in place.
            Directory.CreateDirectory(ActiveSupportLibrary.AppPath + "guid");
            foreach (string guid in new[] { detected, clear, fixable })
            {
                // A minimal localization with the English title "Title <guid>", which the scan
                // test expects to see in the Symptom column.
                File.WriteAllText(TextFile(guid), "<LOCALIZATION><TITLE><en>Title " + guid + "</en></TITLE><ADVICE><en>Advice</en></ADVICE></LOCALIZATION>");
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, byte[]> file in saved)
            {
                // The file the test wrote is deleted before the saved bytes are rewritten, so a
                // file that did not exist before ends up absent.
                if (File.Exists(file.Key))
                {
                    File.Delete(file.Key);
                }
                if (file.Value != null)
                {
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
            foreach (string guid in new[] { detected, clear, fixable })
            {
                File.Delete(TextFile(guid));
                // Clears every per-GUID state the tests may have set, so no test issue remains in
                // the settings store.
                foreach (string key in new[] { ActiveSupportLibrary.IgnoredIssuesKey, ActiveSupportLibrary.FailedIssuesKey, ActiveSupportLibrary.PendingIssuesKey })
                {
                    ActiveSupportLibrary.deleteSetting(key, guid);
                }
            }
            File.Delete(flag);
            // The folder is removed only when it is empty, so a folder that already held shipped
            // texts survives.
            if (!Directory.EnumerateFileSystemEntries(ActiveSupportLibrary.AppPath + "guid").Any())
            {
                Directory.Delete(ActiveSupportLibrary.AppPath + "guid");
            }
        }

        private static string TextFile(string guid) => ActiveSupportLibrary.AppPath + "guid\\" + guid + ".xml";

        /// <summary>
        /// Dates use M/d/yyyy without zero padding, so 5 March 2024 becomes "3/5/2024", the form
        /// compared with the Persistance column.
        /// </summary>
        private static string EnUs(DateTime date) => date.Month + "/" + date.Day + "/" + date.Year;

        private DataRowCollection Load(bool includePostponed)
        {
            dsActiveCheckRes ds = new dsActiveCheckRes();
            // With includePostponed set, ignored and failed issues are returned as well; without
            // it they are left out.
            ds.loadAcData("", includePostponed);
            return ds.AC_Results.Rows;
        }

        private static XmlElement Root(string file)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = File.OpenRead(file))
            {
                doc.Load(stream);
            }
            return doc.DocumentElement;
        }

        [Fact]
        public void ScanWritesTheResultsAndShowsTheDetectedIssueOnly()
        {
            library.runHealthCheckScan("en", true);

            XmlElement results = Root(Results);
            // Three issues are tested and only /bin/false is detected, because the flag file does
            // not exist and /bin/true exits zero.
            Assert.Equal(new[] { "3", "1", "0" }, new[] { results.GetAttribute("Tested"), results.GetAttribute("Detected"), results.GetAttribute("Failed") });
            Assert.False(library.isHCRunning());
            Assert.Equal("20", settings.getScanStatus());
            // The last-run time must fall within the minute before the assertion.
            Assert.InRange(settings.getLastRunVal(), DateTime.Now.AddMinutes(-1), DateTime.Now);

            DataRow row = Assert.Single(Load(false).Cast<DataRow>());
            Assert.Equal(detected, row["GUID"]);
            Assert.Equal("Title " + detected, row["Symptom"]);
            Assert.Equal("Performance", row["Category"]);
            // Every column of the returned row must be filled, with no DBNull values.
            Assert.DoesNotContain(row.ItemArray, value => value is DBNull);
        }

        [Fact]
        public void IgnoredIssueIsHiddenAndPostponedWithItsDate()
        {
            library.runHealthCheckScan("en");
            string until = EnUs(DateTime.Today.AddDays(30));

            settings.saveIgnoredIssue(detected, until);

            // An ignored issue is hidden from the normal load but comes back in the postponed load
            // with the date passed to saveIgnoredIssue.
            Assert.Empty(Load(false));
            Assert.Equal(until, Assert.Single(Load(true).Cast<DataRow>())["Persistance"]);
        }

        [Fact]
        public void FailedIssueComesBackAsFailed()
        {
            library.runHealthCheckScan("en", true);

            library.saveFailedIssue(detected);
            // The failed mark is saved through the library, then the pending issues for a health
            // analysis are updated through the settings.
            settings.UpdatePendingIssues(csSettings.TaskType.HealthAnalysis);

            Assert.True(settings.isFailedIssue(detected));
            Assert.Empty(Load(false));
            string date = (string)Assert.Single(Load(true).Cast<DataRow>())["Persistance"];
            // A failed issue is postponed more than 100 years ahead, so it never returns through
            // the date alone.
            Assert.True(DateTime.Parse(date, new CultureInfo("en-US")) > DateTime.Today.AddYears(100));
        }

        [Fact]
        public void SolutionThatClearsTheConditionAndSingleScanClearTheIssue()
        {
            // The flag file makes "test ! -e" exit 1, so the fixable issue is detected by the
            // scan.
            File.WriteAllText(flag, "");
            library.runHealthCheckScan("en", true);
            Assert.True(settings.isIssueDetected(fixable));

            // The /bin/false issue has no SOLUTION element and an empty AUTOSOLUTION, and it
            // reports false. The fixable issue's script deletes the flag and reports true.
            Assert.False(library.runHealthCheckSolution(detected, "Auto", false));
            Assert.True(library.runHealthCheckSolution(fixable, "Auto", false));
            // Rescanning only the fixable issue clears it, while the results file still counts the
            // /bin/false issue as detected.
            library.runHealthCheckSingleScan(fixable);

            Assert.False(settings.isIssueDetected(fixable));
            Assert.Equal("1", Root(Results).GetAttribute("Detected"));
        }

        [Fact]
        public void SoftPaqSuccessIsLoggedAsAHistorySuccess()
        {
            DateTime now = new DateTime(2024, 3, 5, 14, 30, 0);

            library.logSoftPaqResults(now, "Success", detected, "sp61234", "Update");

            XmlElement entry = (XmlElement)Root(SoftPaqLog).LastChild;
            Assert.Equal(detected, entry.GetAttribute("GUID"));
            // A "Success" result is stored as "SuccessNoReboot", and START parses back to the same
            // moment.
            Assert.Equal("SuccessNoReboot", entry["RETURNCODE"].InnerText);
            Assert.Equal(now, DateTime.Parse(entry["START"].InnerText));
        }

        [Fact]
        public void WatchingLibraryRaisesTheEventWhenAnIssueStateChanges()
        {
            // The watching instance raises ASLChangeEvent when a change is made through a
            // different instance.
            ActiveSupportLibrary watching = new ActiveSupportLibrary(true);
            ManualResetEvent raised = new ManualResetEvent(false);
            ASLApplication_StatusChange handler = (sender, e) => raised.Set();
            watching.ASLChangeEvent += handler;

            library.saveIgnoredIssue(detected, EnUs(DateTime.Today.AddDays(7)));

            // WaitOne returns false after 5 seconds without the event, which fails the test.
            Assert.True(raised.WaitOne(5000));
            watching.ASLChangeEvent -= handler;
        }
    }

    /// <summary>
    /// The issue catalogue and texts that ship beside the program.
    /// </summary>
    public class ShippedIssuesTests
    {
        [Fact]
        public void EveryShippedIssueHasADetectionACategoryAndAnEnglishTitle()
        {
            // Reads from the test binaries folder rather than AppPath, so it checks the shipped
            // files, not the temporary catalogue.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XmlDocument catalogue = new XmlDocument();
            catalogue.Load(Path.Combine(folder, "HCIssues.xml"));

            XmlNodeList issues = catalogue.SelectNodes("ISSUES/ISSUE");
            Assert.NotEmpty(issues.Cast<XmlElement>());
            foreach (XmlElement issue in issues)
            {
                // An issue without a DETECT element makes the indexer return null and the test
                // fail with an exception.
                Assert.NotEmpty(issue["DETECT"].GetAttribute("PROGRAM"));
                Assert.True(Enum.IsDefined(typeof(SupportCategories), issue.GetAttribute("CATEGORY")));
                XmlDocument texts = new XmlDocument();
                // Every catalogued GUID must have its own text file in the guid folder.
                texts.Load(Path.Combine(folder, "guid", issue.GetAttribute("GUID") + ".xml"));
                Assert.NotNull(texts.SelectSingleNode("LOCALIZATION/TITLE/en"));
            }
        }
    }
}
