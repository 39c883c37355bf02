/*
 * Binds two XML documents, kept in application properties, to this panel's XmlDataProvider
 * resources when it is built, then fills its health and resource areas with controls for the
 * optical drive support category each time it loads.
 */
using System.Resources;
using System.Web.Services.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using Configurator;
using HP.ActiveSupportLibrary;
using GalroMex.Controls;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIOpticalDrives.xaml
    /// </summary>
    public partial class SIOpticalDrives : DockPanel
    {
        public SIOpticalDrives()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since FindResource only finds the resources the
            // XAML creates.
            loadDictionary();
        }

        public void loadDictionary()
        {
            // If a property is missing or not an XmlDocument, or a resource is not found, the
            // exception is swallowed and that provider stays unbound.
            try
            {
                XmlDocument XmlDoc = (XmlDocument)Application.Current.Properties["SystemInfoItems"];
                XmlDataProvider XMLItems = this.FindResource("Page_SIOpticalDrives") as XmlDataProvider;
                XMLItems.Document = XmlDoc;

                XmlDocument XmlCDRom = (XmlDocument)Application.Current.Properties["SystemInfoSI"];
                XmlDataProvider XMLResCDRom = this.FindResource("Win32_CDROMDrive") as XmlDataProvider;
                XMLResCDRom.Document = XmlCDRom; 
            }
            catch
            {
            }
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
             // Clearing first leaves one control per panel even when Loaded fires again.
             spHealth.Children.Clear();
             spHealth.Children.Add(new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.HardwareOpticalDrives));
             spResources.Children.Clear();
             spResources.Children.Add(new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.HardwareOpticalDrives));
        }
    }
}
