/*
 * Binds this system-information page to the shared XML document in the application properties.
 * Once the page is loaded, it fills the health and resources panels for the flash media reader
 * category.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary.Issues;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for FlashMedia.xaml
    /// </summary>
    public partial class FlashMedia : DockPanel
    {
        public FlashMedia()
        {
            InitializeComponent();
            loadDictionary();
        }
        /// <summary>
        /// Assigns data to the XML data providers
        /// </summary>
        public void loadDictionary()
        {
            // Any failure here is caught and ignored, leaving the page without data; this covers a
            // missing resource key or a resource that is not an XmlDataProvider.
            try
            {
                XmlDocument xDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];
                XmlDataProvider xmlProvider = this.FindResource("Win32_RemDiskDrive") as XmlDataProvider;
                XmlDataProvider xmlProviderPAR = this.FindResource("Win32_RemLogicalDisk") as XmlDataProvider;
                // Both lookups run before either assignment, so a lookup that throws leaves both
                // providers unset.
                xmlProviderPAR.Document = xDoc;
                xmlProvider.Document = xDoc;
            }
            catch
            {
                
            }
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        
        {
                //Health Panel
                spHealth.Children.Clear();
                // Each panel is cleared before the add, so a repeated Loaded event replaces the
                // panel rather than adding a second one.
                spHealth.Children.Add(new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.FlashMediaReader));
                //Resources Panel
                spResources.Children.Clear();
                spResources.Children.Add(new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.FlashMediaReader));
            
        }
    }
}
