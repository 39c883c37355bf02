using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;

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

        private static readonly XNamespace TaskNamespace = "http://schemas.microsoft.com/windows/2004/02/mit/task";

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
            // The installer runs on demand as this user, whose %TEMP% holds the list, for at most
            // timeout minutes.
            int minutes;
            XElement settings = taskSettings();
            if (int.TryParse(timeout, out minutes))
            {
                settings.Add(new XElement(TaskNamespace + "ExecutionTimeLimit", "PT" + minutes + "M"));
            }

            createTask(taskName, description, null, Environment.UserDomainName + "\\" + Environment.UserName, isAdmin, settings,
                ActiveSupportLibrary.AppPath + "HPSF_Tasks.exe", "\"" + Environment.GetEnvironmentVariable("temp") + "\\FixableIssues.xml\"");
        }

        /// <summary>
        /// Registers the task that runs a tune-up for the user.
        /// </summary>
        public void createTuneUpTask(string userName, string taskName, string description)
        {
            // The tune-up reports each run afresh in the Tune-up key: only the chosen tasks (Optin) stay.
            foreach (string name in ActiveSupportLibrary.readSettings(ActiveSupportLibrary.TuneUpKey).Keys)
            {
                if (name != "Optin")
                {
                    ActiveSupportLibrary.deleteSetting(ActiveSupportLibrary.TuneUpKey, name);
                }
            }

            createTask(taskName, description, null, userName, true, taskSettings(), ActiveSupportLibrary.AppPath + "HPTuneUp.exe", "");
        }

        /// <summary>
        /// Registers the health analysis task on the analysis schedule of the settings.
        /// </summary>
        public void setAnalysisScheduledTask(string userName, string taskName, string description)
        {
            // "Daily", or a day of the week as SUN to SAT, at the hour of the time range.
            string frequency = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcFrequency", "Daily");
            XElement schedule = new XElement(TaskNamespace + "ScheduleByDay", new XElement(TaskNamespace + "DaysInterval", 1));
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (day.ToString().Substring(0, 3).ToUpperInvariant() == frequency)
                {
                    schedule = weeklySchedule("1", day);
                }
            }

            createTask(taskName, description, calendarTrigger(ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcRunTime", "0"), schedule),
                userName, true, taskSettings(), assistantPath(), "/L Analysis");
        }

        /// <summary>
        /// Registers the tune-up task on the tune-up schedule of the settings.
        /// </summary>
        public void setupTuneUpScheduledTask(string userName, string taskName, string description)
        {
            // "1" monthly on day D, "2" every D days, "3" every D weeks, at the hour of the time range.
            string frequency = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpFrequency", "0");
            string day = ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpDay", "1");
            XElement schedule;
            if (frequency == "1")
            {
                XElement months = new XElement(TaskNamespace + "Months");
                foreach (string month in CultureInfo.InvariantCulture.DateTimeFormat.MonthNames)
                {
                    if (month.Length > 0)
                    {
                        months.Add(new XElement(TaskNamespace + month));
                    }
                }
                schedule = new XElement(TaskNamespace + "ScheduleByMonth", new XElement(TaskNamespace + "DaysOfMonth", new XElement(TaskNamespace + "Day", day)), months);
            }
            else if (frequency == "3")
            {
                schedule = weeklySchedule(day, DateTime.Today.DayOfWeek);
            }
            else
            {
                schedule = new XElement(TaskNamespace + "ScheduleByDay", new XElement(TaskNamespace + "DaysInterval", day));
            }

            createTask(taskName, description, calendarTrigger(ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpTime", "0"), schedule),
                userName, true, taskSettings(), assistantPath(), "/L TuneupTimer");
        }

        /// <summary>
        /// Registers a task that starts the assistant again after the computer restarts.
        /// </summary>
        public void createStartUpTask(string taskName, string description, bool runElevated)
        {
            string userName = Environment.UserDomainName + "\\" + Environment.UserName;
            XElement trigger = new XElement(TaskNamespace + "LogonTrigger", new XElement(TaskNamespace + "UserId", userName));
            createTask(taskName, description, trigger, userName, runElevated, taskSettings(), assistantPath(), "/L PostTuneUp");
        }

        /// <summary>
        /// The assistant's own executable, which the scheduled runs start with their /L switch; the
        /// helper tools beside it (HPSF_Utils /SetSchedule) register these tasks too.
        /// </summary>
        private static string assistantPath()
        {
            return ActiveSupportLibrary.AppPath + "HPSF.exe";
        }

        /// <summary>
        /// Settings of every task: it also starts and goes on when the computer runs on battery.
        /// </summary>
        private static XElement taskSettings()
        {
            return new XElement(TaskNamespace + "Settings",
                new XElement(TaskNamespace + "DisallowStartIfOnBatteries", false),
                new XElement(TaskNamespace + "StopIfGoingOnBatteries", false));
        }

        /// <summary>
        /// A weekly schedule every given number of weeks on the day.
        /// </summary>
        private static XElement weeklySchedule(string weeksInterval, DayOfWeek day)
        {
            return new XElement(TaskNamespace + "ScheduleByWeek",
                new XElement(TaskNamespace + "WeeksInterval", weeksInterval),
                new XElement(TaskNamespace + "DaysOfWeek", new XElement(TaskNamespace + day.ToString())));
        }

        /// <summary>
        /// A calendar trigger from today on the schedule, at the start of the time range: range n of
        /// TIME_Ranges begins at n o'clock.
        /// </summary>
        private static XElement calendarTrigger(string timeIndex, XElement schedule)
        {
            int hour;
            int.TryParse(timeIndex, out hour);
            return new XElement(TaskNamespace + "CalendarTrigger",
                new XElement(TaskNamespace + "StartBoundary", DateTime.Today.AddHours(hour % 24).ToString("s")),
                schedule);
        }

        /// <summary>
        /// Registers (or replaces) the task from a task definition, which alone carries the
        /// description, time limit and run level that schtasks' own switches cannot set. The task
        /// runs in the user's logon session, so no password is asked for.
        /// </summary>
        private static void createTask(string taskName, string description, XElement trigger, string userName, bool elevated, XElement settings, string command, string arguments)
        {
            XElement task = new XElement(TaskNamespace + "Task", new XAttribute("version", "1.2"),
                new XElement(TaskNamespace + "RegistrationInfo", new XElement(TaskNamespace + "Description", description)),
                new XElement(TaskNamespace + "Triggers", trigger),
                new XElement(TaskNamespace + "Principals", new XElement(TaskNamespace + "Principal", new XAttribute("id", "Author"),
                    new XElement(TaskNamespace + "UserId", userName),
                    new XElement(TaskNamespace + "LogonType", "InteractiveToken"),
                    new XElement(TaskNamespace + "RunLevel", elevated ? "HighestAvailable" : "LeastPrivilege"))),
                settings,
                new XElement(TaskNamespace + "Actions", new XAttribute("Context", "Author"),
                    new XElement(TaskNamespace + "Exec", new XElement(TaskNamespace + "Command", command),
                        arguments.Length > 0 ? new XElement(TaskNamespace + "Arguments", arguments) : null)));

            string definition = Path.GetTempPath() + taskName + ".xml";
            using (StreamWriter writer = new StreamWriter(definition, false, Encoding.Unicode))
            {
                task.Save(writer);
            }

            string output;
            runSchTasks("/Create /TN \"" + taskName + "\" /XML \"" + definition + "\" /F", out output);
            File.Delete(definition);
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
