// Stand-in for HPSF_Mode.exe, the product's tool that switches the assistant's modes (started by the
// main window for the search text "testmenow"). "HPSF_Mode testmenow" turns the test mode on when it is
// off and off when it is on: the TestMode value of the settings store that csSettings.isTestMode reads.
// The exit code is 0, or -1 for no or unknown arguments.
using System;
using HP.ActiveSupportLibrary;

namespace HPSF_Mode
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "testmenow")
            {
                return -1;
            }
            bool testMode = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TestMode", "") == "1";
            ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "TestMode", testMode ? "0" : "1");
            Console.WriteLine(testMode ? "Test mode off" : "Test mode on");
            return 0;
        }
    }
}
