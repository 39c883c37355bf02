/*
 * Shows operating system, BIOS and installed software details. The constructor binds two XML
 * providers to the shared document and assigns three software lists. The Loaded handler reads the
 * OS architecture through WMI, fills the software health and resources panels, and strips some
 * characters from the BIOS date text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary.Issues;
using System.Management;
using System.Diagnostics.Eventing.Reader;
using System.Xml;
using Microsoft.Win32;
using GalroMex.Classes.SystemInfo;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIInstalledPrograms.xaml
    /// </summary>

    public partial class SIInstalledPrograms : DockPanel
    {
        
        public SIInstalledPrograms()
        {
            InitializeComponent();
            loadDictionary();
            // One SoftwareItems instance supplies all three item sources.
            SoftwareItems software = new SoftwareItems();
            itmSoftwarehp.ItemsSource = software.HPSoftwareList;
            itmSoftwarems.ItemsSource = software.MSSoftwareList;
            itmSoftware.ItemsSource = software.SoftwareList;
        }
        /// <summary>
        /// Assigns data to the XML data providers
        /// </summary>
        public void loadDictionary()
        {
            try
            {
                XmlDataProvider xmlProviderOS = this.FindResource("Win32_OperatingSystem") as XmlDataProvider;
                XmlDataProvider xmlProviderBIOS = this.FindResource("Win32_BIOS") as XmlDataProvider;
                XmlDocument xDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];
                // Both providers share the same document; a missing resource key makes
                // FindResource throw, which is caught below.
                xmlProviderOS.Document = xDoc;
                xmlProviderBIOS.Document = xDoc;
            }
            catch
            {
            }
        }

        private void getOSArch()
        {
            // Any exception skips both the dispose and the text update, so the control keeps
            // whatever text it had.
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");

                String arch = "";
                // Only the first result with a non-null OSArchitecture is used; if no result has
                // one, the text becomes an empty string.
                foreach (ManagementObject queryObj in searcher.Get())
				{
                    if (queryObj["OSArchitecture"] != null)
                    {
                        arch = queryObj["OSArchitecture"].ToString();
                        break;
                    }
				}
                searcher.Dispose();
                txtArchitecture.Text = arch;
            }
            catch
            {
            }
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            getOSArch();
			
            //Health Panel
            spHealth.Children.Clear();
            spHealth.Children.Add(new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.Software));
			//Resources Panel
            spResources.Children.Clear();
            spResources.Children.Add(new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.Software));
            // BIOS Date has some funny characters. Clean them up.
            try
            {
                string sBIOSDate = txtBIOSDate.Text;
                // Every '*', '.' and '+' is removed wherever it appears, not only at the ends; a
                // failure leaves the text as it was.
                sBIOSDate = sBIOSDate.Replace("*","").Replace(".","").Replace("+","");
                txtBIOSDate.Text = sBIOSDate;
            }
            catch
            {
            }
        }
    }
}
