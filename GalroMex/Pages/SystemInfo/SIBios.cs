/*
 * Binds two XML documents, kept in application-wide properties, to the panel's XAML data providers
 * when the panel is built, then tidies the shown BIOS release date once the panel loads. The
 * constructor calls loadDictionary, so both documents must already be stored in
 * Application.Current.Properties before the panel is created. The print handler only opens the
 * dialog.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.Windows.Data;
using GalroMex.Controls;
using System.Management;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary;

namespace GalroMex.Pages.SystemInfo
{
	/// <summary>
	/// Description for SIBios.
	/// </summary>
	public partial class SIBios : System.Windows.Controls.DockPanel
	{
		public SIBios()
		{
            InitializeComponent();

            loadDictionary();
		}

        // loadDictionary
        public void loadDictionary()
        {
            // Any failure is swallowed; if the first provider cannot be found or set, the second
            // is never bound, and the panel shows no data.
            try
            {
                // All System Info
                XmlDocument xmlDocument = (XmlDocument)Application.Current.Properties["SystemInfoItems"];

                // FindResource throws if the key is missing, and the as-cast gives null for a
                // resource of another type.
                XmlDataProvider docProvider = this.FindResource("Page_SIBIOS") as XmlDataProvider;
                docProvider.Document = xmlDocument;

                // Win32_BIOS
	            XmlDocument xmlDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];	
	            XmlDataProvider xmlProvBios = this.FindResource("Win32_BIOS") as XmlDataProvider;
	            xmlProvBios.Document = xmlDoc;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes every '*', '.' and '+' from the displayed BIOS release date once the panel has
        /// loaded.
        /// </summary>
        public void loaded(object sender, RoutedEventArgs e)
        {
            string sDate = "";
            try
            {
                sDate = txtRelDate.Text;
                sDate = sDate.Replace("*","").Replace(".","").Replace("+","");
                txtRelDate.Text = sDate;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only shows the print dialog; nothing here prints after it closes.
        /// </summary>
        public void doPrint(object sender, RoutedEventArgs e)
        {
                PrintDialog printDlg = new PrintDialog();
                printDlg.PageRangeSelection = PageRangeSelection.AllPages;
                printDlg.UserPageRangeEnabled = true;
                printDlg.ShowDialog();
        }
	}
}
