/*
 * Fills a system specifications page from two sources. The constructor points each XmlDataProvider
 * resource at the shared inventory document stored in the application properties, fills the memory
 * slot list from it, then queries the video controllers directly. When the panel loads, modems,
 * network interfaces and pointing devices are queried live, the health and resource panels are
 * rebuilt for this page's support category, and the model and release date text is trimmed last.
 * Each live lookup catches its own errors, so one failing source leaves the other fields filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using System.Management;
using System.Net.NetworkInformation;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for GenSpecifications.xaml
    /// </summary>
    public partial class GenSpecifications : DockPanel
    {
        /// <summary>
        /// In this class it only supplies the translated text shown when no wireless interface is
        /// up.
        /// </summary>
        csSettings SFSettings = new csSettings();

        public GenSpecifications()
        {
            // Must run first, because the resource lookups and named controls used by the two
            // calls below exist only once the XAML is loaded.
            InitializeComponent();
            this.loadDictionary();
            this.getAdaptersInfo();
        }

        /// <summary>
        /// Public and can run again, which is why the slot list is cleared before refilling. All
        /// providers share one document, and each provider's own XPath picks its part of it. The
        /// memory provider's XPath is reused to hand the slot builder the memory module nodes. A
        /// missing resource makes its `as` cast yield null, so the assignment that follows throws.
        /// That message is then shown in a box rather than swallowed.
        /// </summary>
        public void loadDictionary()
        {
            try
            {
                lbSlots.Items.Clear(); // empty it now since we're loading it again

                // When no inventory has been stored, the cast passes null through and every
                // provider gets a null document.
                XmlDocument siDocument = (XmlDocument)App.Current.Properties["SystemInfoSI"];
                XmlDataProvider systems = this.FindResource("Win32_ComputerSystemProduct") as XmlDataProvider;                
                XmlDataProvider cpu = this.FindResource("Win32_Processor") as XmlDataProvider;
                XmlDataProvider memory = this.FindResource("Win32_PhysicalMemory") as XmlDataProvider;
                XmlDataProvider board = this.FindResource("Win32_BaseBoard") as XmlDataProvider;
                XmlDataProvider bios = this.FindResource("Win32_BIOS") as XmlDataProvider;
                XmlDataProvider disk1 = this.FindResource("Win32_DiskDrive") as XmlDataProvider;
                XmlDataProvider optical = this.FindResource("Win32_CDROMDrive") as XmlDataProvider;
                XmlDataProvider modem = this.FindResource("Win32_POTSModem") as XmlDataProvider;
                XmlDataProvider keyboard = this.FindResource("Win32_Keyboard") as XmlDataProvider;



                XmlDataProvider computerSystem = this.FindResource("Win32_ComputerSystem") as XmlDataProvider;


                systems.Document = siDocument;
                cpu.Document = siDocument;
                memory.Document = siDocument;
                board.Document = siDocument;
                bios.Document = siDocument;
                disk1.Document = siDocument;
                optical.Document = siDocument;
                modem.Document = siDocument;
                keyboard.Document = siDocument;
                computerSystem.Document = siDocument;
                // Without an inventory the page stays empty, as its bindings do, and shows no error.
                if (siDocument != null)
                    Learn.LimitedSpecifications.addSlots(lbSlots, siDocument.SelectNodes("HPAsset-Lite/Win32_PhysicalMemoryArray"), siDocument.SelectNodes(memory.XPath));
            }
            catch (Exception e1) 
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Edits the text already in the two boxes and is called last in the Loaded handler. Each
        /// step has its own empty catch, so a failure in the model step, such as a null Text, still
        /// lets the date step run.
        /// </summary>
        private void parseValues()
        {
            // parse the model
            string result;
            try
            {
                result = txtProdName.Text;
                if (result.Contains("("))
                {
                    // Cuts from the first opening parenthesis to the end, so "Model 100 (Ab)"
                    // becomes "Model 100 " with the trailing space kept.
                    txtProdName.Text = result.Remove(result.IndexOf("("), (result.Length - result.IndexOf("(")));
                }
            }
            catch { }
            // parse the release date
            string dString = "";
            try
            {
                dString = this.txtRelDate.Text;
                // Removes every asterisk, dot and plus sign, so "12.34+" becomes "1234".
                dString = dString.Replace("*", "").Replace(".", "").Replace("+", "");
                txtRelDate.Text = dString;
            }
            catch { }
        }

        /// <summary>
        /// Reads video controllers live rather than from the inventory. Each field is overwritten
        /// controller by controller, so with several controllers each box shows the last non-null
        /// value found, and the three values may come from different controllers. An error during
        /// the query or loop leaves all three boxes unchanged.
        /// </summary>
        private void getAdaptersInfo()
        {
            try
            {
                using (ManagementObjectSearcher info = new ManagementObjectSearcher("Select * from Win32_VideoController"))
                using (ManagementObjectCollection videos = info.Get())
                {
                    string desc = "";
                    string rate = "";
                    string res = "";
                    foreach (ManagementObject obj in videos)
                    {
                        if (obj["Caption"] != null)
                        {
                            desc = obj["Caption"].ToString();
                        }
                        if (obj["CurrentHorizontalResolution"] != null)
                        {
                            // Produces text such as "1920 x 1080".
                            res = obj["CurrentHorizontalResolution"].ToString() + " x " + obj["CurrentVerticalResolution"].ToString();
                        }
                        if (obj["CurrentRefreshRate"] != null)
                        {
                            rate = obj["CurrentRefreshRate"].ToString();
                            // Any "59" in the text becomes "60", so a reported rate of 59 is shown
                            // as 60.
                            rate = rate.Replace("59", "60");
                        }
                    }
                    txtDescription.Text = desc;
                    txtRefresh.Text = rate;
                    txtResolution.Text = res;
                }

            }
            catch { }
        }

        /// <summary>
        /// Puts each modem description on its own line. It reveals the modem label and box only
        /// when the query returns at least one device; otherwise they keep their XAML visibility.
        /// hasAdapter is set for every device even without a description, so it decides visibility
        /// and the separator, not whether any text exists.
        /// </summary>
        private void loadModemInfo()
        {
            try
            {
                ManagementObjectSearcher info = new ManagementObjectSearcher("Select * from Win32_POTSModem");
                string desc = "";
                bool hasAdapter = false;
                foreach (ManagementObject obj in info.Get())
                {
                    if (obj["Description"] != null)
                    {
                        if (hasAdapter)
                        {
                            desc += "\n";
                        }
                        desc += obj["Description"].ToString();
                    }
                    hasAdapter = true;
                }
                info.Dispose();
                if (hasAdapter)
                {
                    lblModem.Visibility = Visibility.Visible;
                    txtModem.Visibility = Visibility.Visible;
                    txtModem.Text = desc;
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Uses the .NET network interface list, not WMI. Every interface except loopback and
        /// tunnel is listed by description, one per line. A wireless interface that is up supplies
        /// the wireless field, and if several are up the last one's name wins. With none, the box
        /// gets the translated not-connected text but its visibility is left unchanged.
        /// </summary>
        private void addNetworkAdapters()
        {
            try
            {
                string desc = "";
                string wifi = "";
                bool hasAdapter = false;
                bool hasWifi = false;
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel) // we don't want these
                    {
                        if (hasAdapter)
                        {
                            desc += "\n";
                        }
                        desc += nic.Description;
                        hasAdapter = true;
                        if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            hasWifi = true;
                            wifi = nic.Name;
                        }
                    }
                }
                if (hasAdapter)
                {
                    lblAdapter.Visibility = Visibility.Visible;
                    txtAdapter.Visibility = Visibility.Visible;
                    txtAdapter.Text = desc;
                }
                if (hasWifi)
                {
                    lblWireless.Visibility = Visibility.Visible;
                    txtWireless.Visibility = Visibility.Visible;
                    txtWireless.Text = wifi;
                }
                else
                {
                    txtWireless.Text = SFSettings.getResourceTranslation("TS_NotConnected");
                }

            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Only devices with a Name count, so the pointing device label and box appear only when at
        /// least one named device exists.
        /// </summary>
        private void loadMouseInfo()
        {
            try
            {
                string tDesc = "";
                bool hasAdapter = false;
                ManagementObjectSearcher mInfo = new ManagementObjectSearcher("Select * from Win32_PointingDevice");
                foreach (ManagementObject obj in mInfo.Get())
                {
                    if (obj["Name"] != null)
                    {
                        if (hasAdapter)
                        {
                            tDesc += "\n";
                        }
                        tDesc += obj["Name"].ToString();
                        hasAdapter = true;
                    }
                }
                if (hasAdapter)
                {
                    lblMice.Visibility = Visibility.Visible;
                    txtMice.Visibility = Visibility.Visible;
                    txtMice.Text = tDesc;
                }
                mInfo.Dispose();
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// The live device queries run here on load, while the inventory bindings and the video
        /// lookup run in the constructor.
        /// </summary>
        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Get the modem, network adapters and pointing devices
            this.loadModemInfo();
            this.addNetworkAdapters();
            this.loadMouseInfo();
            // load the issues and resources
            spHealth.Children.Clear();
            // Clearing first keeps a repeated Loaded event, which WPF raises again when the panel
            // is shown again, from adding a second copy.
            spHealth.Children.Add(new GalroMex.Controls.ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.GenSpecifications));

            spResources.Children.Clear();
            spResources.Children.Add(new GalroMex.Controls.ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.GenSpecifications));

            // Kept last in the handler; it only edits whatever text the model and release date
            // boxes hold at this point.
            this.parseValues();
        }
    }
}
