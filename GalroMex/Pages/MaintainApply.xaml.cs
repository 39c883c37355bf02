/*
 * Runs the fixes chosen on the analysis results and shows how each one is going. When the page
 * loads it makes two copies of the shared results table: one is bound to the list view and gets
 * added Progress and Step columns, and a BackgroundWorker reads the other. The worker creates a
 * restore point, checks disk space and the connection flag, and downloads SoftPaq items. It then
 * runs object fixes, installs SoftPaqs and installs HPU items, reporting each stage to
 * updateStepsUI on the UI thread. A 1.5-second timer copies registry progress values into the list
 * rows, and the completion handler picks a restart or completion dialog or navigation back.
 */
using System;
using System.Data;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Media.Imaging;

using Microsoft.Win32;
using System.Collections.Generic;
using System.Globalization;

using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using HP.ActiveSupportLibrary.Scheduler;
using GalroMex.Classes.General;



namespace GalroMex.Pages
{
    public partial class MaintainApply : Page
    {

        #region "Class Fields"

        /// <summary>
        /// Created in Page_Loaded with cancellation support; its DoWork handler does all the fixing
        /// and its RunWorkerCompleted handler picks the next screen.
        /// </summary>
        BackgroundWorker bgWorker = null;
        /// <summary>
        /// Shared helper used by the worker for restore points, scans, fix runs, logging,
        /// failed-issue records and scheduled-task removal.
        /// </summary>
        ActiveSupportLibrary api = new ActiveSupportLibrary();
     
        /// <summary>
        /// Set once by the constructor; when true, the return label on completion shows the text
        /// for going back to the diagnose cards.
        /// </summary>
        bool bIsFromGetAssist = false; 

        /// <summary>
        /// Copy of the results table bound to lvActions; it holds the extra Progress and Step
        /// columns that the progress tick and updateIssueImage write to.
        /// </summary>
        DataTable dtResList = null;
        /// <summary>
        /// Separate copy of the same results that the worker reads to build the SoftPaq and HPU
        /// lists and to run object fixes; it has no Progress or Step columns.
        /// </summary>
        DataTable dtResults = null;
        /// <summary>
        /// One-shot timer started after a normal, unscheduled completion; when it fires it calls
        /// goBack on the UI thread.
        /// </summary>
        System.Timers.Timer timCompleted = null;
        /// <summary>
        /// Session that collects action results. It is taken from the application properties or
        /// newly built, and it is written back to the properties when the page unloads.
        /// </summary>
        HPSFSession SFSession = null;
        /// <summary>
        /// Raised by the cancel button and read by the worker between items, so a cancel takes
        /// effect after the item in progress finishes.
        /// </summary>
        bool bIsCancelled = false;

        /// <summary>
        /// Repeating timer that polls install progress; it is stopped by step 6 of updateStepsUI,
        /// by the back and cancel buttons and on unload.
        /// </summary>
        System.Timers.Timer timProgress = null;

        /// <summary>
        /// Status icons for the step rows: failure, pass, and a recommendation mark that step 1
        /// uses when no restore point could be made.
        /// </summary>
        BitmapImage biFail = new BitmapImage(new Uri("/Resources/shared/criticalsmall.png", UriKind.Relative));
        BitmapImage biOk = new BitmapImage(new Uri("/Resources/shared/greencheck.png", UriKind.Relative));
        BitmapImage biRec = new BitmapImage(new Uri("/Resources/shared/recommendedyellow.png", UriKind.Relative));

        csTasks cTasks = new csTasks();
        csSettings HCSettings = new csSettings();

        /// <summary>
        /// GUID of the action the progress tick saw last time. When a new GUID appears, the earlier
        /// row is set to 100, and the cancel button passes this value to the relaunched program in
        /// Analysis mode.
        /// </summary>
        string sPrevIssue = "";
        /// <summary>
        /// Either "Download" or "Install", set by each progress tick. It lets the first install
        /// tick after a download reset progress instead of adding to the download percentage.
        /// </summary>
        string sStepApplying = "";

        #endregion




        #region "Constructor & Destructor"

        /// <summary>
        /// isFromGetAssist tells whether the page was opened from the diagnose cards, which only
        /// changes the return label text at the end.
        /// </summary>
        public MaintainApply(bool isFromGetAssist)
        {
            InitializeComponent();

            // For right-to-left languages the whole page is mirrored, and the back button is
            // rotated 180 degrees as well.
            if (HCSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }



            // The Unloaded handler stops the timers, re-enables the main window buttons, stores
            // the session and clears the ScheduledTask property.
            this.Unloaded += new RoutedEventHandler(MaintainApply_Unloaded);

            ///////////////////////////////////////////////////
            //Verify if this page is being called from the 
            //diagnose cards or from the main menu.
            ////////////////////////////////////////////////////          

            bIsFromGetAssist = isFromGetAssist;

        }


        #endregion





        #region "Background Work"

        //////////////////////////////////////////////
        //Perform all operations to be done in the 
        //background, not to interfere with the UI
        /////////////////////////////////////////////
        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception from here to the end skips the remaining stages and goes to the catch,
            // which reports step 6 as failed. The scheduled-task deletion in finally runs either
            // way.
            try
            {

                /////////////////////////////////////////////////
                //Retrieve all the updates the Client Software
                //Updater should apply on this machine
                /////////////////////////////////////////////////                                
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    // Reuses the session held in application properties so that actions add to the
                    // running session; only when none exists is a new one started.
                    SFSession = (HPSFSession)Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    SFSession = new HPSFSession(HPSFSession.LaunchPoint.CornerHelper);
                }



                

                // Both lists are built from dtResults before any work starts, so changes made to
                // the shared table after this point have no effect on this run.
                FixableIssues[] HCsoftpaqs = getHCSoftPaqIssues();


                // HPU items are rows whose AutoSolution is "HPU"; they go through a separate
                // install call after the SoftPaqs.
                FixableIssues[] HCupdateHPU = getHPUIssues();    



                ///////////////////////////////////
                //Create a system restore point
                ///////////////////////////////////
                Boolean bResult = api.createRestorePoint("HPSF Applying updates");
                // Dispatcher.Invoke blocks until updateStepsUI has run on the UI thread, so each
                // step row is updated before the worker moves to the next stage. The restore point
                // result is reported as step 1.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 1, bResult);



                ///////////////////////////////////
                //Verify disk space
                ///////////////////////////////////
                Boolean diskSpaceOk = cTasks.has15PercentFreeDiskSpace();
                // Step 2 reports the disk space check. Its result is shown only and does not take
                // part in the final pass or fail.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 2, diskSpaceOk);



                ////////////////////////////////////////
                //Verify if there is internet connection
                ////////////////////////////////////////
                Boolean isConnectedToInternet = (Boolean)Application.Current.Properties["InternetConnection"];
                // The connection flag comes from application properties and is unboxed directly,
                // so a missing entry throws and ends in the catch with step 6 failed. Step 3
                // displays it and nothing more.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 3, isConnectedToInternet);


                ///////////////////////////////////////
                //Download only if there's a connection.
                ///////////////////////////////////////                
                csUpdates updHCSFW = new csUpdates();


                
                //********************************************************************DOWNLOAD
                if ((HCsoftpaqs != null && HCsoftpaqs.Length > 0))
                {

                    // Starts as true, so step 4 is reported as passed if the inner check finds
                    // nothing to download.
                    Boolean isDownloadSuccessful = true;
                    if (isConnectedToInternet)
                    {
                        // Always true here because the outer condition already tested it; the
                        // download call gets the full SoftPaq list.
                        if (HCsoftpaqs != null && HCsoftpaqs.Length > 0)
                        {
                            isDownloadSuccessful = updHCSFW.downloadACUpdates(HCsoftpaqs);
                        }

                        // Step 4 reports the download result; updateStepsUI leaves the controls as
                        // they are for that step.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 4, isDownloadSuccessful);
                    }
                    else
                    {
                        // With SoftPaqs to install but no connection, the download step is
                        // reported as failed. Installation is still attempted below.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 4, false);
                    }
                }

                else if (HCupdateHPU != null && HCupdateHPU.Length > 0)
                {
                    // Only HPU items are queued, so there is nothing to download and step 4 is
                    // reported as passed.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 4, true);
                }
                else
                {
                    // Neither list has entries, so step 5 marks the download row as not
                    // applicable.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 5, true);
                }




                // Checked once between download and install. A cancel pressed during download
                // stops the run here, before any fix is applied, and the finally block still
                // removes the scheduled task.
                if (bIsCancelled == true)
                {
                    bgWorker.CancelAsync();
                    return;
                }




                //********************************************************************INSTALL

                ///////////////////////////////////////////////////////////
                //Apply the Object Fixes first.
                ///////////////////////////////////////////////////////////

                Boolean isDone = runHCObjectsFix();


                // These two flags, together with the restore point result, can turn isDone false
                // at the end. Disk space and connection results never affect it.
                Boolean isCriticalSoftPaqOk = true;
                Boolean isAllCompleted = true;


                // The session is looked up again because the object fixes above may have written
                // actions to SFSession.
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    SFSession = (HPSFSession)Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    SFSession = new HPSFSession(HPSFSession.LaunchPoint.CornerHelper);
                }


                // The session is saved to its temporary store before SoftPaqs are installed, then
                // replaced and saved again after the install loop.
                SFSession.saveTempSession();


                ////////////////////////////////////
                //Install all SoftPaqs from the list
                ////////////////////////////////////
                string[] arrSoftPaqIssues = new string[HCsoftpaqs == null ? 0 : HCsoftpaqs.Length];
                // Index of the next free slot in arrSoftPaqIssues; it grows only for SoftPaqs that
                // installed but are still detected by the rescan.
                int iCounterSP = 0;
                if (HCsoftpaqs != null && HCsoftpaqs.Length > 0)
                {
                    // Each returned item carries its own Result, and the branches below treat
                    // Success, GoodNoReboot and NA as installed and anything else as a failed
                    // install.
                    foreach (FixableIssues fSP in updHCSFW.installSoftpaqs(HCsoftpaqs, false))
                    {


                        // Timestamp for the log entries written for this SoftPaq.
                        DateTime dt = System.DateTime.Now;         
                        bool isIssueStillDetected = false;


                        // Read once so that every branch below tests the same value.
                        FixableIssues.IssueResult ir = fSP.Result;


                        /////////////////////
                        //Set Actions & UI
                        ////////////////////
                        if (ir == FixableIssues.IssueResult.Success || ir == FixableIssues.IssueResult.GoodNoReboot || ir == FixableIssues.IssueResult.NA)
                        {
                            // A GoodNoReboot result sets the RebootRequired property to "True",
                            // which the completion handler reads to decide on the restart prompt.
                            if (ir == FixableIssues.IssueResult.GoodNoReboot)
                            {
                                Application.Current.Properties["RebootRequired"] = "True";
                                
                                //***********************************************UPDATE UI: FIXED WITH REBOOT

                                api.removeIssueFromUI(fSP.IssueID);

                                updateIssueImage(fSP.IssueID, true);
                            }                            
                            else if (ir == FixableIssues.IssueResult.Success)
                            {                                
                                // A Success result is not trusted on its own: the issue is scanned
                                // again first and only counts as fixed if the scan no longer finds
                                // it.
                                api.runHealthCheckSingleScan(fSP.IssueID);
                                // isIssueDetected returns true when the rescan still finds the
                                // issue, so the fix did not take, and that branch records a failure.
                                isIssueStillDetected = HCSettings.isIssueDetected(fSP.IssueID);

                                
                                if (isIssueStillDetected)
                                {
                                    updateIssueImage(fSP.IssueID, false);

                                    // One slot per SoftPaq in the list, so every SoftPaq still
                                    // detected after install has room.
                                    arrSoftPaqIssues[iCounterSP] = fSP.IssueID;
                                    // Example: with three SoftPaqs where only the second is still
                                    // detected, the array ends as [id2, null, null] and the
                                    // counter is 1.
                                    iCounterSP += 1;
                                
                                    //Save the failed fix
                                    api.saveFailedIssue(fSP.IssueID);

                                    //***********************************************UPDATE UI
                                    api.removeIssueFromUI(fSP.IssueID); //Remove Action from UI

                                    //Log this result
                                    api.logSoftPaqResults(dt, FixableIssues.IssueResult.Failed.ToString(), fSP.IssueID, fSP.SoftPaq, fSP.Title); 

                                    // A SoftPaq that is still detected counts against the final
                                    // result just like a failed install.
                                    isCriticalSoftPaqOk = false;
                                }
                                else
                                {
                                    // Fixed and verified: the row gets the pass image and Progress
                                    // 100.
                                    updateIssueImage(fSP.IssueID, true);

                                    //Log this result
                                    api.logSoftPaqResults(dt, FixableIssues.IssueResult.Success.ToString(), fSP.IssueID, fSP.SoftPaq, fSP.Title);
                                }
                            }
                            else
                            {
                                // An NA result gets the failure image, but it is not saved as
                                // failed and does not lower isCriticalSoftPaqOk.
                                updateIssueImage(fSP.IssueID, false);
                            }
                        }
                        else
                        {
                            //********************************************************UPDATE UI: FAILED
                            api.saveFailedIssue(fSP.IssueID);

                            api.removeIssueFromUI(fSP.IssueID);

                            updateIssueImage(fSP.IssueID, false);

                            isCriticalSoftPaqOk = false;
                        }
                        // Cancel is checked after each SoftPaq, so the item already installing
                        // always finishes first.
                        if (bIsCancelled == true)
                        {
                            break;
                        }
                    }
                }


                // A session built with true replaces the current one; the failed SoftPaq IDs
                // collected above are then marked on it.
                SFSession = new HPSFSession(true);

                // Null slots are skipped, so only SoftPaqs still detected after install are marked
                // Failed.
                for (int iLoop = 0; iLoop < arrSoftPaqIssues.Length; iLoop++)
                {
                    if (arrSoftPaqIssues[iLoop] != null)
                    {
                        SFSession.updateActionStatus(arrSoftPaqIssues[iLoop], FixableIssues.IssueResult.Failed);
                    }
                }

                

                // The replacement session is published to application properties so that other
                // pages see the updated statuses.
                Application.Current.Properties["HPSF_Session"] = SFSession;
                SFSession.saveTempSession();





                //////////////////////////////////////
                //Install HPU Items in the list
                //////////////////////////////////////
                if (HCupdateHPU != null && HCupdateHPU.Length > 0)
                {
                    // HPU items are installed with true as the second argument, where the SoftPaq
                    // call passed false.
                    csUpdates csUpd = new csUpdates();
                    FixableIssues[] HPUIssues = csUpd.installSoftpaqs(HCupdateHPU, true);

                    // A null result means no per-item outcome came back, and the else branch then
                    // treats every HPU item as failed.
                    if (HPUIssues != null)
                    {
                        foreach (FixableIssues fSP in HPUIssues)
                        {

                            // HPU success is taken as reported; unlike SoftPaqs, no rescan is run.
                            if (fSP.Result == FixableIssues.IssueResult.Success)
                            {
                                updateIssueImage(fSP.IssueID, true);
                            }
                            else if (fSP.Result == FixableIssues.IssueResult.GoodNoReboot)
                            {
                                // As with SoftPaqs, GoodNoReboot sets RebootRequired to "True" and
                                // removes the item from the action list.
                                Application.Current.Properties["RebootRequired"] = "True";
                                
                                
                                api.removeIssueFromUI(fSP.IssueID);
                                updateIssueImage(fSP.IssueID, true);
                            }
                            else if (fSP.Result == FixableIssues.IssueResult.NA)
                            {
                                // NA gets the failure image, but isAllCompleted is left unchanged.
                                updateIssueImage(fSP.IssueID, false);
                            }
                            else
                            {
                                // Any other result fails the run and is saved as a failed issue.
                                isAllCompleted = false;

                                updateIssueImage(fSP.IssueID, false);
                                api.saveFailedIssue(fSP.IssueID);
                            }

                            // Cancel is checked after each HPU item, as in the SoftPaq loop.
                            if (bIsCancelled == true)
                            {
                                break;
                            }                            
                        }
                    }
                    else
                    {
                        // With no results at all, each queued HPU item gets the failure image and
                        // is removed from the action list.
                        foreach (FixableIssues fSP in HCupdateHPU)
                        {
                            updateIssueImage(fSP.IssueID, false);
                            api.removeIssueFromUI(fSP.IssueID);
                        }

                        isAllCompleted = false;
                    }
                }



                // isDone starts as the object-fix result. A failed restore point, a failed or
                // still-detected SoftPaq, or a failed HPU item each turn it false.
                if (bResult == false || isCriticalSoftPaqOk == false || isAllCompleted == false)
                {
                    isDone = false;
                }
                //////////////////////////////////////////////////


                SFSession = new HPSFSession(true);
                Application.Current.Properties["HPSF_Session"] = SFSession;
                // The temporary session written during install is deleted once a new session has
                // been published.
                SFSession.deleteTempSession();


                // Step 6 is the final status. It stops timProgress and marks download and install
                // together as pass or fail.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 6, isDone);


            }
            catch (Exception err)
            {
                // A run that throws reports the final step as failed, which also stops timProgress.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MaintainApply.SetTextCallback(updateStepsUI), 6, false);
            }
            finally
            {
                // Runs on success, on failure and on the early cancel return; the completion
                // handler deletes the same task again.
                api.deleteTask("HP Assistant Restart");
            }
        }

        /// <summary>
        /// Returns true when at least one process has the updater name given here; other programs
        /// may have started it.
        /// </summary>
        private bool isUpdaterRunning()
        {
            System.Diagnostics.Process[] procUpdater = System.Diagnostics.Process.GetProcessesByName("HPHelpUpdater");

            if (procUpdater != null && procUpdater.Length > 0)
            {
                procUpdater = null;
                return true;
            }

            procUpdater = null;
            return false;
        }

        /// <summary>
        /// Sets every list row's Progress to 100 so that no bar is left part-way when the worker
        /// ends. If dtResList is null the error is ignored.
        /// </summary>
        void setAllIssuesCompleted()
        {
            try
            {
                //All the issues in the issue list
                foreach (DataRow dr in dtResList.Rows)
                {
                    dr["Progress"] = "100";
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, whether it finished, threw into its catch or
        /// stopped on cancel.
        /// </summary>
        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            setAllIssuesCompleted();

            ActiveSupportLibrary has = new ActiveSupportLibrary();
            has.deleteTask("HP Assistant Restart");

            // Nothing further is done after a cancel; the cancel button handler has already left
            // the page.
            if (e.Cancelled != true)
            {
                if (bIsCancelled == false)
                {
                    // Replaces the cancel panel with the return panel once the work has finished.
                    pnlCancel.Visibility = Visibility.Hidden;                    

                    pnlReturn.Visibility = Visibility.Visible;

                    if (bIsFromGetAssist == true) //This page was called from the Diagnose Card
                    {
                        lblReturn.Content = HCSettings.getResourceTranslation("MAINTAIN_BackRA");
                    }




                    //////////////////////////////////////////////////////////////////
                    // FOR TUNE-UP OR REPAIR, EXIT HPSF AND RETURN CONTROL BACK.
                    /////////////////////////////////////////////////////////////////
                    if (((string)Application.Current.Properties["ScheduledTask"] == "Analysis") || ((string)Application.Current.Properties["ScheduledTask"] == "Tuneup"))
                    {

                        if ((string)Application.Current.Properties["ScheduledTask"] == "Analysis")
                        {
                            // Analysis mode: a RebootRequired of "True" shows the restart prompt,
                            // and an empty or missing value shows the task-completed dialog.
                            if (!string.IsNullOrEmpty((string)Application.Current.Properties["RebootRequired"])) //TUNE-UP OR REPAIR                            
                            {
                                if ((string)Application.Current.Properties["RebootRequired"] == "True")
                                {
                                    GalroMex.DialogWindows.RestartPrompt rp = new GalroMex.DialogWindows.RestartPrompt();
                                    rp.Show();

                                    return;
                                }
                            }
                            else
                            {
                                GalroMex.DialogWindows.SchedTaskCompleted st = new GalroMex.DialogWindows.SchedTaskCompleted();
                                st.Show();
                                
                                return;
                            }
                        }
                        else
                        {
                            // Tuneup mode shows the restart prompt without looking at
                            // RebootRequired.
                            GalroMex.DialogWindows.RestartPrompt rp = new GalroMex.DialogWindows.RestartPrompt();
                            rp.Show();

                            return;
                        }


                    }

                    else
                                               

                    {

                        // Interactive mode shows the restart prompt only when a fix set
                        // RebootRequired to "True", and then continues to show the back control
                        // either way.
                        if (!string.IsNullOrEmpty((string)Application.Current.Properties["RebootRequired"]) && ((string)Application.Current.Properties["RebootRequired"] == "True"))
                        {
                            GalroMex.DialogWindows.RestartPrompt rp = new GalroMex.DialogWindows.RestartPrompt();
                            rp.Show();
                        }


                        ////////////////////////////////////////////////////////
                        //Show back button after a couple of seconds
                        ///////////////////////////////////////////////////////
                        spBack.Visibility = Visibility.Visible;
                        // One-shot 4-second timer: AutoReset is false, so goBack runs once, about
                        // four seconds after completion.
                        timCompleted = new System.Timers.Timer();
                        timCompleted.Interval = 4000;
                        timCompleted.AutoReset = false;
                        timCompleted.Elapsed += new System.Timers.ElapsedEventHandler(timCompleted_Elapsed);
                        timCompleted.Start();
                    }
                }

            }

        }


        #endregion






        #region "Actions"

        ////////////////////////////////////////
        //Go back to detailed analysis summary
        ////////////////////////////////////////
        void btnActions_Click(object sender, RoutedEventArgs e)
        {
            // Goes to the action summary page without resetting the shared results view.
            MaintainActions ma = new MaintainActions();
            this.NavigationService.Navigate(ma);
        }


        /// <summary>
        /// Stops the progress poll, clears the row filter on the shared results view so the earlier
        /// page shows all rows, and goes back.
        /// </summary>
        void btnBack_Click(object sender, RoutedEventArgs e)
        {

            if (timProgress != null)
            {
                timProgress.Stop();
            }

            GalroMex.Data.dsActiveCheckRes ds = (GalroMex.Data.dsActiveCheckRes)Application.Current.Properties["ds"];
            ds.AC_Results.DefaultView.RowFilter = null;
            Application.Current.Properties["ds"] = ds;

            this.NavigationService.GoBack();
        }




        void btnCancel_Click(Object sender, RoutedEventArgs e)
        {

            // Set before anything else so that the worker, which checks this flag between items,
            // stops even if the calls below throw.
            bIsCancelled = true;




            try
            {

                // CancelAsync only raises the worker's pending-cancel flag; DoWork never reads it
                // and relies on bIsCancelled instead.
                bgWorker.CancelAsync();


                GalroMex.Data.dsActiveCheckRes ds = (GalroMex.Data.dsActiveCheckRes)Application.Current.Properties["ds"];
                ds.AC_Results.DefaultView.RowFilter = null;
                Application.Current.Properties["ds"] = ds;

                if (timProgress != null)
                {
                    timProgress.Stop();
                }
            }
            catch
            {

            }

            try
            {
                // Removes the SoftPaq installer task. Errors here and in the relaunch below are
                // ignored, so the page may stay open.
                Scheduler sd = new Scheduler();
                sd.deleteTask("HP SoftPaq Installer");


                // In scheduled modes the main program is started again with a post-run argument
                // and this window closes. Analysis mode also passes the GUID of the last action
                // seen by the progress tick.
                if ((string)Application.Current.Properties["ScheduledTask"] == "Tuneup")
                {
                    System.Diagnostics.Process.Start(HCSettings.getMainAppPath() + "HPSF.exe", "/L PostTuneUp");
                    Application.Current.MainWindow.Close();
                }
                else if ((string)Application.Current.Properties["ScheduledTask"] == "Analysis")
                {

                    System.Diagnostics.Process.Start(HCSettings.getMainAppPath() + "HPSF.exe", "/L PostRepair " + sPrevIssue);
                    Application.Current.MainWindow.Close();
                }


                else
                {
                    // Interactive mode goes back; if going back throws, it navigates to the
                    // diagnose start page instead.
                    try
                    {
                        this.NavigationService.GoBack();
                    }
                    catch
                    {
                        this.NavigationService.Navigate(new DiagnoseMain());
                    }
                }
            }
            catch
            {

            }


        }

        /// <summary>
        /// Clears the shared row filter first. Without a scheduled task it goes back; with one it
        /// shows the action summary, since no earlier page is assumed.
        /// </summary>
        void btnReturn_Click(Object sender, RoutedEventArgs e)
        {
            GalroMex.Data.dsActiveCheckRes ds = (GalroMex.Data.dsActiveCheckRes)Application.Current.Properties["ds"];
            ds.AC_Results.DefaultView.RowFilter = null;
            Application.Current.Properties["ds"] = ds;

            if (string.IsNullOrEmpty((string)Application.Current.Properties["ScheduledTask"]))
            {
                this.NavigationService.GoBack();
            }
            else
            {
                MaintainActions ma = new MaintainActions();
                this.NavigationService.Navigate(ma);
            }
        }



        #endregion


        #region "Helper Functions"



        ////////////////////////////
        //Returns HCSoftPaq List
        ////////////////////////////
        private FixableIssues[] getHCSoftPaqIssues()
        {

            // ctrSP counts both normal and exception SoftPaqs, so the two arrays share one index
            // sequence and a given slot is filled in at most one of them.
            int ctrSP = 0;
            // Rows is not restricted by the DefaultView filter set in Page_Loaded, so every row is
            // visited and CheckForFix is tested here.
            int ctrAll = dtResults.Rows.Count;

            FixableIssues[] fiSP = new FixableIssues[ctrAll];
            FixableIssues[] fiSP_Excep = new FixableIssues[ctrAll];



            ///////////////////////////////////////////////
            //Split by SoftPaqs and Object Fixes
            //////////////////////////////////////////////
            for (int i = 0; i < ctrAll; i++)
            {
                // A row qualifies only if it names a SoftPaq and is chosen for fixing. A DBNull in
                // any of the columns cast below throws.
                if (((string)dtResults.Rows[i]["SWSoftPaq"] != "")
                    && (bool)dtResults.Rows[i]["CheckForFix"])
                {

                    ///////////////////////////////////////////////////
                    //Split by normal SoftPaqs and Exception SoftPaqs
                    //////////////////////////////////////////////////
                    Boolean bDoCont = false;
                    // The exception flag is read from dtResList at the same index. Both tables are
                    // copies of the same source, so row i is the same result in both.
                    if ((bool)dtResList.Rows[i]["ExceptionSP"])
                    {
                        bDoCont = true;
                    }


                    if (bDoCont == false)
                    {


                        fiSP[ctrSP] = new FixableIssues();

                        // Downloads and installs use the temp folder from the environment, with a
                        // trailing backslash.
                        fiSP[ctrSP].TempDirectory = System.Environment.GetEnvironmentVariable("temp") + @"\";
                        fiSP[ctrSP].Title = (string)dtResults.Rows[i]["Symptom"];
                        fiSP[ctrSP].Location = (string)dtResults.Rows[i]["MoreUrl"];
                        fiSP[ctrSP].IssueID = (string)dtResults.Rows[i]["GUID"];
                        fiSP[ctrSP].SilentInstall = (string)dtResults.Rows[i]["SilentInstall"];
                        fiSP[ctrSP].Description = (string)dtResults.Rows[i]["Description"];
                        fiSP[ctrSP].RebootRequired = (bool)dtResults.Rows[i]["CausesReboot"];
                        fiSP[ctrSP].RetrunGoodNoReboot = (string)dtResults.Rows[i]["Return0"];
                        fiSP[ctrSP].ReturnFailNoReboot = (string)dtResults.Rows[i]["Return1603"];
                        fiSP[ctrSP].ReturnGoodReboot = (string)dtResults.Rows[i]["Return3010"];
                        // The executable name is the SoftPaq name plus ".exe".
                        fiSP[ctrSP].ExecutableName = (string)dtResults.Rows[i]["SWSoftPaq"] + ".exe";
                        fiSP[ctrSP].SoftPaq = (string)dtResults.Rows[i]["SWSoftPaq"];
                        fiSP[ctrSP].Type = FixableIssues.IssueType.SoftPaq;

                        ctrSP = ctrSP + 1;
                    }
                    else
                    {
                        // Exception SoftPaqs are built the same way but kept apart, so they can be
                        // left out in scheduled runs.
                        fiSP_Excep[ctrSP] = new FixableIssues();

                        fiSP_Excep[ctrSP].TempDirectory = System.Environment.GetEnvironmentVariable("temp") + @"\";
                        fiSP_Excep[ctrSP].Title = (string)dtResults.Rows[i]["Symptom"];
                        fiSP_Excep[ctrSP].Location = (string)dtResults.Rows[i]["MoreUrl"];
                        fiSP_Excep[ctrSP].IssueID = (string)dtResults.Rows[i]["GUID"];
                        fiSP_Excep[ctrSP].SilentInstall = (string)dtResults.Rows[i]["SilentInstall"];
                        fiSP_Excep[ctrSP].Description = (string)dtResults.Rows[i]["Description"];
                        fiSP_Excep[ctrSP].RebootRequired = (bool)dtResults.Rows[i]["CausesReboot"];
                        fiSP_Excep[ctrSP].RetrunGoodNoReboot = (string)dtResults.Rows[i]["Return0"];
                        fiSP_Excep[ctrSP].ReturnFailNoReboot = (string)dtResults.Rows[i]["Return1603"];
                        fiSP_Excep[ctrSP].ReturnGoodReboot = (string)dtResults.Rows[i]["Return3010"];
                        fiSP_Excep[ctrSP].ExecutableName = (string)dtResults.Rows[i]["SWSoftPaq"] + ".exe";
                        fiSP_Excep[ctrSP].SoftPaq = (string)dtResults.Rows[i]["SWSoftPaq"];



                        /////////////////////////////////////
                        // Catch BIOS Exception
                        /////////////////////////////////////
                        string sSWType = (string)dtResults.Rows[i]["SWType"];
                        // The SWType comparison ignores case: "BIOS" or "Bios" both set the BIOS
                        // flag.
                        if (!string.IsNullOrEmpty(sSWType))
                        {
                            if ((sSWType.ToLower() == "bios"))
                            {
                                fiSP_Excep[ctrSP].IsBiosException = true;
                            }
                        }


                        fiSP_Excep[ctrSP].Type = FixableIssues.IssueType.SoftPaq;



                        ctrSP = ctrSP + 1;
                    }
                }
            }



            // Sized for all qualifying SoftPaqs, normal and exception, so both copy loops fit.
            FixableIssues[] fSP = new FixableIssues[ctrSP];




            int counter = 0;


            if (fiSP != null)
            {
                // Normal SoftPaqs are copied first in row order, and exception SoftPaqs follow, so
                // exceptions always install after normal ones.
                for (int i = 0; i < ctrAll; i++)
                {
                    if (fiSP[i] != null)
                    {
                        fSP[counter] = fiSP[i];
                        counter = counter + 1;
                    }
                }
            }


            ///////////////////////////////////////////////
            //Do not add Exceptions on Tune-up / Repair
            ///////////////////////////////////////////////
            if (string.IsNullOrEmpty((string)Application.Current.Properties["ScheduledTask"]))
            {
                if (fiSP_Excep != null)
                {
                    for (int i = 0; i < ctrAll; i++)
                    {
                        if (fiSP_Excep[i] != null)
                        {
                            fSP[counter] = fiSP_Excep[i];
                            counter = counter + 1;
                        }
                    }
                }
            }




            // Returns an array with no null entries, which is empty when no row qualifies.
            return removeEmpty(fSP);
        }

        //////////////////////////
        //Returns HPU List
        //////////////////////////
        private FixableIssues[] getHPUIssues()
        {

            int ctrHPU = 0;
            // Every row is visited; the HPU and CheckForFix tests below pick the items.
            int ctrAll = dtResults.Rows.Count;

            FixableIssues[] fiHPU = new FixableIssues[ctrAll];



            for (int iCounter = 0; iCounter < ctrAll; iCounter++)
            {

                string sSymptom = (string)dtResults.Rows[iCounter]["Symptom"];


                /////////////////////////////////////////////
                //Verify if issue needs an HPU update
                /////////////////////////////////////////////
                if ((string)dtResults.Rows[iCounter]["AutoSolution"] == "HPU")
                {
                    // HPU rows are built without a temp folder or executable name, and with the
                    // fixed SoftPaq name "HPU".
                    if ((bool)dtResults.Rows[iCounter]["CheckForFix"])
                    {
                        fiHPU[ctrHPU] = new FixableIssues();


                        fiHPU[ctrHPU].Title = (string)dtResults.Rows[iCounter]["Symptom"];
                        fiHPU[ctrHPU].Location = (string)dtResults.Rows[iCounter]["MoreUrl"];
                        fiHPU[ctrHPU].IssueID = (string)dtResults.Rows[iCounter]["GUID"];
                        fiHPU[ctrHPU].SilentInstall = (string)dtResults.Rows[iCounter]["SilentInstall"];
                        fiHPU[ctrHPU].Description = (string)dtResults.Rows[iCounter]["Description"];
                        fiHPU[ctrHPU].RebootRequired = (bool)dtResults.Rows[iCounter]["CausesReboot"];
                        fiHPU[ctrHPU].RetrunGoodNoReboot = (string)dtResults.Rows[iCounter]["Return0"];
                        fiHPU[ctrHPU].ReturnFailNoReboot = (string)dtResults.Rows[iCounter]["Return1603"];
                        fiHPU[ctrHPU].ReturnGoodReboot = (string)dtResults.Rows[iCounter]["Return3010"];
                        fiHPU[ctrHPU].ExecutableName = "";
                        fiHPU[ctrHPU].SoftPaq = "HPU";
                        fiHPU[ctrHPU].Type = FixableIssues.IssueType.HPU;

                        ctrHPU = ctrHPU + 1;

                    }
                }
            }

            // fiHPU fills from index 0 with no gaps, so removeEmpty only trims the unused tail.
            return removeEmpty(fiHPU);


        }



        ///////////////////////////////////////
        //Back button clicked call back method
        ///////////////////////////////////////
        private void goBack()
        {
            // Stops and disposes the completion timer so it cannot fire again, then drops the
            // shared results data set before going back.
            if (timCompleted != null)
            {
                timCompleted.Stop();
                timCompleted.Dispose();
            }

            try
            {
           

                Application.Current.Properties["ds"] = null;
            }
            catch
            {

            }
            this.NavigationService.GoBack();
        }


        #endregion



        #region "Events"




        /// <summary>
        /// Runs when the page leaves the visual tree. Every error is caught and shown in a message
        /// box instead of being thrown.
        /// </summary>
        void MaintainApply_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {


                if (timCompleted != null)
                {
                    timCompleted.Stop();
                }


                // The main window is cast to its concrete type; a different window type throws,
                // and the error goes to the message box.
                BelneVel hpam = (BelneVel)Application.Current.MainWindow;

                if (hpam != null)
                {
                    // Removes the most recent back-journal entry from the main frame, then
                    // re-enables the home and settings buttons.
                    if (hpam.cfMainFrame.CanGoBack)
                    {
                        hpam.cfMainFrame.RemoveBackEntry();
                    }

                    hpam.btnHome.IsEnabled = true;
                    hpam.btnSettings.IsEnabled = true;
                }


                // Publishes the page's last session, so results written by the worker stay
                // available after the page is gone.
                if (SFSession != null)
                {
                    Application.Current.Properties["HPSF_Session"] = SFSession;
                }


                // Clears the scheduled mode, so later pages run in interactive mode.
                Application.Current.Properties["ScheduledTask"] = "";

                if (this != null)
                {
                    if (timProgress != null)
                    {
                        timProgress.Stop();
                    }
                }


            }
            catch (Exception er)
            {
                System.Windows.MessageBox.Show(er.Message);
            }
        }
     
        /// <summary>
        /// Order matters: both table copies must exist before the worker starts, because DoWork
        /// reads dtResults and updateIssueImage reads dtResList.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {

            /////////////////////////////////
            //Get current issue Actions
            ////////////////////////////////

            GalroMex.Data.dsActiveCheckRes ds = (GalroMex.Data.dsActiveCheckRes)Application.Current.Properties["ds"];
            // A copy, so the added columns, filter and progress values never reach the shared
            // table.
            dtResList = ds.AC_Results.Copy();

            /////////////////////////////////////
            //Add columns to track progression
            /////////////////////////////////////
            DataColumn dc = new DataColumn("Progress", Type.GetType("System.String"));
            // Both columns are strings. Progress holds a number as text, such as "40" or "100",
            // and Step holds "1" or "2".
            DataColumn dc2 = new DataColumn("Step", Type.GetType("System.String"));
            dtResList.Columns.Add(dc);
            dtResList.Columns.Add(dc2);


            // DefaultValue is set after Add, so it applies only to rows added later. The copied
            // rows keep DBNull in both columns, which is why the progress code checks for DBNull.
            dc2.DefaultValue = "";
            dc.DefaultValue = "";


            // Progress is reset with empty GUID and step before the worker starts.
            api.setActionProgress("", "", "");


            // The list shows only rows chosen for fixing.
            dtResList.DefaultView.RowFilter = "CheckForFix='True'";



            // An empty GUID sets the blank image on every row.
            updateIssueImage("", false);




            lvActions.ItemsSource = dtResList.DefaultView;


            /////////////////////////////////
            //Actions will be performed from
            //dtResults. The dtRes holds the
            //mapping between objects and 
            //the datagrid items.
            /////////////////////////////////
            dtResults = ds.AC_Results.Copy();
            // This filter changes only the view; the worker loops go through Rows and test
            // CheckForFix themselves.
            dtResults.DefaultView.RowFilter = "CheckForFix='True'";


            bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
            // Starts the worker before the progress timer exists, so updateStepsUI step 6 relies
            // on the timer having been created by the time the worker finishes.
            bgWorker.RunWorkerAsync();


            timProgress = new System.Timers.Timer();

            // Polls progress every 1.5 seconds until stopped.
            timProgress.Interval = 1500;
            timProgress.AutoReset = true;
            timProgress.Elapsed += new System.Timers.ElapsedEventHandler(timProgress_Elapsed);
            timProgress.Start();



            BelneVel hpam = (BelneVel)Application.Current.MainWindow;
            hpam.btnHome.IsEnabled = true;
            hpam.btnSettings.IsEnabled = true;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the update is marshalled to the
        /// UI thread before it touches controls or dtResList.
        /// </summary>
        void timProgress_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateProgress up = new UpdateProgress(updateIssueProgress);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, up);
        }



        /// <summary>
        /// Reads the current action GUID, step and download percent from a registry key and moves
        /// the matching list row forward. A tick with no action GUID changes nothing.
        /// </summary>
        private void updateIssueProgress()
        {
            try
            {

                // The key path includes a segment returned by set64BitPath. A missing key leaves
                // rk null, and the exception is thrown again from the catch below.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\" + HCSettings.set64BitPath() + "MellaDor\\HPActiveSupport\\HPSF\\Progress");

                // Defaults apply when a value is missing: no action, step "1", download "0".
                var actionGuid = rk.GetValue("Action", "");
                var actionStep = rk.GetValue("Step", "1");

                string sDownloadPercent = (string)rk.GetValue("DownloadPercent", "0");

                if (!string.IsNullOrEmpty((string)actionGuid))
                {
                    // The GUID is placed into the filter text, and the first match is used; the
                    // code expects exactly one matching row.
                    DataRow[] drIssue = dtResList.Select("GUID='" + actionGuid + "'");

                    if (string.IsNullOrEmpty(sDownloadPercent))
                    {
                        sDownloadPercent = "0";
                    }

                    // An empty percent counts as 0 before converting; any other text must parse as
                    // a number or the conversion throws.
                    double percent = Convert.ToDouble(sDownloadPercent);


                    // Step "1" is download: the download indicator is shown, and the row shows the
                    // percent read from the registry.
                    if ((string)actionStep == "1")
                    {
                        sStepApplying = "Download";


                        imgDownloading.IsEnabled = true;

                        imgDownloading.Visibility = Visibility.Visible;
                        imgInstalling.IsEnabled = false;
                        imgInstalling.Visibility = Visibility.Hidden;

                        txtDownloading.IsEnabled = true;
                        txtInstalling.IsEnabled = false;

                        drIssue[0]["Progress"] = percent.ToString();
                        drIssue[0]["Step"] = "1";

                        // When the action has changed since the last tick, the previous action's
                        // row is set to 100, since it has moved on.
                        if ((string.IsNullOrEmpty(sPrevIssue) == false) && (sPrevIssue != actionGuid.ToString()))
                        {
                            DataRow[] drIssue2 = dtResList.Select("GUID='" + sPrevIssue + "'");
                            if (drIssue2.Length > 0)
                            {
                                drIssue2[0]["Progress"] = "100";
                            }
                        }



                    }
                    else
                    {
                        // Any step other than "1" is install: the install indicator is shown, and
                        // the row is marked as step 2.
                        imgDownloading.IsEnabled = false;
                        imgDownloading.Visibility = Visibility.Hidden;

                        imgInstalling.IsEnabled = true;

                        imgInstalling.Visibility = Visibility.Visible;

                        txtDownloading.IsEnabled = false;
                        txtInstalling.IsEnabled = true;
                        drIssue[0]["Step"] = "2";

                        // On the first install tick after a download, rows still at step 1 go back
                        // to 0, so the install count starts fresh.
                        if (sStepApplying == "Download")
                        {
                            ResetActionProgress();
                        }
                        else
                        {
                            if (drIssue.Length > 0)
                            {
                                if (drIssue[0]["Progress"] != DBNull.Value)
                                {
                                    // During install there is no real percentage, so each tick
                                    // adds 1. Example: Progress "40" becomes "41", which is about
                                    // 40 points per minute at 1.5-second ticks.
                                    percent = Convert.ToDouble(drIssue[0]["Progress"]) + (1);
                                }
                                else
                                {
                                    percent = 1;
                                }
                            }
                            else
                            {
                                percent = 1;
                            }

                            drIssue[0]["Progress"] = percent.ToString();


                            if ((string.IsNullOrEmpty(sPrevIssue) == false) && (sPrevIssue != actionGuid.ToString()))
                            {
                                DataRow[] drIssue2 = dtResList.Select("GUID='" + sPrevIssue + "'");
                                if (drIssue2.Length > 0)
                                {
                                    drIssue2[0]["Progress"] = "100";
                                }
                            }
                        }


                        // Recorded for the next tick, so only the first install tick after a
                        // download does the reset.
                        sStepApplying = "Install";

                    }


                    // Remembered so the next tick can finish this row when a new GUID appears.
                    sPrevIssue = actionGuid.ToString();
                    return;
                }
            }
            catch (Exception er)
            {
                throw er;
            }

            return;
        }

        /// <summary>
        /// Sets Progress to "0" on rows whose Step is "1". Rows with DBNull or "2" are left as they
        /// are.
        /// </summary>
        private void ResetActionProgress()
        {
            foreach (DataRow dr in dtResList.Rows)
            {
                if (dr["Step"] != DBNull.Value)
                {
                    if ((string)dr["Step"] == "1")
                    {
                        dr["Progress"] = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Two passes: the first counts non-null entries, the second copies them in order. Example:
        /// [a, null, b] gives [a, b]; all nulls or an empty input give an empty array.
        /// </summary>
        private FixableIssues[] removeEmpty(FixableIssues[] fiAll)
        {

            int i = 0;
            int iCtr = 0;

            foreach (FixableIssues fi in fiAll)
            {
                if (fiAll[i] != null)
                {
                    iCtr++;
                }

                i++;
            }

            FixableIssues[] fiNoEmpty = new FixableIssues[iCtr];

            iCtr = 0;
            i = 0;

            foreach (FixableIssues fi in fiAll)
            {
                if (fiAll[i] != null)
                {
                    fiNoEmpty[iCtr] = fiAll[i];

                    iCtr = iCtr + 1;
                }
                i = i + 1;
            }


            // Clears only the local parameter; the caller's array is not affected.
            fiAll = null;

            return fiNoEmpty;
        }

        /////////////////////////////
        //Run OBJECT FIXES
        ////////////////////////////
        private Boolean runHCObjectsFix()
        {

            // Stays true only if every chosen object fix works and the rescan no longer finds it.
            Boolean isClean = true;

            try
            {


                //////////////////////////
                //Set Action Progress UI
                //////////////////////////
                api.setActionProgress("", "", "");


                foreach (DataRow dr in dtResults.Rows)
                {

                    Boolean isFix = false;
                    // Object fixes are chosen rows that are neither SoftPaq updates (AP_InfoUrl
                    // "_UPDATE_") nor HPU items.
                    if (((string)dr["AP_InfoUrl"] != "_UPDATE_") && ((string)dr["AutoSolution"] != "HPU"))
                    {
                        if ((bool)dr["CheckForFix"])
                        {
                            isFix = true;
                        }
                    }

                    if (isFix)
                    {

                        // Sets the action progress to this GUID with step "2" before running its
                        // fix.
                        api.setActionProgress((string)dr["GUID"], "2", "");


                        Boolean bIsIssueDetected = false;

                        //Execute the core fix only.
                        Boolean bIsFixSucceded = api.runHealthCheckSolution((string)dr["GUID"], "Auto", false);


                        // A fix that reports failure is not rescanned; the check below then counts
                        // it as failed because bIsFixSucceded is false.
                        if (bIsFixSucceded)
                        {
                            //Run a single scan to verify the fix.
                            api.runHealthCheckSingleScan((string)dr["GUID"]);

                            bIsIssueDetected = HCSettings.isIssueDetected((string)dr["GUID"]);
                        }




                        // Counts as failed if the fix call failed or the rescan still finds the
                        // issue; either way the failure is saved and isClean becomes false.
                        if ((bIsIssueDetected == true) || (bIsFixSucceded == false))
                        {
                            //update the registry
                            api.saveFailedIssue((string)dr["GUID"]);

                            isClean = false;
                        }
                        else
                        {
                            // A verified fix is added to the session as a successful health-check
                            // action, and its row gets the pass image.
                            addObjectAction((string)dr["GUID"], (string)dr["Severity"], (string)dr["Symptom"], true);

                            updateIssueImage((string)dr["GUID"], true);

                            DateTime dt = System.DateTime.Now;            

                            // The log entry uses the short date format of the current culture.
                            api.addHCSolutionToLog((string)dr["GUID"], dt.ToString("d"), "1", "0", "Auto", (string)dr["Symptom"]);

                        }
                    }
                }





                return isClean;
            }
            catch (Exception e)
            {
                // An exception stops the remaining fixes, shows its message and reports failure;
                // fixes already applied stay applied.
                System.Windows.MessageBox.Show(e.Message);
                return false;
            }

        }



        /// <summary>
        /// Fills the session's current action fields one by one and then commits them with
        /// addActionInfo, so a caller must not change the session in between. Any error is ignored.
        /// </summary>
        private void addObjectAction(string sGuid, string sSeverity, string sName, Boolean isFixed)
        {
            try
            {

                SFSession.ActionGuid = sGuid;
                // Severity text maps to importance: "Critical" and "Recommended" map directly, and
                // any other value, including null, becomes Optional.
                if (sSeverity == "Critical")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Critical;
                }
                else if (sSeverity == "Recommended")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Recommended;
                }
                else
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Optional;
                }

                SFSession.ActionName = sName;
                if (isFixed)
                {
                    SFSession.ActionResult = FixableIssues.IssueResult.Success;
                }
                else
                {
                    SFSession.ActionResult = FixableIssues.IssueResult.NotFixed;
                }

                SFSession.ActionSoftPaq = "";
                SFSession.ActionSource = HPSFSession.ActionSourceEnum.ActiveCheckup;
                SFSession.ActionStatus = HPSFSession.ActionStatusEnum.Resolved;
                SFSession.ActionType = HPSFSession.ActionTypeEnum.HealthCheck;

                SFSession.addActionInfo();
            }
            catch
            {
            }


        }

        /// <summary>
        /// Same steps as addObjectAction, but it records the SoftPaq name and the given result as a
        /// SoftPaq-type action from the checkup source.
        /// </summary>
        private void addSoftPaqtAction(string sGuid, string sSeverity, string sSoftPaq, string sName, FixableIssues.IssueResult fr)
        {
            try
            {
                SFSession.ActionGuid = sGuid;

                if (sSeverity == "Critical")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Critical;
                }
                else if (sSeverity == "Recommended")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Recommended;
                }
                else
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Optional;
                }


                SFSession.ActionName = sName;
                SFSession.ActionResult = fr;

                SFSession.ActionSoftPaq = sSoftPaq;
                SFSession.ActionSource = HPSFSession.ActionSourceEnum.ActiveCheckup;
                SFSession.ActionStatus = HPSFSession.ActionStatusEnum.Resolved;
                SFSession.ActionType = HPSFSession.ActionTypeEnum.SoftPaq;

                SFSession.addActionInfo();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Same steps again, but the action source is set to HPU.
        /// </summary>
        private void addHPUAction(string sGuid, string sSeverity, string sSoftPaq, string sName, FixableIssues.IssueResult fr)
        {
            try
            {
                SFSession.ActionGuid = sGuid;

                if (sSeverity == "Critical")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Critical;
                }
                else if (sSeverity == "Recommended")
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Recommended;
                }
                else
                {
                    SFSession.ActionImportance = HPSFSession.ActionImportanceEnum.Optional;
                }

                SFSession.ActionName = sName;
                SFSession.ActionResult = fr;

                SFSession.ActionSoftPaq = sSoftPaq;
                SFSession.ActionSource = HPSFSession.ActionSourceEnum.HPU;
                SFSession.ActionStatus = HPSFSession.ActionStatusEnum.Resolved;
                SFSession.ActionType = HPSFSession.ActionTypeEnum.SoftPaq;

                SFSession.addActionInfo();

            }
            catch
            {
            }
        }




        /// <summary>
        /// Runs on a pool thread, so it calls goBack through the UI dispatcher.
        /// </summary>
        void timCompleted_Elapsed(object sender, ElapsedEventArgs e)
        {
            CallBackGoBack cbGoBack = new CallBackGoBack(goBack);
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, cbGoBack);
        }


        /// <summary>
        /// Sets the pass or fail image for the row with sGuid and marks it at 100. An empty sGuid
        /// puts the blank image on every row instead.
        /// </summary>
        private void updateIssueImage(string sGuid, Boolean bPass)
        {
            // dtResList backs lvActions and is also edited by the progress tick, so calls from the
            // worker are run on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string, Boolean>(updateIssueImage), sGuid, bPass);
                return;
            }

            try
            {
                foreach (DataRow dr in dtResList.Rows)
                {
                    if (sGuid != "")
                    {
                        //Matching GUID
                        if ((string)dr["GUID"] == sGuid)
                        {
                            if (bPass)
                            {
                                dr["GoImage"] = "/Resources/Shared/check.png";
                            }
                            else
                            {
                                dr["GoImage"] = "/Resources/Shared/stop.png";
                            }

                            // A row with a result is always shown as complete, whether it passed
                            // or failed.
                            dr["Progress"] = "100";                              
                        }

                    }
                    else
                    {
                        //Set default image
                        dr["GoImage"] = "/Resources/Shared/blank.png";
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the step indicators. Steps 1 to 3 mark the previous check as pass or fail and
        /// enable the next one, 5 marks download as not applicable, and 6 shows the final result
        /// and stops polling.
        /// </summary>
        private void updateStepsUI(int iStep, Boolean bResult)
        {
            switch (iStep)
            {
                case 1:

                    imgRestore.IsEnabled = false;
                    imgSpace.Visibility = Visibility.Visible;
                    imgSpace.IsEnabled = true;

                    // A failed restore point gets the recommendation icon and not the failure
                    // icon, although the text still reads fail.
                    if (bResult == false)
                    {
                        imgRestore.Source = biRec;
                        txtRestore.Text += " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgRestore.Source = biOk;
                        txtRestore.Text += " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }



                    break;
                case 2:
                    imgSpace.IsEnabled = false;
                    imgConnecting.Visibility = Visibility.Visible;
                    imgConnecting.IsEnabled = true;

                    if (bResult == false)
                    {
                        imgSpace.Source = biFail;
                        txtSpace.Text += " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgSpace.Source = biOk;
                        txtSpace.Text += " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }

                    break;
                case 3:
                    imgConnecting.IsEnabled = false;
                    imgDownloading.Visibility = Visibility.Visible;
                    imgInstalling.Visibility = Visibility.Visible;
                    imgDownloading.IsEnabled = true;
                    imgInstalling.IsEnabled = true;

                    if (bResult == false)
                    {
                        imgConnecting.Source = biFail;
                        txtConnecting.Text += " - " + HCSettings.getResourceTranslation("COMMON_Fail");
                    }
                    else
                    {
                        imgConnecting.Source = biOk;
                        txtConnecting.Text += " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }

                    break;
                // The download result reported by the worker as step 4 leaves these controls as
                // they are; download and install are marked together in step 6.
                case 4:


                    break;
                case 5:
                    // Used when nothing needs downloading: the download row gets the pass icon but
                    // the not-applicable text.
                    imgDownloading.IsEnabled = false;
                    imgInstalling.Visibility = Visibility.Visible;
                    imgInstalling.IsEnabled = true;
                    imgDownloading.Source = biOk;
                    txtDownloading.Text += " - " + HCSettings.getResourceTranslation("COMMON_NA");

                    break;

                case 6:
                    // The final step stops progress polling first, so no later tick changes the
                    // rows after the result is shown.
                    timProgress.Stop();
                    imgDownloading.IsEnabled = false;
                    imgInstalling.IsEnabled = false;
                    imgDownloading.Visibility = Visibility.Visible;
                    imgInstalling.Visibility = Visibility.Visible;
                    txtDownloading.IsEnabled = false;
                    txtInstalling.IsEnabled = false;

                    // Download and install share one outcome: a single isDone from the worker
                    // marks both rows pass or fail.
                    if (bResult == false)
                    {
                        imgInstalling.Source = biFail;
                        txtInstalling.Text += " - " + HCSettings.getResourceTranslation("COMMON_Fail");

                        imgDownloading.Source = biFail;
                        txtDownloading.Text += " - " + HCSettings.getResourceTranslation("COMMON_Fail"); ;
                    }
                    else
                    {
                        imgInstalling.Source = biOk;
                        txtInstalling.Text += " - " + HCSettings.getResourceTranslation("COMMON_Pass");

                        imgDownloading.Source = biOk;
                        txtDownloading.Text += " - " + HCSettings.getResourceTranslation("COMMON_Pass");
                    }

                    break;
            }

        }

        /// <summary>
        /// Matches updateStepsUI so the worker can pass the step number and result through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void SetTextCallback(int iStep, Boolean bResult);



        /// <summary>
        /// Delegates used by the timers to call goBack and updateIssueProgress on the UI thread.
        /// </summary>
        private delegate void CallBackGoBack();
        private delegate void UpdateProgress();




        private void prgProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
        #endregion
    }
}
