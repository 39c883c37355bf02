/*
 * Runs a health analysis scan from a WPF page and shows its progress as five steps: connecting,
 * downloading, gathering, analyzing and report. On load the page picks an analysis type from the
 * "ScheduledTask" application property and may show an update consent dialog. It then starts
 * either a worker that checks for HPU packages and afterwards chains the scan worker, or the scan
 * worker directly. While the scan runs, a half-second timer polls a numeric scan status, ticks off
 * steps, and records per-step elapsed seconds on a session object shared through application
 * properties. When the scan worker finishes, the UI thread decides whether to apply fixes, show
 * scheduled-task notices, prompt for a restart, open troubleshooting, or move to the actions page
 * after ten seconds.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using HP.ActiveSupportLibrary.Issues;
using System.ComponentModel;
using System.Timers;
using GARRIRAConfigReader;
using System.Windows.Media.Imaging;
using HP.ActiveSupportLibrary;

namespace GalroMex.Pages
{
	/// <summary>
	/// Interaction logic for MaintainAnalyzing.xaml
	/// </summary>
	public partial class MaintainAnalyzing : Page
	{
		/// <summary>
		/// Library instance used from the UI thread, both workers and the progress timer to check
		/// HPU packages, run, stop and poll the scan.
		/// </summary>
		HP.ActiveSupportLibrary.ActiveSupportLibrary api = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
        /// <summary>
        /// bgScan is created either by startAnalysis directly or by bgHPU's completion handler,
        /// which only creates it while it is still null, so one scan runs per page.
        /// </summary>
        BackgroundWorker bgHPU, bgScan;
        csSettings HCSettings = new csSettings();
        /// <summary>
        /// Chosen in Page_Loaded before any worker starts, then copied onto the session by
        /// whichever worker sets it up.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.HPSFSession.AnalysisTypeEnum _analysisType;
        /// <summary>
        /// Reference time for every stage duration; it is taken just before the internet check, so
        /// all later elapsed values include that check.
        /// </summary>
        DateTime dateStart;

        /// <summary>
        /// biFail and biOk are rebuilt on every updateStepsUI call and shared by all step images.
        /// </summary>
        BitmapImage biFail, biOk, biRec;
        /// <summary>
        /// One-shot ten-second timer that moves a finished manual scan to the actions page; back,
        /// cancel and unload all stop it.
        /// </summary>
        System.Timers.Timer timComplete;
        /// <summary>
        /// Fires every 500 ms on a thread-pool thread, so every UI change it makes goes through the
        /// Dispatcher.
        /// </summary>
        System.Timers.Timer acProgTimer;
        /// <summary>
        /// bHpuRan tells bgScan_DoWork whether session setup and the connection check were already
        /// done; the bHas* flags make each step update run once and let step 5 tell which steps the
        /// timer never reached.
        /// </summary>
        bool bHpuRan, bHasDownloaded, bHasGathered, bHasAnalyzed, bInternetOk, bHasStarted;
        /// <summary>
        /// Session shared by the worker and the timer; its Analysis* fields hold whole seconds as
        /// strings and it is saved back to application properties at the end of the scan.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;

        /// <summary>
        /// Kept as a field so btnCancel_Click can close the restart prompt opened by updateUIComp.
        /// </summary>
        DialogWindows.RestartPrompt rp;

        /// <summary>
        /// Set only by btnCancel_Click; updateUIComp reads it to skip all post-scan navigation.
        /// </summary>
        bool isCanceled;

		public MaintainAnalyzing()
		{
			this.InitializeComponent();
            if (HCSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                // The back button is rotated so its graphic points the other way under
                // right-to-left layout.
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }

            // The scan animation keeps left-to-right layout even when the page is mirrored.
            ucScanAnim.FlowDirection = FlowDirection.LeftToRight;

            // The Unloaded handler re-enables the main window buttons that startAnalysis disables.
            this.Unloaded += new RoutedEventHandler(MaintainAnalyzing_Unloaded);

            // Set the width of the text block with the width of the window so we can control where the text is wrapped when too big
            txtAnalyzingDesc.Width = Application.Current.MainWindow.ActualWidth + 80;
		}

        /// <summary>
        /// In the background verify if we need to update HPU and do it.
        /// </summary>
        private void bgHPU_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reuses a session left by an earlier run so its data accumulates on one object;
            // otherwise a new session is made with LaunchPoint.Other.
            if (Application.Current.Properties["HPSF_Session"] != null)
            {
                SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
            }
            else
            {
                SFSession = new HP.ActiveSupportLibrary.Issues.HPSFSession(HPSFSession.LaunchPoint.Other);
            }

            SFSession.AnalysisType = _analysisType;

            dateStart = DateTime.Now;
            bInternetOk = HCSettings.isInternetConnected();
            TimeSpan ts = DateTime.Now - dateStart;
            // AnalysisServer stores the whole seconds the internet check took, truncated: 2.7 s
            // becomes "2". Every later stage time subtracts it.
            SFSession.AnalysisServer = ((int)ts.TotalSeconds).ToString();

            // Runs on the worker thread, so step 1 is marked through the Dispatcher; Invoke blocks
            // until the UI has been updated.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 1, bInternetOk);

            if (bInternetOk)
            {
                try
                {
                    // HPU packages are only checked when the auto-install setting is neither empty
                    // nor "0".
                    if (HCSettings.sfAutoInstall != "" && HCSettings.sfAutoInstall != "0")
                    {
                        // Check HPU Updates
                        api.getHPUPackages(HCSettings.IsAccountAdmin());
                    }
                }
                catch
                {
                    // On failure, or with no internet, the worker only requests its own
                    // cancellation; DoWork then returns, and RunWorkerCompleted still fires and
                    // starts the scan.
                    if (bgHPU != null)
                        bgHPU.CancelAsync();
                }
            }
            else
            {
                if (bgHPU != null)
                    bgHPU.CancelAsync();
            }
        }

        /// <summary>
        /// Raised after bgHPU_DoWork returns whether it succeeded, failed or was cancelled, so the
        /// scan always follows the HPU step.
        /// </summary>
        private void bgHPU_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Run the Scan in background
            if (bgScan == null)
            {
                bgScan = new BackgroundWorker();
                bgScan.WorkerSupportsCancellation = true;
                bgScan.DoWork += new DoWorkEventHandler(bgScan_DoWork);
                bgScan.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgScan_RunWorkerCompleted);
                bgScan.RunWorkerAsync();
            }
        }

        private void bgScan_DoWork(object sender, DoWorkEventArgs e)
        {
            TimeSpan ts;

            // When the HPU worker did not run, session setup, connection timing and step 1 happen
            // here instead, in the same way.
            if (!bHpuRan)
            {
                dateStart = DateTime.Now;
                bInternetOk = HCSettings.isInternetConnected();
                ts = DateTime.Now - dateStart;

                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    SFSession = new HP.ActiveSupportLibrary.Issues.HPSFSession(HPSFSession.LaunchPoint.Other);
                }

                SFSession.AnalysisType = _analysisType;
                SFSession.AnalysisServer = ((int)ts.TotalSeconds).ToString();

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 1, bInternetOk);
            }

            // initialize values
            SFSession.AnalysisAnalyze = "0";
            // Stage fields start at "0" so that the timer's and the report's subtractions treat
            // unreached stages as taking no time.
            SFSession.AnalysisDownload = "0";
            SFSession.AnalysisGather = "0";
            SFSession.AnalysisReport = "0";

            // A new progress timer is started before the scan so step updates can appear while the
            // scan call is in progress.
            acProgTimer = new System.Timers.Timer();
            acProgTimer.Interval = 500;
            acProgTimer.Elapsed += new ElapsedEventHandler(acProgTimer_Elapsed);
            acProgTimer.Start();

            // Run health check so we gather status and maintaina clear file with issues available
            if (HCSettings.sfAutoInstall == "" || HCSettings.sfAutoInstall == "0")
            {
                // The overload with the extra true argument is used when auto-install is unset or
                // "0"; otherwise the language-only overload is used.
                api.runHealthCheckScan(HCSettings.AslLanguage, true);
            }
            else
            {
                api.runHealthCheckScan(HCSettings.AslLanguage);
            }

            try
            {
                // Resources and the config helper are reloaded after the scan; any exception here
                // is swallowed so the timing and saving steps below still run.
                HCSettings.loadApplicationResources(false);
                Application.Current.Properties["ConfigHelper"] = new ConfigHelper(true);
            }
            catch { }


            // update pending issues
            HCSettings.UpdatePendingIssues(csSettings.TaskType.HealthAnalysis);

            // Total seconds since dateStart, taken after the scan and the follow-up work above.
            ts = DateTime.Now - dateStart;

            int iElapse = Convert.ToInt32(SFSession.AnalysisServer) + Convert.ToInt32(SFSession.AnalysisDownload) + Convert.ToInt32(SFSession.AnalysisAnalyze) + Convert.ToInt32(SFSession.AnalysisGather);
            // Report time is the total minus the other stages. With total 60, server 2, download
            // 10, gather 20 and analyze 15, the report is 13; a stage the timer never reached is
            // still "0", so its time falls into the report.
            SFSession.AnalysisReport = ((int)ts.TotalSeconds - iElapse).ToString();
            SFSession.addAnalysisInfo();

            // Save the session information
            Application.Current.Properties["HPSF_Session"] = SFSession;

            // Step 5 is always reported as a pass from here; updateStepsUI fills in any earlier
            // steps the timer missed.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 5, true);
        }

        private void acProgTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // If the status cannot be converted, istep stays 5, which is above 4, so the download
            // step can still be ticked.
            int istep = 5;
            
            try
            {
                istep = Convert.ToInt32(HCSettings.getScanStatus());
            }
            catch { }
            
            // The first tick on which the library reports the scan as running only sets
            // bHasStarted and returns; steps are updated from the next tick on.
            if (!bHasStarted)
            {
                if (api.isHCRunning() == true)
                {
                    bHasStarted = true;
                    return;
                }
            }
            else
            {
                // Updating Download Step
                if (!bHasDownloaded && istep > 4)
                {
                    //icons
                    bool bDownloadOk = true;

                    // The download step is shown as failed when the connection check failed,
                    // whatever the scan reports.
                    if (!bInternetOk)
                        bDownloadOk = false;

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 2, bDownloadOk);
                    bHasDownloaded = true;

                    TimeSpan ts = DateTime.Now - dateStart;
                    // Download seconds are the elapsed time minus the connection seconds: 14 s
                    // elapsed with server "2" gives "12".
                    SFSession.AnalysisDownload = ((int)ts.TotalSeconds - Convert.ToInt32(SFSession.AnalysisServer)).ToString();
                }

                if (!bHasGathered && istep > 9)
                {
                    //icons
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 3, true);
                    bHasGathered = true;

                    TimeSpan ts = DateTime.Now - dateStart;
                    int iElap = Convert.ToInt32(SFSession.AnalysisServer) + Convert.ToInt32(SFSession.AnalysisDownload);
                    // Gather seconds are the elapsed time minus connection and download: 30 s
                    // elapsed, 2 and 12 before, gives "16".
                    SFSession.AnalysisGather = ((int)ts.TotalSeconds - iElap).ToString();
                }

                if (!bHasAnalyzed && istep > 14)
                {
                    //icons
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextCallback(updateStepsUI), 4, true);
                    bHasAnalyzed = true;

                    TimeSpan ts = DateTime.Now - dateStart;
                    int iElap = Convert.ToInt32(SFSession.AnalysisServer) + Convert.ToInt32(SFSession.AnalysisDownload) + Convert.ToInt32(SFSession.AnalysisGather);
                    // Analyze seconds subtract all three earlier stages from the elapsed time in
                    // the same way.
                    SFSession.AnalysisAnalyze = ((int)ts.TotalSeconds - iElap).ToString();
                }

                if (istep > 19)
                    acProgTimer.Stop();
            }
        }

        /// <summary>
        /// Marshals the final UI work to the page's Dispatcher.
        /// </summary>
        private void bgScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateUIComplete(updateUIComp));
        }

        private void btnActions_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate(new GalroMex.Pages.MaintainActions());
		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
            // Stops the auto-advance timer first so it cannot navigate after the user has already
            // gone back.
            if (timComplete != null)
            {
                timComplete.Stop();
            }

			NavigationService.GoBack();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
            // Set before anything else so updateUIComp, which can still run when the scan worker
            // ends, skips its navigation.
            isCanceled = true;

            // Close restart dialog
            if (rp != null)
            {
                if (rp.IsVisible == true)
                {
                    rp.Close();
                }
            }

            // Stop Timer if on completed
            if (timComplete != null)
            {
                timComplete.Stop();
            }

            // Asks the library to stop the scan and any HPU package download, then cancels both
            // workers, ignoring any exceptions.
            api.stopHCScan();
            api.stopHPUGetPackages();

            try
            {
                if (bgScan != null)
                    bgScan.CancelAsync();

                if (bgHPU != null)
                    bgHPU.CancelAsync();
            }
            catch { }

            // determine starting point and return to there.
            if ((string)Application.Current.Properties["ScheduledTask"] != null && ((string)Application.Current.Properties["ScheduledTask"] != ""))
            {
                NavigationService.Navigate(new DiagnoseMain());
            }
            else
            {
                NavigationService.GoBack();
            }

		}

		private void btnHistory_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate(new GalroMex.Pages.MaintainHistory());
		}

		private void btnReturn_Click(object sender, RoutedEventArgs e)
		{
            // Any exception from navigation is swallowed.
            try
            {
                if (this != null)
                {
                    NavigationService.Navigate(new GalroMex.Pages.MaintainActions());
                }
            }
            catch { }
		}

		private void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate(new GalroMex.Pages.Settings());
		}

		private void btnTuneUp_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate(new GalroMex.Pages.MaintainTuneup());
		}


        // Complete the scan and go to actions page
		private void completeGoActions()
		{
            try
            {
                // Clears the scanning flag that Page_Loaded set to "True".
                Application.Current.Properties["IsScanning"] = "";

                // For a scheduled "Tuneup" run, a local restart prompt is shown modally instead of
                // navigating; it is separate from the rp field, so btnCancel_Click cannot close
                // it.
                if ((string)Application.Current.Properties["ScheduledTask"] == "Tuneup")
                {
                    // Prompt to restart for driver updates and/or BIOS device settings
                    DialogWindows.RestartPrompt rp = new DialogWindows.RestartPrompt();
                    rp.ShowDialog();
                }
                else
                {
                    NavigationService.Navigate(new GalroMex.Pages.MaintainActions());
                }
            }
            catch { }
		}

        private void MaintainAnalyzing_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stop Timer if on completed
            try
            {
                // Stopped and disposed so the timer cannot fire completeGoActions after the page
                // is gone.
                if (timComplete != null)
                {
                    timComplete.Stop();
                    timComplete.Dispose();
                }
            }
            catch { }

            // Assumes the main window is a BelneVel, whose frame and buttons are used here.
            BelneVel m = (BelneVel)Application.Current.MainWindow;

            // Removes the last journal entry so back navigation from the next page does not come
            // back to this page.
            if (m.cfMainFrame.CanGoBack == true)
            {
                m.cfMainFrame.RemoveBackEntry();
            }

            // enable buttons
            m.btnHome.IsEnabled = true;
            m.btnSettings.IsEnabled = true;
            Application.Current.Properties["IsScanning"] = "";
        }

        // Event PageLoad, when the page is open
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty "ScheduledTask" means ManualScan, "Tuneup" means TuneupScan, and any other
            // non-empty value means AnalysisSchedule.
            _analysisType = HP.ActiveSupportLibrary.Issues.HPSFSession.AnalysisTypeEnum.ManualScan;

            if (!String.IsNullOrEmpty((string)Application.Current.Properties["ScheduledTask"]))
            {
                if ((string)Application.Current.Properties["ScheduledTask"] == "Tuneup")
                {
                    _analysisType = HP.ActiveSupportLibrary.Issues.HPSFSession.AnalysisTypeEnum.TuneupScan;
                }
                else // default
                {
                    _analysisType = HP.ActiveSupportLibrary.Issues.HPSFSession.AnalysisTypeEnum.AnalysisSchedule;
                }
            }

            // Check to see if we haven't previously asked the user anything about auto install of updates
            // unless this is an unattended schedule task.
            if ((String.IsNullOrEmpty((string)Application.Current.Properties["ScheduledTask"]))
                && (HCSettings.sfAutoInstall == "" || HCSettings.sfAutoInstall == "0"))
            {
                // If this is a manual scan, we ask the user once for that.
                DialogWindows.UpdateConsent consend = new DialogWindows.UpdateConsent();
                consend.ShowDialog();
            }
            else if (!String.IsNullOrEmpty((string)Application.Current.Properties["ScheduledTask"]) && (HCSettings.sfAutoInstall == "" && !((string)Application.Current.Properties["ScheduledTask"]).Equals("Tuneup")))
            {
                // Tell the user that there isn't any setting yet for updates selection
                DialogWindows.UpdateConsent consend = new DialogWindows.UpdateConsent();
                consend.ShowDialog();
            }

            // flag scanning
            Application.Current.Properties["IsScanning"] = "True";

            // The scan starts on every load of the page, after any consent dialog.
            startAnalysis();
        }

        // Start analysis
        private void startAnalysis()
        {
            // Home and Settings stay disabled until updateUIComp or the Unloaded handler
            // re-enables them.
            BelneVel m = (BelneVel)Application.Current.MainWindow;

            // disable buttons
            m.btnHome.IsEnabled = false;
            m.btnSettings.IsEnabled = false;

            // Start BackgroundWorker (bgHPU)
            // The main thread (User Interface) doesn't get held up from checking for HPU and running
            // the analysis.
            if (HCSettings.isHPUInstalled())
            {
                bHpuRan = true;
                bgHPU = new BackgroundWorker();
                bgHPU.WorkerSupportsCancellation = true;
                bgHPU.DoWork += new DoWorkEventHandler(bgHPU_DoWork);
                bgHPU.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgHPU_RunWorkerCompleted);
                bgHPU.RunWorkerAsync();
            }
            else
            {
                bHpuRan = false;
                bgScan = new BackgroundWorker();
                bgScan.DoWork += new DoWorkEventHandler(bgScan_DoWork);
                bgScan.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgScan_RunWorkerCompleted);
                bgScan.RunWorkerAsync();
            }
        }

        private void timComplete_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Go to Actions Screen
            try
            {
                // The timer fires on a pool thread, so navigation is marshalled to the UI thread;
                // any exception is swallowed.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetCompleteCallBack(completeGoActions));
            }
            catch { }
        }

        /// <summary>
        /// Check a step as completed
        /// </summary>
        /// <param name="iStep">Current Step</param>
        /// <param name="bResult">Step result</param>
        private void updateStepsUI(int iStep, bool bResult)
        {
            biFail = new BitmapImage(new Uri("/Resources/Shared/criticalsmall.png", UriKind.Relative));
            biOk = new BitmapImage(new Uri("/Resources/Shared/greencheck.png", UriKind.Relative));
            // Each step case disables its own image, reveals the next step's image, and appends
            // the translated pass or fail text to its label.
            switch (iStep)
            {
                case 1: // Connecting Step Complete
                        // Update UI
                    imgConnecting.IsEnabled = false;
                    imgDownloading.Visibility = Visibility.Visible;
                    imgDownloading.IsEnabled = true;

                    if (!bResult)
                    {
                        imgConnecting.Source = biFail;
                        txtConnecting.Text = txtConnecting.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgConnecting.Source = biOk;
                        txtConnecting.Text = txtConnecting.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }

                    break;
                case 2: // Downloading
                        // Update UI
                    imgDownloading.IsEnabled = false;
                    imgGathering.Visibility = Visibility.Visible;
                    imgGathering.IsEnabled = true;

                    if (!bResult)
                    {
                        imgDownloading.Source = biFail;
                        txtDownloading.Text = txtDownloading.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgDownloading.Source = biOk;
                        txtDownloading.Text = txtDownloading.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    break;
                case 3: // Gathering
                        // Update UI
                    imgGathering.IsEnabled = false;
                    imgAnalyzing.Visibility = Visibility.Visible;
                    imgAnalyzing.IsEnabled = true;

                    if (!bResult)
                    {
                        imgGathering.Source = biFail;
                        txtGathering.Text = txtGathering.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgGathering.Source = biOk;
                        txtGathering.Text = txtGathering.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    break;
                case 4: // Analyzing
                        // Update UI
                    imgAnalyzing.IsEnabled = false;
                    imgReport.Visibility = Visibility.Visible;
                    imgReport.IsEnabled = true;

                    if (!bResult)
                    {
                        imgAnalyzing.Source = biFail;
                        txtAnalyzing.Text = txtAnalyzing.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgAnalyzing.Source = biOk;
                        txtAnalyzing.Text = txtAnalyzing.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    break;
                case 5: // complete
                        // Update UI Finished
                        // Ensure the earlier stages are complete for the GUI screen
                    if (!bHasDownloaded)
                        updateStepsUI(2, false);
                    if (!bHasGathered)
                        updateStepsUI(3, false);
                    if (!bHasAnalyzed)
                        updateStepsUI(4, false);
                    // Complete Reporting Step

                    imgReport.IsEnabled = false;

                    if (!bResult)
                    {
                        imgReport.Source = biFail;
                        txtReport.Text = txtReport.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgReport.Source = biOk;
                        txtReport.Text = txtReport.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");

                        // Polling stops once the report step passes, in case the status never went
                        // above 19.
                        if (acProgTimer != null)
                            acProgTimer.Stop();
                    }
                    break;
            }
        }

        private void updateUIComp()
        {
            // Runs on the UI thread after the scan worker ends, including after a cancel.
            BelneVel m = (BelneVel)Application.Current.MainWindow;

            //enable buttons
            m.btnHome.IsEnabled = true;
            m.btnSettings.IsEnabled = true;

            // The description switches to the end-of-analysis text while the animation and cancel
            // panel are hidden and the return panel is shown.
            txtAnalyzingDesc.IsEnabled = false;
            txtAnalyzingDesc.SetResourceReference(FrameworkElement.StyleProperty, "sectionText");
            txtAnalyzingDesc.Text = HCSettings.getResourceTranslation("MESS_ANAL_End");
            ucScanAnim.Visibility = System.Windows.Visibility.Collapsed;
            pnlReturn.Visibility = System.Windows.Visibility.Visible;
            pnlCancel.Visibility = Visibility.Collapsed;

            // Each branch below runs only when the user did not cancel.
            if (isCanceled == false)
            {
                // check for scheduled task for analysis.  For example on a mandatory process, report to windows
                if ((string)Application.Current.Properties["ScheduledTask"] != null && ((string)Application.Current.Properties["ScheduledTask"] == "Analysis" || (string)Application.Current.Properties["ScheduledTask"] == "Tuneup"))
                {
                    // Settings "2" and "3" try to apply fixes automatically; any other value only
                    // notifies or prompts.
                    if (HCSettings.sfAutoInstall == "2" || HCSettings.sfAutoInstall == "3")
                    {
                        // load ac_results into the dataset for these pages
                        if (loadIssuesForFix() == true)
                        {
                            // Fixable issues were found and loadIssuesForFix stored the marked
                            // dataset in "ds", so the apply page is opened.
                            m.cfMainFrame.Navigate(new GalroMex.Pages.MaintainApply(false));
                        }
                        else
                        {
                            if ((string)Application.Current.Properties["ScheduledTask"] == "Analysis")
                            {
                                // For a scheduled analysis with nothing to fix, the task is
                                // cleared and the results are reloaded. Any rows lead to a balloon
                                // and a completion window; no rows shut the application down.
                                Application.Current.Properties["ScheduledTask"] = "";
                                Data.dsActiveCheckRes ds = new Data.dsActiveCheckRes();
                                ds.loadAcData("", false);
                                if (ds.AC_Results.Rows.Count > 0)
                                {
                                    new Controls.TaskbarNotify.BalloonWindow(Controls.TaskbarNotify.BalloonWindow.BaloonMessages.HealthAnalysisComplete, txtAnalyzingDesc.Text);
                                    DialogWindows.SchedTaskCompleted sch = new DialogWindows.SchedTaskCompleted();
                                    sch.Show();
                                }
                                else
                                {
                                    Application.Current.Shutdown();
                                }
                            }
                            else
                            {
                                // Prompt to restart for driver updates and/or BIOS device settings
                                rp = new DialogWindows.RestartPrompt();
                                rp.ShowDialog();
                                Application.Current.Properties["ScheduledTask"] = "";
                            }
                        }
                    }
                    else
                    {
                        // Without auto-fix, a scheduled analysis shows the completion notices and
                        // a tune-up shows the restart prompt; both clear the task afterwards.
                        if ((string)Application.Current.Properties["ScheduledTask"] == "Analysis")
                        {
                            // notify user of the analysis
                            new Controls.TaskbarNotify.BalloonWindow(Controls.TaskbarNotify.BalloonWindow.BaloonMessages.HealthAnalysisComplete, txtAnalyzingDesc.Text);
                            DialogWindows.SchedTaskCompleted sch = new DialogWindows.SchedTaskCompleted();
                            sch.Show();
                            Application.Current.Properties["ScheduledTask"] = "";
                        }
                        else
                        {
                            // Prompt to restart for driver updates and/or BIOS device settings
                            rp = new DialogWindows.RestartPrompt();
                            rp.ShowDialog();
                            Application.Current.Properties["ScheduledTask"] = "";
                        }
                    }

                }
                else   // determine where we came from, take us back to the step screen that we start.
                if ((string)Application.Current.Properties["HPSASelfHelpAnalyze"] != null && ((string)Application.Current.Properties["HPSASelfHelpAnalyze"] == "True"))
                {
                    Application.Current.Properties["HPSASelfHelpAnalyze"] = "";
                    NavigationService.Navigate(new GalroMex.Pages.Troubleshoot());
                }
                else
                {
                    //enable back button
                    spBack.Visibility = Visibility.Visible;

                    // start a completed timer, in case the user walks away.
                    timComplete = new System.Timers.Timer();
                    timComplete.Interval = 10000; // after 10 seconds
                    timComplete.AutoReset = false;
                    timComplete.Elapsed += new ElapsedEventHandler(timComplete_Elapsed);
                    timComplete.Start();
                }
            }
        }

        // Loads issues into the dataset that we haven't already applied, then we check the "CheckForFix" marking
        private bool loadIssuesForFix()
        {
            // Reloads all scan results; the rows are marked in place and the same dataset is
            // stored under "ds" for the apply page.
            Data.dsActiveCheckRes ds = new Data.dsActiveCheckRes();
            ds.loadAcData("", false);

            // should we fix the recommended?
            bool boolSP = false;

            // Setting "3" also includes Recommended issues; otherwise only Critical issues are
            // considered.
            if (HCSettings.sfAutoInstall == "3")
            {
                boolSP = true;
            }

            bool fixIt = false;

            foreach (DataRow dr in ds.AC_Results.Rows)
            {
                // A row is marked only when it has a non-empty AutoSolution. For example, a
                // Critical row with ExceptionSP true is marked but does not make the method return
                // true.
                if ((string)dr["Severity"] == "Critical" && (string)dr["AutoSolution"] != "")
                {
                    dr["CheckForFix"] = true;
                    if (!(bool)dr["ExceptionSP"])
                        fixIt = true;
                }

                if (boolSP && (string)dr["Severity"] == "Recommended" && (string)dr["AutoSolution"] != "")
                {
                    dr["CheckForFix"] = true;
                    if (!(bool)dr["ExceptionSP"])
                        fixIt = true;
                }
            }

            Application.Current.Properties["ds"] = ds;
            // True only when at least one marked row has ExceptionSP false, which is what lets
            // updateUIComp open the apply page.
            return fixIt;
        }

        #region Delegate Implementations
        // application to handle GUI updates of checklist from a thread
        private delegate void SetCompleteCallBack();
        /// <summary>
        /// Signatures used with Dispatcher.Invoke so that worker and timer threads can run
        /// updateStepsUI, updateUIComp and completeGoActions on the UI thread.
        /// </summary>
        private delegate void SetTextCallback(int iStep, bool bResult);
        private delegate void UpdateUIComplete();
        #endregion
	}
}
