/*
 * Shows a battery health and charge page. It runs a battery check through the support library and
 * maps the result code of the first and second battery to an image, label texts and a link. It
 * also shows whether the machine is on AC power, with the charge percentage. The constructor runs
 * a first check, directly when the service already runs, otherwise after a background worker
 * starts the service; on that asynchronous path the check is rerun up to twice while the first
 * result is "4" or "5". Page_Loaded draws the results and starts a 13-second timer whose
 * thread-pool ticks rerun the check and redraw through the dispatcher. The shared array bcResults
 * is replaced by each run, setHealthStatus re-enables the timer after each redraw, and
 * Page_Unloaded stops and drops the timer.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Timers;
using HP.ActiveSupportLibrary;


// Set namespace for the Page
namespace GalroMex.Pages
{
    /// <summary>
    /// Diagnostic Battery Page
    /// </summary>

    public partial class DiagnosticBattery : System.Windows.Controls.Page
    {
        /// <summary>
        /// Settings helper used to test whether the support service has started, to start it, and
        /// to find the scripts folder that launchFile looks in.
        /// </summary>
        csSettings HCSettings = new csSettings();
        HP.ActiveSupportLibrary.ActiveSupportLibrary hcApi = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
        /// <summary>
        /// Created in Page_Loaded and set to null in Page_Unloaded; setHealthStatus checks it for
        /// null before re-enabling it.
        /// </summary>
        System.Timers.Timer timRefreshCharge;

        /// <summary>
        /// Latest check results, one entry per battery. Index 0 drives the first battery panel, and
        /// index 1 the second when exactly two entries come back. Written by the direct run, by the
        /// worker completion and by the timer thread, and read by setHealthStatus.
        /// </summary>
        BCResults[] bcResults;
        /// <summary>
        /// Delegate shapes matching setChargeStatus and the parameterless redraw methods, so they
        /// can be passed to Dispatcher.Invoke.
        /// </summary>
        private delegate void SetTextCallback(string text, string strHealthStatus);
        private delegate void SetTextCallbackStatus();
        /// <summary>
        /// Battery 1 message built in steps: a failure branch sets it, setWarrantyPurchLinks
        /// appends to it, and only then is it copied to the label.
        /// </summary>
        string strBat1Message = "";
        /// <summary>
        /// Addresses opened by the link click handlers; the health branches, setWarrantyPurchLinks
        /// and offerSecondBattery fill them when they show the matching link.
        /// </summary>
        string strBat1Link1 = "";
        string strBat1Link2 = "";
        string strBat2Link1 = "";
        string strBat2Link2 = "";
        /// <summary>
        /// Static, so shared by every instance of the page: set true when a check starts and false
        /// once results are read or drawn; it stays true across reruns.
        /// </summary>
        internal static bool isRunning = false;
        private BackgroundWorker bgServiceStart;
        private DateTime dtStartTime;
        /// <summary>
        /// Static rerun counter for the asynchronous check; Page_Loaded resets it to 0 and each
        /// rerun in procBc_BatteryCheckCompleted adds one.
        /// </summary>
        internal static int iTestCounter;
        /// <summary>
        /// Set by the replace branches of setHealthStatus before setWarrantyPurchLinks reads it; no
        /// shown code sets it back to false.
        /// </summary>
        bool bIsFailure = false;
        #region "Loading"

        /// <summary>
		/// Creates a new Battery Page
		/// </summary>
        public DiagnosticBattery()
		{
            InitializeComponent();             
            isRunning = true;
            // The first check starts before the page is loaded. When the service already runs,
            // this blocks the UI thread until the library returns results, so Page_Loaded can draw
            // them at once.
            runBatDiag(true);           
            // Unloaded is wired here so that the timer is stopped whenever the page leaves the
            // tree.
            this.Unloaded += new RoutedEventHandler(Page_Unloaded);
		}

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: fixed labels and the charge line come first, and the counter is reset
            // before any asynchronous rerun is counted. setHealthStatus then draws whatever the
            // constructor's run left in bcResults.
            setLocalStrings();
            setPowerOnlineStatus();
            setBatteryChargeStatus();
            iTestCounter = 0;
            lblBat1Message.Text = Properties.Trans.Battery.batResource.strTestingMessage;
            setHealthStatus();
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, and
            // AutoReset keeps its default of true, so ticks repeat until stopped.
            timRefreshCharge = new System.Timers.Timer();
            // The status is refreshed every 13 seconds while the page is loaded, and each tick
            // runs a full battery test first. Page_Unloaded stops the timer.
            timRefreshCharge.Interval = 13000;
            timRefreshCharge.Elapsed += new ElapsedEventHandler(timRefreshCharge_Elapsed);
            timRefreshCharge.Start();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping, disposing and clearing the field keeps setHealthStatus from turning the
            // timer back on after the page is gone; a tick that is already running still completes
            // its handler.
            if (timRefreshCharge != null)
            {
                timRefreshCharge.Stop();
                timRefreshCharge.Dispose();
                timRefreshCharge = null;
            }
        }

        #endregion

        #region "Buttons"

        // event to take back to the productSelection home page
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Navigates forward to a new main diagnose page instead of going back through the
            // journal.
            NavigationService.Navigate(new DiagnoseMain());
        }

        // event to go back to the previous page
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }


        #endregion


        #region "Battery Check Settings"
        /// <summary>
        /// Puts both panels into the busy state, showing the updating and magnifier images in place
        /// of the battery images; setHealthStatus swaps them back. It then either runs the check or
        /// first starts the service on a worker. Any exception is swallowed, so the busy images can
        /// stay shown.
        /// </summary>
        internal void runBatDiag(bool isSyncronous)
        {
            try
            {
                imgBat1Updating.IsEnabled = true;
                imgBat1Updating.Visibility = System.Windows.Visibility.Visible;

                imgMagnifyBat1.IsEnabled = true;
                imgMagnifyBat1.Visibility = System.Windows.Visibility.Visible;

                imgBat1.Visibility = System.Windows.Visibility.Hidden;

                imgBat2Updating.IsEnabled = true;
                imgBat2Updating.Visibility = System.Windows.Visibility.Visible;

                imgMagnifyBat2.IsEnabled = true;
                imgMagnifyBat2.Visibility = System.Windows.Visibility.Visible;

                imgBat2.Visibility = System.Windows.Visibility.Hidden;

                dtStartTime = DateTime.Now;

                // When the service is not running, the requested direct mode is dropped: the
                // worker starts the service, and its completion always runs the asynchronous
                // check.
                if (!HCSettings.isServiceStarted())
                {
                    lblBat1Message.Text = Properties.Trans.Battery.batResource.strInitializing;
                    bgServiceStart = new BackgroundWorker();
                    bgServiceStart.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgServiceStart_RunWorkerCompleted);
                    bgServiceStart.DoWork += new DoWorkEventHandler(bgServiceStart_DoWork);
                    bgServiceStart.RunWorkerAsync();
                }
                else
                {
                    runBatDiagAction(isSyncronous);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so
        /// runBatDiagAction can set labels.
        /// </summary>
        private void bgServiceStart_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            runBatDiagAction(false);
        }

        private void bgServiceStart_DoWork(object sender, DoWorkEventArgs e)
        {
            // Environment.TickCount counts milliseconds since boot. In the first 90 seconds after
            // startup this polls every 3 seconds until that mark passes, then starts the service
            // only if it has not started on its own meanwhile. It is read as unsigned, so after
            // about 24.9 days of uptime, when the signed value turns negative, it does not wait.
            if ((uint)Environment.TickCount < 90000)
            {
                while ((uint)Environment.TickCount < 90000)
                {
                    Thread.Sleep(3000);
                }
                if (!HCSettings.isServiceStarted())
                {
                    HCSettings.startASLService();
                }
            }
            else
            {
                // Past the 90-second mark the service is started without checking again;
                // runBatDiag already found it not started.
                HCSettings.startASLService();
            }
        }

        private void runBatDiagAction(bool isSyncronous)
        {
            isRunning = true;

            // Direct path: a fresh library instance runs the test and returns results on the
            // calling thread, which waits until done. Results are only stored here, so the caller
            // must draw them, as Page_Loaded does.
            if (isSyncronous)
            {
                HP.ActiveSupportLibrary.ActiveSupportLibrary hcApi2 = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
                hcApi2.runBatteryCheckTest();
                bcResults = hcApi2.getBatteryCheckResults();
                isRunning = false;
            }
            else
            {
                // Asynchronous path: the worker runs the test off the UI thread, and
                // procBc_BatteryCheckCompleted reads and draws the results. The testing message
                // shows meanwhile.
                BackgroundWorker procBc = new BackgroundWorker();
                procBc.DoWork += new DoWorkEventHandler(procBc_RunBatteryCheck);
                procBc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(procBc_BatteryCheckCompleted);
                lblBat1Message.Text = Properties.Trans.Battery.batResource.strTestingMessage;
                procBc.RunWorkerAsync();
            }

        }

        private void procBc_RunBatteryCheck(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Each asynchronous run, reruns included, waits 3 seconds before testing.
                // Exceptions from the test are swallowed, so the completion handler still reads
                // whatever results the library returns.
                Thread.Sleep(3000);
                HP.ActiveSupportLibrary.ActiveSupportLibrary hcApi = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
                hcApi.runBatteryCheckTest();
            }
            catch (Exception)
            {
            }
        }

        private void procBc_BatteryCheckCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Results are read on the UI thread from a new library instance, separate from the one
            // that ran the test.
            HP.ActiveSupportLibrary.ActiveSupportLibrary hcApi = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
            bcResults = hcApi.getBatteryCheckResults();

            // Rerun rule: while iTestCounter is 0 or 1 and the first result is "4" or "5", another
            // worker starts and this handler returns without drawing. Starting from 0 this allows
            // two reruns (0 to 1, then 1 to 2); at 2 the results are drawn whatever they are. Each
            // rerun ends in this handler again, so the chain always ends in a draw.
            if (iTestCounter <= 1 && bcResults.Length > 0)
            {
                if ( (bcResults[0].TestResult == "4") || (bcResults[0].TestResult == "5") )
                {
                    BackgroundWorker procBc = new BackgroundWorker();
                    procBc.DoWork += new DoWorkEventHandler(procBc_RunBatteryCheck);
                    procBc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(procBc_BatteryCheckCompleted);
                    procBc.RunWorkerAsync();
                    iTestCounter ++;
                    return;
                }
                
            }
                // Reached only when no rerun was started.
                isRunning = false;

                setHealthStatus();            
        }

        private BitmapImage getImage(string strImg)
        {
            // Builds a relative URI into the Resources/Battery folder, so a name such as x.png
            // becomes "/Resources/Battery/x.png".
            return new BitmapImage(new Uri("/Resources/Battery/" + strImg, UriKind.Relative));
        }

        /// <summary>
        /// Redraws both panels from bcResults. It hides the busy images, then picks battery 1's
        /// image, health label, message and link by the first result's TestResult string, and
        /// battery 2's from the second entry when there are exactly two. It is called from
        /// Page_Loaded, from the check completion and from the timer through the dispatcher, and it
        /// sets controls, so it must run on the UI thread.
        /// </summary>
        internal void setHealthStatus()
        {
            try
            {
                imgBat1Updating.IsEnabled = false;
                imgBat1Updating.Visibility = System.Windows.Visibility.Hidden;

                imgMagnifyBat1.IsEnabled = false;
                imgMagnifyBat1.Visibility = System.Windows.Visibility.Hidden;                

                imgBat1.Visibility = System.Windows.Visibility.Visible;

                imgBat2Updating.IsEnabled = false;
                imgBat2Updating.Visibility = System.Windows.Visibility.Hidden;

                imgMagnifyBat2.IsEnabled = false;
                imgMagnifyBat2.Visibility = System.Windows.Visibility.Hidden;

                imgBat2.Visibility = System.Windows.Visibility.Visible;

                #region Battery Health Status

                // An empty array draws the unknown state. Any exception in this block lands in the
                // catch below, which draws the same state.
                if (bcResults.Length > 0)
                {
                    // Codes are compared as exact strings; "0" and "7" draw the same green result,
                    // and both may offer the second battery.
                    if (bcResults[0].TestResult == "0")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_green.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueGood;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageHealthInfo;
                        offerSecondBattery(bcResults);
                    }
                    else if (bcResults[0].TestResult == "1")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageNoBat;
                        lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessagePurchPrimary;
                        strBat1Link1 = "http://www.vendor.example/country/us/en/prodserv/printer-computer-accessories.html";
                        lnk1Bat1.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if(bcResults[0].TestResult == "2")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                        // This resource is passed through escCharacters, so literal backslash
                        // sequences in it become real line breaks. The second battery group is
                        // hidden for this code.
                        lblBat1Message.Text = escCharacters(Properties.Trans.Battery.batResource.strMessageRemBat);
                        grpBat2Left.Visibility = System.Windows.Visibility.Hidden;
                        grpBat2Right.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (bcResults[0].TestResult == "3")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_red.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueCalibrate;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageCalib;
                        // The link text is set to the calibrating resource, which lnk1Bat1_Click
                        // recognises to open help instead of an address.
                        lnk1Bat1.Content = Properties.Trans.Battery.batResource.strCalibrating;
                        lnk1Bat1.Visibility = System.Windows.Visibility.Visible;
                        offerSecondBattery(bcResults);
                    }
                    else if (bcResults[0].TestResult == "4")
                    {
                        bIsFailure = true;
                        imgBat1.Source = getImage("hp_asl_battery_check_red.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueReplace;
                        // Set before setWarrantyPurchLinks so that the warranty text is appended
                        // before the label is filled.
                        strBat1Message = Properties.Trans.Battery.batResource.strMessageBadCell;
                        setWarrantyPurchLinks(bcResults);
                        lblBat1Message.Text = strBat1Message;
                    }
                    else if (bcResults[0].TestResult == "5")
                    {                        
                        imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                        // No link is shown for this code; "4" and "5" are the codes the
                        // asynchronous path reruns before drawing.
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strRerun;
                    }
                    else if (bcResults[0].TestResult == "7")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_green.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueGood;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageHealthInfo;
                        offerSecondBattery(bcResults);
                    }
                    else if (bcResults[0].TestResult == "16")
                    {
                        imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageNeedAC;
                    }
                    else if (bcResults[0].TestResult == "101")
                    {
                        // Weak result: its own image and label, with a purchase link and no
                        // warranty handling.
                        imgBat1.Source = getImage("hp_asl_battery_check_weak.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueWeak;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageCapacityLow;
                        lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessagePurchPrimary;
                        strBat1Link1 = "http://www.vendor.example/country/us/en/prodserv/printer-computer-accessories.html";
                        lnk1Bat1.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (bcResults[0].TestResult == "102")
                    {
                        // Marks a failure, but shows a purchase link directly instead of calling
                        // setWarrantyPurchLinks.
                        bIsFailure = true;
                        imgBat1.Source = getImage("hp_asl_battery_check_red.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueReplace;
                        lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageCapacityLow;
                        lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessagePurchPrimary;
                        strBat1Link1 = "http://www.vendor.example/country/us/en/prodserv/printer-computer-accessories.html";
                        lnk1Bat1.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Any other code, including an unlisted number or null, draws the replace
                        // state with the failure message and warranty links.
                        bIsFailure = true;
                        imgBat1.Source = getImage("hp_asl_battery_check_red.png");
                        lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueReplace;
                        strBat1Message = Properties.Trans.Battery.batResource.strMessageBatFailure;
                        setWarrantyPurchLinks(bcResults);
                        lblBat1Message.Text = strBat1Message;
                    }

                    // second battery scan
                    if (bcResults.Length == 2)
                    {
                        // Only exactly two results draw battery 2, and only codes "0" and "3"
                        // change it; any other code leaves the panel as it was drawn before.
                        if (bcResults[1].TestResult == "0")
                        {
                            imgBat2.Source = getImage("hp_asl_battery_check_green.png");
                            lblHealthBat2Value.Content = Properties.Trans.Battery.batResource.strHealthValueGood;
                            lblBat2Message.Text = Properties.Trans.Battery.batResource.strMessageCalib;
                        }

                        // Repeats the first battery's "2" rule so the second group stays hidden
                        // when two results come back.
                        if (bcResults[0].TestResult == "2")
                        {
                            grpBat2Left.Visibility = System.Windows.Visibility.Hidden;
                            grpBat2Right.Visibility = System.Windows.Visibility.Hidden;
                        }

                        if (bcResults[1].TestResult == "3")
                        {
                            imgBat2.Source = getImage("hp_asl_battery_check_red.png");
                            lblHealthBat2Value.Content = Properties.Trans.Battery.batResource.strHealthValueCalibrate;
                            lblBat2Message.Text = Properties.Trans.Battery.batResource.strMessageCalib;
                        }
                    }

                }
                else
                {
                    imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                    lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                    lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageNoBat;                    
                }
                #endregion

            }
            catch 
            {
                imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageNoBat;
            }
            // The refresh timer is null on the first call from Page_Loaded, because it is created
            // after setHealthStatus runs, and after Page_Unloaded. It is re-enabled after every
            // other status update.
            if(timRefreshCharge != null)
                timRefreshCharge.Enabled = true;

        }

        private void offerSecondBattery(BCResults[] bcResults)
        {
            // Shows the second panel as empty with a purchase link only when the first result
            // reports "2" supported batteries, just one result came back, and the first code is
            // not "2". With two results, setHealthStatus draws battery 2 instead.
            if (bcResults[0].BatterySupportedCount == "2" && bcResults.Length == 1 && bcResults[0].TestResult != "2")
            {
                imgBat2.Source = getImage("hp_asl_battery_check_unknown.png");
                lblHealthBat2Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                lblBat2Message.Text = Properties.Trans.Battery.batResource.strMessageSupSecond;
                lnk1Bat2.Content = Properties.Trans.Battery.batResource.strMessagePurchSecond;
                lnk1Bat2.Visibility = System.Windows.Visibility.Visible;
                strBat2Link1 = "http://www.vendor.example/country/us/en/prodserv/printer-computer-accessories.html";

                grpBat2Left.Visibility = System.Windows.Visibility.Visible;
                grpBat2Right.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // Function controls the lnk1 and lnk2 values of the warranty information
        private void setWarrantyPurchLinks(BCResults[] bcResults)
        {
            // Chooses battery 1's link and appends to strBat1Message, which the caller must set
            // first. Failure or in-warranty appends the warranty ID in parentheses and uses the
            // contact link; otherwise a no-warranty note and a purchase link. Both shown callers
            // set bIsFailure just before calling, so they take this first branch.
            if (bIsFailure)
            {
                lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessageWarranty;
                strBat1Link1 = "http://www.vendor.example/go/contact";
                strBat1Message += "\n\r\n\r (" + Properties.Trans.Battery.batResource.strWarrantyID + " " + bcResults[0].WarrantyID + ")";
            }
            else if (bcResults[0].InWarranty == "True")
            {
                lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessageWarranty;
                strBat1Link1 = "http://www.vendor.example/go/contact";
                strBat1Message += "\n\r\n\r (" + Properties.Trans.Battery.batResource.strWarrantyID + " " + bcResults[0].WarrantyID + ")";  // give warrany value when replace battery
            }
            else
            {
                lnk1Bat1.Content = Properties.Trans.Battery.batResource.strMessagePurchPrimary;
                strBat1Link1 = "http://www.vendor.example/country/us/en/prodserv/printer-computer-accessories.html";
                strBat1Message += "\n\r\n\r" + Properties.Trans.Battery.batResource.strMessageNowarranty;
            }
            // The link is shown in all three branches.
            lnk1Bat1.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion  ---------------- End Battery Check Settings ----------------

        #region "Battery Charging Status New"

        // refresh battery status every 13 secs
        void timRefreshCharge_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The Elapsed handler runs on a thread-pool thread, so the test runs off the UI
            // thread. bcResults is re-read here, so setHealthStatus redraws from this test's
            // results.
            HP.ActiveSupportLibrary.ActiveSupportLibrary hcApi = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
            hcApi.runBatteryCheckTest();
            bcResults = hcApi.getBatteryCheckResults();
            hcApi = null;
           
            // Dispatcher.Invoke is synchronous, so the timer thread waits for the health redraw
            // before the charge line is refreshed. The CheckAccess branch covers a call already on
            // the UI thread.
            SetTextCallbackStatus d = new SetTextCallbackStatus(setHealthStatus);
            if (this.Dispatcher.CheckAccess())
                setHealthStatus();
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, d);

            SetTextCallbackStatus callback = new SetTextCallbackStatus(setBatteryChargeStatus);
            if (this.Dispatcher.CheckAccess())
                setBatteryChargeStatus();
            else
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, callback);


        }

        private void setBatteryChargeStatus()
        {
            // BatteryLifePercent is a fraction, so 0.5 gives 50 and the text " (50%)".
            // float.ToString follows the current culture, so 12.5 can show as "12,5".
            float fPercent = System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent * 100f;
            string strPrecent = " (" + fPercent.ToString() + "%)";

            string strStatus = "";
            string strHealthStatus = "";

            // check charge status
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
            {
                // On AC power the health text stays empty, so setChargeStatus leaves battery 1's
                // health label unchanged; off AC the label is also set to the invalid text.
                strStatus = Properties.Trans.Battery.batResource.strStatusCharging + strPrecent;
            }
            else
            {
                strHealthStatus = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                strStatus = Properties.Trans.Battery.batResource.strStatusDischarging + strPrecent;
            }

            setChargeStatus(strStatus, strHealthStatus);
        }

        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Only StatusChange events are handled, and only when off AC power. The charge line is
            // refreshed first, then battery 1 is marked unknown with the need-AC message, which
            // overwrites the health label just set.
            if (e.Mode == Microsoft.Win32.PowerModes.StatusChange)
            {
                // check charge status
                if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
                {
                    return;
                }

                setBatteryChargeStatus();


                imgBat1.Source = getImage("hp_asl_battery_check_unknown.png");
                lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strHealthValueInvalid;
                lblBat1Message.Text = Properties.Trans.Battery.batResource.strMessageNeedAC;
            }
        }

        // Create Battery strings to Local String
        private void setLocalStrings()
        {
            // Fills the fixed labels from localized resources. The charge line starts with the
            // bare charging text until setBatteryChargeStatus adds the state and percentage.
            lblHealthBat1.Content = Properties.Trans.Battery.batResource.strHealthLabel;
            lblHealthBat2.Content = Properties.Trans.Battery.batResource.strHealthLabel;
            lblOverallCharge.Content = Properties.Trans.Battery.batResource.strStatusLabel;
            lblBatOne.Content = Properties.Trans.Battery.batResource.strBattery1;
            lblBatTwo.Content = Properties.Trans.Battery.batResource.strBattery2;
            lblTotalCharge.Content = Properties.Trans.Battery.batResource.strStatusCharging;
        }

        private void setPowerOnlineStatus()
        {
            float fPercent = System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent * 100f;
            string strPrecent = " (" + fPercent.ToString() + "%)";

            // Only the off-AC branch changes the page, setting battery 1's health label to the
            // status-invalid text.
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
            {
                String strCharge = Properties.Trans.Battery.batResource.strStatusCharging + strPrecent;
            }
            else
            {
                lblHealthBat1Value.Content = Properties.Trans.Battery.batResource.strStatusInvalid;
                String strCharge = Properties.Trans.Battery.batResource.strStatusDischarging + strPrecent;
            }
        }

        private void setChargeStatus(string strCharge, string strHealthStatus)
        {
            try
            {
                SetTextCallback callback = new SetTextCallback(setChargeStatus);

                if (this.Dispatcher.CheckAccess())
                {
                    // On the UI thread an empty health text leaves the drawn health label alone,
                    // while the charge line is always set. Exceptions are swallowed.
                    if (strHealthStatus != "")
                    {
                        lblHealthBat1Value.Content = strHealthStatus;
                    }

                    lblTotalCharge.Content = strCharge;
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, callback);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region "Common Settings"

        /// <summary>
        /// Fixing escape charaters back to normal in by searching for and replacing escaped characters back to non-escaped representation
        /// </summary>
        private string escCharacters(string str)
        {
            try
            {
                // Turns two-character escape text into control characters: a, backslash, n, b
                // becomes a, newline, b. A null string throws inside the try and yields an empty
                // string.
                return str.Replace("\\n", "\n")
                         .Replace("\\t", "\t")
                         .Replace("\\r", "\r");
            }
            catch
            {
                return "";
            }
        }

        // Launch links in web browser
        private void launchFile(string hpSite)
        {
            try
            {
                // When Launch.jse exists in the scripts folder, it is started with fixed arguments
                // and the given address is not passed to it. Otherwise the address goes to the
                // shell, which opens it with its default handler. Any failure is swallowed.
                if (File.Exists(HCSettings.getScriptsDir() + "Launch.jse"))
                    Process.Start(HCSettings.getScriptsDir() + "Launch.jse", "BUY Battery");
                else
                    Process.Start(hpSite);
            }
            catch
            {

            }
        }

        private void lnk1Bat1_Click(object sender, RoutedEventArgs e)
        {
            // Detects the calibrate case by the link's text, which only the "3" branch of
            // setHealthStatus sets to the calibrating resource; that case opens a help topic
            // instead of an address.
            if (lnk1Bat1.Content.ToString() == Properties.Trans.Battery.batResource.strCalibrating)
            {
                HelpPane.HxHelpPane hxHelPane = new HelpPane.HxHelpPaneClass();
                hxHelPane.DisplayTask("mshelp://oem/?id=hp.npc.HPBatteryCheckFAQ");
            }
            else
            {
                launchFile(strBat1Link1);
            }
        }

        private void lnk2Bat1_Click(object sender, RoutedEventArgs e)
        {
            launchFile(strBat1Link2);
        }

        private void lnk1Bat2_Click(object sender, RoutedEventArgs e)
        {
            // Opens the purchase address set by offerSecondBattery.
            launchFile(strBat2Link1);
        }

        private void lnk2Bat2_Click(object sender, RoutedEventArgs e)
        {
            launchFile(strBat2Link1);
        }

        #endregion

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each check of this radio button navigates to a new troubleshooting page.
            NavigationService.Navigate(new Troubleshoot());
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Settings());
        }

    }

}
