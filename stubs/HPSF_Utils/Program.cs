// Stand-in for HPSF_Utils.exe, the support framework's helper tool (one of the product's other programs).
// - encrypt <in> <out>, decrypt <in> <out>: the registration file (RegistrationInfo.xml). The encrypted file
//   is the plain file protected for the current user with the Windows data protection API; decrypt gives it back.
// - /SetSchedule (first boot): sets the health analysis schedule in the settings store, the hcFrequency and
//   hcRunTime that the Settings page shows (the stored values, else daily in the first time range), and leaves
//   the "PC Health Analysis" task to the support library's Scheduler.setAnalysisScheduledTask, which registers
//   it from those settings, as the Settings page does.
// The exit code is 0 when the command did its work, 1 otherwise.
using System;
using System.IO;
using System.Security.Cryptography;
using HP.ActiveSupportLibrary;

namespace HPSF_Utils
{
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                if (args.Length == 3 && args[0] == "encrypt")
                {
                    File.WriteAllBytes(args[2], ProtectedData.Protect(File.ReadAllBytes(args[1]), null, DataProtectionScope.CurrentUser));
                }
                else if (args.Length == 3 && args[0] == "decrypt")
                {
                    File.WriteAllBytes(args[2], ProtectedData.Unprotect(File.ReadAllBytes(args[1]), null, DataProtectionScope.CurrentUser));
                }
                else if (args.Length == 1 && args[0].Equals("/SetSchedule", StringComparison.OrdinalIgnoreCase))
                {
                    ActiveSupportLibrary api = new ActiveSupportLibrary();
                    api.setHCFrequency(ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcFrequency", "Daily"));
                    api.setHCTime(ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcRunTime", "0"));
                    api.setAnalysisScheduledTask(Environment.UserName, "PC Health Analysis", "PC Health Analysis");
                }
                else
                {
                    Console.Error.WriteLine("HPSF_Utils encrypt|decrypt <in> <out> | /SetSchedule");
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
