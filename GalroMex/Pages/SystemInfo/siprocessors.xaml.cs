/*
 * Binds a processor page to two application documents, one holding page items and one holding the
 * system inventory, each assigned to two XmlDataProvider resources in the constructor. The page
 * also offers printing and a link that starts the performance monitor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIProcessors.xaml
    /// </summary>
    public partial class SIProcessors : DockPanel
    {
        public SIProcessors()
        {
            InitializeComponent();

            this.loadDictionary();
        }

        /// <summary>
        /// Failures are ignored, so a missing resource leaves the providers assigned after it
        /// unset.
        /// </summary>
        public void loadDictionary()
        {
            try
            {
                XmlDocument cacheDocument = (XmlDocument)App.Current.Properties["SystemInfoItems"];
                XmlDataProvider cacheProvider = this.FindResource("Page_SIProcessor") as XmlDataProvider;
                XmlDataProvider cacheMaster = this.FindResource("Page_SIMaster") as XmlDataProvider;
                cacheProvider.Document = cacheDocument;
                cacheMaster.Document = cacheDocument;

                XmlDocument siDocument = (XmlDocument)App.Current.Properties["SystemInfoSI"];
                XmlDataProvider siItems = this.FindResource("Win32_Processor") as XmlDataProvider;
                XmlDataProvider siCache = this.FindResource("Win32_CacheMemory") as XmlDataProvider;
                siItems.Document = siDocument;
                siCache.Document = siDocument;
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Prints the panel as one visual, as rendered on screen, under the job name "System
        /// Information". Nothing prints if the dialog is cancelled, because ShowDialog then returns
        /// false or null.
        /// </summary>
        public void doPrint(object sender, RoutedEventArgs e)
        {
            PrintDialog target = new System.Windows.Controls.PrintDialog();
            target.PageRangeSelection = PageRangeSelection.AllPages;
            target.UserPageRangeEnabled = true;
            if (target.ShowDialog() == true)
            {
                target.PrintVisual(this, "System Information");
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the performance monitor by name; if it cannot be started, the error is
                // ignored.
                Process.Start("perfmon");
            }
            catch { }
        }
    }
}
