/*
 * Repairs the single issue whose GUID is passed in, as a window that is the whole visible run. On
 * load it opens a new session, reads the stored check results, finds the row for the GUID and
 * shows its symptom. It then runs the repair on a BackgroundWorker. The completion handler records
 * the outcome as one session action, saves the session and shows pass or fail. If no row matches,
 * only the fail status and OK are shown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using static HP.ActiveSupportLibrary.Issues.FixableIssues;
using GalroMex.Data;



namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SolutionScriptRepair.xaml
    /// </summary>
    public partial class SolutionScriptRepair : Window
    {
        private csSettings SFSettings = new csSettings();
        /// <summary>
        /// Created in Window_Loaded before repairIssue runs, so addObjectAction, reached only from
        /// the completion handler, always finds it set.
        /// </summary>
        private HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;

        /// <summary>
        /// Set once by the constructor; read by the row filter on the UI thread and by every
        /// library call on the worker thread.
        /// </summary>
        private string strGuid = "";
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Both are filled from the matching row before the worker starts and are read back on
        /// completion to label and rank the logged action.
        /// </summary>
        private string strSymptom = "";
        private string strSeverity = "";

        public SolutionScriptRepair(string sGuid)
        {
            strGuid = sGuid;
            InitializeComponent();
            SFSettings.setTranslationFiles();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            // Taken from the property with no default title, so an absent "HPSF_AppName" leaves
            // both the label and the title null.
            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);

        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                this.Left -= e.HorizontalChange;
            }
            else
            {
                this.Left += e.HorizontalChange;
            }
            this.Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Each close path ends the whole process, so this window is the only UI of its run.
            Close();
            Environment.Exit(0);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancellation is only requested; the worker never checks CancellationPending, and
                // Environment.Exit ends the process anyway.
                if (bgWorker != null) bgWorker.CancelAsync();
            }
            catch
            {
            }
            Close();
            Environment.Exit(0);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Environment.Exit(0);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The session must exist before repairIssue, because the repair's outcome is logged
            // into it.
            SFSession = new HPSFSession(false);
            repairIssue();
        }
        private void repairIssue()
        {
            // Loads fresh results from storage rather than reading a cached result set, so the
            // lookup sees the current stored state.
            dsActiveCheckRes ds = new dsActiveCheckRes();
            ds.loadAcData("", false);
            // The GUID goes into the filter unquoted; no match shows a failed status without
            // starting the worker.
            DataRow[] AC_Results = ds.AC_Results.Select("GUID='" + strGuid + "'");
            if (AC_Results != null && AC_Results.Length > 0)
            {
                DataRow redr = AC_Results[0];
                strSeverity = (string)redr["Severity"];
                strSymptom = (string)redr["Symptom"];
                txtInstalling.Text = strSymptom;
                bgWorker = new BackgroundWorker();
                bgWorker.WorkerSupportsCancellation = true;
                bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                // The worker is started from the UI thread, so RunWorkerCompleted is raised back
                // on the UI thread and may touch the controls directly.
                bgWorker.RunWorkerAsync();
            }
            else
            {
                // Shown as the translated status label, a colon and a space, then the translated
                // fail word.
                txtStatus.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Fail");
                spOk.Visibility = System.Windows.Visibility.Visible;
                spCancel.Visibility = System.Windows.Visibility.Collapsed;
                LayoutChangeWaiter.Visibility = System.Windows.Visibility.Collapsed;
                
            }

        }
        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                spOk.Visibility = System.Windows.Visibility.Visible;
                spCancel.Visibility = System.Windows.Visibility.Collapsed;
                LayoutChangeWaiter.Visibility = System.Windows.Visibility.Collapsed;
                // If DoWork threw, Result is false, so the action is logged and shown as failed.
                bool bFixed = (bool)e.Result;
                // The action is logged before the status text changes; a logging failure is
                // swallowed inside addObjectAction, so the status is still shown.
                addObjectAction(strGuid, strSeverity, strSymptom, bFixed);

                if (!bFixed)
                {
                    txtStatus.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Fail");
                }
                else
                {
                    txtStatus.Text = SFSettings.getResourceTranslation("TS_Status") + ": " + SFSettings.getResourceTranslation("COMMON_Pass");
                }
                

            }
            catch
            {
            }
        }
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A new library instance per run; nothing in this class shares it across runs.
                ActiveSupportLibrary hp = new ActiveSupportLibrary();
                bool bFixed = true;
                bool bStillDetected = false;
                // The issue counts as fixed only when the solution ran and a rescan no longer
                // detects it; otherwise it is saved as failed.
                bool bRan = hp.runHealthCheckSolution(strGuid, "APMode",false);
                if (bRan)
                {
                    // Rescans only this GUID so the detection check that follows reflects the
                    // state after the repair.
                    hp.runHealthCheckSingleScan(strGuid);
                    //check for fix
                    bStillDetected = SFSettings.isIssueDetected(strGuid); 
                }
                if (bStillDetected || !bRan)
                {
                    // Reached both when the solution did not run and when it ran but the issue is
                    // still detected; bStillDetected stays false when bRan is false.
                    hp.saveFailedIssue(strGuid);
                    bFixed = false;
                }

                e.Result = bFixed;
            }
            catch (Exception ex)
            {
                // Runs on the worker thread; the run counts as not fixed.
                e.Result = false;
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Fills the session's single current action from the arguments and then saves the session;
        /// every exception is swallowed, so the caller cannot tell whether logging succeeded.
        /// </summary>
        private void addObjectAction(string sGuid, string sSeverity, string sName, bool isFixed)
        {
            try
            {
                SFSession.ActionGuid = sGuid;

                // Any severity other than "Critical" or "Recommended", including an empty string,
                // is logged as Tip; for example, a row whose Severity is "Optional" gets
                // ActionImportanceEnum.Tip.
                if (sSeverity == "Critical") SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Critical;
                else if (sSeverity == "Recommended") SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Recommended;
                else SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Tip;

                SFSession.ActionName = sName;

                if (isFixed)
                {
                    SFSession.ActionResult = IssueResult.ProblemFixed;
                }
                else
                {
                    SFSession.ActionResult = IssueResult.ProblemNotFixed;
                }

                // No package name is recorded for an automatic script repair, so it is set to an
                // empty string.
                SFSession.ActionSoftPaq = "";
                SFSession.ActionSource = HPSFSession.ActionSourceEnum.AutomaticMaintenance;
                // The status is always Successful; the fixed or not-fixed outcome is carried by
                // ActionResult.
                SFSession.ActionStatus = HPSFSession.ActionStatusEnum.Successful;
                SFSession.ActionType = HPSFSession.ActionTypeEnum.Solution;

                // The action is added before the session is closed and saved, so the save includes
                // it.
                SFSession.addActionInfo();
                // Saves the session right after recording this single action.
                SFSession.closeSaveSession(false);
            }
            catch
            {

            }
        }
    }
}
