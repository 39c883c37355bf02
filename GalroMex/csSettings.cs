using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Xml;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;

namespace GalroMex
{
    /// <summary>
    /// Settings, paths, translations and system checks of the assistant.
    /// </summary>
    public class csSettings
    {
        private static readonly object transLock = new object();
        private static XmlDocument transDoc;

        /// <summary>
        /// State of the hard drive protection accelerometer.
        /// </summary>
        public enum AcceloStatus
        {
            On,
            Off,
            NotInstalled
        }

        /// <summary>
        /// Kind of run after which the pending issues are updated.
        /// </summary>
        public enum TaskType
        {
            HealthAnalysis,
            Tuneup
        }

        /// <summary>
        /// Kind of customer feedback survey.
        /// </summary>
        public enum CustomerFeedbackType
        {
            Application
        }

        /// <summary>
        /// Place from which the customer feedback survey is offered.
        /// </summary>
        public enum CustomerFeedbackLaunchPoint
        {
            GetAssist
        }

        #region Paths

        /// <summary>
        /// Install folder of the assistant, ending with a separator.
        /// </summary>
        public string getMainAppPath()
        {
            return ActiveSupportLibrary.AppPath;
        }

        /// <summary>
        /// Folder holding the issue definitions (guid\), ending with a separator.
        /// </summary>
        public string getAppPath()
        {
            return ActiveSupportLibrary.AppPath;
        }

        /// <summary>
        /// Folder of the system information scan (SystemInfoSI.xml), ending with a separator.
        /// </summary>
        public string getLogPath()
        {
            return ActiveSupportLibrary.LogPath;
        }

        /// <summary>
        /// Folder from which the system information pages read SystemInfoSI.xml, ending with a separator.
        /// </summary>
        public string getSystemInfoAppPath()
        {
            return getLogPath();
        }

        /// <summary>
        /// Folder of the asset agent's issue results, ending with a separator.
        /// </summary>
        public string getAssetAgentPath()
        {
            return ActiveSupportLibrary.AssetAgentPath;
        }

        /// <summary>
        /// Folder of the diagnostics discovery list (diaglist.xml), ending with a separator.
        /// </summary>
        public string getHPDOMPath()
        {
            return ActiveSupportLibrary.DataPath + @"HPDOM\";
        }

        /// <summary>
        /// Folder of the product's scripts (Launch.jse), ending with a separator.
        /// </summary>
        public string getScriptsDir()
        {
            return getMainAppPath() + @"Scripts\";
        }

        /// <summary>
        /// Path of the registration file written at setup.
        /// </summary>
        public string getHPSetupRegistrationPath()
        {
            return ActiveSupportLibrary.DataPath + @"Reg\GARRIRA_Registration.xml";
        }

        /// <summary>
        /// The beginning of the registry path to the product's keys: Wow6432Node\ in a 64 bit process, empty in 32 bit.
        /// </summary>
        public string set64BitPath()
        {
            if (IntPtr.Size == 8)
            {
                return @"Wow6432Node\";
            }
            return "";
        }

        /// <summary>
        /// Path with its environment variables (eg: %ProgramFiles%) expanded.
        /// </summary>
        public string getVariableFromPath(string sPath)
        {
            return Environment.ExpandEnvironmentVariables(sPath);
        }

        #endregion

        #region Language and translations

        private static string aslLanguage;

        /// <summary>
        /// Language the support library scans and reports in; the user interface language until it is set.
        /// </summary>
        public string AslLanguage
        {
            get { return aslLanguage ?? getAslLanguage(); }
            set { aslLanguage = value; }
        }

        /// <summary>
        /// Code of the user interface language, also the name of its translation folders.
        /// </summary>
        public string getAslLanguage()
        {
            string sLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            XmlNode root = getTranslationDocument().DocumentElement;
            if (root != null && root[sLang] != null)
            {
                return sLang;
            }
            return "en";
        }

        /// <summary>
        /// The translation file of the user interface (GARRIRA_LOCALIZE/language/KEY), loaded once.
        /// </summary>
        public XmlDocument getTranslationDocument()
        {
            lock (transLock)
            {
                if (transDoc == null)
                {
                    transDoc = ActiveSupportLibrary.loadXml(getMainAppPath() + @"Properties\Trans\GARRIRA_Trans.xml") ?? new XmlDocument();
                }
                return transDoc;
            }
        }

        /// <summary>
        /// The string table of the system information pages in the user interface language.
        /// </summary>
        public string getSystemInfoItemsPath()
        {
            return getMainAppPath() + @"Properties\Trans\SystemInfo\" + getAslLanguage() + @"\SystemInfoItems.xml";
        }

        /// <summary>
        /// Node of a key in the user interface language, else in English; null when neither has it.
        /// </summary>
        private XmlNode getTranslationNode(string sKey)
        {
            XmlNode root = getTranslationDocument().DocumentElement;
            if (root == null)
            {
                return null;
            }
            foreach (string sLang in new string[] { getAslLanguage(), "en" })
            {
                XmlNode lang = root[sLang];
                if (lang != null)
                {
                    foreach (XmlNode node in lang.ChildNodes)
                    {
                        if (node.Name == sKey)
                        {
                            return node;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the user interface language is written right to left.
        /// </summary>
        public bool isBidirectionalLanguage()
        {
            return new CultureInfo(getAslLanguage()).TextInfo.IsRightToLeft;
        }

        /// <summary>
        /// Loads the configuration and the product name into the application; bFull also loads the
        /// system information string table and the translations. Also runs on worker threads.
        /// </summary>
        public void loadApplicationResources(bool bFull)
        {
            System.Collections.IDictionary properties = System.Windows.Application.Current.Properties;
            try
            {
                properties["ConfigHelper"] = new GARRIRAConfigReader.ConfigHelper(true);
            }
            catch (Exception)
            {
            }
            properties["HPSF_AppName"] = getResourceTranslation("COMMON_AppName");
            // The main window sets the scale when it loads; the windows of /R and /L need one before.
            if (properties["ScaleFactor"] == null)
            {
                properties["ScaleFactor"] = 1.0;
            }
            if (bFull)
            {
                XmlDocument items = ActiveSupportLibrary.loadXml(getSystemInfoItemsPath());
                if (items != null)
                {
                    properties["SystemInfoItems"] = items;
                }
                setTranslationFiles();
            }
        }

        /// <summary>
        /// Gives the translation file to the application's GARRIRA_Trans provider, on the user interface thread.
        /// </summary>
        public void setTranslationFiles()
        {
            XmlDocument doc = getTranslationDocument();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                ((System.Windows.Data.XmlDataProvider)System.Windows.Application.Current.Resources["GARRIRA_Trans"]).Document = doc;
            }));
        }

        /// <summary>
        /// Translated text of a key.
        /// </summary>
        public string getResourceTranslation(string sKey)
        {
            XmlNode node = getTranslationNode(sKey);
            return node == null ? sKey : node.InnerText;
        }

        /// <summary>
        /// Translated text of a key from the XML translation file, markup kept.
        /// </summary>
        public string getResourceTranslationXML(string sKey)
        {
            XmlNode node = getTranslationNode(sKey);
            return node == null ? sKey : node.InnerXml;
        }

        /// <summary>
        /// Translated name of a support category.
        /// </summary>
        public string getTranslatedCategory(SupportCategories category)
        {
            XmlNode node = getTranslationNode("CAT_" + category);
            return node == null ? category.ToString() : node.InnerText;
        }

        /// <summary>
        /// Translated name of a top support category.
        /// </summary>
        public string getTranslatedTopCategory(SupportTopCategories category)
        {
            XmlNode node = getTranslationNode("TOPCAT_" + category);
            return node == null ? category.ToString() : node.InnerText;
        }

        /// <summary>
        /// Date as text in the user's date format.
        /// </summary>
        public string getLocalizedDate(DateTime date)
        {
            return date.ToShortDateString();
        }

        /// <summary>
        /// Text without the characters that XML does not allow.
        /// </summary>
        public string StripIllegalXMLChars(string sText)
        {
            StringBuilder sb = new StringBuilder(sText.Length);
            for (int i = 0; i < sText.Length; i++)
            {
                if (XmlConvert.IsXmlChar(sText[i]))
                {
                    sb.Append(sText[i]);
                }
                else if (i + 1 < sText.Length && XmlConvert.IsXmlSurrogatePair(sText[i + 1], sText[i]))
                {
                    sb.Append(sText[i]).Append(sText[i + 1]);
                    i++;
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Countries

        /// <summary>
        /// Two-letter code of the user's country.
        /// </summary>
        public string getUserLocation()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        /// <summary>
        /// Country stored for the assistant.
        /// </summary>
        public string getHPSFCountry()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "Country", "");
        }

        /// <summary>
        /// Country of the registration.
        /// </summary>
        public string getGARRIRACountry()
        {
            GalroMex.Classes.RegistrationInfo regInfo = System.Windows.Application.Current.Properties["RegistrationInfo"] as GalroMex.Classes.RegistrationInfo;
            if (regInfo != null && !string.IsNullOrEmpty(regInfo.CountryISO))
            {
                return regInfo.CountryISO;
            }
            return getHPSFCountry();
        }

        /// <summary>
        /// Supported countries: one node per country, named by its code, holding its display name.
        /// </summary>
        public XmlNodeList getHPSupportedISOs()
        {
            XmlNode countries = getTranslationNode("COUNTRIES");
            return countries == null ? new XmlDocument().ChildNodes : countries.ChildNodes;
        }

        /// <summary>
        /// Country code that the support request service expects for a country code.
        /// </summary>
        public string getSRDashCountry(string sCountryIso)
        {
            return sCountryIso == null ? "" : sCountryIso.ToUpperInvariant();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Automatic install of the fixes: "0" never, "1" choose, "2" automatic, "3" automatic and recommended.
        /// </summary>
        public string sfAutoInstall
        {
            get { return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "sfAutoInstall", ""); }
        }

        /// <summary>
        /// Frequency of the health analysis: "Daily", "Never" or one of SchedFrequencyOptions.
        /// </summary>
        public string hcFrequency
        {
            get { return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcFrequency", "Daily"); }
        }

        /// <summary>
        /// Time of the health analysis, as the position in the list of time ranges.
        /// </summary>
        public string hcRunTime
        {
            get { return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcRunTime", "0"); }
        }

        /// <summary>
        /// True when the user agreed to send data.
        /// </summary>
        public bool hcSendData
        {
            get { return getSendData(true) == "Yes"; }
        }

        /// <summary>
        /// Tune-up tasks chosen by the user, names separated by commas.
        /// </summary>
        public string TuneupSettingTasks
        {
            get { return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.TuneUpKey, "Optin", ""); }
            set { ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.TuneUpKey, "Optin", value); }
        }

        /// <summary>
        /// "Yes" once the user saved the tune-up settings.
        /// </summary>
        public string TuneupSettingModified
        {
            get { return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneupModified", ""); }
            set { ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "TuneupModified", value); }
        }

        /// <summary>
        /// True when the assistant has its icon on the desktop.
        /// </summary>
        public bool GenSettingDesktop
        {
            get { return File.Exists(getDesktopShortcut()); }
            set
            {
                string sLink = getDesktopShortcut();
                if (value && !File.Exists(sLink))
                {
                    // The Windows Script Host's shell writes .lnk files.
                    object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    object link = shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { sLink });
                    link.GetType().InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { Assembly.GetEntryAssembly().Location });
                    link.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
                }
                else if (!value && File.Exists(sLink))
                {
                    File.Delete(sLink);
                }
            }
        }

        /// <summary>
        /// The assistant's shortcut on the user's desktop.
        /// </summary>
        private string getDesktopShortcut()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\" + getResourceTranslation("COMMON_AppName") + ".lnk";
        }

        /// <summary>
        /// Values stored for the every-week choices of the analysis frequency, Sunday first.
        /// </summary>
        public string[] SchedFrequencyOptions()
        {
            return new string[] { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        }

        /// <summary>
        /// Stored answer to sending data, empty when the user never answered.
        /// </summary>
        public string getSendData(bool bOption)
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "hcSendData", "");
        }

        /// <summary>
        /// True when the assistant's flag was reset, so the send-data question is asked again.
        /// </summary>
        public bool isHPSFFlagReset()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "FlagReset", "") == "1";
        }

        /// <summary>
        /// Tune-up frequency: "0" never, "1" monthly, "2" every N days, "3" every N weeks.
        /// </summary>
        public string getTuneUpFrequency()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpFrequency", "0");
        }

        /// <summary>
        /// Day of the tune-up, "1" to "28".
        /// </summary>
        public string getTuneUpDay()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpDay", "1");
        }

        /// <summary>
        /// Time of the tune-up, as the position in the list of time ranges.
        /// </summary>
        public string getTuneUpTime()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TuneUpTime", "0");
        }

        /// <summary>
        /// True when the user agreed to the warranty check.
        /// </summary>
        public bool isWarrantyOptinSet()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "WarrantyOptin", "") == "Yes";
        }

        /// <summary>
        /// Stores the user's answer to the warranty check.
        /// </summary>
        public void setWarrantyOptin(bool bOptin)
        {
            ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "WarrantyOptin", bOptin ? "Yes" : "No");
        }

        /// <summary>
        /// Stores the user's answer to sending data for remote assistance.
        /// </summary>
        public void setGetAssistOptin(bool bOptin)
        {
            ActiveSupportLibrary.writeSetting(ActiveSupportLibrary.SettingsKey, "GetAssistOptin", bOptin ? "Yes" : "No");
        }

        /// <summary>
        /// True in test mode.
        /// </summary>
        public bool isTestMode()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "TestMode", "") == "1";
        }

        /// <summary>
        /// True when remote chat uses the test service.
        /// </summary>
        public bool isRaChatTestMode()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "RAChatTestMode", "") == "1";
        }

        /// <summary>
        /// True when remote phone assistance uses the test service.
        /// </summary>
        public bool isRaPhoneTestMode()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "RAPhoneTestMode", "") == "1";
        }

        /// <summary>
        /// Address of the test chat service; by default the support-request stand-in on this machine.
        /// </summary>
        public string getRaChatTestServer()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "RAChatTestServer", "http://localhost:8731/RemoteAssist/TextTest/ClientServices.asmx");
        }

        /// <summary>
        /// Address of the test phone service; by default the support-request stand-in on this machine.
        /// </summary>
        public string getRaPhoneTestServer()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "RAPhoneTestServer", "http://localhost:8731/RemoteAssist/VoiceTest/ClientServices.asmx");
        }

        /// <summary>
        /// Host that the SoftPaqs are downloaded from.
        /// </summary>
        public string getSPFtp()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.SettingsKey, "SPFtp", "ftp.vendor.example");
        }

        #endregion

        #region Analysis and issues

        /// <summary>
        /// Time of the last health analysis.
        /// </summary>
        public DateTime getLastRunVal()
        {
            return new ActiveSupportLibrary().getHCScanDate();
        }

        /// <summary>
        /// Date of the last health analysis as text.
        /// </summary>
        public string getLastScan()
        {
            DateTime lastRun = getLastRunVal();
            return lastRun == DateTime.MinValue ? "" : getLocalizedDate(lastRun);
        }

        /// <summary>
        /// Step reached by the running health analysis.
        /// </summary>
        public string getScanStatus()
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.ProgressKey, "ScanStatus", "0");
        }

        /// <summary>
        /// Updates the pending issues after a run.
        /// </summary>
        public void UpdatePendingIssues(TaskType type)
        {
            // An issue no longer detected loses its marks; a pending one also once the computer restarted
            DateTime lastBoot = DateTime.Now.AddMilliseconds(-(uint)Environment.TickCount);
            foreach (string sKey in new string[] { ActiveSupportLibrary.PendingIssuesKey, ActiveSupportLibrary.FailedIssuesKey })
            {
                foreach (KeyValuePair<string, string> issue in ActiveSupportLibrary.readSettings(sKey))
                {
                    DateTime marked;
                    if (!isIssueDetected(issue.Key) || (sKey == ActiveSupportLibrary.PendingIssuesKey
                        && (!DateTime.TryParse(issue.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out marked) || marked < lastBoot)))
                    {
                        ActiveSupportLibrary.deleteSetting(sKey, issue.Key);
                    }
                }
            }
        }

        /// <summary>
        /// True when the last scan detected the issue.
        /// </summary>
        public bool isIssueDetected(string sGuid)
        {
            try
            {
                XmlDocument results = ActiveSupportLibrary.loadXml(getAssetAgentPath() + "issueresult2.xml");
                XmlElement issue = results == null ? null : (XmlElement)results.DocumentElement.SelectSingleNode("ISSUE[@GUID='" + sGuid + "']");
                return issue != null && issue.GetAttribute("DETECTED") == "1";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when a fix of the issue failed.
        /// </summary>
        public bool isFailedIssue(string sGuid)
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.FailedIssuesKey, sGuid, "") != "";
        }

        /// <summary>
        /// True when the issue waits for a restart or a later run.
        /// </summary>
        public bool isPendingIssue(string sGuid)
        {
            return ActiveSupportLibrary.readSetting(ActiveSupportLibrary.PendingIssuesKey, sGuid, "") != "";
        }

        /// <summary>
        /// True when the user ignores or postponed the issue.
        /// </summary>
        public bool isIgnoredIssue(string sGuid)
        {
            DateTime until;
            return DateTime.TryParse(ActiveSupportLibrary.readSetting(ActiveSupportLibrary.IgnoredIssuesKey, sGuid, ""), new CultureInfo("en-US"), DateTimeStyles.None, out until)
                && until >= DateTime.Today;
        }

        /// <summary>
        /// Ignores the issue until the date (M/D/YYYY).
        /// </summary>
        public void saveIgnoredIssue(string sGuid, string sDate)
        {
            new ActiveSupportLibrary().saveIgnoredIssue(sGuid, sDate);
        }

        #endregion

        #region System

        /// <summary>
        /// Version of the assistant.
        /// </summary>
        public string getAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Version of the operating system.
        /// </summary>
        public string getOSVersionString()
        {
            return Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// True on a 64 bit operating system.
        /// </summary>
        public bool is64BitSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// True when the current user is an administrator.
        /// </summary>
        public bool IsAccountAdmin()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// True when the computer is not a portable one (so it has no battery).
        /// </summary>
        public bool isDesktopProduct()
        {
            // SMBIOS chassis types of portable computers
            int[] portable = new int[] { 8, 9, 10, 11, 14, 30, 31, 32 };
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure"))
            {
                foreach (ManagementObject enclosure in searcher.Get())
                {
                    foreach (ushort type in (ushort[])enclosure["ChassisTypes"])
                    {
                        if (Array.IndexOf(portable, (int)type) >= 0)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Product line (family) of the computer from the system inventory; empty when it is unknown.
        /// </summary>
        public string getProductLine()
        {
            return new ActiveSupportLibrary().getSystemInformation().PsgProductFamily;
        }

        /// <summary>
        /// Warranty start date that CASLExec read from the firmware, as text; empty when there is none.
        /// </summary>
        public string getWarrantyStartDate()
        {
            string sFile = HP.ActiveSupportLibrary.Warranty.HPWarranty.WarrantyDateFile;
            if (!File.Exists(sFile))
            {
                return "";
            }
            string sDate = File.ReadAllText(sFile).Trim();
            DateTime date;
            if (DateTime.TryParseExact(sDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return getLocalizedDate(date);
            }
            return sDate;
        }

        /// <summary>
        /// State of the hard drive protection accelerometer: its driver's service is running (On), installed
        /// and not running (Off), or absent.
        /// </summary>
        public AcceloStatus AccelerometerStatus()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT State FROM Win32_SystemDriver WHERE Name = 'Accelerometer'"))
                {
                    foreach (ManagementObject driver in searcher.Get())
                    {
                        return "Running".Equals(driver["State"]) ? AcceloStatus.On : AcceloStatus.Off;
                    }
                }
            }
            catch (Exception)
            {
            }
            return AcceloStatus.NotInstalled;
        }

        private const string ASLServiceName = "HPSupportFramework";
        private const string InternetProbe = "http://www.msftconnecttest.com/connecttest.txt";

        /// <summary>
        /// True when the support library's service runs.
        /// </summary>
        public bool isServiceStarted()
        {
            try
            {
                using (System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController(ASLServiceName))
                {
                    return service.Status == System.ServiceProcess.ServiceControllerStatus.Running;
                }
            }
            catch (InvalidOperationException)
            {
                // the service is not installed
                return false;
            }
        }

        /// <summary>
        /// Starts the support library's service and waits until it runs; without the service there is nothing to start.
        /// </summary>
        public void startASLService()
        {
            try
            {
                using (System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController(ASLServiceName))
                {
                    if (service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        service.Start();
                    }
                    service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (System.ServiceProcess.TimeoutException)
            {
            }
        }

        /// <summary>
        /// True when the computer can reach the internet.
        /// </summary>
        public bool isInternetConnected()
        {
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }
            try
            {
                System.Net.WebRequest probe = System.Net.WebRequest.Create(InternetProbe);
                probe.Timeout = 5000;
                using (probe.GetResponse())
                {
                    return true;
                }
            }
            catch (System.Net.WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the update tool (HPU) is installed.
        /// </summary>
        public bool isHPUInstalled()
        {
            return ActiveSupportLibrary.getHPUPath() != "";
        }

        #endregion

        #region Launching

        /// <summary>
        /// Runs a resource's program and tells how it ended.
        /// </summary>
        public HPSFSession.ResourceResultEnum launchResource(string sPath, string sArguments)
        {
            try
            {
                System.Diagnostics.Process.Start(sPath.Trim('"'), sArguments);
                return HPSFSession.ResourceResultEnum.Success;
            }
            catch (Exception)
            {
                return HPSFSession.ResourceResultEnum.LaunchFailed;
            }
        }

        /// <summary>
        /// True when the solution brings its own user interface.
        /// </summary>
        public bool isSolutionWithCustomUI(string sSolution)
        {
            // The issue's text file marks a solution with its own user interface: <LOCALIZATION CustomUI="1">
            XmlDocument doc = ActiveSupportLibrary.loadXml(getAppPath() + @"guid\" + sSolution + ".xml");
            return doc != null && doc.DocumentElement.GetAttribute("CustomUI") == "1";
        }

        /// <summary>
        /// Runs a solution that brings its own user interface.
        /// </summary>
        public void launchCustomSolution(string sSolution, string sMode, bool bWait)
        {
            new ActiveSupportLibrary().runHealthCheckSolution(sSolution, sMode, bWait);
        }

        /// <summary>
        /// Opens the customer feedback survey.
        /// </summary>
        public void loadHPCustomerFeedback(CustomerFeedbackType type, CustomerFeedbackLaunchPoint launchPoint, string sArguments)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/go/feedback?type=" + type + "&launchpoint=" + launchPoint + "&lang=" + getAslLanguage() + sArguments);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the information collected about the sessions: the folder of their saved records.
        /// </summary>
        public void loadSessionDisplay()
        {
            Directory.CreateDirectory(HPSFSession.SessionsPath);
            System.Diagnostics.Process.Start(HPSFSession.SessionsPath);
        }

        #endregion
    }
}
