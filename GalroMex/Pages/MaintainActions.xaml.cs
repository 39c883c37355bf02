/*
 * Shows the list of detected maintenance actions from the check-results data set, lets the user
 * tick fixable rows, and sends them on to the apply, analyse, history or tune-up pages.
 * Page_Loaded loads the data, picks up or creates the shared session object, and subscribes to the
 * support library's change event. Every refresh, whether from load, a checkbox, the ignore dialog
 * or a library event, goes through UpdateRows. UpdateRows sets each row's icon, sort key and
 * CheckForFix flag, picks the status banner and then resizes the list. The session object and the
 * data set are written back to Application.Current.Properties so they are shared outside this
 * page.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Globalization;
using System.Windows.Media.Imaging;


namespace GalroMex.Pages
{
    /// <summary>
    /// Interaction logic for MaintainActions.xaml
    /// </summary>
    public partial class MaintainActions : System.Windows.Controls.Page
    {
        /// <summary>
        /// Data set holding the AC_Results table that lvActions binds to; it is reloaded in place
        /// on each refresh rather than replaced.
        /// </summary>
        private GalroMex.Data.dsActiveCheckRes ds = new Data.dsActiveCheckRes();  
        /// <summary>
        /// Support library instance, null until Page_Loaded creates it, which is why the Unloaded
        /// handler checks for null.
        /// </summary>
        private HP.ActiveSupportLibrary.ActiveSupportLibrary api;
        private csSettings SFSettings = new csSettings();
        /// <summary>
        /// Set before each call to resizeActions, which does nothing unless this is true and clears
        /// it when done.
        /// </summary>
        private bool bNeedsSizeUpdate;
        /// <summary>
        /// Row count from the last data load, used only to work out the list height in
        /// resizeActions.
        /// </summary>
        private int iRows;
        private bool isUpdating = false;
        /// <summary>
        /// Parameterless delegate used to marshal updateUIfromEvent onto the UI thread.
        /// </summary>
        private delegate void SetTextCallback();

        /// <summary>
        /// Session that receives one action record per row through saveSessionInfo; taken from the
        /// application properties when present so the record list carries across pages.
        /// </summary>
        private HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;

        public MaintainActions()
        {
            try
            {
                this.InitializeComponent();
                // UI language font specific work
                if (SFSettings.isBidirectionalLanguage())
                {
                   // For right-to-left languages the whole page is mirrored, and the back button
                   // is rotated 180 degrees to match.
                   this.FlowDirection = FlowDirection.RightToLeft;
                   btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
                }
                this.Unloaded += new RoutedEventHandler(MaintainActions_Unloaded);

                // Status labels get 90% of narrow windows; wider windows lose a fixed 350 scaled
                // by ScaleFactor. For example, an 800-wide window gives 720, and a 1280-wide
                // window with ScaleFactor 1.0 gives 930. A width of exactly 1025 takes the
                // subtraction path.
                double sWidth = Application.Current.MainWindow.ActualWidth;
                if (sWidth < 1025)
                {
                    sWidth *= 0.9;
                }
                else
                {
                    // ScaleFactor must already be stored as a double in the application
                    // properties, or this cast throws.
                    double sFactor = (double)Application.Current.Properties["ScaleFactor"];
                    sWidth -= (350 * sFactor);
                }
                lblStatusDesc.Width = sWidth;
                lblStatus.Width = sWidth;

                // Page_Loaded removes and re-adds this same handler, so only one subscription
                // remains after the first load.
                Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Applies the constructor's width rule to the new window width so the status labels follow
        /// window resizing.
        /// </summary>
        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double sWidth = e.NewSize.Width;
            if (sWidth < 1025)
            {
                sWidth *= 0.9;
            }
            else
            {
                double sFactor = (double)Application.Current.Properties["ScaleFactor"];
                sWidth -= (350 * sFactor);
            }
            lblStatusDesc.Width = sWidth;
            lblStatus.Width = sWidth;
        }

        /// <summary>
        /// The library event can arrive on a worker thread, so the refresh runs directly only when
        /// already on the UI thread. Otherwise it is pushed through the dispatcher, and Invoke
        /// blocks until the refresh completes. Any exception from the refresh is swallowed.
        /// </summary>
        void api_ASLChangeEvent(object sender, HP.ActiveSupportLibrary.AslEventArgs e)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    updateUIfromEvent();
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateUIfromEvent));
                }
            }
            catch 
            {            
            }          
        }

        /// <summary>
        /// A change in the results border height forces a recalculation of the list height from the
        /// new height.
        /// </summary>
        private void brdResults_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            bNeedsSizeUpdate = true;
            resizeActions(e.NewSize.Height);
        }

        private void btnAnalyse_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new MaintainAnalyzing());        
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new MaintainHistory());   

        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            // Each row's buttons carry the row GUID in Tag.
            Button clickedButton = (Button)sender;
            string clickedGuid = (string)clickedButton.Tag;

            // The ignore dialog is modal, and the list is reloaded after it closes whatever the
            // user chose.
            DialogWindows.ConfirmIgnore ci = new DialogWindows.ConfirmIgnore(clickedGuid);
            ci.ShowDialog();    
            updateUIfromEvent();

        }

        /// <summary>
        /// Opens the apply page with false as its argument.
        /// </summary>
        private void btnReapair_Click(object sender, RoutedEventArgs e)
        {
                        isUpdating = true;
            NavigationService.Navigate(new MaintainApply(false));

            isUpdating = false;


        }


        private void btnSymptom_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            string clickedGuid = (string)clickedButton.Tag;
            // Finds the clicked row by GUID. Single quotes are doubled so a quote in the GUID
            // cannot break the filter expression.
            DataRow[] selectedResults = ds.AC_Results.Select("GUID='" + (clickedGuid ?? "").Replace("'", "''") + "'");

            string helpFile = (string)selectedResults[0]["AP_InfoUrl"];
            // The "_UPDATE_" marker in AP_InfoUrl means the row is an update, so its symptom and
            // description are shown in the update details dialog and the method returns.
            if (helpFile == "_UPDATE_")
            {
                DialogWindows.UpdateDetails ud = new DialogWindows.UpdateDetails(
                    (string)selectedResults[0]["Symptom"],
                    (string)selectedResults[0]["Description"]);
                ud.ShowDialog();
                return;
            }
            else
            {
                // Other rows build the help progress dialog from the AP_InfoUrl value appended to
                // the mshelp id prefix.
                DialogWindows.HelpUpdaterProgress hup = new DialogWindows.HelpUpdaterProgress("mshelp://oem/?id=" + helpFile);
            }

            #region Should not get hit, but in case it does, add it as a tip and ignore issue

            // Rows with no auto-solution and RecommendedInfo severity are ignored for 150 years,
            // logged as a Tip, and recorded in the session as an action. The list is then
            // refreshed so the row drops out.
            if (string.IsNullOrEmpty((string)selectedResults[0]["AutoSolution"]) && (string)selectedResults[0]["Severity"] == "RecommendedInfo")
            {
                try
                {
                    DateTimeFormatInfo dfi = new CultureInfo("en-US").DateTimeFormat;
                    DateTime dNow = DateTime.Now;
                    // Today's date at midnight using the en-US calendar; adding 150 years and
                    // formatting it gives month/day/year without leading zeros. For example, month
                    // 3 and day 5 give "3/5/" followed by the year.
                    DateTime dTempDate = new DateTime(dNow.Year, dNow.Month, dNow.Day, dfi.Calendar);
                    dTempDate = dTempDate.AddYears(150);
                    string ignoreUntil = dTempDate.Month.ToString() + "/" + dTempDate.Day.ToString() + "/" + dTempDate.Year.ToString();
                    api.saveIgnoredIssue(clickedGuid, ignoreUntil);
                    // The log entry uses today's short date in the current culture, while the
                    // ignore date above is always month/day/year.
                    api.addHCSolutionToLog(clickedGuid, dNow.ToString("d"), "", "0", "Tip", (string)selectedResults[0]["Symptom"]);
                    saveSessionInfo(selectedResults[0], false);
                    updateUIfromEvent();
                }
                catch
                {
                }
            }
            #endregion

        }

        /// <summary>
        /// Maps one result row onto the session's action fields and appends it with addActionInfo.
        /// Severity maps Critical to CRITICAL, Recommended to IMPORTANT and anything else to TIP.
        /// bOnlyDetected picks DETECT (from UpdateRows on a first analysis) or ACTION (from the
        /// symptom handler).
        /// </summary>
        private void saveSessionInfo(DataRow dr, bool bOnlyDetected)
        {
                        try
            {
                string severity = (string)dr["Severity"];
                SFSession.ActionGuid = (string)dr["Guid"];
                if (severity == "Critical")
                {
                    SFSession.ActionImportance = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionImportanceEnum.CRITICAL;
                }
                else if (severity == "Recommended")
                {
                    SFSession.ActionImportance = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionImportanceEnum.IMPORTANT;
                }
                else
                {
                    SFSession.ActionImportance = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionImportanceEnum.TIP;
                }
                SFSession.ActionName = (string)dr["Symptom"];
                SFSession.ActionResult = HP.ActiveSupportLibrary.Issues.FixableIssues.IssueResult.ERROR_SUCCESS;
                SFSession.ActionSoftPaq = (string)dr["SWSoftPaq"];
                // AutoSolution decides the source and type. The "HPU" value is an update. An empty
                // value is a repair that can only be ignored. Any other value is a repair whose
                // type is TIP for RecommendedInfo, UPDATE for the "_UPDATE_" marker, and HELP
                // otherwise.
                if ((string)dr["AutoSolution"] == "HPU" )
                {
                    SFSession.ActionSource = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionSourceEnum.UPDATE;
                    SFSession.ActionType = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionTypeEnum.UPDATE;
                }
                else if (string.IsNullOrEmpty((string)dr["AutoSolution"]))
                {
                    SFSession.ActionSource = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionSourceEnum.REPAIR;
                    SFSession.ActionType = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionTypeEnum.IGNORE;
                }
                else
                {
                    SFSession.ActionSource = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionSourceEnum.REPAIR;
                    if (severity == "RecommendedInfo")
                    {
                        SFSession.ActionType = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionTypeEnum.TIP;
                    }
                    else if ((string)dr["AP_InfoUrl"] == "_UPDATE_")
                    {
                        SFSession.ActionType = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionTypeEnum.UPDATE;
                    }
                    else
                    {
                        SFSession.ActionType = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionTypeEnum.HELP;
                    }
                }
                
                if (bOnlyDetected)
                {
                    SFSession.ActionStatus = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionStatusEnum.DETECT;
                }
                else
                {
                    SFSession.ActionStatus = HP.ActiveSupportLibrary.Issues.HPSFSession.ActionStatusEnum.ACTION;
                }

                // After each record is added, the session is stored back in the application
                // properties so the next page load picks up the same object.
                SFSession.addActionInfo();
                if (SFSession != null)
                    Application.Current.Properties["HPSF_Session"] = SFSession;

            }
            catch
            { }
        }

    
        private void btnTuneUp_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new MaintainTuneup());  

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// The header checkbox ticks or clears CheckForFix on every fixable row; rows without an
        /// auto-solution are left as they are.
        /// </summary>
        private void cbxRepair_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb.IsChecked.Value)
            {
                UpdateRows(true, "",true, false);
            }
            else
            {
                UpdateRows(false, "", false, false);
            }              
            // The DataContext is reassigned after the rows change, so the list rebinds to the data
            // set.
            lvActions.DataContext = ds;
        }

        /// <summary>
        /// Toggles CheckForFix on only the row whose GUID is in the checkbox Tag.
        /// </summary>
        private void cbxRepairSingle_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            string tag = (string)cb.Tag;
            if (cb.IsChecked.Value)
            {
                UpdateRows(false, tag, true, false);
            }
            else
            {
                UpdateRows(false, tag, false, false);
            }
            lvActions.DataContext = ds;

            // Any single change clears the select-all box, even when every fixable row ends up
            // ticked.
            cbxRepair.IsChecked = false;
        }

        private void lvActions_MouseDown(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both handlers are removed with new delegate instances; this works because delegates with
        /// the same target and method compare equal.
        /// </summary>
        void MaintainActions_Unloaded(object sender, RoutedEventArgs e)
        {
            if (api != null)
                api.ASLChangeEvent -= new HP.ActiveSupportLibrary.ASLApplication_StatusChange(api_ASLChangeEvent);
            Application.Current.MainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindow_SizeChanged);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing before adding keeps the window handler subscribed only once across
                // repeated loads of this page.
                Application.Current.MainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindow_SizeChanged);
                Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
                //radio button text setup
                btnActions.Content = SFSettings.getResourceTranslation("MAINTAIN_Actions");
                btnHistory.Content = SFSettings.getResourceTranslation("MAINTAIN_History");
                btnTuneUp.Content = SFSettings.getResourceTranslation("MAINTAIN_Tuneup");

                // An existing session in the application properties is reused so earlier action
                // records are kept; otherwise a new one is started with the desktop launch point.
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    SFSession = new HP.ActiveSupportLibrary.Issues.HPSFSession(HP.ActiveSupportLibrary.Issues.HPSFSession.LaunchPoint.DESKTOP);
                }
                        
                btnActions.IsChecked = true;
                // The binding is cleared before loadAcData refills the table in place.
                lvActions.DataContext = null;                
                ds.loadAcData("", false);   
                iRows = ds.AC_Results.Rows.Count;
               
                // With no results, the list border is hidden and the all-clear text and green
                // check are shown directly, without UpdateRows.
                if(iRows > 0)
                {
                    // A first load lets the auto-install setting pre-tick rows.
                    UpdateRows(false, "", false, true);   
                }
                else
                {
                    brdResults.Visibility = Visibility.Collapsed;
                    lblStatus.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_STATUS0");
                    lblStatusDesc.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_INST0");
                    imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Resources/Shared/greenCheck.png", UriKind.Relative));
                }

                // A new library instance is created and subscribed on every load, and Unloaded
                // unsubscribes it.
                api = new HP.ActiveSupportLibrary.ActiveSupportLibrary(true);
                api.ASLChangeEvent += new HP.ActiveSupportLibrary.ASLApplication_StatusChange(api_ASLChangeEvent);

                brdResults.SizeChanged += brdResults_SizeChanged;                          
                txtLastAnalysis.Text = SFSettings.getLastScan();

                // When LoadTopLevel is set, this page acts as a top-level entry. The previous back
                // entry is removed and the back panel hidden, and the flag is cleared so this
                // happens only once.
                if (!string.IsNullOrEmpty((string)Application.Current.Properties["LoadTopLevel"]))
                {
                    NavigationService.RemoveBackEntry();
                    spBack.Visibility = Visibility.Hidden;
                    Application.Current.Properties["LoadTopLevel"] = null;
                }
                else if (NavigationService.CanGoBack)
                {
                    spBack.Visibility = Visibility.Visible;
                }
                else
                {
                    spBack.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Load failures are shown to the user with the message, source and stack trace
                // instead of being thrown.
                System.Windows.MessageBox.Show(ex.Message+ex.Source+ex.StackTrace);
            }
        }

        /// <summary>
        /// Sizes the results scroller to 37 per row, capped at 55% of the given height. A height of
        /// 0 means the border's current ActualHeight is used. For example, 5 rows in a 600-high
        /// border give 185, below the 330 cap. 20 rows give 740, so the cap of 330 applies.
        /// </summary>
        private void resizeActions(double h)
        {
            if (bNeedsSizeUpdate)
            {
                if (h == 0)
                {
                    h = brdResults.ActualHeight;
                }
                double maxHeight = h * .55;
                double rowHeight = iRows * 37;
                double hLvActions = 45;
                if (rowHeight < maxHeight)
                {
                    hLvActions = rowHeight;
                }
                else
                {
                    hLvActions = maxHeight;
                }
                svrResults.Height = hLvActions;        
                svrResults.MaxHeight = hLvActions;
                svrResults.MinHeight = 38;

                bNeedsSizeUpdate = false;
            }
        }

        /// <summary>
        /// Refreshes every row and the page chrome. checkFixAll ticks all fixable rows. With
        /// checkFixAll false and an empty fixGuid, all fixable rows are cleared. A non-empty
        /// fixGuid sets only the matching row to checkTrue. isFirstLoad then applies the
        /// auto-install setting on top.
        /// </summary>
        private void UpdateRows(bool checkFixAll, string fixGuid, bool checkTrue, bool isFirstLoad)
        {
            try
            {
                bool bFirst = false;
                // The first refresh in the application's run records every row in the session as
                // detected. The property is set to "True" straight away, so later refreshes skip
                // this.
                if (string.IsNullOrEmpty((string)Application.Current.Properties["GARRIRA_Analysis_Saved"]))
                {                                  
                    bFirst = true;
                }
                Application.Current.Properties["GARRIRA_Analysis_Saved"] = "True";    
                bool criticalExists = false;
                bool recommendedExists = false;
                bool learnExists = false;
                bool fixableExists = false;

                // SortOrder keys order the view with critical rows first, then recommended, then
                // others. Within each group, rows with an auto-solution come first: aa before ab,
                // ba before bb, ca before cc.
                foreach (DataRow dr in ds.AC_Results.Rows)
                {
                    if ((string)dr["Severity"] == "Critical")
                    {
                        criticalExists = true;
                        dr["SeverityImage"] = "/Resources/Shared/CriticalSmall.png";
                        dr["SortOrder"] = "ab";
                        if ((string)dr["AutoSolution"] != "")
                        {
                            dr["SortOrder"] = "aa";
                        }
                    }
                    else if ((string)dr["Severity"] == "Recommended")
                    {
                        recommendedExists = true;
                        dr["SeverityImage"] = "/Resources/Shared/recommendedyellow.png";
                        if ((string)dr["AutoSolution"] != "")
                        {
                            dr["SortOrder"] = "ba";
                        }
                        else
                        {
                            dr["SortOrder"] = "bb";
                        }
                    }
                    else
                    {
                        learnExists = true;
                        dr["SeverityImage"] = "/Resources/Shared/bookGreen.png";
                        if ((string)dr["AutoSolution"] != "")
                        {
                            dr["SortOrder"] = "ca";
                        }
                        else
                        {
                            dr["SortOrder"] = "cc";
                        }
                    }
                    // The branches are checked in order. When checkFixAll is true, fixable rows
                    // are ticked before the fixGuid branch is considered, and non-fixable rows
                    // only change through a matching fixGuid.
                    if (checkFixAll && (string)dr["AutoSolution"] != "")
                    {
                        dr["CheckForFix"] = true;
                    }
                    else if (!checkFixAll && fixGuid == "" && (string)dr["AutoSolution"] != "")
                    {
                        dr["CheckForFix"] = false;
                    }
                    else if (fixGuid != "" && fixGuid == (string)dr["GUID"])
                    {
                        if (checkTrue)
                        {
                            dr["CheckForFix"] = true;
                        }
                        else
                        {
                            dr["CheckForFix"] = false;
                        }
                    }
                    if ((string)dr["AutoSolution"] != "")
                    {
                        fixableExists = true;
                    }
                    if (bFirst)
                    {                            
                        saveSessionInfo(dr, true);
                    }
                    // On first load, setting "3" ticks every fixable row and setting "2" ticks
                    // only critical fixable rows. This runs after the clearing branch above, so it
                    // overrides it.
                    if (isFirstLoad)
                    {
                        if ((string)dr["AutoSolution"] != "")
                        {
                            if (SFSettings.sfAutoInstall == "3")   //If Fix all Critical and Recommended is enabled, check those automatically
                            {
                                dr["CheckForFix"] = true;
                            }
                            else if (SFSettings.sfAutoInstall == "2" && (string)dr["Severity"] == "Critical")
                            {
                                dr["CheckForFix"] = true;  // If Fix all Critical is enabled, check those automatically
                            }
                        }
                    }
                }
                // The banner shows the most severe level present. Recommended and other rows share
                // the STATUS1 texts and differ only in the image. An empty table collapses the
                // results border.
                if (criticalExists)
                {
                    lblStatus.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_STATUS2");
                    lblStatusDesc.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_INST2");
                    imgStatus.Source = new BitmapImage(new Uri(@"/Resources/Shared/CriticalBig.png", UriKind.Relative));
                }
                else if (recommendedExists)
                {
                    lblStatus.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_STATUS1");
                    lblStatusDesc.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_INST1");
                    imgStatus.Source = new BitmapImage(new Uri(@"/Resources/Shared/recommendedBig.png", UriKind.Relative));
                }
                else if (learnExists)
                {
                    lblStatus.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_STATUS1");
                    lblStatusDesc.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_INST1");
                    imgStatus.Source = new BitmapImage(new Uri(@"/Resources/Shared/learnBig.png", UriKind.Relative));
                }

                else
                {
                    lblStatus.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_STATUS0");
                    lblStatusDesc.Text = SFSettings.getResourceTranslation("MAINTAIN_Actions_INST0");
                    imgStatus.Source = new BitmapImage(new Uri(@"/Resources/Shared/greenCheck.png", UriKind.Relative));
                    brdResults.Visibility = Visibility.Collapsed;
                }
                // The apply panel is enabled only while at least one row has CheckForFix true.
                if (ds.AC_Results.Select("CheckForFix='True'").Length > 0)
                {
                    pnlApply.IsEnabled = true;
                }
                else
                {
                    pnlApply.IsEnabled = false;
                }
                // The select-all box is usable only if some row has an auto-solution.
                if (fixableExists)
                {
                    cbxRepair.IsEnabled = true;
                }
                else
                {
                    cbxRepair.IsEnabled = false;
                }

                // The data set is published in the application properties and rebound, then the
                // list height is recalculated from the border's current height.
                ds.AC_Results.DefaultView.Sort = "SortOrder Asc";
                Application.Current.Properties["ds"] = ds;
                lvActions.DataContext = ds;
                bNeedsSizeUpdate = true;
                resizeActions(0);  
            }
            catch (Exception ex)
            {
                throw ex;
            }       
        }

        /// <summary>
        /// Reloads the results from scratch and reapplies the row rules without first-load
        /// auto-ticking, so ticks made before the reload are not restored.
        /// </summary>
        private void updateUIfromEvent()
        {
            ds.loadAcData("",false);
            iRows = ds.AC_Results.Rows.Count;
            UpdateRows(false, "", false,false);
            lvActions.DataContext = ds;
        }

    }
}
