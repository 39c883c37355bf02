/*
 * Loads two XML files from disk each time the panel is built, rather than reading a shared
 * document. The file at csSettings.getSystemInfoItemsPath() goes to the string-table and master
 * providers, and SystemInfoSI.xml under the app path goes to the Win32_POTSModem provider. Both
 * loads sit in one try with an empty catch. If the first file fails to load, the second is never
 * read. Any providers bound before the failure keep their document.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using System.Xml;
using System.Xml.XPath;    

using System.Windows.Data;
using System.Diagnostics;     
using System.Management;          

using HP.ActiveSupportLibrary;

using GalroMex.Classes;
using GalroMex.Classes.SystemInfo;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIModem.xaml
    /// </summary>
    public partial class SIModem : DockPanel
    {
        public SIModem()
        {            
            // Runs first so that the providers loadDictionary looks up with FindResource exist.
            InitializeComponent();

            this.loadDictionary();
        }
        
        #region Core Methods

        public void loadDictionary()
        {
            try
            {

                csSettings SFSettings = new csSettings();
                // A new XmlDocument is read from disk on every construction, so changes to the
                // file show up the next time the panel is built.
                XmlDocument doc = new XmlDocument();
                doc.Load(SFSettings.getSystemInfoItemsPath());
                XmlDataProvider dpStringTable = this.FindResource("Page_SIModem") as XmlDataProvider;
                XmlDataProvider dpMaster = this.FindResource("Page_SIMaster") as XmlDataProvider;
                dpStringTable.Document = doc;
                dpMaster.Document = doc;

                
                XmlDocument docSystemInfo = new XmlDocument();
                // The file name is appended directly, so getSystemInfoAppPath must return a path
                // ending in a directory separator.
                docSystemInfo.Load(SFSettings.getSystemInfoAppPath() + "SystemInfoSI.xml");
                XmlDataProvider dpPOTSmodem = this.FindResource("Win32_POTSModem") as XmlDataProvider;
                dpPOTSmodem.Document = docSystemInfo;
            }
            catch { }
        }

        #endregion

        #region Events

        public void getModem(object sender, RoutedEventArgs e)
        {
            // control.exe receives the telephony applet file name as its argument and opens that
            // Control Panel item.
            System.Diagnostics.Process.Start("control.exe", "telephon.cpl");
        }

        public void doPrint(Object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();
            printDlg.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;
            printDlg.UserPageRangeEnabled = true;
            printDlg.ShowDialog();
        }

        #endregion
    }
}
