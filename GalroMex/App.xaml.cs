/*
 * Starts the desktop application and chooses a launch mode from the command line. Main decides
 * whether to show a splash image, then builds the application and runs it. OnStartup reads the
 * same switches again through e.Args, where the first entry is the switch rather than the program
 * path. Depending on the switch, it opens the main window, sets a StartupUri for a scheduled
 * dialog, runs one resource through launchResource, or runs a solution repair. App_Exit runs on
 * shutdown and acts on flags and a session object that other code stores in
 * Application.Current.Properties. Startup failures are swallowed, or they end the process with
 * exit code 0.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System;
using GalroMex.Classes;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary;
using System.IO;

namespace GalroMex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment, and this attribute sets that
        /// for the entry thread the splash and windows run on.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            bool showSplash = true;
            try
            {
                // GetCommandLineArgs puts the program path at index 0, so args[1] here is the same
                // switch OnStartup reads as e.Args[0].
                string[] args = Environment.GetCommandLineArgs();
                if (args.Length > 1)
                {
                    // Check for special case where we need to do a reliability solution repair first
                    string argName = args[1];
                    // /Solution hides the splash even when no path follows it.
                    if (argName == "/Solution")
                    {
                        showSplash = false;
                    }

                    if (args.Length > 2)
                    {
                        string argValue = args[2];
                        if (argName == "/L")
                        {
                            // Analysis hides the splash here, but OnStartup has no branch for that
                            // value, so the main window still opens for it.
                            if (argValue == "TuneupTimer" || argValue == "PostTuneUp" || argValue == "PostRepair" || argValue == "Analysis")
                            {
                                showSplash = false;
                            }
                        }
                        else if (argName == "/R")
                        {
                            // /R hides the splash only when a resource name follows it; a bare /R
                            // leaves the splash shown.
                            showSplash = false;
                        }
                    }
                }

                // A guest user or another running copy also suppresses the splash; both checks run
                // even when a switch has already cleared it.
                if (IsGuestAccount() || isTaskRunning())
                {
                    showSplash = false;
                }

                // build splash screen
                Stream strm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("GalroMex.Resources.Shared.Splashscreen.png");
                // The splash is configured in every case and only Show depends on showSplash;
                // OnStartup later calls Hide on this same window in each of its paths.
                System.Drawing.Image sourceImage = System.Drawing.Image.FromStream(strm);
                int window_size = 400;
                // Screens shorter than 768 pixels get a 200-pixel square splash and all others 400
                // by 400, so a screen 768 pixels high gets 400.
                if (System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height < 768)
                {
                    window_size = 200;
                }
                System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(sourceImage, new System.Drawing.Size(window_size, window_size));
                // The resized bitmap is drawn into a new image, so the stream and source image can
                // be released once it exists.
                strm.Close();
                strm.Dispose();
                sourceImage.Dispose();
                SplashLib.SplashWindow.Current.Image = newImage;
                SplashLib.SplashWindow.Current.ShowShadow = false;
                SplashLib.SplashWindow.Current.MinimumDuration = 4000;
                if (showSplash)
                {
                    SplashLib.SplashWindow.Current.Show();
                }
            }
            catch { }

            // This is a separate try from the splash code, so a failure there never stops the
            // application from starting; an exception escaping Run ends Main quietly.
            try
            {
                GalroMex.App app = new GalroMex.App();
                app.InitializeComponent();
                app.Run();
            }
            catch { }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            try
            {
                // One settings object serves every branch, and resources and translations are
                // loaded only in the branches that call loadApplicationResources.
                csSettings SFSettings = new csSettings();
                bool showMainWindow = true;
                // e.Args excludes the program path, so Args[0] is the switch and Args[1] its
                // value.
                if (e != null && (e.Args.Length > 0))
                {
                    string argName = e.Args[0];
                    // For Scheduled tasks we launch the app in windowed mode
                    if (argName == "/L")
                    {
                        if (e.Args.Length > 1)
                        {
                            SFSettings.loadApplicationResources(false);
                            SFSettings.setTranslationFiles();
                            string argValue = e.Args[1];
                            // This value is stored for every /L value, including ones with no
                            // branch below; those fall through to the normal main-window path.
                            Application.Current.Properties["LoadTopLevel"] = argValue;
                            if (argValue == "TuneupTimer")
                            {
                                // Wait until the system has been running for 30 mins
                                if ((uint)Environment.TickCount < 1800000)
                                {
                                    // This blocks the startup thread until the system has been up
                                    // for 30 minutes (1,800,000 ms), checking once a minute; the
                                    // splash is hidden only after this wait ends. TickCount is
                                    // read unsigned, so after it wraps past about 24.9 days of
                                    // uptime it does not turn negative and the wait ends at once.
                                    while ((uint)Environment.TickCount < 1800000)
                                    {
                                        System.Threading.Thread.Sleep(60000);
                                    }
                                }

                                // Scheduled runs skip the single-instance check and the main
                                // window, and open this dialog through StartupUri instead.
                                StartupUri = new System.Uri("/DialogWindows/SchedTuneUpBegin.xaml", System.UriKind.Relative);
                                showMainWindow = false;
                            }
                            else if (argValue == "PostTuneUp")
                            {
                                StartupUri = new System.Uri("/DialogWindows/SchedTaskCompleted.xaml", System.UriKind.Relative);
                                showMainWindow = false;
                            }
                            else if (argValue == "PostRepair")
                            {
                                StartupUri = new System.Uri("/DialogWindows/SchedTaskCompleted.xaml", System.UriKind.Relative);
                                // An optional third argument names the restarted issue; it is
                                // stored only when present.
                                if (e.Args.Length > 2)
                                {
                                    Application.Current.Properties["RestartedIssue"] = e.Args[2];
                                }
                                showMainWindow = false;
                            }
                        }
                    }
                    // For resource repare/launch we launch the app in a windowless mode
                    else if (argName == "/R")
                    {
                        if (e.Args.Length > 1)
                        {
                            string resourceName = e.Args[1];
                            // No main window scales the pages here, so they are shown unscaled.
                            Application.Current.Properties["ScaleFactor"] = 1.0;
                            // launchResource runs to completion here and may call Shutdown itself;
                            // the main window is skipped either way.
                            launchResource(resourceName);
                            showMainWindow = false;
                        }
                    }
                    // For reliability solution repair we launch the app in a windowless mode
                    else if (argName == "/Solution")
                    {
                        try
                        {
                            if (e.Args.Length > 1)
                            {
                                string solutionPath = e.Args[1];

                                // If this is a custom solution with UI, we just launch that
                                if (SFSettings.isSolutionWithCustomUI(solutionPath))
                                {
                                    SFSettings.launchCustomSolution(solutionPath, "apmode", true);
                                }
                                // Otherwise we create the local UI
                                else
                                {
                                    SFSettings.loadApplicationResources(false);
                                    SolutionScriptRepair solDialog = new SolutionScriptRepair(solutionPath);
                                    // ShowDialog blocks OnStartup until the repair dialog closes.
                                    solDialog.ShowDialog();
                                }
                            }
                        }
                        catch (Exception) { }

                        // This is set after the inner try, so /Solution never opens the main
                        // window, even when the repair throws or no path was given.
                        showMainWindow = false;
                    }
                }

                if (showMainWindow)
                {
                    // The main window is created only when Make returns true; otherwise this
                    // process hides the splash and exits with code 0.
                    if (WpfSingleInstance.Make("HPSF", this))
                    {
                        // This makes all rendering run at 20 frames per second, because some machines were causing crashes
                        Timeline.DesiredFrameRateProperty.OverrideMetadata(
                          typeof(Timeline),
                          new FrameworkPropertyMetadata { DefaultValue = 20 }
                        );

                        // The Activated and Exit handlers are attached only in this main-window
                        // path; launchResource attaches its own Exit handler for the /R path.
                        this.Activated += new EventHandler(App_Activated);
                        this.Exit += new System.Windows.ExitEventHandler(App_Exit);

                        MainWindow = new BelneVel();
                        MainWindow.Show();
                        
                        // The dispatcher handler is attached after the main window is built and
                        // shown, so an exception in the window's constructor reaches the outer
                        // catch and ends the process.
                        Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                        
                        base.OnStartup(e);

                        showMainWindow = false;
                    }
                    else
                    {
                        SplashLib.SplashWindow.Current.Hide(null);
                        Environment.Exit(0);
                    }
                }
                else
                {
                    // Every path that skips the main window hides the splash here.
                    SplashLib.SplashWindow.Current.Hide(null);
                }
            }
            catch
            {
                // Any startup exception hides the splash and ends the process with exit code 0.
                SplashLib.SplashWindow.Current.Hide(null);
                Environment.Exit(0);
            }
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Log the unhandled exception to the event viewer.
            try
            {
                // The exception is marked handled before logging, so the application keeps running
                // even when logging or the test-mode window fails and the catch below swallows
                // that failure.
                e.Handled = true;

                ActiveSupportLibrary asl = new ActiveSupportLibrary();
                asl.writeExceptionToEventViewer(e.Exception);

                // The exception window opens only in test mode; otherwise the exception is only
                // written to the event log.
                if (new csSettings().isTestMode())
                {
                    new ExceptionWindow(e.Exception).ShowDialog();
                }
            }
            catch { }
        }

        /// <summary>
        /// On each activation, brings the last entry in Application.Current.Windows to the front if
        /// that window is not already active.
        /// </summary>
        void App_Activated(object sender, EventArgs e)
        {
            // Get the most recently opened window instance
            int componentIndx = Application.Current.Windows.Count - 1;

            // Check if it already active or not
            if (!(Application.Current.Windows[componentIndx].IsActive))
            {
                Application.Current.Windows[componentIndx].Activate();
            }
        }

        /// <summary>
        /// Runs shutdown cleanup in a fixed order: the scheduled restart task, the stored session,
        /// the registration info, and then remote assistance.
        /// </summary>
        void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // A missing property casts to a null string, so the task cleanup runs unless some
                // code stored a non-empty value under this key.
                if (String.IsNullOrEmpty((string)Application.Current.Properties["HP Assistant Restart"]))
                {
                    // calculate HPSF application data path
                    System.String strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    strPath += "\\" + "MellaDor" + "\\" + "HP Active Support" + "\\";

                    // The task is kept while the marker file exists in the per-user application
                    // data folder; an exception in this block jumps to the outer catch and skips
                    // every step below.
                    if (!System.IO.File.Exists(strPath + "HPSF_SPInstall.xml"))
                    {
                        //No need to monitor running of HP Assistant when service pack installation is in progress
                        ActiveSupportLibrary asl = new ActiveSupportLibrary();
                        asl.deleteTask("HP Assistant Restart");
                    }
                }

                // The session stored by launchResource or other code is closed and saved; its own
                // try lets the later steps run even when this one fails.
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    try
                    {
                        HP.ActiveSupportLibrary.Issues.HPSFSession hpsf_Session = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                        hpsf_Session.closeSaveSession(false);
                    }
                    catch
                    {

                    }
                }

                if (Application.Current.Properties["SaveRegistrationInfo"] != null)
                {
                    // When present, these flags must be bools; any other type makes the cast
                    // throw, and the outer catch then skips the remaining steps.
                    if ((bool)Application.Current.Properties["SaveRegistrationInfo"])
                    {
                        try
                        {
                            RegistrationInfo regInfo = new RegistrationInfo();
                            regInfo.saveRegInfo();
                        }
                        catch { }
                    }
                }

                if (Application.Current.Properties["RemoteAssistReg"] != null)
                {
                    if ((bool)Application.Current.Properties["RemoteAssistReg"])
                    {
                        // Unregister for remote assistance
                        try
                        {
                            ActiveSupportLibrary asl = new ActiveSupportLibrary();
                            asl.unregRemAssistance();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Launches one configured resource by name without the main window and records the outcome
        /// in a session that App_Exit later closes. The command text picks the route: web links
        /// open through the shell, help commands go to the help updater, and anything else runs an
        /// executable. Custom resources without their own UI run through a progress dialog; all
        /// other executables run directly through the settings object.
        /// </summary>
        private void launchResource(string strRes)
        {
            // The session is created before the try so that the catch can record Failed on this
            // same session.
            HP.ActiveSupportLibrary.Issues.HPSFSession hpsf_Session = new HP.ActiveSupportLibrary.Issues.HPSFSession(HP.ActiveSupportLibrary.Issues.HPSFSession.LaunchPoint.Startup);
            // The handler is attached here because the /R path never reaches the main-window
            // branch of OnStartup that attaches it.
            this.Exit += new System.Windows.ExitEventHandler(App_Exit);
            
            try
            {
                csSettings SFSettings = new csSettings();
                SFSettings.AslLanguage = SFSettings.getAslLanguage();
                SFSettings.loadApplicationResources(false);
                // ConfigHelper must already be stored in the application properties; if it is
                // missing, the cast yields null and the next line throws, which records Failed.
                GARRIRAConfigReader.ConfigHelper configHelper = (GARRIRAConfigReader.ConfigHelper)Application.Current.Properties["ConfigHelper"];
                Configurator.Troubleshoot troubleshootControl = configHelper.getTroubleshootProperties();
                Configurator.Troubleshoot.Resource resource = troubleshootControl.getResource(strRes);

                hpsf_Session.ResourceName = resource.Name;
                hpsf_Session.ResourceLaunch = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceLaunchEnum.Startup;
                hpsf_Session.ResourceDurationTime = DateTime.Now;
                hpsf_Session.ResourceTypeString = resource.Type;
                hpsf_Session.ResourceIsCustomUI = resource.CustomUI;

                string command = resource.Command;
                if (command.ToLower().StartsWith("http") || command.ToLower().StartsWith("www"))
                {
                    try
                    {
                        if (command.ToLower().StartsWith("www"))
                        {
                            command = "http://" + command;
                        }
                        System.Diagnostics.Process.Start(command);
                        hpsf_Session.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.Success;
                        hpsf_Session.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = hpsf_Session;
                    }
                    catch
                    {
                        throw;
                    }

                    // A link that fails to open goes to the outer catch, which records Failed,
                    // stores the session and shuts down.
                    Application.Current.Shutdown();
                }
                else if (command.ToLower().StartsWith("mshelp:"))
                {
                    try
                    {
                        // Success is recorded as soon as the constructor returns without throwing.
                        new HelpUpdaterProgress(command);
                        hpsf_Session.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.Success;
                        hpsf_Session.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = hpsf_Session;
                    }
                    catch
                    {
                        throw;
                    }

                    Application.Current.Shutdown();
                }
                else
                {
                    // The default location is the Resources folder under the main app path; a
                    // non-empty resource.Path replaces that folder but keeps the same file name.
                    string exePath = SFSettings.getMainAppPath() + "Resources\\" + configHelper.getExecutableName(resource.Command);
                    if (!String.IsNullOrEmpty(resource.Path))
                    {
                        exePath = configHelper.getExecutablePath(resource.Path) + configHelper.getExecutableName(resource.Command);
                    }

                    // Only Custom resources whose CustomUI value is the string "0" go through the
                    // progress dialog; any other type or value runs directly in the branch below.
                    if (resource.Type == "Custom" && resource.CustomUI == "0")
                    {
                        ResourceProgress.CustomRes cr = new ResourceProgress.CustomRes();
                        cr.Title = configHelper.getLocalization(resource.Title, SFSettings.getAslLanguage());
                        cr.Description = configHelper.getLocalization(resource.Description, SFSettings.getAslLanguage());
                        if (!String.IsNullOrEmpty(resource.Duration))
                        {
                            // Duration is parsed as a whole number, so "120" gives 120; an empty
                            // value gives 0, and non-numeric text throws into the catch.
                            cr.MaxDuration = Convert.ToInt32(resource.Duration);
                        }
                        else
                        {
                            cr.MaxDuration = 0;
                        }
                        cr.Command = configHelper.getExecutableArguments(resource.Command);
                        cr.Name = resource.Name;
                        cr.Path = exePath;
                        cr.Reboot = resource.Reboot;
                        cr.ReqConfirm = resource.Confirmation;

                        ResourceProgress frmRepair = new ResourceProgress(cr);
                        frmRepair.ShowDialog();
                    }
                    else
                    {
                        // The result comes straight from the settings object's launch call; the
                        // session is then stored for App_Exit and the application shuts down.
                        hpsf_Session.ResourceResult = SFSettings.launchResource(exePath, configHelper.getExecutableArguments(resource.Command));
                        hpsf_Session.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = hpsf_Session;
                        Application.Current.Shutdown();
                    }
                }
            }
            catch (Exception)
            {
                // Every failure stores the same session marked Failed, so App_Exit still closes
                // and saves it.
                hpsf_Session.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.Failed;
                hpsf_Session.addResourceInfo();
                Application.Current.Properties["HPSF_Session"] = hpsf_Session;
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Returns true when the current Windows user is in the built-in Guest role; Main uses this
        /// only to suppress the splash.
        /// </summary>
        private static bool IsGuestAccount()
        {
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Guest);
        }

        /// <summary>
        /// Counts running processes with the fixed name: two or more return true, and one or none
        /// return false; Main uses the result only for the splash.
        /// </summary>
        private static bool isTaskRunning()
        {
            System.Diagnostics.Process[] hpsfProcesses = System.Diagnostics.Process.GetProcessesByName("HPSF");
            if (hpsfProcesses != null)
            {
                if (hpsfProcesses.Length > 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
