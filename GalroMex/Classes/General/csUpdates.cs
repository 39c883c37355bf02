/*
 * Installs and downloads the fix items passed in as FixableIssues arrays. installSoftpaqs writes
 * the array to XML, creates and starts a Windows Task Scheduler task, blocks while it polls the
 * task, then reads the results back from an XML file in the temp folder. downloadACUpdates
 * downloads one file per item through a BITS job and waits for each job in doJob before starting
 * the next. The BITS event handlers and the loop share the isSuccessful and sActionProgress
 * fields, and the scheduler wait shares iLoopCounter and bHasStartedUpdating, so each public call
 * resets the fields it relies on before starting.
 */
using System;
using System.Linq;
using System.IO;

using Microsoft.Msdn.Samples.BITS;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using HP.ActiveSupportLibrary.Issues;
using Microsoft.Win32;
using HP.ActiveSupportLibrary;
using System.ServiceProcess;
using System.Security.Principal;
using HP.ActiveSupportLibrary.Scheduler;

namespace GalroMex.Classes.General
{
    class csUpdates
    {
        /// <summary>
        /// BITS manager used both to create new download jobs and to list existing ones in
        /// finishPreviousJobs; job holds the most recently created job.
        /// </summary>
        Manager manager = new Manager();
        Job job;

        ActiveSupportLibrary api = new ActiveSupportLibrary();
        csSettings cSettings = new csSettings();

        /// <summary>
        /// Counts restarts of the installer task in waitForSPInstallerCompleted and is reset to
        /// zero in installSoftpaqs before each install.
        /// </summary>
        int iLoopCounter;

        string fileLocation;
        /// <summary>
        /// Set to true at the start of downloadACUpdates and cleared by any failure path, including
        /// the BITS event handlers.
        /// </summary>
        bool isSuccessful;

        /// <summary>
        /// Issue id of the item currently downloading, reported with every setActionProgress call.
        /// </summary>
        string sActionProgress;
        /// <summary>
        /// Becomes true once the installer task has been seen running, after which a task that is
        /// not running ends the wait instead of being restarted.
        /// </summary>
        bool bHasStartedUpdating = false;

        /// <summary>
        /// Returns the input array unchanged on any failure: the inner catch returns quietly, while
        /// the outer one first shows the exception message.
        /// </summary>
        internal FixableIssues[] installSoftpaqs(FixableIssues[] diSoftPaqs, bool isHpu)
        {
            try
            {
                // Folder under the roaming application data path, created on first use.
                string tempPath = Environment.GetEnvironmentVariable("appdata") + "\\ExampleVendor\\HP Support Framework";
                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);

                FixableIssues fiTemp;
                fiTemp = new FixableIssues();

                XmlSerializer serializer = new XmlSerializer(diSoftPaqs.GetType());
                StreamWriter writer = new StreamWriter(tempPath + "\\FixableIssues.xml");
                serializer.Serialize(writer, diSoftPaqs);
                writer.Close();

                fiTemp.writeSerializedFile(tempPath + "\\FixableIssues.xml");

                // The item count is handed to the scheduled task as text and later converted back
                // to size the result array.
                string iSize = diSoftPaqs.Length.ToString();

                try
                { 
                    bHasStartedUpdating = false;
                    Scheduler sh = new Scheduler();

                    // The cast and the property lookup throw if ConfigHelper was never stored, and
                    // the inner catch then returns the input array.
                    GARRIRAConfigReader.ConfigHelper config = ((GARRIRAConfigReader.ConfigHelper)System.Windows.Application.Current.Properties["ConfigHelper"]);
                    String wait = "";
                    
                    // The installer timeout is taken from the AC or HPU setting depending on
                    // isHpu.
                    if(!isHpu)
                        wait = config.getMaintainProperties().AnalysisSection.ACTimeout;
                    else
                        wait = config.getMaintainProperties().AnalysisSection.HPUTimeout;

                    iLoopCounter = 0;
                    sh.createSPInstallTask(
                        cSettings.IsAccountAdmin(), "HP SoftPaq Installer", "Updates software and drivers",
                        iSize, isHpu, wait
                        );

                    // The pauses give the scheduler time to register the task before it is
                    // started, and to start it before polling begins.
                    System.Threading.Thread.Sleep(2000);

                    sh.startTask("HP SoftPaq Installer");
                    System.Threading.Thread.Sleep(2000);

                    waitForSPInstallerCompleted();
                    // The task is deleted only after the wait returns, so the next call can create
                    // it again under the same name.
                    sh.deleteTask("HP SoftPaq Installer");

                    // Results come from the XML file in the temp folder, not from the file written
                    // to application data above.
                    diSoftPaqs = getSoftPaqIssues(Convert.ToInt32(iSize));
                }
                catch (Exception)
                {
                    return diSoftPaqs;
                }
                return diSoftPaqs;
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return diSoftPaqs;
            }
        }

        //Wait until the SoftPaq installer task has completed
        private void waitForSPInstallerCompleted()
        {
            // Polls through recursion, one call per check: every 3 seconds while the task is
            // running, otherwise restarting it when it has not yet been seen running.
            Scheduler scT = new Scheduler();
            if (scT.isTaskRunning("HP SoftPaq Installer"))
            {
                bHasStartedUpdating = true;
                System.Threading.Thread.Sleep(3000);
                waitForSPInstallerCompleted();
            }
            else
            {
                // A task that is not running after it had been seen running means the install has
                // finished, so the method just returns.
                if (!bHasStartedUpdating)
                {
                    if (scT.isTaskRunning("HP SoftPaq Installer"))
                    {
                        bHasStartedUpdating = true;
                        System.Threading.Thread.Sleep(2000);
                        waitForSPInstallerCompleted();
                    }
                    else
                    {
                        // The check allows counter values 0 through 10, so up to 11 restarts two
                        // seconds apart before the wait gives up without reporting.
                        if (iLoopCounter <= 10)
                        {
                            scT.startTask("HP SoftPaq Installer");
                            System.Threading.Thread.Sleep(2000);
                            iLoopCounter = iLoopCounter + 1;
                            waitForSPInstallerCompleted();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }



        //Check if Task Scheduler for softpaq Installation is running
        private bool isTaskRunning()
        {
            // Returns true when at least one process named HPSF_Tasks exists.
            Process[] p;
            p = Process.GetProcessesByName("HPSF_Tasks");
            if (p != null)
            {
                if (p.Length > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        //geting the softpaq list array from the file
        internal FixableIssues[] getSoftPaqIssues(int iSize)
        {
            // iSize only sizes a placeholder array, which the deserialized array replaces, so the
            // result length follows the file; a missing file throws to the caller.
            string path = Environment.GetEnvironmentVariable("temp") + "\\FixableIssues.xml";
            XmlSerializer serializer = null;
            FileStream reader = null;
            FixableIssues[] FWP = new FixableIssues[iSize];
            try
            {
                serializer = new XmlSerializer(FWP.GetType());
                reader = new FileStream(path, FileMode.Open, FileAccess.Read);
                FWP = (FixableIssues[])serializer.Deserialize(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            try
            {
                // The file is removed after reading so a later run cannot read stale results;
                // failures to delete are ignored.
                File.Delete(path);
            }
            catch { }
            return FWP;
        }

        //download All Hpsa updates
        internal bool downloadACUpdates(FixableIssues[] _downloadItems)
        {
            try
            {
                isSuccessful = true;
                string tempPath = Environment.GetEnvironmentVariable("temp");
                // Clears the progress display before the first item.
                api.setActionProgress("", "", "");

                for (int x = 0; x < _downloadItems.Length; x++)
                {
                    sActionProgress = _downloadItems[x].IssueID;

                    // Any earlier local copy is deleted so the download writes a fresh file.
                    if (File.Exists(tempPath + "\\" + _downloadItems[x].ExecutableName))
                    {
                        File.Delete(tempPath + "\\" + _downloadItems[x].ExecutableName);
                    }
                    #region isInternetAvailable

                    // Throws if InternetConnection was never stored, and the outer catch then
                    // returns false.
                    if ((bool)App.Current.Properties["InternetConnection"])
                    {
                        #region isFilePresent
                        // Availability is tested by opening the remote URL; items that fail are
                        // marked FIXFAILED and reported with state 2 at 100.
                        if (isFilePresent(_downloadItems[x].Location))                     
                        {
                            string strTempFile = _downloadItems[x].Location.ToLower();
                            // The whole URL is lower-cased and its FTP host prefix is rewritten to
                            // HTTP on the configured host, the same rewrite isFilePresent uses, so
                            // the check and the download hit the same address.
                            strTempFile = strTempFile.Replace("ftp://ftp.vendor.example", "http://" + cSettings.getSPFtp());
                            fileLocation = strTempFile;
                            // With no ScheduledTask property the job is created with the smaller
                            // numeric arguments and foreground priority; a scheduled run uses the
                            // larger ones and default priority.
                            if (App.Current.Properties["ScheduledTask"] == null)
                            {
                                job = manager.CreateJob("HPSF Downloader Job " + x,
                                    _downloadItems[x].IssueID,
                                    20L,
                                    60L);
                                job.Priority = JobPriority.FOREGROUND;
                            }
                            else
                            {
                                job = manager.CreateJob("HPSF Downloader Job " + x,
                                    _downloadItems[x].IssueID,
                                    300L,
                                    600L);
                            }

                            // Local destination first, then the remote source.
                            job.AddFile(tempPath + "\\" + _downloadItems[x].ExecutableName, fileLocation);
                            JobEvents myEvents = new JobEvents();
                            myEvents.JobTransferred += new JobEvents.JobTransferredEventHandler(myEvents_JobTransferred);
                            myEvents.AddJob(job);
                            myEvents.JobError += new JobEvents.JobErrorEventHandler(myEvents_JobError);
                            api.setActionProgress(sActionProgress, "1", "0");
                            // Blocks until the job transfers or fails, so items download one at a
                            // time.
                            doJob(job);
                        }
                        #endregion
                        #region isFilePresent
                        else
                        {
                            isSuccessful = false;
                            updateIssueStatus(_downloadItems[x].IssueID, FixableIssues.IssueResult.FIXFAILED);
                            api.setActionProgress(sActionProgress, "2", "100");
                        }
                        #endregion
                    }
                    #endregion
                    #region isInternetNotAvailable
                    else
                    {
                        isSuccessful = false;
                        updateIssueStatus(_downloadItems[x].IssueID, FixableIssues.IssueResult.FIXFAILED);
                        api.setActionProgress(sActionProgress, "2", "100");
                    }
                    #endregion
                }
                // True only if no item failed, whether the failure was found by the loop or by an
                // event handler.
                return isSuccessful;
            }
            catch (Exception e)
            {
                // Any exception ends the loop and the method returns false.
                string tempString = e.Message;
                return false;
            }
        }


        //job modifications.  JobState Transferring
        void myEvents_JobModification(Object sender, JobEventArgs e)
        {
            // Reports progress with state 2 while the job is transferring.
            if (e.Job.State == JobState.TRANSFERRING)
            {
                api.setActionProgress(sActionProgress, "2", (e.Job.Progress.BytesTotal / e.Job.Progress.BytesTransferred).ToString());
            }
        }

        //Job back and forth by the BITS
        void myEvents_JobTransferred(Object sender, JobEventArgs e)
        {
            // Only downloader jobs are checked; the job description carries the IssueID given at
            // creation, which identifies the failed item.
            if (e.JobName.Contains("HPSF Downloader Job"))
            {
                if (e.Job.ErrorCount > 0)
                {
                    isSuccessful = false;
                    updateIssueStatus(e.Job.Description, FixableIssues.IssueResult.FIXFAILED);
                }
            }
        }
        void updateIssueStatus(string issueId, FixableIssues.IssueResult res)
        {


        }


        //Finish the previous jobs
        void finishPreviousJobs()
        {

            // Jobs that have transferred are completed, queued or transferring jobs are resumed
            // and waited on, and suspended jobs are resumed only if they hold files, otherwise
            // cancelled; other states are left alone.
            JobCollection Jobs = manager.GetListofJobs();
            foreach (Job j in Jobs)
            {
                string s = j.DisplayName;
                if (j.DisplayName.Contains("HPSF Downloader Job"))
                {
                    switch (j.State)
                    {
                        case JobState.TRANSFERRED:
                            j.Complete();
                            break;

                        case JobState.QUEUED: case JobState.TRANSFERRING:
                            doJob(j);
                            break;
                        case JobState.SUSPENDED:
                            if (j.Progress.FilesTotal > 0)
                                doJob(j);
                            else
                                j.Cancel();
                            break;
                    }

                }
            }
        }


        #region Job
        private void doJob(Job job)
        {

            // Resumes the job, then polls once a second, reporting the rounded percentage, for
            // example 512 of 2048 bytes gives 25; Complete is called after either TRANSFERRED or
            // ERROR.
            job.ResumeJob();
            do
            {
                if (job.State == JobState.TRANSFERRING || job.State == JobState.TRANSFERRED)
                {
                    decimal i = (decimal)job.Progress.BytesTransferred / job.Progress.BytesTotal;
                    i = i * 100;
                    i = Math.Round(i, 0);
                    api.setActionProgress(sActionProgress, "1", i.ToString());
                }
                Thread.Sleep(1000);
            } while (job.State != JobState.TRANSFERRED && job.State != JobState.ERROR);
            job.Complete();
        }
        #endregion

        void myEvents_JobError(Object sender, JobErrorEventArgs e)
        {
            // Marks the whole download run as failed and the item, found by its job description,
            // as FIXFAILED.
            isSuccessful = false;
            updateIssueStatus(e.Job.Description, FixableIssues.IssueResult.FIXFAILED);
        }

        /// <summary>
        /// Runs the bundled utility hidden with /Verify and the quoted path, waiting for it to
        /// exit; exit code 0 gives true, any other code or a launch failure gives false.
        /// </summary>
        internal bool isSoftPaqSigned(string fileName)
        {
            try
            {
                string runTool = cSettings.getMainAppPath() + "HPSF_utils.exe";
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = runTool;
                startInfo.Arguments = "/Verify" + " \"" + fileName + "\"";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process runnTool = new Process();
                runnTool.StartInfo = startInfo;
                runnTool.Start();
                runnTool.WaitForExit();
                int exitVal = runnTool.ExitCode;

                if (exitVal == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch 
            {
                return false;
            }
        }
        /// <summary>
        /// True when the rewritten URL can be opened with a user agent built from the app and OS
        /// versions; any exception gives false.
        /// </summary>
        private bool isFilePresent(string RemoteFile)
        {
            try
            {
                string url = RemoteFile.ToLower();
                url = url.Replace("ftp://ftp.vendor.example", "http://" + cSettings.getSPFtp());

                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add(System.Net.HttpRequestHeader.UserAgent, "HPSF-" + cSettings.getAppVersion() + "-" + cSettings.getOSVersionString());
                System.IO.Stream stream = client.OpenRead(url);

                stream.Close();
                client.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                string temp = ex.Message;
            }
            return false;
        }
    }
}
