// Stand-in for HPTuneUp.exe, the product's tune-up program (not in this repository), which the tune-up
// task runs. It runs the tune-up tasks chosen in the Tune-up key's Optin value one after the other, each
// the troubleshoot resource of that name in the product configuration, started as App's /R mode starts
// one. While a task runs, currentTask names it; when it ends, a value under its name holds its exit code
// ("0" = pass, "-1" = it could not start); currentTask is removed when the tune-up ends. "/Cancel" stops a
// running tune-up after its current task.
using System;
using System.Diagnostics;
using System.IO;
using GARRIRAConfigReader;
using HP.ActiveSupportLibrary;

namespace HPTuneUp
{
    class Program
    {
        // The UI that cancels may run without the rights of the task, so the request goes through the user's %TEMP%.
        private static readonly string CancelFile = Path.GetTempPath() + "HPTuneUp.cancel";

        static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "/Cancel")
            {
                File.WriteAllText(CancelFile, "");
                return 0;
            }

            File.Delete(CancelFile);
            ConfigHelper config = new ConfigHelper();
            foreach (string task in ActiveSupportLibrary.readSetting(ActiveSupportLibrary.TuneUpKey, "Optin", "").Split(','))
            {
                if (File.Exists(CancelFile))
                {
                    break;
                }
                ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.TuneUpKey, "currentTask", task);
                ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.TuneUpKey, task, run(config, task).ToString());
            }

            ActiveSupportLibrary.deleteSetting(ActiveSupportLibrary.TuneUpKey, "currentTask");
            return 0;
        }

        /// <summary>
        /// Runs the troubleshoot resource of the task and gives its exit code, -1 when it cannot start.
        /// </summary>
        private static int run(ConfigHelper config, string task)
        {
            try
            {
                Configurator.Troubleshoot.Resource resource = config.getTroubleshootProperties().getResource(task);
                string exePath = ActiveSupportLibrary.AppPath + "Resources\\" + config.getExecutableName(resource.Command);
                if (!String.IsNullOrEmpty(resource.Path))
                {
                    exePath = config.getExecutablePath(resource.Path) + config.getExecutableName(resource.Command);
                }

                using (Process process = Process.Start(exePath, config.getExecutableArguments(resource.Command)))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
