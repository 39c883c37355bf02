using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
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
        private const string ProgressKey = SettingsKey + @"\Progress";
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
        /// Raised when the status of the issues or their actions changes.
        /// </summary>
        public event ASLApplication_StatusChange ASLChangeEvent;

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
            throw new NotImplementedException();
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
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey progress = hklm.CreateSubKey(ProgressKey))
            {
                progress.SetValue("Action", issueGuid);
                progress.SetValue("Step", step);
                progress.SetValue("DownloadPercent", downloadPercent);
            }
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
            new string[] { "Win32_PhysicalMemory" },
            new string[] { "Win32_PhysicalMemoryArray" },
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
                                            item.AppendChild(inventory.CreateElement(property.Name)).InnerText = Convert.ToString(property.Value);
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
            try
            {
                loadInventory();
                return false;
            }
            catch (Exception)
            {
                return true;
            }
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
            XmlDocument inventory;
            try
            {
                inventory = loadInventory();
            }
            catch (Exception)
            {
                inventory = new XmlDocument();
            }
            HPSystemInformation info = new HPSystemInformation();
            info.ProductName = getInventoryValue(inventory, "Win32_ComputerSystemProduct/Name");
            info.ProductNumber = getInventoryValue(inventory, "Win32_ComputerSystem/SystemSKUNumber");
            info.SerialNumber = getInventoryValue(inventory, "Win32_ComputerSystemProduct/IdentifyingNumber");
            info.PsgProductFamily = getInventoryValue(inventory, "Win32_ComputerSystem/SystemFamily");
            info.ComputerModel = getInventoryValue(inventory, "Win32_ComputerSystem/Model");
            return info;
        }

        private static XmlDocument loadInventory()
        {
            XmlDocument inventory = new XmlDocument();
            using (FileStream file = File.OpenRead(LogPath + SystemInfoFile))
            {
                inventory.Load(file);
            }
            return inventory;
        }

        private static string getInventoryValue(XmlDocument inventory, string path)
        {
            XmlNode value = inventory.SelectSingleNode("HPAsset-Lite/" + path);
            return value == null ? "" : value.InnerText.Trim();
        }

        /// <summary>
        /// Runs the health check scan in the language given.
        /// </summary>
        public void runHealthCheckScan(string language)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the health check scan in the language given, with its final scan at once.
        /// </summary>
        public void runHealthCheckScan(string language, bool finalScanNow)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tells whether the health check scan is running.
        /// </summary>
        public bool isHCRunning()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stops the health check scan.
        /// </summary>
        public void stopHCScan()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Date of the last health check scan.
        /// </summary>
        public DateTime getHCScanDate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the update packages that apply to this computer.
        /// </summary>
        public void getHPUPackages(bool isAdmin)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stops getting the update packages.
        /// </summary>
        public void stopHPUGetPackages()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Scans again for one issue.
        /// </summary>
        public void runHealthCheckSingleScan(string issueGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs the solution of one issue in the mode given; true when it ran.
        /// </summary>
        public bool runHealthCheckSolution(string issueGuid, string mode, bool interactive)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Records that the fix of the issue failed.
        /// </summary>
        public void saveFailedIssue(string issueGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes the issue out of the issue lists.
        /// </summary>
        public void removeIssueFromUI(string issueGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignores the issue until the date given (month/day/year).
        /// </summary>
        public void saveIgnoredIssue(string issueGuid, string untilDate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stops ignoring the issue.
        /// </summary>
        public void removeIgnoredIssue(string issueGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a solution run to the history log of solutions.
        /// </summary>
        public void addHCSolutionToLog(string issueGuid, string date, string runCount, string status, string solutionType, string symptom)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a SoftPaq install to the history log of SoftPaqs.
        /// </summary>
        public void logSoftPaqResults(DateTime date, string result, string issueGuid, string softPaq, string title)
        {
            throw new NotImplementedException();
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
