/*
 * Builds a tab control with one tab per requested support category, each holding a scrollable
 * system-information page. On load it takes a shared results data set from
 * Application.Current.Properties["ds"], creating, loading and caching it when absent. Only then
 * does it build the tabs, because each tab's header style depends on whether that data set has a
 * result row for the category. Tab heights follow the main window's height, with a smaller
 * fraction in the remote-assistance mode chosen at construction. Hiding the control clears the
 * shared "SystemInfoSI" entry that DriverItems reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using System.Xml.XPath;
using System.Management;
using GalroMex.Pages.SystemInfo;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Classes.SystemInfo;

namespace GalroMex.Controls
{
    /// <summary>
    /// Interaction logic for ucTroubleshoot.xaml
    /// </summary>
    public partial class ucTroubleshoot : UserControl
    {
        /// <summary>
        /// Used here only to turn each category into its translated tab title.
        /// </summary>
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// The array order is the tab order, and index 0 of the resulting tabs is selected after
        /// building.
        /// </summary>
        SupportCategories[] selectedCategory;
        /// <summary>
        /// Picks the 0.45 height scale instead of 0.62, and different minimum heights in
        /// loadCategories and sv_SizeChanged.
        /// </summary>
        internal bool bIsRemAsst = false;
        /// <summary>
        /// Assigned in UserControl_Loaded before any tab is built; loadCategories reads
        /// ds.AC_Results for every tab.
        /// </summary>
        GalroMex.Data.dsActiveCheckRes ds;
        double dHeightFactor;
        
        /// <summary>
        /// Only stores the arguments; the tabs are built later, in the Loaded handler.
        /// </summary>
        public ucTroubleshoot(SupportCategories[] sc, bool isRemotAsst)
        {
            bIsRemAsst = isRemotAsst;
            selectedCategory = sc;
            InitializeComponent();
        }

        /// <summary>
        /// After the entry is set to null, the next reader finds no document; DriverItems, for
        /// example, then ends with an empty list.
        /// </summary>
        private void ucTroubleshoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //clear system info if hidden
            if (!this.IsVisible)
            {
                System.Windows.Application.Current.Properties["SystemInfoSI"] = null;
            }
        }

        /// <summary>
        /// An exception while building one category stops the loop, so the later categories get no
        /// tab and SelectedIndex is not set. The message is shown in a message box instead of
        /// propagating.
        /// </summary>
        void loadResources()
        {
            try
            {
                for (int i = 0; i < selectedCategory.Length; i++)
                {
                    loadCategories(selectedCategory[i]);
                }

                tabTrouble.SelectedIndex = 0;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Builds one tab with three parts: a ScrollViewer capped to a share of the main window's
        /// height, a header label styled by whether results exist for the category, and the
        /// category's page as content. The tab is added even when the switch has no case for the
        /// category, and it then shows an empty ScrollViewer.
        /// </summary>
        void loadCategories(SupportCategories sc)
        {
            TabItem ti = new TabItem();
            ScrollViewer sv = new ScrollViewer();
            sv.SetResourceReference(StyleProperty, "hpScrollViewer");
            // The handler recomputes the cap whenever this viewer's size changes, using different
            // floors from the ones set below.
            sv.SizeChanged += new SizeChangedEventHandler(sv_SizeChanged);
            double dScale = 0.62;
            if (bIsRemAsst) { dScale = 0.45; }
            // Example: with a 700-pixel main window, normal mode gives 700 × 0.62 = 434, which is
            // below 470, so 430 is used. Remote mode gives 700 × 0.45 = 315, so 330 is used. A
            // 1000-pixel window gives 620 in normal mode, and 450 in remote mode, which is under
            // 470 and so becomes 330.
            double dMaxHeight = Application.Current.MainWindow.ActualHeight * dScale;
            if (bIsRemAsst)
            {
                if (dMaxHeight < 470)
                {
                    dMaxHeight = 330;
                }
            }
            else
            {
                if (dMaxHeight < 470)
                {
                    dMaxHeight = 430;
                }
            }
            sv.MaxHeight = dMaxHeight;

            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.Background = Brushes.Transparent;
            Label TitleLbl = new Label();
            ti.SetResourceReference(StyleProperty, "tabGARRIRA");
            // The red header style marks a category that has at least one row in the results
            // table.
            if (showActionsBorder(ds.AC_Results, sc))
            {
                TitleLbl.SetResourceReference(StyleProperty, "bodyLabelRed");
            }
            else
            {
                TitleLbl.SetResourceReference(StyleProperty, "bodyLabel");
            }

            switch (sc)
            {
                case SupportCategories.GenSpecifications:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.GenSpecifications);
                    sv.Content = new GalroMex.Pages.SystemInfo.GenSpecifications();
                    break;
                case SupportCategories.SystemErrors:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.SystemErrors);
                    SystemErrors se = new SystemErrors();
                    sv.Content = se;
                    // When the page reports no sub-items, the tab is collapsed but still added, so
                    // it keeps its place in the tab's item list.
                    if (!se.hasSubItems)
                    {
                        ti.Visibility = Visibility.Collapsed;
                    }
                    break;
                case SupportCategories.Performance:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Performance);
                    sv.Content = new GalroMex.Pages.SystemInfo.Performance();
                    break;
                case SupportCategories.Software:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Software);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIInstalledPrograms();
                    break;
                case SupportCategories.Graphic:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Graphic);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIDisplay();
                    break;
                case SupportCategories.Audio:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Audio);
                    sv.Content = new GalroMex.Pages.SystemInfo.Audio();
                    break; 
                case SupportCategories.HardDiskDrive:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.HardDiskDrive);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIHardDrives();
                    break;
                case SupportCategories.HardwareOpticalDrives:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.HardwareOpticalDrives);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIOpticalDrives();
                    break;
                case SupportCategories.FlashMediaReader:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.FlashMediaReader);
                    sv.Content = new GalroMex.Pages.SystemInfo.FlashMedia();
                    break;
                case SupportCategories.BackupRecovery:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.BackupRecovery);
                    sv.Content = new GalroMex.Pages.SystemInfo.BackupRecovery();
                    break;
                case SupportCategories.Networking:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Networking);
                    sv.Content = new GalroMex.Pages.SystemInfo.SINetworking();
                    break;
                case SupportCategories.Accessories:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Accessories);
                    Accessories ax = new Accessories();
                    sv.Content = ax;
                    if (!ax.hasSubItems)
                    {
                        ti.Visibility = Visibility.Collapsed;
                    }
                    break;
                case SupportCategories.Keyboard:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Keyboard);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIKeyboard();
                    break;
                case SupportCategories.Printing:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Printing);
                    sv.Content = new GalroMex.Pages.SystemInfo.SIPrinters();
                    break;
                case SupportCategories.Power:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Power);
                    sv.Content = new GalroMex.Pages.SystemInfo.Power();
                    break;
                case SupportCategories.Thermal:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.Thermal);
                    Thermal tx = new Thermal();
                    sv.Content = tx;
                    if (!tx.hasSubItems)
                    {
                        ti.Visibility = Visibility.Collapsed;
                    }
                    break;
                case SupportCategories.eMechanical:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.eMechanical);
                    Mechanical mx = new Mechanical();
                    sv.Content = mx;
                    if (!mx.hasSubItems)
                    {
                        ti.Visibility = Visibility.Collapsed;
                    }
                    break;
                case SupportCategories.eNonTechRegWarrantyServices:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.eNonTechRegWarrantyServices);
                    sv.Content = new GalroMex.Pages.SystemInfo.NonTechnical();
                    break;
                // This category stacks four pages in one panel instead of showing a single page.
                case SupportCategories.MyComputer:
                    TitleLbl.Content = SFSettings.getTranslatedCategory(SupportCategories.MyComputer);
                    StackPanel spMyComputer = new StackPanel();
                    spMyComputer.Children.Add(new SIBios());
                    spMyComputer.Children.Add(new SIProcessors());
                    spMyComputer.Children.Add(new SIHotfixes());
                    spMyComputer.Children.Add(new SIModem());
                    sv.Content = spMyComputer;
                    break;

            }
            
            ti.Content = sv;
            ti.Header = TitleLbl;
            tabTrouble.Items.Add(ti);
        }

        /// <summary>
        /// Recomputes the cap from the current main-window height. Normal mode is floored at 470
        /// here, while remote mode has no floor. Example: a 700-pixel window gives 434, raised to
        /// 470, in normal mode and 315, unchanged, in remote mode. So the first size change can
        /// replace the 430 or 330 set in loadCategories.
        /// </summary>
        private void sv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScrollViewer theSV = (ScrollViewer)sender;
            double dScale = 0.62;
            if (bIsRemAsst) 
            { 
                dScale = 0.45;
            }

            double dMaxHeight = Application.Current.MainWindow.ActualHeight * dScale;
            if (!bIsRemAsst)
            {
                if (dMaxHeight < 470)
                {
                    dMaxHeight = 470;
                }
            }
            theSV.MaxHeight = dMaxHeight;
        }

        /// <summary>
        /// Returns true as soon as any row's Category text equals the enum name of sc, and false
        /// for an empty table. Only the names listed in the switch are compared, so a category
        /// without a case, such as MyComputer, is never flagged.
        /// </summary>
        private bool showActionsBorder(GalroMex.Data.dsActiveCheckRes.AC_ResultsDataTable dt, SupportCategories sc)
        {
            foreach (DataRow dr in dt)
            {

                // The cast requires Category to hold a string; a DBNull value throws, and
                // loadResources catches and shows that exception.
                switch ((string)dr["Category"])
                {
                    case "Accessories":
                        if (sc.ToString()=="Accessories")
                        {
                            return true;
                        }
                        break;
                    case "Audio":
                        if (sc.ToString()=="Audio")
                        {
                            return true;
                        }
                        break;
                    case "BackupRecovery":
                        if (sc.ToString()=="BackupRecovery")
                        {
                            return true;
                        }
                        break;
                    case "Networking":
                        if (sc.ToString()=="Networking")
                        {
                            return true;
                        }
                        break;
                    case "FlashMediaReader":
                        if (sc.ToString()=="FlashMediaReader")
                        {
                            return true;
                        }
                        break;
                    case "Graphic":
                        if (sc.ToString()=="Graphic")
                        {
                            return true;
                        }
                        break;
                    case "HardDiskDrive":
                        if (sc.ToString()=="HardDiskDrive")
                        {
                            return true;
                        }
                        break;
                    case "Keyboard":
                        if (sc.ToString() == "Keyboard")
                        {
                            return true;
                        }
                        break;
                    case "eMechanical":
                        if (sc.ToString()=="eMechanical")
                        {
                            return true;
                        }
                        break;
                    case "eNonTechRegWarrantyServices":
                        if (sc.ToString()=="eNonTechRegWarrantyServices")
                        {
                            return true;
                        }
                        break;
                    case "HardwareOpticalDrives":
                        if (sc.ToString()=="HardwareOpticalDrives")
                        {
                            return true;
                        }
                        break;
                    case "Performance":
                        if (sc.ToString()=="Performance")
                        {
                            return true;
                        }
                        break;
                    case "Power":
                        if (sc.ToString()=="Power")
                        {
                            return true;
                        }
                        break;
                    case "Printing":
                        if (sc.ToString()=="Printing")
                        {
                            return true;
                        }
                        break;
                    case "Software":
                        if (sc.ToString()=="Software")
                        {
                            return true;
                        }
                        break;
                    case "GenSpecifications":
                        if (sc.ToString()=="GenSpecifications")
                        {
                            return true;
                        }
                        break;
                    case "SystemErrors":
                        if (sc.ToString()=="SystemErrors")
                        {
                            return true;
                        }
                        break;
                    case "Thermal":
                        if (sc.ToString()=="Thermal")
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                    
                }
            }
            return false;
        }

        /// <summary>
        /// Reuses the cached data set if one is already stored. Otherwise it calls loadAcData with
        /// an empty string and false, then caches the result for later loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ds = (GalroMex.Data.dsActiveCheckRes)Application.Current.Properties["ds"];
            if (ds == null)
            {
                ds = new GalroMex.Data.dsActiveCheckRes();
                ds.loadAcData("",false);
                Application.Current.Properties["ds"] = ds;
            }
            
            // Must come after the data set is set up, because loadCategories reads ds for every
            // tab.
            loadResources();
        }
    }
}
