using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Scheduler;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tasks the scheduler registers, read from the definition it hands to schtasks: a stand-in
    /// schtasks.exe first on the PATH keeps a copy of it.
    /// </summary>
    public class SchedulerTests
    {
        [Fact]
        public void AnalysisTaskStartsTheAssistantWhoeverRegistersIt()
        {
            // HPSF_Utils /SetSchedule registers it at first boot, so the process is not the assistant.
            string bin = Path.Combine(Path.GetTempPath(), "schtasks-" + Guid.NewGuid().ToString("N"));
            string copy = Path.Combine(bin, "task.xml");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "schtasks.exe"),
                "#!/bin/sh\nwhile [ $# -gt 0 ]; do [ \"$1\" = /XML ] && cp \"$2\" '" + copy + "'; shift; done\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "schtasks.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
                new Scheduler().setAnalysisScheduledTask(Environment.UserName, "PC Health Analysis", "PC Health Analysis");

                XDocument task = XDocument.Load(copy);
                XElement exec = task.Descendants().First(e => e.Name.LocalName == "Exec");
                Assert.Equal(ActiveSupportLibrary.AppPath + "HPSF.exe", exec.Elements().First(e => e.Name.LocalName == "Command").Value);
                Assert.Equal("/L Analysis", exec.Elements().First(e => e.Name.LocalName == "Arguments").Value);
                Assert.Equal("HighestAvailable", task.Descendants().First(e => e.Name.LocalName == "RunLevel").Value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(bin, true);
            }
        }
    }
}
