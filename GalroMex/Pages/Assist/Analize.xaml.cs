/*
 * Runs a background health analysis while the user picks a support category, a timeframe and a
 * problem description, then hands those choices to the next page. Page_Loaded builds the category
 * list, may show the update consent dialog, and starts the worker. bgScan_DoWork reads the
 * configuration to decide whether and how to scan, and bgScan_RunWorkerCompleted then updates the
 * status label, loads the results into application properties and re-enables navigation. The
 * session object is read from application properties in the constructor, changed by the handlers
 * and written back when the page unloads; btnCancel_Click sets AssistAnalysis to 0, which the
 * completion handler reads to tell a stopped scan from a finished one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using GalroMex.Controls;
using System.ComponentModel;
using System.Xml;
using System.IO;
using GalroMex.Data;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Classes;
using HP.ActiveSupportLibrary;

namespace GalroMex.Pages.Assist
/// <summary>
/// Interaction logic for Analize.xaml
/// </summary>
{
    public partial class Analize : Page
    {
        /// <summary>
        /// Settings helper used for translations, the scan history, the auto-install flag and the
        /// log path.
        /// </summary>
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Session shared across the assist pages; it is always written back to application
        /// properties in Analize_Unloaded.
        /// </summary>
        HPSFSession SFSession;
        /// <summary>
        /// True when the session's contact choice is "Phone", which hides the date and description
        /// fields and skips both their validation and the navigation to Inform.
        /// </summary>
        bool isPhone = false;
        BackgroundWorker bgScan;
        bool bIsScanning = false;
        /// <summary>
        /// Holds exactly one category, built from the selected item's Tag; null until a category is
        /// chosen, and kept across returns to this page so the list can preselect it.
        /// </summary>
        SupportCategories[] supptCategory;

        public Analize()
        {
            InitializeComponent();
            // For right-to-left languages the page is mirrored, and the back and next buttons are
            // turned 180 degrees so they keep pointing the right way.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
                btnNext.LayoutTransform = new RotateTransform(180);
            }
            // The scan animation is kept left-to-right even when the page is mirrored.
            ucScanAmin.FlowDirection = FlowDirection.LeftToRight;
            this.Unloaded += new RoutedEventHandler(Analize_Unloaded);

            // A session must already be stored under "HPSF_Session"; otherwise the cast gives null
            // and the AssistContact read throws.
            SFSession = (HPSFSession)Application.Current.Properties["HPSF_Session"];
            if (SFSession.AssistContact == "Phone")
            {
                isPhone = true;
            }
        }

        private void Analize_Unloaded(object sender, RoutedEventArgs e)
        {
            // Restores the main window buttons that Page_Loaded disabled, and removes this page's
            // back entry from the frame journal.
            BelneVel mainWindow = (BelneVel)Application.Current.MainWindow;
            mainWindow.btnHome.IsEnabled = true;
            mainWindow.btnSettings.IsEnabled = true;
            mainWindow.cfMainFrame.NavigationService.RemoveBackEntry();
            // finally update the session 
            Application.Current.Properties["HPSF_Session"] = SFSession;
        }

        void bgScan_DoWork(object sender, DoWorkEventArgs e)
        {
            // Marks the analysis as started; btnCancel_Click may reset it to 0 while the scan
            // runs.
            SFSession.AssistAnalysis = 1;
            GARRIRAConfigReader.ConfigHelper config = new GARRIRAConfigReader.ConfigHelper(true);
            string scanType = config.getMaintainProperties().AnalysisSection.GAScanType;
            string scanFreq = config.getMaintainProperties().AnalysisSection.GAScanFreq;

            // Empty settings fall back to scan type "2" and a frequency of 5 hours.
            if (string.IsNullOrEmpty(scanType))
                scanType = "2";
            if (string.IsNullOrEmpty(scanFreq))
                scanFreq = "5";
            // Type "0" skips scanning, "1" runs the scan with the extra true argument, and any
            // other value (the default "2") chooses by the auto-install setting.
            if (scanType != "0")
            {
                ActiveSupportLibrary ASL = new ActiveSupportLibrary();
                ASL.getHCScanDate();
                DateTime lastScan = SFSettings.getLastRunVal();
                DateTime scanCutoff = DateTime.Now.AddHours(Convert.ToDouble(scanFreq) * -1);
                if (scanCutoff > lastScan)
                {
                    if (scanType == "1")
                    {
                        ASL.runHealthCheckScan(SFSettings.getAslLanguage(), true);
                    }
                    else
                    {
                        // This is the same condition under which Page_Loaded showed the update
                        // consent dialog before the worker started.
                        if (SFSettings.sfAutoInstall == "" || SFSettings.sfAutoInstall == "0")
                        {
                            // get HPU packages for auto updates AND ask permission if admin
                            if (SFSettings.isHPUInstalled())
                                ASL.getHPUPackages(SFSettings.IsAccountAdmin());
                            ASL.runHealthCheckScan(SFSettings.getAslLanguage());
                        }
                        else
                            ASL.runHealthCheckScan(SFSettings.getAslLanguage(), true);
                    }
                }
            }
            // Pending issues and application resources are updated whether or not a scan ran, and
            // the config is stored for later pages.
            SFSettings.UpdatePendingIssues(csSettings.TaskType.HealthAnalysis);
            Application.Current.Properties["ConfigHelper"] = config;

            SFSettings.loadApplicationResources(false);
        }

        void bgScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Runs on the UI thread because the worker was started from Page_Loaded, so
                // controls can be touched directly.
                if (e.Error != null)
                    MessageBox.Show(e.Error.Message);
                // A scan that threw, or that btnCancel_Click stopped (AssistAnalysis 0), is not
                // flagged as completed and shows the 'stopped' label.
                bool bCompleted = (e.Error == null) && (SFSession.AssistAnalysis != 0);
                if (bCompleted)
                    Application.Current.Properties["AssistScanCompleted"] = "True";
                // stop the thinger - change label to all is well, or to stopped
                bIsScanning = false;
                lblAnalyzing.Content = SFSettings.getResourceTranslation(bCompleted ? "GA_AnalysisComp" : "MAINTAIN_AnalStop");
                this.lblAnalyzing.IsEnabled = false;
                this.lblAnalyzing.SetResourceReference(FrameworkElement.StyleProperty, "sectionLabel");
                this.lblAnalyzing.IsEnabled = true;
                ucScanAmin.Visibility = Visibility.Hidden;

                btnCancel.Visibility = Visibility.Hidden;
                lblSkip.Visibility = Visibility.Hidden;

                // get the data back out of the app data storage
                dsActiveCheckRes ds = new dsActiveCheckRes();
                // Scan results are reloaded and published under "ds" for the pages that follow.
                ds.loadAcData("", false);
                csSettings logSettings = new csSettings();

                Application.Current.Properties["ds"] = ds;
                // load the new data from the customer scan analysis if one has been run
                XmlDocument siXML = new XmlDocument();
                // SystemInfoSI.xml is loaded only if it exists; otherwise "SystemInfoSI" keeps
                // whatever value it already had.
                if (File.Exists(logSettings.getLogPath() + "SystemInfoSI.xml"))
                {
                    siXML.Load(logSettings.getLogPath() + "SystemInfoSI.xml");
                    Application.Current.Properties["SystemInfoSI"] = siXML;
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Done in finally so that Next, Back and the main window buttons come back even
                // when loading the results throws.
                spNext.Visibility = Visibility.Visible;
                btnBack.IsEnabled = true;

                BelneVel mainWindow = (BelneVel)Application.Current.MainWindow;
                mainWindow.btnHome.IsEnabled = true;
                mainWindow.btnSettings.IsEnabled = true;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // go back to interaction page
            this.NavigationService.Navigate(new Contact());
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // no feedback required since no fix was performed
            Application.Current.Properties["PromptFeedback"] = "false";
            // Leaves the assist flow for the main diagnose page.
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // logic to cancel scan in progress - sets value to indicated that no scan was performed
            SFSession.AssistAnalysis = 0;
            // The worker is null if Page_Loaded threw before creating it; CancelAsync needs the
            // WorkerSupportsCancellation flag set in Page_Loaded.
            if (bgScan != null)
            {
                if (bgScan.IsBusy == true)
                    bgScan.CancelAsync();
            }
            // cancel the Active Check scans
            ActiveSupportLibrary asl = new ActiveSupportLibrary();
            // Asks the library to stop package retrieval and the scan, which otherwise keep
            // running inside DoWork.
            asl.stopHPUGetPackages();
            asl.stopHCScan();

            lblAnalyzing.Content = SFSettings.getResourceTranslation("MAINTAIN_AnalStop");
        }       

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            bool bValidated = true;

            // Index 0 is the placeholder item added first in Page_Loaded, so it means no category
            // was chosen.
            if (cbxCategory.SelectedIndex == 0)
            {
                bValidated = false;
                lblCatetory.SetResourceReference(FrameworkElement.StyleProperty, "trigRequiredField");
            }

            // The date range and description are required only when the contact is not by phone,
            // because Page_Loaded hides them for phone contact.
            if (isPhone == false)
            {               
                if (cbxAppear.SelectedIndex == 0)
                {
                    bValidated = false;
                    lblDateRange.SetResourceReference(FrameworkElement.StyleProperty, "trigRequiredField");
                }
                if (string.IsNullOrEmpty(txtDescription.Text))
                {
                    bValidated = false;
                    lblDescription.SetResourceReference(FrameworkElement.StyleProperty, "trigRequiredField");
                }
            }

            // All failed fields are marked with the required style before returning, not only the
            // first one.
            if (bValidated == false)
                return;
            
            // store values for problem description and category and move forward to resolve page                
            RegistrationInfo RegInfo = (RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
            // Reuses registration data from earlier pages if there is any, so only the description
            // and category change.
            if (RegInfo == null)
                RegInfo = new RegistrationInfo();
            RegInfo.ProblemDescription = txtDescription.Text;
            RegInfo.supporCategory = supptCategory[0];
            Application.Current.Properties["RegistrationInfo"] = RegInfo;
            SFSession.AssistCategory = supptCategory[0];
            
            // Load inform page
            if (isPhone == false)
            {
                GalroMex.Pages.Assist.Inform infPage = new GalroMex.Pages.Assist.Inform(supptCategory, true, (Configurator.ServiceProperties)Application.Current.Properties["RAServiceProperties"]);
                NavigationService.Navigate(infPage);
            }
        }

        private void cbxAppear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // set the enum value for timeframe selected in the UI
            if( (cbxAppear != null) && (cbxAppear.SelectedIndex > 0) )
            {
                // Once a value is chosen the label loses the required style set by btnNext_Click.
                this.lblDateRange.IsEnabled = false;
                this.lblDateRange.SetResourceReference(FrameworkElement.StyleProperty, "bodyLabel");
                this.lblDateRange.IsEnabled = true;
                switch (cbxAppear.SelectedIndex)
                {
                    case 1: SFSession.AssistTimeFrame = HPSFSession.AssistTimeFrameEnum.MoreThanSixMonthsAgo; break;
                    case 2: SFSession.AssistTimeFrame = HPSFSession.AssistTimeFrameEnum.PastWeekToSixMonths; break;
                    case 3: SFSession.AssistTimeFrame = HPSFSession.AssistTimeFrameEnum.LastWeek; break;
                }
            }
        }

        private void cbxCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events raised before the combo box is loaded, or with no added item, are ignored.
            if (cbxCategory.IsLoaded && e.AddedItems.Count > 0)
            {
                if ((e != null) && (e.AddedItems[0].ToString() != SFSettings.getResourceTranslation("GA_SelCat")))
                {
                    ComboBoxItem selItem = (ComboBoxItem)cbxCategory.SelectedItem;
                    // The placeholder item has no Tag, so choosing it leaves supptCategory
                    // unchanged.
                    if (selItem.Tag != null)
                    {
                        // The Tag holds the enum name written in Page_Loaded, parsed back without
                        // regard to case.
                        supptCategory = new SupportCategories[] { (SupportCategories)Enum.Parse(typeof(SupportCategories), (string)selItem.Tag, true) };
                        lblCatetory.IsEnabled = false;
                        lblCatetory.SetResourceReference(FrameworkElement.StyleProperty, "bodyLabel");
                        lblCatetory.IsEnabled = true;
                    }
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Phone contact needs only a category, so the date range and description fields
                // are hidden.
                if (isPhone == true)
                {
                    this.spDateRange.Visibility = Visibility.Hidden;
                    this.cbxAppear.Visibility = Visibility.Hidden;
                    this.spDescription.Visibility = Visibility.Hidden;
                    this.txtDescription.Visibility = Visibility.Hidden;
                }
                BelneVel mainWindow = (BelneVel)Application.Current.MainWindow;
                // Navigation is locked while the scan runs; bgScan_RunWorkerCompleted unlocks it
                // in its finally block.
                mainWindow.btnHome.IsEnabled = false;
                mainWindow.btnSettings.IsEnabled = false;
                btnBack.IsEnabled = false;

                //support category list
                cbxCategory.Items.Clear();
                ComboBoxItem defaultCategory = new ComboBoxItem();
                defaultCategory.Content= SFSettings.getResourceTranslation("GA_SelCat");
                defaultCategory.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                defaultCategory.IsSelected = true;

                cbxCategory.Items.Add(defaultCategory);
 
                foreach (SupportCategories category in Enum.GetValues(typeof(SupportCategories)))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");
                    item.Content = SFSettings.getTranslatedCategory(category);
                    // The Tag keeps the enum name, unaffected by translation, for
                    // cbxCategory_SelectionChanged to parse.
                    item.Tag = category.ToString();
                    if (supptCategory != null)                  // when coming back to select another category
                    {
                        if (supptCategory[0] == category)
                        {
                            item.IsSelected = true;
                        }
                    }
                    cbxCategory.Items.Add(item);
                }
                
                lblAnalyzing.Content = SFSettings.getResourceTranslation("GA_Analyzing");

                // check for updates
                // ShowDialog blocks, so the update consent is settled before the scan starts.
                if ((SFSettings.sfAutoInstall == "") || (SFSettings.sfAutoInstall == "0"))
                {
                    GalroMex.DialogWindows.UpdateConsent updateWindow = new GalroMex.DialogWindows.UpdateConsent();
                    updateWindow.ShowDialog();
                }

                // The worker is created only after the dialog closes, so the scan always starts
                // after consent is settled.
                bgScan = new BackgroundWorker();
                bgScan.WorkerSupportsCancellation = true;
                bgScan.DoWork += new DoWorkEventHandler(bgScan_DoWork);
                bgScan.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgScan_RunWorkerCompleted);
                bgScan.RunWorkerAsync();
                bIsScanning = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void txtDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows how many of 255 characters are left; 40 typed characters show 215 followed by
            // the translated unit.
            if (txtDescription.Text != "")
            {
                lblDescriptionLength.Visibility = Visibility.Visible;
                int length = txtDescription.Text.Length;
                lblDescriptionLength.Content = (255 - length).ToString() + " " + SFSettings.getResourceTranslation("GA_Chars");

                this.lblDescription.IsEnabled = false;
                this.lblDescription.SetResourceReference(FrameworkElement.StyleProperty, "bodyLabel");
                this.lblDescription.IsEnabled = true;
            }
            else
            {
                // Clearing the text hides the counter but does not reapply the required style.
                lblDescriptionLength.Visibility = Visibility.Hidden;
            }
        }
    }
}
