/*
 * Shows disk drive details from the shared inventory document, together with the accelerometer
 * state. The constructor points three XmlDataProvider resources at that document and ignores any
 * failure. On load, the health and resource panels are rebuilt for the hard disk category and the
 * accelerometer text is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIHardDrives.xaml
    /// </summary>
    public partial class SIHardDrives : DockPanel
    {
        csSettings SFSettings = new csSettings();

        public SIHardDrives()
        {
            InitializeComponent();

            this.loadDictionary();
        }

        /// <summary>
        /// Errors here are dropped silently, unlike the message box on the specifications page. A
        /// missing resource therefore leaves the providers assigned after it unset.
        /// </summary>
        public void loadDictionary()
        {
            try
            {
                XmlDocument siDocument = (XmlDocument)App.Current.Properties["SystemInfoSI"];
                XmlDataProvider itemsProvider = this.FindResource("Win32_DiskDrive") as XmlDataProvider;
                XmlDataProvider deviceProvider = this.FindResource("HP_DiskDrive") as XmlDataProvider;
                XmlDataProvider logicalProvider = this.FindResource("Win32_LogicalDisk") as XmlDataProvider;

                logicalProvider.Document = siDocument;
                itemsProvider.Document = siDocument;
                deviceProvider.Document = siDocument;
            }
            catch
            {
                // do nothing
            }

        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared before adding so that a repeated Loaded event does not stack second copies.
            spHealth.Children.Clear();
            spHealth.Children.Add(new GalroMex.Controls.ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.HardDiskDrive));

            spResources.Children.Clear();
            spResources.Children.Add(new GalroMex.Controls.ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.HardDiskDrive));

            // check to see if accelerometer status
            
            csSettings.AcceloStatus status = SFSettings.AccelerometerStatus();
            // Maps each of the three known states to a translated message; any other status leaves
            // txtAccelo with its existing text.
            if (status == csSettings.AcceloStatus.On)
            {
                txtAccelo.Text = SFSettings.getResourceTranslation("TS_AccelStatusOn");
            }
            else if (status == csSettings.AcceloStatus.Off)
            {
                txtAccelo.Text = SFSettings.getResourceTranslation("TS_AccelStatusOff");
            }
            else if (status == csSettings.AcceloStatus.NotInstalled)
            {
                txtAccelo.Text = SFSettings.getResourceTranslation("TS_AccelStatusNotIns");
            }
        }

        private void btnHDCheck_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
