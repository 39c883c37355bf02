/*
 * Binds three XML data providers from the panel's resources to one XmlDocument shared through the
 * application properties under "SystemInfoItems", and handles the panel's print, help and launch
 * buttons. The constructor binds the data right after InitializeComponent, because the providers
 * are XAML resources that only exist once the markup has loaded. All three providers receive the
 * same document instance, so each one shows a different part of it only through the XPath set on
 * it in markup. If the lookup or the binding throws, the empty catch leaves any remaining
 * providers unbound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Data;
using System.Diagnostics;

using Microsoft.Win32;
using System.Printing;
using GalroMex.Classes;

namespace GalroMex.Classes.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIHotfixes.xaml
    /// </summary>
    public partial class SIHotfixes : DockPanel
    {
        public SIHotfixes()
        {
            // This must run before loadDictionary, because FindResource there looks up providers
            // declared in this panel's XAML.
            InitializeComponent();

            this.loadDictionary();
        }

        #region Core Methods

        public void loadDictionary()
        {
            try
            {
                // If the property is missing, the cast yields null and the providers are given a
                // null document, which does not throw here.
                XmlDocument xdHF = (XmlDocument)Application.Current.Properties["SystemInfoItems"];
                XmlDataProvider dpHF = this.FindResource("Page_SIHotfixes") as XmlDataProvider;
                XmlDataProvider dpIP = this.FindResource("Page_SIInstalledPrograms") as XmlDataProvider;
                XmlDataProvider dpMaster = this.FindResource("Page_SIMaster") as XmlDataProvider;
                dpHF.Document = xdHF;
                dpIP.Document = xdHF;
                dpMaster.Document = xdHF;
            }
            catch { }
        }

        #endregion

        #region Events

        public void doPrint(Object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
            printDlg.PageRangeSelection = PageRangeSelection.AllPages;
            printDlg.UserPageRangeEnabled = true;
            printDlg.ShowDialog();
        }

        public void getStart(object sender, RoutedEventArgs e)
        {
            // Both help handlers create the COM help pane object and pass it a help URI to
            // display.
            HelpPane.HxHelpPane hp = new HelpPane.HxHelpPaneClass();
            hp.DisplayTask("mshelp://windows/?id=d360ec81-0dd6-480f-a180-746dc6a12f00");
        }

        public void getRunning(object sender, RoutedEventArgs e)
        {
            HelpPane.HxHelpPane hp = new HelpPane.HxHelpPaneClass();
            hp.DisplayTask("mshelp://windows/?id=d360ec81-0dd6-480f-a180-746dc6a12f00");
        }

        public void getInstalled(object sender, RoutedEventArgs e)
        {
            try
            {
                // The empty catch means that if Process.Start fails, for example because the
                // executable cannot be started, the click does nothing.
                System.Diagnostics.Process.Start("control.exe", "/name Microsoft.programsandfeatures");
            }
            catch { }
        }

        public void getFeatures(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("optionalfeatures.exe");
            }
            catch { }
        }

        #endregion
    }
}
