/*
 * Runs the application's main window. The constructor sizes it from the primary monitor, then
 * starts two background workers: one checks internet connectivity, and the other starts the
 * support service, loads system information and runs a one-time scheduling step. Their completion
 * handlers run back on the UI thread, filling the footer labels, title and warranty button, and
 * the wait cursor set at construction lasts until the second worker finishes. State is shared with
 * the pages through Application.Current.Properties. Window_Loaded picks the first page from the
 * start-page property, and every size change recomputes a scale factor applied to the frame and
 * status bar. A native window hook makes maximizing fit the work area of the nearest monitor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using SplashLib;
using System.Windows.Navigation;
using System.Security.Principal;

using System.ComponentModel;
using System.Xml;
using System.IO;
using GARRIRAConfigReader;
using Configurator;
using HP.ActiveSupportLibrary;
using System.Globalization;
using GalroMex.Pages;
using GalroMex.DialogWindows;
using GalroMex.Pages.Assist;
using GalroMex.Pages.Learn;
using HP.ActiveSupportLibrary.Scheduler;

namespace GalroMex
{
    ///-------------------------------------------------------------------------------------------------
	/// <summary>   The HPSF Assistant's Main screen class. </summary>
    ///-------------------------------------------------------------------------------------------------
    public partial class BelneVel : Window
    {
        #region fields
        /// <summary>
        /// Win32 message a window receives when the system asks for its size limits; WindowProc
        /// intercepts it.
        /// </summary>
        private const int WM_GETMINMAXINFO = 0x0024;
        /// <summary>
        /// Worker that starts the support service if needed and loads system information; created
        /// and started once in the constructor.
        /// </summary>
        private BackgroundWorker bgAsset;
        /// <summary>
        /// Extra size added to both window dimensions in OnApplyTemplate.
        /// </summary>
        private double _controlTemplateOuterShadowSize;
        /// <summary>
        /// Last connectivity result from bgNet, also exposed through IsInternetConnected.
        /// </summary>
        private bool _isInternetConnected = false;
        private double _MainScrollerHeight;
        /// <summary>
        /// Worker that checks internet connectivity; the network change handlers rerun it whenever
        /// it is not already running.
        /// </summary>
        private BackgroundWorker bgNet;
        private HP.ActiveSupportLibrary.ActiveSupportLibrary api = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
        private csSettings SFSettings = new csSettings();
        /// <summary>
        /// Bool dependency property, so it reads false until set.
        /// </summary>
        public static readonly DependencyProperty HasHeightPropertyChangedProperty =
            DependencyProperty.Register("HasHeightPropertyChanged", typeof(bool), typeof(BelneVel));
        #endregion fields

        #region constructors
        /// <summary>
        /// Order matters here. The window size is set before InitializeComponent, and named
        /// elements are only touched after it. Both workers complete on the UI thread, so their
        /// handlers cannot run before this constructor returns.
        /// </summary>
        public BelneVel()
        {
            // The native handle only exists from SourceInitialized on, so the message hook and
            // glass frame are set up there rather than here.
            SourceInitialized += StyleWindow_SourceInitialized; //Registering this event handler for windows vista

            // Get display dimensions
            double displayHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;

            // If vertical size is larger than 600 pixels, scale to this, fitting vertically first as the base.
            if (displayHeight > 600)
            {
                // Example: a 1080-pixel monitor gives a height of 799.2 and a width of 1062.9, and
                // neither floor applies. A 768-pixel monitor gives 568.3 and 755.9, so both are
                // raised to 800 by 600.
                displayHeight *= 0.74;
                double displayWidth = displayHeight * 1.33;
                // The width is derived from the height before the height floor applies, so the two
                // floors act independently.
                if (displayWidth < 800)
                    displayWidth = 800;
                if (displayHeight < 600)
                    displayHeight = 600;
                this.Width = displayWidth;
                this.Height = displayHeight;
            }
            else // else scale to that, fitting horizontally as the base
            {
                // Example: a 600-pixel monitor gives a height of 546 and a width of 726.2, and
                // this branch applies no minimum.
                displayHeight *= 0.91;
                double displayWidth = displayHeight * 1.33;
                this.Height = displayHeight;
                this.Width = displayWidth;
            }

            InitializeComponent();
			
            // Shows the app name as it stands now; it is read again when bgAsset completes.
            this.ucAppName.Content = (string)System.Windows.Application.Current.Properties["HPSF_AppName"];

            SizeChanged += BelneVel_SizeChanged;
            this.bgNet = new BackgroundWorker();
            this.bgNet.DoWork += new DoWorkEventHandler(bgNet_DoWork);
            this.bgNet.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgNet_RunWorkerCompleted);
            this.bgNet.RunWorkerAsync();
            StateChanged += BelneVel_StateChanged;
            Closed += BelneVel_Closed;
            this.windowResizeThumb.DragDelta += windowResizeThumb_DragDelta;
            this.windowResizeThumb.MouseEnter += windowResizeThumb_MouseEnter;
            this.windowResizeThumb.MouseLeave += windowResizeThumb_MouseLeave;
            // Needs the labels created by InitializeComponent; fills them with translated captions
            // and loading placeholders.
            setFooterContent();
            this.bgAsset = new BackgroundWorker();
            this.bgAsset.DoWork += new DoWorkEventHandler(bgAsset_DoWork);
            this.bgAsset.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgAsset_RunWorkerCompleted);
            this.bgAsset.RunWorkerAsync();

            //bind Backspace on the frame and double-click on the window to NotACommand so they do nothing
            cfMainFrame.InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Back)));
            this.InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new MouseGesture(MouseAction.LeftDoubleClick)));

            // Right-to-left languages mirror the whole window; PART_TitleBarThumb_DragDelta
            // compensates for the mirrored drag direction.
            if (this.SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            this.api.runHPHelpUpdater();
            // The region code is lower-cased before it is passed on, so a region of "US" is sent
            // as "us".
            this.api.setHPSFCountry(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower());
            // Stays a wait cursor until bgAsset_RunWorkerCompleted sets it back to the arrow.
            this.Cursor = Cursors.Wait;
        }
        #endregion constructors

        #region methods

        /// <summary>
        /// Runs on a worker thread, so it touches no controls. Results reach the UI through the api
        /// object, the settings object and application properties. Any exception is swallowed, so
        /// the completion handler still runs and simply finds less data loaded.
        /// </summary>
        private void bgAsset_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //Wait until 30 seconds after boot before starting the ASL service
                if (!SFSettings.isServiceStarted())
                {
                    // Environment.TickCount is milliseconds since system start, read unsigned so
                    // it does not turn negative when it wraps after about 24.9 days. This polls
                    // every 3 s until 30 s after boot. The service state is checked again after
                    // the wait because it may have started in the meantime.
                    if (((uint)Environment.TickCount) < 30000)
                    {
                        while (((uint)Environment.TickCount) < 30000)
                        {
                            // Blocks only the worker thread, not the window.
                            System.Threading.Thread.Sleep(3000);
                        }
                        if (!SFSettings.isServiceStarted())
                        {
                            SFSettings.startASLService();
                        }
                    }
                    else
                    {
                        SFSettings.startASLService();
                    }
                }

                // Loads system information so the completion handler can show the product name,
                // number and serial.
                this.api.loadSystemInformation();
                SFSettings.loadApplicationResources(true);

                // The scheduling step runs only while the result file is missing and the named
                // scheduled task exists. Deleting the task afterwards keeps the step from running
                // again on later starts.
                if (!File.Exists(SFSettings.getAssetAgentPath() + "issueresult2.xml"))
                {
                    if (this.api.doesTaskExist("First Boot"))
                    {
                        Process setSchedule = new Process();
                        setSchedule.StartInfo.FileName = (SFSettings.getMainAppPath() + "HPSF_Utils.exe");
                        setSchedule.StartInfo.Arguments = "/SetSchedule";
                        setSchedule.Start();
                        // Waits for the utility to exit, so the task is deleted only after the
                        // schedule has been set.
                        setSchedule.WaitForExit();
                        this.api.deleteTask("First Boot");
                    }
                }

                // The parsed document is published only when the file exists; otherwise the
                // property keeps whatever value it had.
                XmlDocument systeminfoXmlDoc = new XmlDocument();
                if (File.Exists(SFSettings.getLogPath() + @"SystemInfoSI.xml"))
                {
                    systeminfoXmlDoc.Load(SFSettings.getLogPath() + @"SystemInfoSI.xml");
                    System.Windows.Application.Current.Properties["SystemInfoSI"] = systeminfoXmlDoc;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread after bgAsset finishes, whether or not its work failed, since
        /// errors were swallowed there.
        /// </summary>
        private void bgAsset_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            this.ucAppName.Content = (string)System.Windows.Application.Current.Properties["HPSF_AppName"];

            // The frame is enabled only when a non-empty app name is available. Otherwise the
            // frame is left as it was and the name label shows a translated session error.
            if (!string.IsNullOrEmpty((string)System.Windows.Application.Current.Properties["HPSF_AppName"]))
            {
                this.Title = (string)System.Windows.Application.Current.Properties["HPSF_AppName"];
                this.cfMainFrame.IsEnabled = true;
            }
            else
            {
                this.ucAppName.Content = this.SFSettings.getResourceTranslation("GA_SessionErr");
            }

            this.lblLoadingData.Visibility = System.Windows.Visibility.Hidden;
            // Replaces the loading placeholders set by setFooterContent when system information is
            // now available; otherwise they stay.
            if (!api.isSystemInfoScanNeeded())
            {
                HPSystemInformation sysInfo = api.getSystemInformation();
                this.ucProdNameValue.Content = sysInfo.ProductName;
                this.ucProdNumberValue.Content = sysInfo.ProductNumber;
                this.ucSerialNumberValue.Content = sysInfo.SerialNumber;

                sysInfo = null;
            }
            // Test mode always shows the warranty button. Otherwise it is shown only when the
            // config helper exists and its warranty Button value is "1", and in all other cases it
            // is left as laid out.
            if (SFSettings.isTestMode() == true)
            {
                this.spWarranty.Visibility = Visibility.Visible;
            }
            else
            {
                ConfigHelper ch = (ConfigHelper)System.Windows.Application.Current.Properties["ConfigHelper"];
                if (ch != null)
                {
                    Warranty w = ch.getWarrantyProperties();
                    if (w.Button == "1") this.spWarranty.Visibility = Visibility.Visible;
                }
            }

            updateTestModeTitle();
        }

        private void bgNet_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the bool result reaches the completion handler through
            // e.Result.
            e.Result = SFSettings.isInternetConnected();
        }

        private void bgNet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stores the result both in the field and in the application properties, where pages
            // can read it.
            _isInternetConnected = (bool)e.Result;
            System.Windows.Application.Current.Properties["InternetConnection"] = _isInternetConnected;
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            cfMainFrame.Navigate(new DiagnoseMain());
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            cfMainFrame.Navigate(new Settings());
        }

        private void btnWarranty_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is shown only when consent was given, and the window is closed either
            // way.
            WarrantyInfo wi = new WarrantyInfo(false);
            if (wi.bConsentIsGiven) wi.ShowDialog();
            wi.Close();
        }
		

        private void gridSearchBttn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.goSearch();
        }

        /// <summary>
        /// Has three outcomes. Empty text searches for a fixed default term. Text that is more than
        /// leading spaces either launches a mode utility for one keyword or opens a help-pane
        /// search. Text of spaces only does nothing. Example: "   " trims to length 0 and returns
        /// without searching, while "" falls through to the default search.
        /// </summary>
        private void goSearch()
        {
            string text = this.txtSearch.Text;
            if (!string.IsNullOrEmpty(this.txtSearch.Text))
            {
                // Only spaces are trimmed, so text made of tabs still counts as a search term.
                if (text.TrimStart(new char[] { ' ' }).Length >= 1)
                {
                    // The text is lower-cased before comparing, so the keyword matches in any
                    // casing.
                    if (this.txtSearch.Text.ToLower() == "testmenow")
                    {
                        try
                        {
                            // A failure to start the utility is ignored, and no search runs in
                            // either case.
                            Process.Start(SFSettings.getMainAppPath() + @"HPSF_Mode.exe", "testmenow");
                            return;
                        }
                        catch
                        {
                            return;
                        }
                    }
                    else
                    {
                        HelpPane.HxHelpPaneClass hc = new HelpPane.HxHelpPaneClass();
                        hc.DisplaySearchResults(this.txtSearch.Text);
                    }
                }
                return;
            }

            HelpPane.HxHelpPaneClass hc1 = new HelpPane.HxHelpPaneClass();
            hc1.DisplaySearchResults("IXVEVO Support Assistant");
        }

        /// <summary>
        /// Recomputes the content scale from the new size, then picks the border style. A maximized
        /// window gets a black background with padding 10. A normal window gets a transparent one
        /// with padding 10 when desktop composition is on, and gray with no padding otherwise.
        /// </summary>
        internal void BelneVel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Must be set before updateAfterResize, which divides by it.
            MainScrollerHeight = e.NewSize.Height;
            updateAfterResize(e.NewSize.Width);

            if (WindowState == System.Windows.WindowState.Maximized)
            {
                SetonMaximizeBorder();
                this.brdMain.Padding = new Thickness(10);
            }
            else
            {
                if (GlassHelper.DwmIsCompositionEnabled())
                {
                    this.brdMain.Background = Brushes.Transparent;
                    this.brdMain.Padding = new Thickness(10);
                }
                else
                {
                    this.brdMain.Background = System.Windows.Media.Brushes.Gray;
                    this.brdMain.Padding = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// Minimized gets the same buttons and grip as Normal; only Maximized swaps in the restore
        /// button and hides the resize grip.
        /// </summary>
        void BelneVel_StateChanged(object sender, EventArgs e)
        {
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    this.PART_MaximizeButton.Visibility = Visibility.Visible;
                    this.PART_RestoreButton.Visibility = Visibility.Collapsed;
                    this.windowResizeGrip.Visibility = Visibility.Visible;
                    break;
                case System.Windows.WindowState.Minimized:
                    this.PART_MaximizeButton.Visibility = Visibility.Visible;
                    this.PART_RestoreButton.Visibility = Visibility.Collapsed;
                    this.windowResizeGrip.Visibility = Visibility.Visible;
                    break;
                case System.Windows.WindowState.Maximized:
                    this.PART_MaximizeButton.Visibility = Visibility.Collapsed;
                    this.PART_RestoreButton.Visibility = Visibility.Visible;
                    this.windowResizeGrip.Visibility = Visibility.Hidden;
                    break;

            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // RunWorkerAsync throws while the worker is still busy, so a change that arrives
            // during a check is skipped rather than queued.
            if (!this.bgNet.IsBusy)
            {
                this.bgNet.RunWorkerAsync();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Width += this._controlTemplateOuterShadowSize;
            this.Height += this._controlTemplateOuterShadowSize;
        }

        private void OnPreferencesButton(object sender, RoutedEventArgs e)
        {
            cfMainFrame.Navigate(new Settings());
        }

        private void OnToolBarSelectedItem(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OnWindowMove(object sender, MouseButtonEventArgs e)
        {
        }

        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PART_MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        private void PART_MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void PART_RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// In right-to-left flow direction the horizontal drag change comes in mirrored, so it is
        /// subtracted to keep the window following the mouse.
        /// </summary>
        private void PART_TitleBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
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

        private void PART_TitleBarThumb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // From Maximized, and also from Minimized, a double-click goes back to Normal.
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void setFooterContent()
        {
            this.lblLoadingData.Content = this.SFSettings.getResourceTranslation("MAINTAIN_Gathering");
            this.ucProdName.Content = this.SFSettings.getResourceTranslation("COMMON_ProdName");
            this.ucProdNameValue.Content = this.SFSettings.getResourceTranslation("COMMON_Loading");
            this.ucProdNumber.Content = this.SFSettings.getResourceTranslation("COMMON_ProdNum");
            this.ucProdNumberValue.Content = this.SFSettings.getResourceTranslation("COMMON_Loading");
            this.ucSerialNumber.Content = this.SFSettings.getResourceTranslation("COMMON_SN");
            this.ucSerialNumberValue.Content = this.SFSettings.getResourceTranslation("COMMON_Loading");
            this.ucSettings.Content = this.SFSettings.getResourceTranslation("COMMON_Settings");

            this.ucWarranty.Content = this.SFSettings.getResourceTranslation("COMMON_Warranty");

            // If system information is already available, the placeholders are replaced at once;
            // otherwise bgAsset_RunWorkerCompleted tries again after loading it.
            if (!api.isSystemInfoScanNeeded())
            {
                HPSystemInformation sysInfo = api.getSystemInformation();
                this.ucProdNameValue.Content = sysInfo.ProductName;
                this.ucProdNumberValue.Content = sysInfo.ProductNumber;
                this.ucSerialNumberValue.Content = sysInfo.SerialNumber;

                sysInfo = null;
            }
        }

        private void SetonMaximizeBorder()
        {
            this.brdMain.Background = System.Windows.Media.Brushes.Black;
        }

        private void StyleWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hwndSource != null)
            {
                // Routes every native message through WindowProc, which acts only on
                // WM_GETMINMAXINFO.
                hwndSource.AddHook(new HwndSourceHook(WindowProc));
            }
            // Extends the frame 20 units into the client area on each side.
            GlassHelper.ExtendGlassFrame(this, new Thickness(20));
        }

        /// <summary>
        /// Computes one uniform scale factor from the current height and the given width. It
        /// applies the factor to the frame, status bar and loading label, and publishes it as the
        /// ScaleFactor application property. Callers must set MainScrollerHeight first; a height of
        /// 900 gives a base ratio of 1.
        /// </summary>
        private void updateAfterResize(double width)
        {
            double scaleRatio = MainScrollerHeight / 900;

            //scale ratio based on width:height aspect ratio
            //4:3 ratio has an aspect resize of 1.333
            // aspectRatio is width over height. Between 1.20 and 1.30 the height-based ratio is
            // kept. Outside that range, a window taller than it is wide is scaled by width / 1.3
            // instead.
            double aspectRatio = width / MainScrollerHeight;
            // Example: height 720 and width 1280 give an aspectRatio of 1.78 and a ratio of 0.8,
            // which the step below lowers to 0.776.
            if (aspectRatio > 1.30 || aspectRatio < 1.200)
            {
                if (width > MainScrollerHeight)
                {
                    // Wide windows keep the height-based ratio unchanged.
                    scaleRatio = MainScrollerHeight / 900;
                }
                else
                {
                    // Example: width 800, height 900 gives aspectRatio = 0.89, so the ratio is
                    // 800 / 1.3 / 900 = 0.684.
                    scaleRatio = (width / 1.3) / 900;
                }
            }
            // Ratios of 0.9 and above, including values over 1, are used as they are; smaller ones
            // are shrunk further, with a floor of 0.73. Example: height 700 and width 900 give an
            // aspectRatio of 1.29, so the ratio stays 0.778. It is then multiplied by 0.93 to
            // 0.723 and finally set to 0.73.
            if (scaleRatio < .9)
            {
                if (scaleRatio > .79)
                {
                    scaleRatio *= 0.97;
                }
                else if (scaleRatio > .74 && scaleRatio < .8)
                {
                    scaleRatio *= 0.93;
                    if (scaleRatio < .74) scaleRatio = .73;
                }
                else
                {
                    scaleRatio = .73;
                }
            }
            ScaleTransform newScale = new ScaleTransform(scaleRatio, scaleRatio, .5, .5);
            // One transform instance is shared by all three elements, so they always scale
            // together.
            this.cfMainFrame.LayoutTransform = newScale;
            this.gridStatusBar.LayoutTransform = newScale;
            this.lblLoadingData.LayoutTransform = newScale;

            System.Windows.Application.Current.Properties["ScaleFactor"] = scaleRatio;
        }

        /// <summary>
        /// Hides the splash, shows the first page, sizes the content and starts listening for
        /// network changes. The consent dialog comes last and only for the default home page.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SplashWindow.Current.Hide(null);

            // Subscribed before the first navigation, so the status bar color is set for the first
            // page too.
            cfMainFrame.Navigated += cfMainFrame_Navigated;

            bool doCustomerExperienceCheck = false;
            if (System.Windows.Application.Current.Properties["LoadTopLevel"] != null)
            {
                string loadThis = (string)System.Windows.Application.Current.Properties["LoadTopLevel"];
                switch (loadThis)
                {
                    case "Maintain":
                        cfMainFrame.Navigate(new MaintainActions());
                        break;
                    case "Troubleshoot":
                        cfMainFrame.Navigate(new Pages.Troubleshoot());
                        break;
                    case "Learn":
                        cfMainFrame.Navigate(new LearnMain());
                        break;
                    case "GetAssist":
                        cfMainFrame.Navigate(new Sessions());
                        break;
                    case "Settings":
                        cfMainFrame.Navigate(new Settings(Settings.SettingsTabSection.TuneUp));
                        break;
                    case "Tuneup":
                        // run tuneup scan
                        System.Windows.Application.Current.Properties["ScheduledTask"] = "Tuneup";
                        cfMainFrame.Navigate(new MaintainTuneUpProgress());
                        break;
                    case "Analysis":
                        System.Windows.Application.Current.Properties["ScheduledTask"] = "Analysis";
                        // When either setup process is running, nothing is navigated and the
                        // window stays visible with an empty frame.
                        if (checkOOBE() == false)
                        {
                            this.ShowInTaskbar = false;
                            this.Visibility = System.Windows.Visibility.Hidden;
                            // Scheduled analysis waits until ten minutes after boot, checking
                            // every 10 s, with the window hidden and off the taskbar. It is
                            // skipped entirely while an HPTCS or msoobe process is running.
                            // TickCount is read unsigned so a wrap after about 24.9 days of
                            // uptime does not make it negative and prolong the wait.
                            while ((uint)Environment.TickCount < (1000 * 60 * 10))
                            {
                                System.Threading.Thread.Sleep(10 * 1000);
                            }
                            // After the wait, a separate SchedAnalysisBegin window is shown and
                            // the analysis page is loaded into this still-hidden window.
                            SchedAnalysisBegin sab = new SchedAnalysisBegin();
                            sab.Show();
                            cfMainFrame.Navigate(new MaintainAnalyzing());
                        }
                        break;
                    case "Analyze":
                        cfMainFrame.Navigate(new MaintainAnalyzing());
                        break;
                    // Any unrecognized value falls back to the home page with the consent check,
                    // the same as when no start page is set.
                    default:
                        cfMainFrame.Navigate(new DiagnoseMain(true));
                        doCustomerExperienceCheck = true;
                        break;
                }

            }
            else
            {
                cfMainFrame.Navigate(new DiagnoseMain(true));
                doCustomerExperienceCheck = true;
            }
            // Applies the initial content scale from the current actual size.
            MainScrollerHeight = this.ActualHeight;
            updateAfterResize(this.ActualWidth);

            // These events are static, so the handlers are removed in BelneVel_Closed to stop them
            // firing into a closed window and keeping it referenced.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;

            if (doCustomerExperienceCheck)
            {
                // The consent dialog appears when no send-data choice is stored, or when the
                // choice is "No" and the flag-reset check returns true.
                if (SFSettings.getSendData(false) == "" || ((SFSettings.getSendData(false) == "No") && (SFSettings.isHPSFFlagReset())))
                {
                    CustomerExperience ce = new CustomerExperience();
                    ce.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one process with either of the two names is running;
        /// Window_Loaded uses it to skip scheduled analysis.
        /// </summary>
        private bool checkOOBE()
        {
            Process[] tcsProcesses = Process.GetProcessesByName("HPTCS");
            Process[] oobeProcesses = Process.GetProcessesByName("msoobe");
            if (tcsProcesses.Length > 0 || oobeProcesses.Length > 0)
                return true;
            return false;
        }

        private void cfMainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            updateTestModeTitle();
        }

        /// <summary>
        /// Test mode tints the status bar; otherwise the background is cleared. Errors from the
        /// settings lookup are ignored and leave the color unchanged. Runs after each navigation
        /// and after bgAsset completes.
        /// </summary>
        private void updateTestModeTitle()
        {
            try
            {
                if (SFSettings.isTestMode())
                {
                    this.panelStatusBar.Background = Brushes.LightSteelBlue;
                }
                else
                {
                    this.panelStatusBar.Background = null;
                }
            }
            catch
            {

            }
        }

        private void BelneVel_Closed(object sender, EventArgs e)
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            if (!this.bgNet.IsBusy)
            {
                this.bgNet.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Marks WM_GETMINMAXINFO handled so the system uses the limits written by WmGetMinMaxInfo;
        /// all other messages pass through with handled left false.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Resizes from the corner grip, keeping each dimension between the window minimum and the
        /// primary screen size. Example: a width of 1000 dragged by +300 on a 1280-wide primary
        /// screen ends at 1280.
        /// </summary>
        private void windowResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double newWidth = this.Width + e.HorizontalChange;
            double newHeight = this.Height + e.VerticalChange;

            System.Drawing.Rectangle resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            double screenWidth = resolution.Width;
            double screenHeight = resolution.Height;

            if (newWidth < MinWidth)
                newWidth = MinWidth;

            if (newWidth > screenWidth)
                newWidth = screenWidth;

            if (newHeight < MinHeight)
                newHeight = MinHeight;

            if (newHeight > screenHeight)
                newHeight = screenHeight;

            this.Width = newWidth;
            this.Height = newHeight;
        }

        private void windowResizeThumb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
        }

        private void windowResizeThumb_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Reads the MINMAXINFO the system passed and fills in the maximized position and size from
        /// the nearest monitor's work area. It raises the minimum track size to the window minimums
        /// and writes the struct back to the same pointer.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            IntPtr hMonitor = Win32.MonitorFromWindow(hwnd, Win32.MONITOR_DEFAULTTONEAREST);

            if (hMonitor != IntPtr.Zero)
            {
                Win32.MONITORINFO monitorInfo = new Win32.MONITORINFO();

                Win32.GetMonitorInfo(hMonitor, monitorInfo);

                Win32.RECT rcWorkArea = monitorInfo.rcWork;
                Win32.RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximized position is relative to the monitor origin. Example: a 40-pixel
                // taskbar along the top gives a work-area top of 40 and a monitor top of 0, so y
                // becomes 40 and the maximized height is the monitor height minus 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);

                // Keeps the larger of the system value and the window's MinWidth or MinHeight,
                // truncated to whole pixels.
                mmi.ptMinTrackSize.x = Math.Max((int)this.MinWidth, mmi.ptMinTrackSize.x);
                mmi.ptMinTrackSize.y = Math.Max((int)this.MinHeight, mmi.ptMinTrackSize.y);
            }

            // Without this write-back, the system would keep its own values.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #endregion methods

        #region properties
        public bool HasHeightPropertyChanged
        {
            get
            {
                return (bool)GetValue(HasHeightPropertyChangedProperty);
            }
            set
            {
                SetValue(HasHeightPropertyChangedProperty, value);
            }
        }

        /// <summary>
        /// Reads and writes the same field that bgNet_RunWorkerCompleted sets; setting it does not
        /// update the InternetConnection application property.
        /// </summary>
        public bool IsInternetConnected
        {
            get
            {
                return this._isInternetConnected;
            }
            set
            {
                this._isInternetConnected = value;
            }
        }

        /// <summary>
        /// Holds the last height passed in from SizeChanged or Window_Loaded; updateAfterResize
        /// divides by it.
        /// </summary>
        private double MainScrollerHeight
        {
            get
            {
                return _MainScrollerHeight;
            }
            set
            {
                _MainScrollerHeight = value;
            }
        }
        #endregion properties

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as clicking the search grid.
            if (e.Key == Key.Return)
            {
                this.goSearch();
            }
        }
    }
}
