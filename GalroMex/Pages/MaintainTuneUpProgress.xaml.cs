/*
 * Shows the progress of a tune-up that runs as a task created through the Scheduler class,
 * followed by a system analysis scan. Page_Loaded decides whether the run may start, creates and
 * starts the task, and starts a timer. Each timer tick reads the task list and the current task
 * from the registry and passes UI updates to the dispatcher thread. When the current task reads as
 * cleared, updateTuneUpStepsUI records the last result, stops the timer and starts a
 * BackgroundWorker that scans and then marks the two default steps. Its completion handler stores
 * the session object in application properties and navigates onward.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Printing;
using System.Timers;


using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Threading;
using System.Diagnostics;

using Microsoft.Win32;
using System.Net.Cache;

using System.Xml.XPath;

using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using HP.ActiveSupportLibrary.Scheduler;

using Configurator;
using GARRIRAConfigReader;

namespace GalroMex.Pages
{
    /// <summary>
    /// Interaction logic for MaintainTuneUpProgress.xaml
    /// </summary>
    public partial class MaintainTuneUpProgress : System.Windows.Controls.Page
    {
        #region Globals

        /// <summary>
        /// Used by the background scan to wait for system info, fetch packages, run the scan and
        /// stamp the last tune-up run.
        /// </summary>
        private ActiveSupportLibrary api = new ActiveSupportLibrary();
        /// <summary>
        /// Supplies the settings read by Page_Loaded and the scan, the translated Pass/Fail strings
        /// and the install path used by Cancel.
        /// </summary>
        private csSettings HCSettings = new csSettings();
        private bool bFirstTimerEvent;

        /// <summary>
        /// Created only when the "done" step is handled, so the scan starts after the tune-up task
        /// has finished.
        /// </summary>
        private BackgroundWorker bgScan;
        /// <summary>
        /// False until the first timer tick has built one row per task. The tick handler uses it to
        /// choose between building rows and tracking progress.
        /// </summary>
        private bool bHasCreatedUI;
        /// <summary>
        /// Task names from the registry "Optin" value, in order. Row i of spCustomTasks belongs to
        /// sTuneUpTasks[i], so both must keep the same order.
        /// </summary>
        private String[] sTuneUpTasks;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why every UI
        /// change from the tick handler goes through Dispatcher.Invoke.
        /// </summary>
        private System.Timers.Timer timTuneUp;
        /// <summary>
        /// Kept so that updateTuneUpStepsUI can delete the same named task once the run is done.
        /// </summary>
        private Scheduler tsk;

        private Configurator.Maintain tuneUp;
        private String sCurrentTask;
        /// <summary>
        /// Index of the last task whose row has been advanced. Rows from this index onward are
        /// revisited only when the registry reports a later task.
        /// </summary>
        private int iPrevTaskIndex;

        private GARRIRAConfigReader.ConfigHelper configHelper;
        private int iCurrentTaskIndex;

        /// <summary>
        /// Session record shared through Application.Current.Properties["HPSF_Session"]. It is read
        /// back on load and written back when the scan completes, so results accumulate across
        /// pages.
        /// </summary>
        private HPSFSession SFSession;

        /// <summary>
        /// Delegates matching updateStepsUI, createTuneUpStepsUI and updateTuneUpStepsUI, so that
        /// worker and timer threads can call them through Dispatcher.Invoke.
        /// </summary>
        private delegate void SetTextCallback(int iStep, bool bResult);
        private delegate void SetTextCallbackCreateTuneUp(String sCurStep);
        private delegate void SetTextCallbackTuneUp(String sCurStep, bool bResult);

        #endregion

        #region Setup

        public MaintainTuneUpProgress()
        {
            InitializeComponent();

            // In right-to-left languages the whole page is mirrored and the back button is turned
            // 180 degrees so its arrow points the other way.
            if (HCSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }
            // The Unloaded handler stops the timer and re-enables Home, which Page_Loaded
            // disabled.
            this.Unloaded += new System.Windows.RoutedEventHandler(MaintainTuneUpProgress_Unloaded);

            // Both labels take 70% of the main window's current width; for example, a 1000 px
            // window gives 700 px labels.
            lblStatus.Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.7;
            lblAnalyzingDesc.Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.7;
        }

        #endregion

        #region Background Worker

        /// <summary>
        /// Runs off the UI thread after the last tune-up task is reported done. It performs the
        /// scan unless the app was started for a scheduled tune-up, then marks both default steps
        /// on the UI thread.
        /// </summary>
        private void bgScan_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //Make sure system info has been created so that the data file can be deleted
            //Just having this do while loop caused a HUGE spike in CPU and memory usage.
            //Only looping when there is a need fixed this issue, but there needs to be a basic delay.
            while (api.isSystemInfoRunning())
            {
                // Polls every 3 seconds; the scan does not begin until system info reports that it
                // is no longer running.
                Thread.Sleep(3000);
            }

            // A null property casts to a null string, which differs from "Tuneup", so manual runs
            // go through the package check and the scan.
            if ((string)System.Windows.Application.Current.Properties["ScheduledTask"] != "Tuneup")
            {
                //Check for updates if HPU is installed
                if (HCSettings.isHPUInstalled())
                {
                    //Don't download hpu packages when sfAutoInstall is disabled (only download as auto-install)
                    if (HCSettings.sfAutoInstall == "" || HCSettings.sfAutoInstall == "0")
                    {
                        // Reached only when HPU is installed and sfAutoInstall is empty or "0";
                        // the argument passes whether the account is an admin.
                        api.getHPUPackages(HCSettings.IsAccountAdmin());
                    }
                }

                //Delay the final scan of the System Analyzer if we are auto installing
                if (HCSettings.sfAutoInstall == "" || HCSettings.sfAutoInstall == "0")
                {
                    // The extra true argument is passed only when auto-install is off. With
                    // auto-install on, the one-argument form is used, which the comment above
                    // ties to delaying the final scan.
                    api.runHealthCheckScan(HCSettings.AslLanguage, true);
                }
                else
                {
                    // Reached when sfAutoInstall holds any value other than "" or "0".
                    api.runHealthCheckScan(HCSettings.AslLanguage);
                }

                //Load any new resources before updating the issues table
                HCSettings.loadApplicationResources(false);

                // Runs after loadApplicationResources, so the pending issues are updated with the
                // resources just loaded.
                HCSettings.UpdatePendingIssues(csSettings.TaskType.Tuneup);
            }

            // Both steps are always marked as passed here, including when the scan was skipped for
            // a scheduled tune-up. SystemAnalysis goes first because its handler shows the report
            // spinner that the second call then replaces.
            SetTextCallback dUpdateSteps = new SetTextCallback(updateStepsUI);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, dUpdateSteps, (int)MaintainTuneup.Step.SystemAnalysis, true);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, dUpdateSteps, (int)MaintainTuneup.Step.ReportResults, true);
        }

        /// <summary>
        /// The worker was started from code running on the dispatcher thread, so this handler runs
        /// there and may touch controls directly. It switches the page to its finished state before
        /// navigating.
        /// </summary>
        private void bgScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            api.setTuneUpLastRun();
            lblStatus.Text = HCSettings.getResourceTranslation("MAINTAIN_Tuneup_End");                
            lblAnalyzingDesc.Text = HCSettings.getResourceTranslation("MAINTAIN_Tuneup_EndInst");
            imgMonitor.IsEnabled = false;
            imgMagnifyTop.Visibility = System.Windows.Visibility.Hidden;
            pnlReturn.Visibility = System.Windows.Visibility.Visible;
            pnlCancel.Visibility = System.Windows.Visibility.Hidden;
            spBack.Visibility = System.Windows.Visibility.Visible;

            // Stores the session, with the results added during this run, where the next page's
            // Page_Loaded-style lookup can find it.
            System.Windows.Application.Current.Properties["HPSF_Session"] = SFSession;
            if ((string)System.Windows.Application.Current.Properties["ScheduledTask"] == "Tuneup")
            {
                // Scheduled tune-ups continue to MaintainAnalyzing; manual runs go to
                // MaintainActions. Any exception from that navigation is swallowed.
                if (NavigationService != null)
                    NavigationService.Navigate(new MaintainAnalyzing());
            }
            else
            {
                try {
                    if (NavigationService != null)
                    {
                        NavigationService.Navigate(new MaintainActions());
                    }
                }
                catch{}
            }
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// Goes back one page in this page's navigation history.
        /// </summary>
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Handle cancel click event
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //execute cancel at last stage of script execution
            Process.Start(HCSettings.getMainAppPath() + "HPTuneUp.exe", "/Cancel");

            // Cancelling starts HPTuneUp.exe with /Cancel first, then leaves the page through the
            // main window's frame.
            BelneVel wApp = (BelneVel)System.Windows.Application.Current.MainWindow;

            // A manual run returns to the previous page; a scheduled run goes to DiagnoseMain.
            if (string.IsNullOrEmpty((string) System.Windows.Application.Current.Properties["ScheduledTask"]))
                wApp.cfMainFrame.GoBack();
            else
                wApp.cfMainFrame.Navigate(new DiagnoseMain());
        }

        /// <summary>
        /// Takes the user to the maintenance actions page from the finished state.
        /// </summary>
        private void btnReturn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            NavigationService.Navigate(new MaintainActions());
        }

        #endregion

        #region User Interface

        /// <summary>
        /// Runs on the UI thread once per task name during the first timer tick. It appends one row
        /// whose spinner starts hidden and whose label shows the task's localized title.
        /// </summary>
        private void createTuneUpStepsUI(String sCurStep)
        {
            // The same bitmap is given to each row's image; the row's style resource supplies the
            // rotation.
            BitmapImage bmpProgress = new BitmapImage(new Uri("/Resources/shared/colorProgress.png", UriKind.Relative));
            spLoading.Visibility = System.Windows.Visibility.Collapsed;

            #region tuneup steps UI
            /*==========Custom Tasks==============*/

            StackPanel sp = new StackPanel();
            // Each row is a horizontal panel holding the image at child 0 and the label at child
            // 1. updateTuneUpStepsUI casts the children by these positions.
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            sp.Height = 35;

            //create the image
            Image imgCur = new Image();
            imgCur.Source = bmpProgress;
            imgCur.SetResourceReference(FrameworkElement.StyleProperty, "trigRefreshRotate");
            // Rotation is about the image centre, with a starting angle of zero, so the style's
            // rotation can spin it in place.
            imgCur.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.Angle = 0.0;
            imgCur.RenderTransform = rotateTransform;
            imgCur.Width = 30;

            //create the text
            System.Windows.Controls.Label lblCur = new System.Windows.Controls.Label();
            lblCur.HorizontalAlignment= System.Windows.HorizontalAlignment.Left;
            lblCur.SetResourceReference(FrameworkElement.StyleProperty, "bodyLabel");

            //get task name
            configHelper = (GARRIRAConfigReader.ConfigHelper)System.Windows.Application.Current.Properties["ConfigHelper"];
            // Also refreshes the tuneUp field from the shared ConfigHelper. The title is found by
            // looking up the step name as a troubleshoot resource and localizing it into the ASL
            // language.
            tuneUp = configHelper.getMaintainProperties();
            Configurator.Troubleshoot ts = configHelper.getTroubleshootProperties();
            String sTaskName = configHelper.getLocalization(ts.getResource(sCurStep).Title, HCSettings.getAslLanguage());

            lblCur.Content = sTaskName;
            // The spinner stays hidden until updateTuneUpStepsUI reaches this row's step.
            imgCur.IsEnabled = false;
            imgCur.Visibility = System.Windows.Visibility.Hidden;
            
            sp.Children.Add(imgCur);
            sp.Children.Add(lblCur);

            // Rows are appended in call order, which is sTuneUpTasks order, so row indices match
            // task indices.
            spCustomTasks.Children.Add(sp);

            //create the default tasks
            spAnalyzing.Visibility = System.Windows.Visibility.Visible;
            spReport.Visibility = System.Windows.Visibility.Visible;

            #endregion

            //For deployment
            timTuneUp.Interval = 5000;
            // Called once per task, so the timer is restarted each time with a 5-second interval
            // that replaces the 6-second first interval. Setting bHasCreatedUI here makes later
            // ticks track progress.
            timTuneUp.AutoReset = true;
            timTuneUp.Start();
            bHasCreatedUI = true;
        }

        /// <summary>
        /// Reads one value from the tune-up registry key. Returns "-999" when the value is missing.
        /// It also returns "-999" on any exception, including a missing key, because OpenSubKey
        /// then yields null and the member call throws, and a non-string value, because the cast
        /// throws. Callers treat "-999" as "cleared".
        /// </summary>
        private String getRegValue(String sKey )
        {
            try
            {
                // set64BitPath adds a segment to the SOFTWARE path before the vendor subkey.
                using (RegistryKey RegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + HCSettings.set64BitPath() + "MellaDor\\HPActiveSupport\\GARRIRA\\Tune-up"))
                {
                    return (String)RegKey.GetValue(sKey, "-999");
                }
            }
            catch
            {
                return "-999";
            }
        }

        /// <summary>
        /// Stops and disposes the timer if one was created. It also removes this page from the back
        /// stack, so Back does not return to a finished or abandoned run, and re-enables Home.
        /// </summary>
        private void MaintainTuneUpProgress_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (timTuneUp != null)
            {
                timTuneUp.Stop();
                timTuneUp.Dispose();
            }

            BelneVel wApp = (BelneVel)System.Windows.Application.Current.MainWindow;
            wApp.cfMainFrame.RemoveBackEntry();
            wApp.btnHome.IsEnabled = true;
        }

        /// <summary>
        /// Loads or creates the session and checks tune-up settings before anything runs. Only when
        /// a task list exists, or can be saved from config, does it create the resources folder,
        /// start the task and start the progress timer. Any exception is shown in a message box.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (System.Windows.Application.Current.Properties["HPSF_Session"] != null)
                {
                    SFSession = (HPSFSession)System.Windows.Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    // With no session stored by an earlier page, a new one is started with an
                    // unknown launch point.
                    SFSession = new HPSFSession(HPSFSession.LaunchPoint.Unknown);
                }


                //manual downloads check
                bool bCheckTuneUpVisible = false;
                // The consent dialog appears only for manual launches with sfAutoInstall empty or
                // "0"; it is modal, so loading waits for it.
                if (string.IsNullOrEmpty((string)System.Windows.Application.Current.Properties["ScheduledTask"]))
                {
                    if (HCSettings.sfAutoInstall == "" || HCSettings.sfAutoInstall == "0")
                    {
                        new DialogWindows.UpdateConsent().ShowDialog();
                    }
                }

                //check if we need to prev settings page
                if (string.IsNullOrEmpty(HCSettings.TuneupSettingTasks))
                {
                    // With no saved task list and modified settings, a manual run shows a message
                    // and opens the Tune-Up settings tab instead of starting. Unmodified settings
                    // fall back to the config defaults.
                    if (string.IsNullOrEmpty((string)System.Windows.Application.Current.Properties["ScheduledTask"]) )
                    {
                        if (HCSettings.TuneupSettingModified == "Yes")
                        {
                            new DialogWindows.GenMessage(DialogWindows.GenMessage.GenericMessage.TuneUPOptions).ShowDialog();
                            NavigationService.Navigate(new GalroMex.Pages.Settings(Settings.SettingsTabSection.TuneUp));
                        }
                        else
                        {
                            saveDefaultTasksFromConfig();
                            bCheckTuneUpVisible = true;
                        }
                    }
                    else
                    {
                        //if scheduled task and validation of prev settings failed, close app
                        if (HCSettings.TuneupSettingModified == "Yes")
                        {
                            // A scheduled run cannot show the settings page, so with modified
                            // settings and no saved tasks the application shuts down.
                            System.Windows.Application.Current.Shutdown();
                        }
                        else
                        {
                            saveDefaultTasksFromConfig();
                            bCheckTuneUpVisible = true;
                        }
                    }
                }
                else
                {
                    // A saved task list already exists, so the run proceeds as is.
                    bCheckTuneUpVisible = true;
                }


                //this is to show the proper UI
                if (bCheckTuneUpVisible)
                {
                    //Create Resources direcotry if does not exitst
                    //this resources folder need to be created since TU csv file will check thisduring startup
                    string resourcesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // The folder sits under the user's local application data; the comment above
                    // links its presence to the tune-up CSV startup check.
                    resourcesFolder += "\\MellaDor\\IXVEVO Support Framework\\Resources";
                    if (!Directory.Exists(resourcesFolder))
                    {
                        Directory.CreateDirectory(resourcesFolder);
                    }


                    BelneVel wApp = (BelneVel)System.Windows.Application.Current.MainWindow;
                    // Home stays disabled while the tune-up runs; Unloaded turns it back on.
                    wApp.btnHome.IsEnabled = false;
                    // Both flags are reset so that the first tick builds the task rows.
                    bHasCreatedUI = false;
                    bFirstTimerEvent = true;

                    //Create a task
                    tsk = new Scheduler();
                    // The task is created under the current user name and started by the same name
                    // that updateTuneUpStepsUI later deletes.
                    tsk.createTuneUpTask(Environment.UserName, "IXVEVO Total Care Tune-Up", "Runs a tune-up");

                    //Start the task to run tune-up
                    tsk.startTask("IXVEVO Total Care Tune-Up");

                    //Set up the timer that checks results
                    timTuneUp = new System.Timers.Timer();
                    // The first tick comes 6 seconds after load and builds the rows; later ticks
                    // use the 5-second interval set in createTuneUpStepsUI.
                    timTuneUp.Interval = 6000;
                    timTuneUp.Elapsed += new ElapsedEventHandler(timTuneUp_Elapsed);
                    timTuneUp.Start();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Handle the tune-up timer tick and follow the progress of the tasks
        /// </summary>
        private void timTuneUp_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The first tick builds the rows from "Optin". Every later tick compares the
            // registry's "currentTask" with the list and advances rows that are behind.
            if (!bHasCreatedUI)
            {
                //Create the list of tasks to gauge when we need to move forward
                sTuneUpTasks = getRegValue("Optin").Split(',');
                // Each row is built through a blocking Invoke on the dispatcher, so all rows exist
                // before the indices are reset below.
                SetTextCallbackCreateTuneUp dCreateTuneUp = new SetTextCallbackCreateTuneUp(createTuneUpStepsUI);

                for (int iTask = 0; iTask < sTuneUpTasks.Length; iTask++)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, dCreateTuneUp, sTuneUpTasks[iTask]);
                }
                iCurrentTaskIndex = 0;
                iPrevTaskIndex = 0;
                // Start on a running timer has no effect, so the interval set while building rows
                // stays in force.
                timTuneUp.Start();

                // Marks when the first task's timing starts.
                SFSession.ResourceDurationTime = DateTime.Now;
            }
            else
            {
                // For example, with Optin "A,B,C" and currentTask "B", the loop below sets the
                // index to 1.
                sCurrentTask = getRegValue("currentTask");
                
                //Get our position within the Tune-up
                for (int iTask = 0; iTask < sTuneUpTasks.Length; iTask++)
                {
                    if (sTuneUpTasks[iTask] == sCurrentTask)
                    {
                        iCurrentTaskIndex = iTask;
                        break;
                    }
                }

                //If the reg is cleared, assume we're done.
                if (sCurrentTask == "-999")
                {
                    // "-999" matches no task name, so the index is forced to the last task. This
                    // lets the rows before the last one be advanced on the same tick.
                    iCurrentTaskIndex = sTuneUpTasks.Length - 1;
                }

                //Update the UI accordingly.
                if (iCurrentTaskIndex > iPrevTaskIndex)
                {
                    // Every task before the current one is settled in order. Each call advances
                    // the next row's spinner and reports the settled task's result. Tasks from the
                    // current one onward are skipped.
                    SetTextCallbackTuneUp dUpdateTuneUp = new SetTextCallbackTuneUp(updateTuneUpStepsUI);
                    for (int iTask = iPrevTaskIndex; iTask < sTuneUpTasks.Length; iTask++)
                    {
                        bool bPass = true;
                        // The registry value named after a task must equal "0" for a pass. In the
                        // A,B,C example, moving to B checks A's value and calls
                        // updateTuneUpStepsUI with "B". iTask stays below the current index, so
                        // iTask + 1 never passes the last task.
                        if (iTask < iCurrentTaskIndex)
                        {
                            //These tasks are "OK", it's fine to assume a pass when you switch to the next index.
                            if (getRegValue(sTuneUpTasks[iTask]) != "0")
                            {
                                bPass = false;
                            }
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, dUpdateTuneUp, sTuneUpTasks[iTask + 1], bPass);

                            // Resets the timing start for the task that has just begun.
                            SFSession.ResourceDurationTime = DateTime.Now;
                        }
                    }
                    // Remembered so that later ticks do not report the same tasks again.
                    iPrevTaskIndex = iCurrentTaskIndex;
                }

                if (sCurrentTask == "-999")
                {
                    SetTextCallbackTuneUp dUpdateTuneUp = new SetTextCallbackTuneUp(updateTuneUpStepsUI);
                    // The last task has no successor, so "done" reports it instead. Because Invoke
                    // blocks and the done path stops the timer, this normally happens once.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, dUpdateTuneUp, "done", true);
                }
            }
        }

        /// <summary>
        /// Shows a result for one of the two default steps: stops its spinner, sets a pass or fail
        /// icon and appends the translated Pass/Fail text. A step value matching neither case
        /// changes nothing.
        /// </summary>
        private void updateStepsUI(int iStep, bool bResult)
        {
            BitmapImage bmpUnPassed = new BitmapImage(new Uri("/Resources/shared/criticalsmall.png", UriKind.Relative));
            BitmapImage bmpPassed = new BitmapImage(new Uri("/Resources/shared/greencheck.png", UriKind.Relative));

            switch (iStep)
            {
                case (int)MaintainTuneup.Step.SystemAnalysis:
                    imgAnalyzing.IsEnabled = false;
                    // The report spinner is shown and started when analysis finishes, so the
                    // spinner moves to the next step.
                    imgReport.Visibility = System.Windows.Visibility.Visible;
                    imgReport.IsEnabled = true;

                    if (!bResult)
                    {
                        imgAnalyzing.Source = bmpUnPassed;
                        txtAnalyzing.Text = txtAnalyzing.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgAnalyzing.Source = bmpPassed;
                        txtAnalyzing.Text = txtAnalyzing.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    break;

                case (int)MaintainTuneup.Step.ReportResults:
                    imgReport.IsEnabled = false;

                    if (!bResult)
                    {
                        imgReport.Source = bmpUnPassed;
                        txtReport.Text = txtReport.Text + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgReport.Source = bmpPassed;
                        txtReport.Text = txtReport.Text + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    break;
            }
        }

        /// <summary>
        /// Assume the result passed in is from the previous task in TuneUp.cs
        /// </summary>
        private void updateTuneUpStepsUI(String sCurStep, bool bResult)
        {
            BitmapImage bmpUnPassed = new BitmapImage(new Uri("/Resources/shared/criticalsmall.png", UriKind.Relative));
            BitmapImage bmpPassed = new BitmapImage(new Uri("/Resources/shared/greencheck.png", UriKind.Relative));
            
            try
            {
                //Find the index of the previous step
                String sResultType = "";
                int iRelated = 0;
                int iCurrent = 0;

                // For "done" the named task is deleted first. The last task's own registry value
                // overrides the result, so anything other than "0" becomes a failure.
                if (sCurStep == "done")
                {
                    tsk.deleteTask("IXVEVO Total Care Tune-Up");
                    iRelated = sTuneUpTasks.Length-1;
                    sResultType = sTuneUpTasks[sTuneUpTasks.Length - 1];
                    if (getRegValue(sResultType) != "0")
                    {
                        bResult = false;
                    }
                }
                else
                {
                    // For a step at index i above 0, row i gets a spinner and row i - 1 gets the
                    // result. For the first task, or a name not in the list, iCurrent stays 0 and
                    // sResultType stays empty, so only row 0's spinner changes.
                    for (int i = 0; i < sTuneUpTasks.Length; i++)
                    {
                        if (sCurStep == sTuneUpTasks[i])
                        {
                            //We've found the step. Now we need to move forward and update.
                            if (i > 0)
                            {
                                iRelated = i - 1;
                                iCurrent = i;
                                sResultType = sTuneUpTasks[i - 1];
                            }
                        }
                    }
                    //Move forward.. The image will always be the first element
                    StackPanel spCurrentTask = (StackPanel)(spCustomTasks.Children[iCurrent]);
                    // Child 0 of a row is its image, as built in createTuneUpStepsUI.
                    Image imgCur = (Image)spCurrentTask.Children[0];
                    imgCur.IsEnabled = true;
                    imgCur.Visibility = System.Windows.Visibility.Visible;
                }

                // Without a previous task and outside "done" there is nothing to report, so the
                // method stops here.
                if (sResultType != "" || sCurStep == "done")
                {
                    StackPanel sp = (StackPanel)(spCustomTasks.Children[iRelated]);
                    Image imgRelated = (Image)sp.Children[0];
                    System.Windows.Controls.Label lblRelated = (System.Windows.Controls.Label)sp.Children[1];

                     //If we are done, end the tune-up timer and update.
                    if (sCurStep == "done")
                    {
                        // Stopping the timer here ends the per-tick "done" calls. The analyzing
                        // spinner starts before the worker so the default steps show activity
                        // during the scan.
                        timTuneUp.Stop();
                        imgRelated.IsEnabled = false;
                        imgRelated.Visibility = System.Windows.Visibility.Visible;
                        imgAnalyzing.Visibility = System.Windows.Visibility.Visible;
                        imgAnalyzing.IsEnabled = true;
                        
                        bgScan = new BackgroundWorker();
                        bgScan.WorkerSupportsCancellation = true;
                        bgScan.DoWork += new DoWorkEventHandler(bgScan_DoWork);
                        bgScan.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgScan_RunWorkerCompleted);
                        bgScan.RunWorkerAsync();
                    }

                    // The result row's spinner is stopped and will show the pass or fail icon set
                    // below.
                    imgRelated.Visibility = System.Windows.Visibility.Visible;
                    imgRelated.IsEnabled = false;

                    //Create Resource issues row
                    SFSession.ResourceLaunch = HPSFSession.ResourceLaunchEnum.CommandLine;
                    SFSession.ResourceName = sResultType;

                    GARRIRAConfigReader.ConfigHelper configHelper = (GARRIRAConfigReader.ConfigHelper)System.Windows.Application.Current.Properties["ConfigHelper"];
                    Configurator.Troubleshoot troubleshootHelper = configHelper.getTroubleshootProperties();
                    // The config must contain a troubleshoot resource with this name; otherwise
                    // the member reads below throw and the message box shows the error.
                    Configurator.Troubleshoot.Resource resourceHelper = troubleshootHelper.getResource(sResultType);

                    SFSession.ResourceTypeString = resourceHelper.Type;
                    SFSession.ResourceIsCustomUI = resourceHelper.CustomUI;

                    if (bResult)
                    {
                        SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Pass;
                        imgRelated.Source = bmpPassed;
                        lblRelated.Content = lblRelated.Content + " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }
                    else
                    {
                        SFSession.ResourceResult = HPSFSession.ResourceResultEnum.Fail;
                        imgRelated.Source = bmpUnPassed;
                        lblRelated.Content = lblRelated.Content + " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }

                    // sResultType always holds a task name here, so a resource row is added for
                    // every reported task, with an empty duration.
                    if (sResultType != "done")
                    {
                        SFSession.ResourceDuration = "";
                        SFSession.addResourceInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while updating a row is shown to the user instead of ending the
                // timer thread's Invoke call with an exception.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Saves tasks avaiable under config file into TuneupSettingTasks config setting
        /// </summary>
        private void saveDefaultTasksFromConfig()
        {
            // Builds a comma-separated list of enabled resource names from the Maintain config and
            // saves it as the tune-up task setting. Any exception is swallowed and the setting is
            // left unchanged.
            try
            {
                String scurrentTasks = "";

                GARRIRAConfigReader.ConfigHelper mainconfigHelper = (GARRIRAConfigReader.ConfigHelper)System.Windows.Application.Current.Properties["ConfigHelper"];
                Maintain mainTuneUp = mainconfigHelper.getMaintainProperties();

                foreach (Maintain.Tuneup.Resources.Resource res in mainTuneUp.TuneupSection.ResourcesSection.ResourceList)
                {
                    // Only resources whose Enabled value is exactly "1" are kept, each followed by
                    // a comma.
                    if (res.Enabled == "1")
                    {
                        scurrentTasks += res.Name + ",";
                    }
                }

                // For example, A and C enabled with B disabled gives "A,C,", saved as "A,C". With
                // none enabled, the setting stays empty.
                if (!String.IsNullOrEmpty(scurrentTasks))
                {
                    HCSettings.TuneupSettingTasks = scurrentTasks.Remove(scurrentTasks.Length - 1, 1);
                }
            }
            catch{}
        }
    }
}
