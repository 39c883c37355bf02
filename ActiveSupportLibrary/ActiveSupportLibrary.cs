using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;

namespace HP.ActiveSupportLibrary
{
    /// <summary>
    /// Front door of the support library: the system services that the assistant asks for.
    /// </summary>
    public class ActiveSupportLibrary : Scheduler.Scheduler, Issues.IssueTasks
    {
        private const string EventSource = "HP Support Framework";
        /// <summary>
        /// Key under HKLM, in the 32-bit view, of the progress of the fixes and of the health check scan.
        /// </summary>
        public const string ProgressKey = SettingsKey + @"\Progress";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string RebootRequiredKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";

        /// <summary>
        /// Key of the assistant's settings under HKLM, in the 32-bit view.
        /// </summary>
        public const string SettingsKey = @"Software\MellaDor\HPActiveSupport\HPSF";

        /// <summary>
        /// Key under HKLM, in the 32-bit view, where the tune-up reports its tasks.
        /// </summary>
        public const string TuneUpKey = @"Software\MellaDor\HPActiveSupport\GARRIRA\Tune-up";

        /// <summary>
        /// Folder of the data that the library writes for the assistant, ending with a separator.
        /// </summary>
        public static readonly string DataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExampleVendor\Support Framework\";

        /// <summary>
        /// Folder of the system information scan (SystemInfoSI.xml), ending with a separator.
        /// </summary>
        public static readonly string LogPath = DataPath + @"SystemInfo\";

        /// <summary>
        /// Folder of the health check's issue results, ending with a separator.
        /// </summary>
        public static readonly string AssetAgentPath = DataPath + @"ActiveCheck\";

        /// <summary>
        /// Folder of the issue definitions that ship with the assistant (guid\), ending with a separator.
        /// </summary>
        /// <remarks>The install folder; a test host gives it without its closing separator.</remarks>
        public static readonly string AppPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;

        /// <summary>
        /// Raised when the status of the issues or their actions changes: by a library made to watch it, within
        /// about a second of a change of the results or of the issue states by any instance or process.
        /// </summary>
        public event ASLApplication_StatusChange ASLChangeEvent
        {
            add
            {
                lock (watchLock)
                {
                    statusChange += value;
                    if (watching && watchTimer == null)
                    {
                        lastStatus = readStatus();
                        watchTimer = new Timer(checkStatus, null, 1000, Timeout.Infinite);
                    }
                }
            }
            remove
            {
                lock (watchLock)
                {
                    statusChange -= value;
                    if (statusChange == null && watchTimer != null)
                    {
                        watchTimer.Dispose();
                        watchTimer = null;
                    }
                }
            }
        }

        /// <summary>
        /// A library that does not watch the status of the issues.
        /// </summary>
        public ActiveSupportLibrary()
        {
        }

        /// <summary>
        /// A library that watches the status of the issues and raises ASLChangeEvent when it changes.
        /// </summary>
        public ActiveSupportLibrary(bool watchStatus)
        {
            watching = watchStatus;
        }

        /// <summary>
        /// Writes the exception to the Application event log.
        /// </summary>
        public void writeExceptionToEventViewer(Exception ex)
        {
            EventLog.WriteEntry(EventSource, ex.ToString(), EventLogEntryType.Error);
        }

        /// <summary>
        /// Starts the help updater installed beside the assistant.
        /// </summary>
        public void runHPHelpUpdater()
        {
            string updater = AppDomain.CurrentDomain.BaseDirectory + "HPHelpUpdater.exe";
            if (File.Exists(updater))
            {
                Process.Start(updater);
            }
        }

        /// <summary>
        /// Publishes the issue being worked on, its step ("1" download, "2" install) and the download
        /// percentage under the HPSF Progress key of the registry.
        /// </summary>
        public void setActionProgress(string issueGuid, string step, string downloadPercent)
        {
            writeSetting(ProgressKey, "Action", issueGuid);
            writeSetting(ProgressKey, "Step", step);
            writeSetting(ProgressKey, "DownloadPercent", downloadPercent);
        }

        /// <summary>
        /// Value of a setting under HKLM (32-bit view), or the default when it is absent.
        /// </summary>
        public static string readSetting(string key, string name, string defaultValue)
        {
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey settings = hklm.OpenSubKey(key))
                {
                    object value = settings == null ? null : settings.GetValue(name);
                    return value == null ? defaultValue : value.ToString();
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores a setting under HKLM (32-bit view) as text; a user who may not write there keeps the old value.
        /// </summary>
        public static void writeSetting(string key, string name, string value)
        {
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey settings = hklm.CreateSubKey(key))
                {
                    settings.SetValue(name, value ?? "");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the Uninstall key of the 64-bit registry view.
        /// </summary>
        public RegistryKey GetApplicationsOn64()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(UninstallKey);
        }

        /// <summary>
        /// Tells whether Windows Update waits for a restart.
        /// </summary>
        public bool isWindowsUpdateRebootPending()
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey rebootRequired = hklm.OpenSubKey(RebootRequiredKey))
            {
                return rebootRequired != null;
            }
        }

        /// <summary>
        /// Creates a System Restore point; false when Windows did not create it.
        /// </summary>
        public bool createRestorePoint(string description)
        {
            try
            {
                using (ManagementClass systemRestore = new ManagementClass(@"\\.\root\default", "SystemRestore", null))
                {
                    ManagementBaseObject args = systemRestore.GetMethodParameters("CreateRestorePoint");
                    args["Description"] = description;
                    args["RestorePointType"] = 0; // APPLICATION_INSTALL
                    args["EventType"] = 100; // BEGIN_SYSTEM_CHANGE
                    ManagementBaseObject result = systemRestore.InvokeMethod("CreateRestorePoint", args, null);
                    return Convert.ToUInt32(result["ReturnValue"]) == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the country (ISO 3166 two-letter code) of the user.
        /// </summary>
        public void setHPSFCountry(string countryIso)
        {
            writeSetting(SettingsKey, "Country", countryIso);
        }

        /// <summary>
        /// Stores whether usage data may be sent.
        /// </summary>
        public void setHCSendData(bool sendData)
        {
            writeSetting(SettingsKey, "hcSendData", sendData ? "Yes" : "No");
            writeSetting(SettingsKey, "FlagReset", "");
        }

        /// <summary>
        /// Stores the health analysis frequency ("Daily", "Never", or a day of the week "SUN" to "SAT").
        /// </summary>
        public void setHCFrequency(string frequency)
        {
            writeSetting(SettingsKey, "hcFrequency", frequency);
        }

        /// <summary>
        /// Stores the index of the time range of the health analysis.
        /// </summary>
        public void setHCTime(string timeIndex)
        {
            writeSetting(SettingsKey, "hcRunTime", timeIndex);
        }

        /// <summary>
        /// Stores the auto-install choice ("0" never, "1" choose, "2" auto, "3" auto and recommended).
        /// </summary>
        public void setSFAutoInstall(string autoInstall)
        {
            writeSetting(SettingsKey, "sfAutoInstall", autoInstall);
        }

        /// <summary>
        /// Stores the tune-up schedule: frequency, time range index and day.
        /// </summary>
        public void setSFTuneUpSchedule(string frequency, string timeIndex, string day)
        {
            writeSetting(SettingsKey, "TuneUpFrequency", frequency);
            writeSetting(SettingsKey, "TuneUpTime", timeIndex);
            writeSetting(SettingsKey, "TuneUpDay", day);
        }

        /// <summary>
        /// Stores now as the time of the last tune-up.
        /// </summary>
        public void setTuneUpLastRun()
        {
            writeSetting(SettingsKey, "TuneUpLastRun", DateTime.Now.ToString("s"));
        }

        /// <summary>
        /// WMI classes of the system inventory, each followed by the properties that the assistant reads from it.
        /// </summary>
        private static readonly string[][] SystemInfoClasses = new string[][]
        {
            new string[] { "Win32_ComputerSystem", "Model", "SystemFamily", "SystemSKUNumber", "TotalPhysicalMemory" },
            new string[] { "Win32_ComputerSystemProduct", "IdentifyingNumber", "Name" },
            new string[] { "Win32_Processor", "MaxClockSpeed", "Name" },
            new string[] { "Win32_CacheMemory", "InstalledSize", "Purpose" },
            new string[] { "Win32_PhysicalMemory", "Capacity", "DeviceLocator" },
            new string[] { "Win32_PhysicalMemoryArray", "MemoryDevices" },
            new string[] { "Win32_BaseBoard", "Product" },
            new string[] { "Win32_BIOS", "ReleaseDate" },
            new string[] { "Win32_OperatingSystem" },
            new string[] { "Win32_DiskDrive", "Model" },
            new string[] { "HP_DiskDrive" },
            new string[] { "Win32_LogicalDisk", "DeviceID", "FreeSpace", "Size" },
            new string[] { "Win32_RemDiskDrive" },
            new string[] { "Win32_RemLogicalDisk" },
            new string[] { "Win32_CDROMDrive", "Name" },
            new string[] { "Win32_POTSModem" },
            new string[] { "Win32_Keyboard", "Description" },
            new string[] { "Win32_SystemDriver", "Description" },
            new string[] { "HP_SystemDriver", "DriverType", "Manufacturer", "Version" },
            new string[] { "HP_Configuration" }
        };

        private const string SystemInfoFile = "SystemInfoSI.xml";
        private static readonly object systemInfoLock = new object();
        private static volatile bool systemInfoRunning;

        /// <summary>
        /// Collects the system inventory into SystemInfoSI.xml: under the root HPAsset-Lite, one element for each
        /// instance of each WMI class, holding one element for each property read. A class that this computer
        /// does not have is left out.
        /// </summary>
        public void loadSystemInformation()
        {
            lock (systemInfoLock)
            {
                systemInfoRunning = true;
                try
                {
                    XmlDocument inventory = new XmlDocument();
                    inventory.AppendChild(inventory.CreateXmlDeclaration("1.0", "UTF-8", null));
                    XmlElement root = (XmlElement)inventory.AppendChild(inventory.CreateElement("HPAsset-Lite"));
                    foreach (string[] wmiClass in SystemInfoClasses)
                    {
                        try
                        {
                            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + wmiClass[0]))
                            {
                                foreach (ManagementBaseObject instance in searcher.Get())
                                {
                                    XmlElement item = inventory.CreateElement(wmiClass[0]);
                                    foreach (PropertyData property in instance.Properties)
                                    {
                                        if (Array.IndexOf(wmiClass, property.Name, 1) > 0)
                                        {
                                            // a date (yyyymmddHHMMSS.mmmmmm+UUU) is stored as its yyyymmdd date
                                            string value = Convert.ToString(property.Value);
                                            if (property.Type == CimType.DateTime && value.Length > 8)
                                            {
                                                value = value.Substring(0, 8);
                                            }
                                            item.AppendChild(inventory.CreateElement(property.Name)).InnerText = value;
                                        }
                                    }
                                    root.AppendChild(item);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // this computer does not have the class
                        }
                    }
                    Directory.CreateDirectory(LogPath);
                    inventory.Save(LogPath + SystemInfoFile);
                }
                catch (Exception)
                {
                }
                finally
                {
                    systemInfoRunning = false;
                }
            }
        }

        /// <summary>
        /// Tells whether the system inventory has still to be collected: SystemInfoSI.xml is missing or unreadable.
        /// </summary>
        public bool isSystemInfoScanNeeded()
        {
            return loadXml(LogPath + SystemInfoFile) == null;
        }

        /// <summary>
        /// Tells whether the system inventory is being collected.
        /// </summary>
        public bool isSystemInfoRunning()
        {
            return systemInfoRunning;
        }

        /// <summary>
        /// Identity of this computer from the system inventory; a value the inventory does not hold is empty.
        /// </summary>
        public HPSystemInformation getSystemInformation()
        {
            XmlDocument inventory = loadXml(LogPath + SystemInfoFile) ?? new XmlDocument();
            HPSystemInformation info = new HPSystemInformation();
            info.ProductName = getInventoryValue(inventory, "Win32_ComputerSystemProduct/Name");
            info.ProductNumber = getInventoryValue(inventory, "Win32_ComputerSystem/SystemSKUNumber");
            info.SerialNumber = getInventoryValue(inventory, "Win32_ComputerSystemProduct/IdentifyingNumber");
            info.PsgProductFamily = getInventoryValue(inventory, "Win32_ComputerSystem/SystemFamily");
            info.ComputerModel = getInventoryValue(inventory, "Win32_ComputerSystem/Model");
            return info;
        }

        private static string getInventoryValue(XmlDocument inventory, string path)
        {
            XmlNode value = inventory.SelectSingleNode("HPAsset-Lite/" + path);
            return value == null ? "" : value.InnerText.Trim();
        }

        /// <summary>
        /// Key under HKLM, in the 32-bit view, of the ignored issues: one value per issue GUID, the date (en-US
        /// M/D/YYYY) until which it is ignored.
        /// </summary>
        public const string IgnoredIssuesKey = SettingsKey + @"\Issues\Ignored";

        /// <summary>
        /// Key under HKLM, in the 32-bit view, of the issues whose fix failed: one value per issue GUID, a date
        /// (en-US M/D/YYYY) 200 years ahead.
        /// </summary>
        public const string FailedIssuesKey = SettingsKey + @"\Issues\Failed";

        /// <summary>
        /// Key under HKLM, in the 32-bit view, of the issues fixed that wait for a restart or the next scan: one
        /// value per issue GUID, the time it was marked (sortable format).
        /// </summary>
        public const string PendingIssuesKey = SettingsKey + @"\Issues\Pending";

        // The issue catalogue that ships with the assistant, the scan's results and the update tool's packages.
        private static readonly string CatalogueFile = AppPath + "HCIssues.xml";
        private const string ResultsFile = "issueresult2.xml";
        private const string HPUPackagesFile = "hpupackages.xml";

        private static readonly object scanLock = new object();
        private static readonly object logLock = new object();
        private static volatile bool hcRunning;
        private static volatile bool hcStopped;
        private static Process hcProcess;
        private static Process hpuProcess;

        private readonly bool watching;
        private readonly object watchLock = new object();
        private ASLApplication_StatusChange statusChange;
        private Timer watchTimer;
        private string lastStatus;

        /// <summary>
        /// Values of a key under HKLM (32-bit view) by name; empty when the key is absent.
        /// </summary>
        public static Dictionary<string, string> readSettings(string key)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey settings = hklm.OpenSubKey(key))
                {
                    if (settings != null)
                    {
                        foreach (string name in settings.GetValueNames())
                        {
                            values[name] = settings.GetValue(name, "").ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return values;
        }

        /// <summary>
        /// Removes a setting under HKLM (32-bit view); nothing happens when it is absent or may not be removed.
        /// </summary>
        public static void deleteSetting(string key, string name)
        {
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey settings = hklm.OpenSubKey(key, true))
                {
                    if (settings != null)
                    {
                        settings.DeleteValue(name, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Program of the update tool (HPU) as Windows' App Paths register it; empty when it is not installed.
        /// </summary>
        public static string getHPUPath()
        {
            string path = readSetting(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\HPU.exe", "", "");
            return File.Exists(path) ? path : "";
        }

        /// <summary>
        /// What the status watch compares: the times of the results and packages files and the issue states.
        /// </summary>
        private static string readStatus()
        {
            StringBuilder status = new StringBuilder();
            foreach (string file in new string[] { ResultsFile, HPUPackagesFile })
            {
                status.Append(File.GetLastWriteTimeUtc(AssetAgentPath + file).Ticks).Append(';');
            }
            foreach (string key in new string[] { IgnoredIssuesKey, FailedIssuesKey, PendingIssuesKey })
            {
                foreach (KeyValuePair<string, string> state in readSettings(key))
                {
                    status.Append(key).Append(state.Key).Append('=').Append(state.Value).Append(';');
                }
            }
            return status.ToString();
        }

        /// <summary>
        /// Raises ASLChangeEvent when the status changed since the last look, then looks again a second later.
        /// The handlers run outside the lock: they may wait for the UI thread.
        /// </summary>
        private void checkStatus(object state)
        {
            string status = readStatus();
            ASLApplication_StatusChange handlers = status != lastStatus ? statusChange : null;
            lastStatus = status;
            if (handlers != null)
            {
                handlers(this, new AslEventArgs());
            }
            lock (watchLock)
            {
                if (watchTimer != null)
                {
                    watchTimer.Change(1000, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// The document in the file, or null when it is missing or unreadable.
        /// </summary>
        public static XmlDocument loadXml(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                using (FileStream stream = File.OpenRead(path))
                {
                    doc.Load(stream);
                }
                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the document in the file of the folder, which is created when missing.
        /// </summary>
        private static void saveXml(XmlDocument doc, string folder, string file)
        {
            Directory.CreateDirectory(folder);
            doc.Save(folder + file);
        }

        /// <summary>
        /// An empty list of issue results.
        /// </summary>
        private static XmlDocument newResults()
        {
            XmlDocument results = new XmlDocument();
            results.AppendChild(results.CreateElement("ISSUERESULT"));
            return results;
        }

        /// <summary>
        /// Counts the tested, detected and failed issues into the root and saves the results in the file.
        /// </summary>
        private static void saveResults(XmlDocument results, string file)
        {
            XmlElement root = results.DocumentElement;
            root.SetAttribute("Tested", root.SelectNodes("ISSUE").Count.ToString());
            root.SetAttribute("Detected", root.SelectNodes("ISSUE[@DETECTED='1']").Count.ToString());
            root.SetAttribute("Failed", root.SelectNodes("ISSUE[@DETECTED!='1' and @DETECTED!='0']").Count.ToString());
            saveXml(results, AssetAgentPath, file);
        }

        /// <summary>
        /// The ISSUE child with the GUID, or null.
        /// </summary>
        private static XmlElement findIssue(XmlNode parent, string issueGuid)
        {
            foreach (XmlElement issue in parent.SelectNodes("ISSUE"))
            {
                if (issue.GetAttribute("GUID") == issueGuid)
                {
                    return issue;
                }
            }
            return null;
        }

        /// <summary>
        /// The catalogue's entry of the issue, or null.
        /// </summary>
        private static XmlElement findCatalogueIssue(string issueGuid)
        {
            XmlDocument catalogue = loadXml(CatalogueFile);
            return catalogue == null ? null : findIssue(catalogue.DocumentElement, issueGuid);
        }

        /// <summary>
        /// Starts the program, with no window unless showWindow, and waits for it; the process can be stopped
        /// through running. Gives its exit code, -1 when it could not run.
        /// </summary>
        private static int runProgram(string program, string arguments, bool showWindow, ref Process running)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(program, arguments);
                info.UseShellExecute = false;
                info.CreateNoWindow = !showWindow;
                using (Process process = Process.Start(info))
                {
                    running = process;
                    process.WaitForExit();
                    running = null;
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                running = null;
                return -1;
            }
        }

        /// <summary>
        /// Ends the process if it still runs.
        /// </summary>
        private static void killProgram(Process process)
        {
            try
            {
                if (process != null)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs a catalogue command (PROGRAM and ARGUMENTS); -1 when there is none.
        /// </summary>
        private static int runCommand(XmlElement command, bool showWindow)
        {
            return command == null ? -1 : runProgram(command.GetAttribute("PROGRAM"), command.GetAttribute("ARGUMENTS"), showWindow, ref hcProcess);
        }

        /// <summary>
        /// Runs the catalogue issue's detection and gives its result: the entry without its commands, with
        /// DETECTED set to the exit code (1 detected, 0 clear, anything else: the test failed).
        /// </summary>
        private static XmlElement detectIssue(XmlDocument results, XmlElement issue)
        {
            int exitCode = runCommand(issue["DETECT"], false);
            XmlElement result = (XmlElement)results.ImportNode(issue, true);
            foreach (string command in new string[] { "DETECT", "SOLUTION" })
            {
                if (result[command] != null)
                {
                    result.RemoveChild(result[command]);
                }
            }
            result.SetAttribute("DETECTED", exitCode.ToString());
            return result;
        }

        /// <summary>
        /// Publishes the step of the scan (0 to 20). Each step stays a moment, as the analysis page looks every 500 ms.
        /// </summary>
        private static void setScanStatus(int status)
        {
            writeSetting(ProgressKey, "ScanStatus", status.ToString());
            if (status > 0)
            {
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Runs the health check scan in the language given.
        /// </summary>
        public void runHealthCheckScan(string language)
        {
            runHealthCheckScan(language, false);
        }

        /// <summary>
        /// Runs the health check scan in the language given, with its final scan at once: every issue of the
        /// catalogue is detected and the results are written before it returns, unless stopHCScan stops it. The
        /// texts in the language are read from the guid\ files when the results are shown.
        /// </summary>
        public void runHealthCheckScan(string language, bool finalScanNow)
        {
            lock (scanLock)
            {
                hcStopped = false;
                hcRunning = true;
                try
                {
                    setScanStatus(0);
                    XmlDocument catalogue = loadXml(CatalogueFile);
                    setScanStatus(5);
                    XmlDocument results = newResults();
                    setScanStatus(10);
                    if (catalogue != null)
                    {
                        foreach (XmlElement issue in catalogue.DocumentElement.SelectNodes("ISSUE"))
                        {
                            if (hcStopped)
                            {
                                break;
                            }
                            results.DocumentElement.AppendChild(detectIssue(results, issue));
                        }
                    }
                    if (!hcStopped)
                    {
                        setScanStatus(15);
                        results.DocumentElement.SetAttribute("ScanDate", DateTime.Now.ToString("s"));
                        saveResults(results, ResultsFile);
                        setScanStatus(20);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    hcRunning = false;
                }
            }
        }

        /// <summary>
        /// Tells whether the health check scan is running.
        /// </summary>
        public bool isHCRunning()
        {
            return hcRunning;
        }

        /// <summary>
        /// Stops the health check scan.
        /// </summary>
        public void stopHCScan()
        {
            hcStopped = true;
            killProgram(hcProcess);
        }

        /// <summary>
        /// Date of the last health check scan; DateTime.MinValue when there was none.
        /// </summary>
        public DateTime getHCScanDate()
        {
            XmlDocument results = loadXml(AssetAgentPath + ResultsFile);
            DateTime scanDate;
            if (results != null && DateTime.TryParse(results.DocumentElement.GetAttribute("ScanDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out scanDate))
            {
                return scanDate;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Gets the update packages that apply to this computer: the update tool, where it is installed, writes
        /// them in the format of the scan's results (ISSUE entries with AUTOSOLUTION="HPU"), asking for
        /// permission when isAdmin. Else, or when it was stopped, the list is empty.
        /// </summary>
        public void getHPUPackages(bool isAdmin)
        {
            try
            {
                if (File.Exists(AssetAgentPath + HPUPackagesFile))
                {
                    File.Delete(AssetAgentPath + HPUPackagesFile);
                }
                if (getHPUPath() != "")
                {
                    runProgram(getHPUPath(), "/GetPackages \"" + AssetAgentPath + HPUPackagesFile + "\"" + (isAdmin ? " /AskPermission" : ""), false, ref hpuProcess);
                }
                if (loadXml(AssetAgentPath + HPUPackagesFile) == null)
                {
                    saveResults(newResults(), HPUPackagesFile);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops getting the update packages.
        /// </summary>
        public void stopHPUGetPackages()
        {
            killProgram(hpuProcess);
        }

        /// <summary>
        /// Scans again for one issue: its result and the counts are updated in the results before it returns.
        /// </summary>
        public void runHealthCheckSingleScan(string issueGuid)
        {
            XmlElement issue = findCatalogueIssue(issueGuid);
            if (issue == null)
            {
                return;
            }
            lock (scanLock)
            {
                try
                {
                    XmlDocument results = loadXml(AssetAgentPath + ResultsFile) ?? newResults();
                    XmlElement result = detectIssue(results, issue);
                    XmlElement old = findIssue(results.DocumentElement, issueGuid);
                    if (old != null)
                    {
                        results.DocumentElement.ReplaceChild(result, old);
                    }
                    else
                    {
                        results.DocumentElement.AppendChild(result);
                    }
                    saveResults(results, ResultsFile);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs the solution of one issue in the mode given; true when it ran (exit code 0). The rescan tells
        /// whether it fixed the issue. An issue with no solution gives false.
        /// </summary>
        public bool runHealthCheckSolution(string issueGuid, string mode, bool interactive)
        {
            XmlElement issue = findCatalogueIssue(issueGuid);
            return issue != null && runCommand(issue["SOLUTION"], interactive) == 0;
        }

        /// <summary>
        /// Records that the fix of the issue failed.
        /// </summary>
        public void saveFailedIssue(string issueGuid)
        {
            writeSetting(FailedIssuesKey, issueGuid, DateTime.Today.AddYears(200).ToString("M/d/yyyy", new CultureInfo("en-US")));
            deleteSetting(PendingIssuesKey, issueGuid);
        }

        /// <summary>
        /// Takes the issue out of the issue lists until the next restart or until a scan no longer detects it.
        /// </summary>
        public void removeIssueFromUI(string issueGuid)
        {
            writeSetting(PendingIssuesKey, issueGuid, DateTime.Now.ToString("s"));
        }

        /// <summary>
        /// Ignores the issue until the date given (month/day/year).
        /// </summary>
        public void saveIgnoredIssue(string issueGuid, string untilDate)
        {
            writeSetting(IgnoredIssuesKey, issueGuid, untilDate);
        }

        /// <summary>
        /// Stops ignoring the issue, and forgets that its fix failed.
        /// </summary>
        public void removeIgnoredIssue(string issueGuid)
        {
            deleteSetting(IgnoredIssuesKey, issueGuid);
            deleteSetting(FailedIssuesKey, issueGuid);
        }

        /// <summary>
        /// Adds a solution run to the history log of solutions (hc_solutions.xml); status "0" is a success.
        /// </summary>
        public void addHCSolutionToLog(string issueGuid, string date, string runCount, string status, string solutionType, string symptom)
        {
            addLogEntry("hc_solutions.xml", "HC_SOLUTIONS", "SOLUTION", issueGuid, "TITLE", symptom, "START", date, "RETURNCODE", status, "ATTEMPTED", runCount, "MODE", solutionType);
        }

        /// <summary>
        /// Adds a SoftPaq install to the history log of SoftPaqs (hc_softpaqs.xml).
        /// </summary>
        public void logSoftPaqResults(DateTime date, string result, string issueGuid, string softPaq, string title)
        {
            // The history counts a SoftPaq as installed only when its code reads SuccessNoReboot
            addLogEntry("hc_softpaqs.xml", "HC_SOFTPAQS", "SOFTPAQ", issueGuid, "TITLE", title, "START", date.ToString("s"), "RETURNCODE", result == "Success" ? "SuccessNoReboot" : result, "SOFTPAQID", softPaq);
        }

        /// <summary>
        /// Appends an entry with the GUID and the fields (name, text, name, text...) to a log in DataPath.
        /// </summary>
        private static void addLogEntry(string file, string rootName, string entryName, string issueGuid, params string[] fields)
        {
            lock (logLock)
            {
                try
                {
                    XmlDocument log = loadXml(DataPath + file);
                    if (log == null)
                    {
                        log = new XmlDocument();
                        log.AppendChild(log.CreateElement(rootName));
                    }
                    XmlElement entry = log.CreateElement(entryName);
                    entry.SetAttribute("GUID", issueGuid);
                    for (int i = 0; i < fields.Length; i += 2)
                    {
                        entry.AppendChild(log.CreateElement(fields[i])).InnerText = fields[i + 1] ?? "";
                    }
                    log.DocumentElement.AppendChild(entry);
                    saveXml(log, DataPath, file);
                }
                catch (Exception)
                {
                }
            }
        }

        private static BCResults[] batteryResults = new BCResults[0];

        /// <summary>
        /// Runs the battery test from the battery data of Windows (root\WMI): a battery that keeps 80% of its
        /// design capacity or more is good ("7"), 50% or more weak ("101"), less to be replaced ("102"); one
        /// that gives no capacity is unfinished ("5"). Its results are kept for getBatteryCheckResults; a
        /// computer without a battery has none.
        /// </summary>
        public void runBatteryCheckTest()
        {
            List<BCResults> results = new List<BCResults>();
            try
            {
                Dictionary<string, double> fullCharged = new Dictionary<string, double>();
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT InstanceName, FullChargedCapacity FROM BatteryFullChargedCapacity"))
                {
                    foreach (ManagementBaseObject capacity in searcher.Get())
                    {
                        fullCharged[(string)capacity["InstanceName"]] = Convert.ToDouble(capacity["FullChargedCapacity"]);
                    }
                }
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT InstanceName, DesignedCapacity, SerialNumber FROM BatteryStaticData"))
                {
                    foreach (ManagementBaseObject battery in searcher.Get())
                    {
                        double designed = Convert.ToDouble(battery["DesignedCapacity"]);
                        double full;
                        BCResults result = new BCResults();
                        result.TestResult = "5";
                        if (designed > 0 && fullCharged.TryGetValue((string)battery["InstanceName"], out full))
                        {
                            result.TestResult = full >= designed * 0.8 ? "7" : (full >= designed * 0.5 ? "101" : "102");
                        }
                        result.WarrantyID = Convert.ToString(battery["SerialNumber"]).Trim();
                        results.Add(result);
                    }
                }
            }
            catch (Exception)
            {
                // Windows has no battery data on a computer without a battery
            }
            foreach (BCResults result in results)
            {
                result.BatterySupportedCount = results.Count.ToString();
            }
            batteryResults = results.ToArray();
        }

        /// <summary>
        /// Results of the last battery test, one for each battery; empty when there is no battery.
        /// </summary>
        public BCResults[] getBatteryCheckResults()
        {
            return batteryResults;
        }

        /// <summary>
        /// Registers the assistant for remote assistance by an agent: the mark RemoteAssistance="1" under the
        /// settings key of the current user.
        /// </summary>
        public void regRemAssistance()
        {
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                settings.SetValue("RemoteAssistance", "1");
            }
        }

        /// <summary>
        /// Ends the registration for remote assistance; nothing to do when the assistant is not registered.
        /// </summary>
        public void unregRemAssistance()
        {
            using (RegistryKey settings = Registry.CurrentUser.OpenSubKey(SettingsKey, true))
            {
                if (settings != null)
                {
                    settings.DeleteValue("RemoteAssistance", false);
                }
            }
        }
    }
}
