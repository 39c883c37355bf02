/*
 * Shows a hardware summary whose data comes from the SystemInfoSI document once it appears in the
 * application properties. On each Loaded, a fresh one-second timer polls on the UI thread, through
 * the dispatcher, until that property is non-null. Polling then stops, seven providers are bound
 * to the document and the memory slot list is filled. The video adapter names are read through WMI
 * and the hidden panels are shown. Unload stops and disposes the timer. The More button launches a
 * configured resource or, failing that, opens the troubleshooting category page.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading;
using Microsoft.Win32;

using System.Xml;
using System.Xml.XPath;
using System.Windows.Data;
using System.Management;

using System.Printing;
using System.Timers;

using Configurator;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using GARRIRAConfigReader;
using GalroMex.Classes;
namespace GalroMex.Pages.Learn
{
    /// <summary>
    /// Interaction logic for LimitedSpecifications.xaml
    /// </summary>
    public partial class LimitedSpecifications : DockPanel
    {
        private ActiveSupportLibrary api = new ActiveSupportLibrary();
        /// <summary>
        /// Signature used to run CheckRunning on the UI thread from the timer's thread.
        /// </summary>
        private delegate void dCheckRun();
        /// <summary>
        /// Created with the page and again each time it loads; it is stopped and disposed either on
        /// unload or once the system info data becomes available.
        /// </summary>
        internal System.Timers.Timer timCheck = new System.Timers.Timer();
        private csSettings SISettings = new csSettings();
        

        public LimitedSpecifications()
        {
            InitializeComponent();
            // The handlers are attached once, in the constructor, so they are not added again each
            // time the page reloads.
            this.SizeChanged += new SizeChangedEventHandler(LimitedSpecifications_SizeChanged);
            this.Unloaded += new RoutedEventHandler(LimitedSpecifications_Unloaded);

            if (SISettings.isBidirectionalLanguage() == true)
                this.btnMore.LayoutTransform = new RotateTransform(180);
        }

        private void LimitedSpecifications_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.timCheck != null)
            {
                this.timCheck.Stop();
                this.timCheck.Dispose();
            }
        }

        private void LimitedSpecifications_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the scroll viewer at 73% of the page height; for example, a page 600 pixels
            // tall gives 438.
            this.scvSpecs.Height = e.NewSize.Height * 0.73;
        }

        #region Events

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception in this lookup chain, such as a missing ConfigHelper or Learn
                // section, goes to the catch. The catch navigates exactly as the no-resource case
                // does.
                ConfigHelper confHelper = ((ConfigHelper)Application.Current.Properties["ConfigHelper"]);
                Configurator.Troubleshoot trbProps = confHelper.getTroubleshootProperties();
                Configurator.Learn lrnProps = confHelper.getLearnProperties();
                string sTag = lrnProps.MoreInfo;
                Configurator.Troubleshoot.Resource trbRes = trbProps.getResource(sTag);
                if (trbRes != null)
                {
                    string sAppPath = trbRes.Path;
                    // An empty path falls back to the Resources folder under the main app path, so
                    // getMainAppPath must end with a separator.
                    if (sAppPath == "")
                        sAppPath = SISettings.getMainAppPath() + "Resources\\";
                    string sAppline = confHelper.getExecutableName(trbRes.Command);
                    // Wraps the full path in double quotes so that a path containing spaces stays
                    // a single token; the arguments are passed separately.
                    sAppline = @"""" + sAppPath + sAppline + @"""";
                    SISettings.launchResource(sAppline, confHelper.getExecutableArguments(trbRes.Command));
                }
                else
                {
                    BelneVel hpa = (BelneVel)Application.Current.MainWindow;
                    hpa.cfMainFrame.Navigate(new Pages.TroubleshootCategory(new SupportCategories[] { SupportCategories.MyComputer }, SupportTopCategories.Applications));
                }
            }
            catch
            {
                BelneVel hpa = (BelneVel)Application.Current.MainWindow;
                hpa.cfMainFrame.Navigate(new Pages.TroubleshootCategory(new SupportCategories[] { SupportCategories.MyComputer }, SupportTopCategories.Applications));
            }
        }
        #endregion


        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timCheck != null)
                {
                    // A timer disposed on an earlier unload cannot start again, so a new one
                    // replaces it.
                    timCheck.Dispose();
                    timCheck = new System.Timers.Timer();
                    // 1000 ms: the page checks once a second for the system info data.
                    timCheck.Interval = 1000;
                    // The handler is attached only to these replacement timers. The timer created
                    // with the page is never started.
                    timCheck.Elapsed += new ElapsedEventHandler(timCheck_Elapsed);
                    timCheck.AutoReset = true;
                    timCheck.Start();
                }
            }
            catch { }
        }

        private void timCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            dCheckRun cRun = new dCheckRun(CheckRunning);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, cRun);
        }

        private void CheckRunning()
        {
            // Only the presence of the property is tested here; loadDictionary reads the document
            // itself. The timer is stopped and disposed first, which ends the polling.
            if (Application.Current.Properties["SystemInfoSI"] != null)
            {
                this.timCheck.Stop();
                this.timCheck.Dispose();

                this.loadDictionary();
                this.getAdaptersInfo();
                // These panels appear only once their data has been bound.
                this.spSlots.Visibility = System.Windows.Visibility.Visible;
                this.spVolumes.Visibility = System.Windows.Visibility.Visible;
                this.lbDrives.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void getAdaptersInfo()
        {
            try
            {
                // Both the searcher and the result collection are disposed by the using blocks,
                // even if the loop throws.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("Select * from Win32_VideoController"))
                using (ManagementObjectCollection videos = searcher.Get())
                {
                    // Captions are joined with "\n" between them but not before the first or after
                    // the last. Adapters with a null Caption are skipped. For example, adapters A
                    // and B give "A\nB". Any WMI error leaves the previous text unchanged.
                    string output = "";
                    bool bAddCRLF = false;
                    foreach (ManagementObject queryObj in videos)
                    {
                        if (queryObj["Caption"] != null)
                        {
                            if (bAddCRLF)
                                output += "\n";
                            output += queryObj["Caption"].ToString();
                            bAddCRLF = true;
                        }
                    }
                    this.txtDescription.Text = output;
                }
            }
            catch { }
        }

        public void loadDictionary()
        {
            try
            {
                // Cleared first because addSlots only appends; without this, a second call would
                // duplicate the slot lines.
                this.lbSlots.Items.Clear();
                // All seven providers share this one document, and their XPath values in markup
                // pick out their sections.
                XmlDocument xdHF = (XmlDocument)Application.Current.Properties["SystemInfoSI"];
                XmlDataProvider dpCS = this.FindResource("Win32_ComputerSystem") as XmlDataProvider;
                XmlDataProvider dpCPU = this.FindResource("Win32_Processor") as XmlDataProvider;
                XmlDataProvider dpPD = this.FindResource("Win32_DiskDrive") as XmlDataProvider;
                XmlDataProvider dpPM = this.FindResource("Win32_PhysicalMemory") as XmlDataProvider;
                XmlDataProvider dpHP = this.FindResource("HP_Configuration") as XmlDataProvider;
                XmlDataProvider dpPMArray = this.FindResource("Win32_PhysicalMemoryArray") as XmlDataProvider;
                XmlDataProvider dpLD = this.FindResource("Win32_LogicalDisk") as XmlDataProvider;

                dpCS.Document = xdHF;
                dpCPU.Document = xdHF;
                dpPD.Document = xdHF;
                dpPM.Document = xdHF;
                dpHP.Document = xdHF;
                dpPMArray.Document = xdHF;
                dpLD.Document = xdHF;
                // Passes the memory-array and module providers, whose XPath values choose the
                // nodes that addSlots counts.
                spSlotsOpen_Loaded(dpPMArray, dpPM);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists the memory slots of the arrays in xdFree and the modules in xdAvail.
        /// </summary>
        private void spSlotsOpen_Loaded(XmlDataProvider xdFree, XmlDataProvider xdAvail)
        {
            // If either provider has no document yet, this throws, and loadDictionary's catch
            // swallows the exception.
            addSlots(this.lbSlots, xdFree.Document.SelectNodes(xdFree.XPath), xdAvail.Document.SelectNodes(xdAvail.XPath));
        }

        /// <summary>
        /// Adds one line for each memory module, its slot and size, then one line for each open slot: the
        /// arrays' slot count less the modules. GenSpecifications lists its slots here too.
        /// </summary>
        internal static void addSlots(ItemsControl lbList, XmlNodeList xnArrays, XmlNodeList xnModules)
        {
            // Example: one array with MemoryDevices 4 and two modules whose Capacity is 4294967296
            // gives two "… - 4096 MB" lines, then two "Open slot" lines. A MemoryDevices value
            // that cannot be parsed adds no slots.
            int iOpen = 0;
            foreach (XmlNode xnArray in xnArrays)
            {
                int iDevices;
                if (int.TryParse(xnArray.SelectSingleNode("MemoryDevices")?.InnerText, out iDevices))
                    iOpen += iDevices;
            }
            foreach (XmlNode xnModule in xnModules)
            {
                ulong uCapacity;
                // When parsing fails, TryParse sets the value to 0, so a module with no readable
                // capacity is listed as 0 MB. A missing DeviceLocator makes the line start with "
                // - ".
                ulong.TryParse(xnModule.SelectSingleNode("Capacity")?.InnerText, out uCapacity);
                lbList.Items.Add(xnModule.SelectSingleNode("DeviceLocator")?.InnerText + " - " + (uCapacity / 1048576) + " MB");
                iOpen--;
            }
            // If there are more modules than counted slots, iOpen ends at zero or below, and no
            // open slots are listed.
            for (; iOpen > 0; iOpen--)
                lbList.Items.Add("Open slot");
        }

    }
}
