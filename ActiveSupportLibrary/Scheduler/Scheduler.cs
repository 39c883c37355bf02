using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace HP.ActiveSupportLibrary.Scheduler
{
    /// <summary>
    /// Creates, starts and removes the scheduled tasks of the assistant.
    /// </summary>
    public class Scheduler
    {
        // Columns of "schtasks /Query /FO CSV /V" and the last result of a task that is running.
        private const int NextRunTimeColumn = 2;
        private const int LastRunTimeColumn = 5;
        private const int LastResultColumn = 6;
        private const string TaskRunningResult = "267009";

        /// <summary>
        /// Tells whether the task is registered in the Task Scheduler.
        /// </summary>
        public bool doesTaskExist(string taskName)
        {
            string output;
            return runSchTasks("/Query /TN \"" + taskName + "\"", out output) == 0;
        }

        /// <summary>
        /// Removes the task; a task that does not exist is left as it is.
        /// </summary>
        public void deleteTask(string taskName)
        {
            string output;
            runSchTasks("/Delete /TN \"" + taskName + "\" /F", out output);
        }

        /// <summary>
        /// Runs the task now.
        /// </summary>
        public void startTask(string taskName)
        {
            string output;
            runSchTasks("/Run /TN \"" + taskName + "\"", out output);
        }

        /// <summary>
        /// Tells whether the task is running now.
        /// </summary>
        public bool isTaskRunning(string taskName)
        {
            string[] task = queryTask(taskName);
            return task != null && task.Length > LastResultColumn && task[LastResultColumn] == TaskRunningResult;
        }

        /// <summary>
        /// Next run of the task; DateTime.MaxValue when it has none or does not exist.
        /// </summary>
        public DateTime getNextRunDate(string taskName)
        {
            return getTaskDate(taskName, NextRunTimeColumn, DateTime.MaxValue);
        }

        /// <summary>
        /// Last run of the task; DateTime.MinValue when it never ran or does not exist.
        /// </summary>
        public DateTime getLastRunDate(string taskName)
        {
            return getTaskDate(taskName, LastRunTimeColumn, DateTime.MinValue);
        }

        /// <summary>
        /// Registers the task that installs the SoftPaqs listed in FixableIssues.xml.
        /// </summary>
        public void createSPInstallTask(bool isAdmin, string taskName, string description, string itemCount, bool isHpu, string timeout)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Registers the task that runs a tune-up for the user.
        /// </summary>
        public void createTuneUpTask(string userName, string taskName, string description)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Registers the health analysis task on the analysis schedule of the settings.
        /// </summary>
        public void setAnalysisScheduledTask(string userName, string taskName, string description)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Registers the tune-up task on the tune-up schedule of the settings.
        /// </summary>
        public void setupTuneUpScheduledTask(string userName, string taskName, string description)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Registers a task that starts the assistant again after the computer restarts.
        /// </summary>
        public void createStartUpTask(string taskName, string description, bool runElevated)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads a date column of the task, or gives the default when it holds no date.
        /// </summary>
        private static DateTime getTaskDate(string taskName, int column, DateTime defaultDate)
        {
            DateTime date;
            string[] task = queryTask(taskName);
            if (task != null && task.Length > column && DateTime.TryParse(task[column], CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return date;
            }

            return defaultDate;
        }

        /// <summary>
        /// Columns of the verbose CSV listing of the task, or null when it does not exist.
        /// </summary>
        private static string[] queryTask(string taskName)
        {
            string output;
            if (runSchTasks("/Query /TN \"" + taskName + "\" /FO CSV /V /NH", out output) != 0)
            {
                return null;
            }

            using (StringReader reader = new StringReader(output))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 1)
                    {
                        return line.Substring(1, line.Length - 2).Split(new string[] { "\",\"" }, StringSplitOptions.None);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs schtasks.exe with the arguments and gives its exit code and output.
        /// </summary>
        private static int runSchTasks(string arguments, out string output)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("schtasks.exe", arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;

            using (Process schTasks = Process.Start(startInfo))
            {
                output = schTasks.StandardOutput.ReadToEnd();
                schTasks.WaitForExit();
                return schTasks.ExitCode;
            }
        }
    }
}
