/*
 * Drives the waiting page of a remote-assistance request. On load it picks text or voice. A
 * BackgroundWorker then either submits a new service request through one of six web-service
 * clients or resumes a given case ID. The worker fills objSubmitResult, sErrorMessage and
 * bDisplayChatWindow, and bgLoading_RunWorkerCompleted reads them on the page thread to open a
 * chat control or an error panel. A one-shot timer then races the browser's Navigated and
 * VisibleChanged events to reach goChatWindow. State is shared with other pages through string
 * flags and objects in Application.Current.Properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Net;
using Configurator;
using GARRIRAConfigReader;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for RAProgress.xaml
    /// </summary>
    public partial class RAProgress : Page
    {        
        /// <summary>
        /// Settings helper used for translations, test-mode switches, file paths and the
        /// right-to-left check; each page instance has its own.
        /// </summary>
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Support categories passed in by the caller; RAProgress_Loaded reads only element 0 on
        /// the remote-assistance paths, so the array needs at least one entry there.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.SupportCategories[] supptCategory;
        /// <summary>
        /// Library object used to register and unregister remote assistance and to read the system
        /// information sent with a request.
        /// </summary>
        HP.ActiveSupportLibrary.ActiveSupportLibrary api = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
        /// <summary>
        /// When false, RAProgress_Loaded starts no request and only hides btnContactInfo.
        /// </summary>
        bool bIsRemoteAssist;
        /// <summary>
        /// Contact service whose Type picks voice ("3") or text ("2") for a new request, and whose
        /// Day, Time and Phones fill the hours and phone texts.
        /// </summary>
        ServiceProperties ContactProperty;
        /// <summary>
        /// Set only by the resume constructor; it skips the main-window closing hook in
        /// RAProgress_Loaded, keeps remOption as given, and is passed on to ChatWindow.
        /// </summary>
        bool bIsFromPrevious;
        /// <summary>
        /// Text or voice choice, set by the resume constructor or by RAProgress_Loaded; loadRA and
        /// LoadingCompleted read it on the worker thread to choose the client type.
        /// </summary>
        GalroMex.Controls.chatWrapper.RemoteAssistOption remOption;
        /// <summary>
        /// Case ID to resume; when non-empty, loadRemoteAssistance takes the resume path instead of
        /// submitting a new request.
        /// </summary>
        string strPreviousCaseID;
        /// <summary>
        /// Holds the session object only while addExitSession updates it.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;
        /// <summary>
        /// A new worker is created by each loadRemoteAssist call.
        /// </summary>
        BackgroundWorker bgLoading;
        /// <summary>
        /// Reader shared by every file read in loadRA; the finally block there disposes whichever
        /// reader it last held.
        /// </summary>
        System.IO.StreamReader sr;
        /// <summary>
        /// Tells writeTestValues which of the six client array types to cast its data back to; each
        /// value matches one submission branch of loadRA.
        /// </summary>
        private enum RemoteAssistType
        { TextCom = 1, TextCon = 2, VoiceCon = 3, VoiceCom = 4, TextTest = 5, VoiceTest = 6 }
        /// <summary>
        /// Raw ResultSubmitSR from whichever client loadRA used, kept as object; LoadingCompleted
        /// casts it back by repeating the same branch tests, and null means the submission failed.
        /// </summary>
        private object objSubmitResult = null;
        /// <summary>
        /// Checked by LoadingCompleted; when non-null it is logged and the submission is treated as
        /// failed.
        /// </summary>
        private System.Exception exSubmit = null;
        /// <summary>
        /// Set true by LoadingCompleted or openPreviousSession on the worker thread;
        /// bgLoading_RunWorkerCompleted reads it afterwards to choose between opening the chat and
        /// showing errors.
        /// </summary>
        internal bool bDisplayChatWindow = false;
        /// <summary>
        /// Reset to false in loadRA just before the submission block.
        /// </summary>
        private bool bHasOpenSR = false;
        /// <summary>
        /// Registration data as last read from application properties; displayErrors and the voice
        /// paths show its UniqueCaseID.
        /// </summary>
        GalroMex.Classes.RegistrationInfo regInfo;        
        /// <summary>
        /// Message for displayErrors; the value "time" is a marker for the out-of-hours case and is
        /// never shown as text.
        /// </summary>
        string sErrorMessage;
        /// <summary>
        /// Chat control created after a successful load; its wb browser raises the Navigated and
        /// VisibleChanged events handled below.
        /// </summary>
        GalroMex.Controls.ucChatControl ucChat;
        /// <summary>
        /// One-shot timeout started together with the chat control.
        /// </summary>
        System.Timers.Timer timBrowser;
        /// <summary>
        /// Passed by the resume constructor; when false on a resumed case, contact services are
        /// reloaded into arrC and the voice phone and hours are taken from there.
        /// </summary>
        bool bIsCaseAssigned = false;
        /// <summary>
        /// Contact services loaded on the worker thread for a resumed, unassigned case and read
        /// back on the page thread in bgLoading_RunWorkerCompleted.
        /// </summary>
        System.Collections.ArrayList arrC;

        /// <summary>
        /// Starts a new request. Event hooks are attached before InitializeComponent, while
        /// changeNavigationEnabled and addTextPrefixes must come after it because they use named
        /// controls that InitializeComponent creates.
        /// </summary>
        public RAProgress(HP.ActiveSupportLibrary.Issues.SupportCategories[] sc, bool isRemoteAssist, ServiceProperties contactProperty)
        {            
            supptCategory = sc;
            bIsRemoteAssist = isRemoteAssist;
            ContactProperty = contactProperty;
            this.Unloaded += new RoutedEventHandler(RAProgress_Unloaded);
            // This hook lets addExitSession record the session if the main window closes while
            // this page is shown.
            Application.Current.MainWindow.Closing += new CancelEventHandler(MainWindow_Closing);
            this.Loaded += new RoutedEventHandler(RAProgress_Loaded);
            
            InitializeComponent();

            // Navigation stays locked while the request loads; displayErrors or the voice path of
            // wb_Navigated unlock it again.
            changeNavigationEnabled(false);

            if (SFSettings.isBidirectionalLanguage())
            {
                // Right-to-left layout mirrors the page, and the 180-degree turn flips the back
                // button's arrow to match.
                this.FlowDirection = FlowDirection.RightToLeft;
                this.btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }

            // Prepends step numbers and bullets to the instruction texts; it runs once per
            // construction, and a second call would add them twice.
            addTextPrefixes();
        }

        /// <summary>
        /// This constructor resumes a previous case. ContactProperty is the "HPRemote_voice" contact
        /// service, whose hours and phones the voice paths show.
        /// </summary>
        public RAProgress(string _strPreviousCaseId, GalroMex.Controls.chatWrapper.RemoteAssistOption rao, 
            HP.ActiveSupportLibrary.Issues.SupportCategories[] sc, Boolean isCaseAssigned)
        {
            supptCategory = sc;
            bIsRemoteAssist = true;
            bIsFromPrevious = true;
            remOption = rao;               
            strPreviousCaseID = _strPreviousCaseId;
            bIsCaseAssigned = isCaseAssigned;
            // Looks up the voice contact service by name and stops at the first match; if no entry
            // matches, ContactProperty stays null.
            foreach (ServiceProperties sp in new ContactHelper().getContactServices())
            {
                if (sp.ServiceName == "HPRemote_voice")
                {
                    ContactProperty = sp;
                    break;
                }
            }
            
            // Unlike the first constructor, no main-window closing hook is added here, and
            // RAProgress_Loaded also skips that hook for resumed cases.
            this.Unloaded += new RoutedEventHandler(RAProgress_Unloaded);
            this.Loaded += new RoutedEventHandler(RAProgress_Loaded);
            
            InitializeComponent();

            // Same locking and layout steps as the first constructor, again only after
            // InitializeComponent has created the controls.
            changeNavigationEnabled(false);

            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                this.btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }

            addTextPrefixes();
        }

        /// <summary>
        /// Locks or unlocks the main window's resize thumb, title-bar drag, settings, home and
        /// restore controls, plus this page's back and home buttons. It maximises the window on
        /// every call and casts MainWindow to BelneVel, so it throws if the main window is of
        /// another type.
        /// </summary>
        void changeNavigationEnabled(bool bEnable)
        {
            BelneVel mainWin = (BelneVel)Application.Current.MainWindow;
            mainWin.WindowState = WindowState.Maximized;
            mainWin.windowResizeThumb.IsEnabled = bEnable;
            mainWin.PART_TitleBarThumb.IsEnabled = bEnable;
            mainWin.btnSettings.IsEnabled = bEnable;
            mainWin.btnHome.IsEnabled = bEnable;
            mainWin.PART_RestoreButton.IsEnabled = bEnable;
            this.btnBack.IsEnabled = bEnable;
            this.btnHome.IsEnabled = bEnable;
        }

        /// <summary>
        /// Runs loadRemoteAssistance on a new BackgroundWorker; loadRA picks text or voice from the
        /// remOption field, which RAProgress_Loaded sets before calling here.
        /// </summary>
        private void loadRemoteAssist(GalroMex.Controls.chatWrapper.RemoteAssistOption rao)
        {
             bgLoading = new BackgroundWorker();
             bgLoading.DoWork += new DoWorkEventHandler(bgLoading_DoWork);
             bgLoading.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgLoading_RunWorkerCompleted);
             bgLoading.RunWorkerAsync();
            
        }

        /// <summary>
        /// Runs on a pool thread, so everything reached from loadRemoteAssistance sets fields and
        /// application properties and leaves page controls alone.
        /// </summary>
        void bgLoading_DoWork(object sender, DoWorkEventArgs e)
        {
            loadRemoteAssistance();
        }

        /// <summary>
        /// Runs on the page thread after the worker ends, because the worker was started from the
        /// Loaded handler. It reads bDisplayChatWindow: true shows the chat control and starts the
        /// timeout, false shows the connection problem through displayErrors.
        /// </summary>
        void bgLoading_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (bDisplayChatWindow)
            {                
                // Feedback is no longer asked for once the chat is shown; only the Home button or
                // a new Loaded sets it back to "true".
                Application.Current.Properties["PromptFeedback"] = "false";

                regInfo = (GalroMex.Classes.RegistrationInfo)Application.Current.Properties["RegistrationInfo"];

                // The chat control takes the registration data, which now carries the case ID set
                // by LoadingCompleted or openPreviousSession.
                ucChat = new GalroMex.Controls.ucChatControl(regInfo, remOption);

                ucChat.Show();
                // Navigated decides the next step: text opens ChatWindow, voice shows the call
                // instructions.
                ucChat.wb.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(wb_Navigated);

                timBrowser = new System.Timers.Timer();
                // AutoReset false makes the timer fire once; nothing here restarts it.
                timBrowser.AutoReset = false;
                if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Text)
                {
                    // Text waits 30000 ms, that is 30 seconds, for the chat page to load before
                    // the timeout error.
                    timBrowser.Interval = 30000;
                }
                else
                {
                    // This covers a resumed voice request whose case is not yet assigned. The
                    // phone number and hours come from the "HPRemote_voice" entry in the contact
                    // services loaded by loadRemoteAssistance, not from ContactProperty.
                    if (!bIsCaseAssigned && bIsFromPrevious)
                    {
                        String sPhone = "";
                        String sHOP = "";
                        // Phones are joined with a trailing space each, so {"111","222"} gives
                        // "111 222 ", and the hours become Day, a space, then Time.
                        for (int i = 0; i < arrC.Count; i ++)
                        {
                            ServiceProperties spTmp = (ServiceProperties)arrC[i];
                            if (spTmp.ServiceName == "HPRemote_voice")
                            {
                                foreach (String s in spTmp.Phones)
                                {
                                    sPhone = sPhone + s + " ";
                                }
                                sHOP = spTmp.Day + " " + spTmp.Time; ;
                                break;
                            }

                        }
                        txtPhone.Text = sPhone;                        
                        txtHoursOp.Text = sHOP;
                        // The resumed case ID was placed in RegistrationInfo by
                        // openPreviousSession on the worker thread.
                        txtSessionID.Text = regInfo.UniqueCaseID;
                    }
                        // Voice waits 240000 ms, four minutes, for the browser to become visible
                        // or reach the chat.
                        timBrowser.Interval = 240000;
                        // VisibleChanged is a second route into goChatWindow for voice, alongside
                        // the Navigated handler.
                        ucChat.wb.VisibleChanged += new EventHandler(wb_VisibleChanged);   
                }

                timBrowser.Elapsed += new ElapsedEventHandler(timBrowser_Elapsed);               
                timBrowser.Start();

                // The session record stores the case ID as both the case and survey ID, and "N/A"
                // for both when no case ID exists.
                HP.ActiveSupportLibrary.Issues.HPSFSession tmpSFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                if (String.IsNullOrEmpty(regInfo.UniqueCaseID))
                {
                    tmpSFSession.AssistSessionCaseID = "N/A";
                    tmpSFSession.AssistSurveyID = "N/A";
                }
                else
                {
                    tmpSFSession.AssistSessionCaseID = regInfo.UniqueCaseID;
                    tmpSFSession.AssistSurveyID = regInfo.UniqueCaseID;
                }
                // Writes the session object back so other readers of HPSF_Session see the new IDs.
                Application.Current.Properties["HPSF_Session"] = tmpSFSession;
            }
            else
            {
                // Failure path: the title switches to the connection problem and displayErrors
                // picks the detail from sErrorMessage.
                txtTitle.Text = SFSettings.getResourceTranslation("GA_Connect_Problem");                
                displayErrors();
            }
        }

        /// <summary>
        /// Reached for voice when the browser's visibility changes; once goChatWindow has set
        /// ChatControlLoaded to "true", later calls do nothing.
        /// </summary>
        void wb_VisibleChanged(object sender, EventArgs e)
        {
            if ((string)Application.Current.Properties["ChatControlLoaded"] == "false")
            {
                goChatWindow();
            }
        }

        /// <summary>
        /// Builds the error view: no connection, out-of-hours with ContactProperty's hours, or the
        /// translated sErrorMessage; then the case ID if one exists; finally it swaps the loading
        /// panel for the status and return panels and unlocks navigation. Any exception ends it
        /// quietly, so steps after the failing one are not applied.
        /// </summary>
        void displayErrors()
        {
            try
            {
                // InternetConnection is unboxed as Boolean, so a missing entry throws and lands in
                // the empty catch.
                if ((Boolean)Application.Current.Properties["InternetConnection"] == false)
                {
                    txtNetwork.Visibility = Visibility.Visible;
                }
                else
                {
                    // Marker set by LoadingCompleted when the service error code starts with "2".
                    if (sErrorMessage == "time")
                    {
                        spTimeErr.Visibility = Visibility.Visible;
                        txtHours.Text = ContactProperty.Day + " " + ContactProperty.Time;
                        // The try-again hint is hidden for the hours case.
                        txtTry.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        txtErr2.Text = sErrorMessage;
                        txtErr2.Visibility = Visibility.Visible;
                    }
                }

                // The case ID is shown only when the request got far enough to receive one,
                // together with the agent-problem note.
                if (regInfo != null && !String.IsNullOrEmpty(regInfo.UniqueCaseID))
                {
                    spSessionID.Visibility = Visibility.Visible;
                    txtSession.Text = regInfo.UniqueCaseID;
                    txtProbAgent.Visibility = Visibility.Visible;
                }

                pnlStatus.Visibility = Visibility.Visible;
                grdReturn.Visibility = Visibility.Visible;
                pnlLoading.Visibility = Visibility.Collapsed;

                // Unlocked so the user can leave the error page.
                changeNavigationEnabled(true);
            }
            catch { }
        }

        /// <summary>
        /// Timeout handler: unless goChatWindow stopped the timer first, it halts the browser and
        /// shows the chat transfer problem.
        /// </summary>
        void timBrowser_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer fires on a pool thread; the page is changed on its own thread.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Stop is wrapped because the browser may already be unusable; the error view
                    // is shown either way.
                    ucChat.wb.Stop();
                }
                catch { }

                txtTitle.Text = SFSettings.getResourceTranslation("GA_Problem_Chat");            
                txtProbDesc.Text = SFSettings.getResourceTranslation("GA_Problem_Transf");            

                displayErrors();
            }));
        }

        /// <summary>
        /// Ignores navigations reported while ucChat.isNavigating is true; once it is false, text
        /// goes to ChatWindow and voice switches to the call instructions.
        /// </summary>
        void wb_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            if (!ucChat.isNavigating)
            {
                if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice)
                {
                    // The voice branch leaves timBrowser running; only goChatWindow, reached
                    // through wb_VisibleChanged, stops it before the four minutes pass.
                    pnlLoading.Visibility = Visibility.Collapsed;
                    pnlPhone.Visibility = Visibility.Visible;
                    // For voice, the hours and phone numbers come from ContactProperty. Each number
                    // is followed by a space.
                    txtHoursOp.Text = ContactProperty.Day + " " + ContactProperty.Time;
                    String sPhone = "";
                    foreach (String s in ContactProperty.Phones)
                    {
                        sPhone = sPhone + s + " ";
                    }
                    txtTitle.Text = SFSettings.getResourceTranslation("GA_Phone_Call");
                    txtPhone.Text = sPhone;
                    // Case ID the caller quotes on the phone.
                    txtSessionID.Text = regInfo.UniqueCaseID;
                    imgConnecting.IsEnabled = false;
                    // Navigation is unlocked so the user can leave the page while on the phone.
                    changeNavigationEnabled(true);
                }
                else
                {
                    goChatWindow();
                }
            }            
        }

        /// <summary>
        /// Stops the timeout, then opens ChatWindow once: ChatControlLoaded is set to "true" before
        /// navigating, so a later Navigated or VisibleChanged call does nothing. If this throws,
        /// the chat control is hidden and the error view shown, and errors during that fallback are
        /// ignored.
        /// </summary>
        private void goChatWindow()
        {
            try
            {
                if (timBrowser != null)
                {
                    timBrowser.Stop();
                }
                if ((string)Application.Current.Properties["ChatControlLoaded"] == "false")
                {
                    Application.Current.Properties["ChatControlLoaded"] = "true";
                    // ChatWindow receives the existing chat control, so the browser session
                    // started on this page carries over.
                    ChatWindow sChatWindow = new ChatWindow(remOption, ucChat, bIsFromPrevious);
                    NavigationService.Navigate(sChatWindow);
                }
            }
            catch
            {
                try
                {
                    ucChat.Visible = false;
                    displayErrors();
                }
                catch { }
            }
        }

        /// <summary>
        /// Prefixes the markup texts: txtCall becomes "1. " plus its text, txtProvideID "2. " plus
        /// its text, and the two others get a "- " bullet.
        /// </summary>
        void addTextPrefixes()
        {
            txtCall.Text = "1. " + txtCall.Text;
            txtOpen.Text = "- " + txtOpen.Text;
            txtHomeButton.Text = "- " + txtHomeButton.Text;
            txtProvideID.Text = "2. " + txtProvideID.Text;
        }

        /// <summary>
        /// Runs each time the page loads. It resets the per-page flags, chooses text or voice and
        /// starts loading, then marks a session as in progress and writes back the HPSF_Session
        /// object. When bIsRemoteAssist is false it only hides btnContactInfo.
        /// </summary>
        void RAProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // The session object is read once here and written back at the end of the method,
            // after the branches below change it.
            HP.ActiveSupportLibrary.Issues.HPSFSession tmpSFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];

            // The first constructor's closing hook is released on unload and taken again here.
            if (!bIsFromPrevious)
            {
                // Removing before adding keeps a single subscription even if Loaded runs more than
                // once.
                Application.Current.MainWindow.Closing -= new CancelEventHandler(MainWindow_Closing);
                Application.Current.MainWindow.Closing += new CancelEventHandler(MainWindow_Closing);
            }

            // Feedback defaults to being asked on exit; showing the chat or the Back and Return
            // buttons turn it off.
            Application.Current.Properties["PromptFeedback"] = "true";
            // Cleared so goChatWindow can navigate exactly once for this page.
            Application.Current.Properties["ChatControlLoaded"] = "false";

            if (bIsRemoteAssist)
            {
                //if from the previous screen, just notify the customer to call the same case id.
                if (bIsFromPrevious || ((string)Application.Current.Properties["AssistSessionInProgress"] == "true"))
                {
                    // A new request that finds a session in progress reuses the case ID from
                    // RegistrationInfo; if that is empty too, loadRemoteAssistance falls through
                    // to a fresh submission.
                    if (String.IsNullOrEmpty(strPreviousCaseID))
                    {
                        GalroMex.Classes.RegistrationInfo tmpReg = (GalroMex.Classes.RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
                        strPreviousCaseID = tmpReg.UniqueCaseID;
                    }

                    // Session fields for a resumed or repeated request: three counters zeroed, the
                    // category from supptCategory[0] and the location from the settings country.
                    tmpSFSession.AssistNewRequest = 0;
                    tmpSFSession.AssistAnalysis = 0;
                    tmpSFSession.AssistCategory = supptCategory[0];
                    tmpSFSession.AssistInformation = 0;
                    tmpSFSession.AssistLocation = SFSettings.getHPSFCountry();
                    // A new request keeps the contact type chosen on the Contact page.
                    if (!bIsFromPrevious)
                    {
                        // Type "3" means voice; any other type means text on this path.
                        remOption = ContactProperty.Type == "3" ? GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice : GalroMex.Controls.chatWrapper.RemoteAssistOption.Text;
                    }
                    if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Text)
                    {
                        // AssistContact records which channel the session used.
                        tmpSFSession.AssistContact = "HPRemoteText";
                        loadRemoteAssist(GalroMex.Controls.chatWrapper.RemoteAssistOption.Text);
                    }
                    else
                    {
                        tmpSFSession.AssistContact = "HPRemoteVoice";
                        loadRemoteAssist(GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice);
                    }

                }
                else if (ContactProperty.Type == "3")
                {
                    // New request with no session in progress: type "3" selects voice and type "2"
                    // text; any other type starts no loading.
                    remOption = GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice;
                    loadRemoteAssist(GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice);
                }
                else if (ContactProperty.Type == "2")
                {
                    remOption = GalroMex.Controls.chatWrapper.RemoteAssistOption.Text;
                    loadRemoteAssist(GalroMex.Controls.chatWrapper.RemoteAssistOption.Text);
                }
            }
            else
            {
                // Without remote assistance no request is started and the contact-info button is
                // hidden.
                btnContactInfo.Visibility = Visibility.Collapsed;
            }

            // Set after loading has begun, so a later load of this page sees it and takes the
            // reuse path above.
            Application.Current.Properties["AssistSessionInProgress"] = "true";
            Application.Current.Properties["HPSF_Session"] = tmpSFSession;            
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // PromptFeedback is set before Navigate because the navigation raises Unloaded, and
            // addExitSession there reads it to decide on the feedback dialog.
            clearGAVariables();
            Application.Current.Properties["PromptFeedback"] = "false";
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            // Same clean-up as Back with no feedback, but goes to the Contact page.
            clearGAVariables();
            Application.Current.Properties["PromptFeedback"] = "false";
            NavigationService.Navigate(new Contact());
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            clearGAVariables();
            // Home is the only exit button here that asks for feedback.
            Application.Current.Properties["PromptFeedback"] = "true";
            NavigationService.Navigate(new DiagnoseMain());
        }

        /// <summary>
        /// Resets the two session flags and, when remote assistance was registered, unregisters it.
        /// If unregistering throws, RemoteAssistReg stays true and the caller's navigation still
        /// goes ahead.
        /// </summary>
        private void clearGAVariables()
        {
            Application.Current.Properties["AssistSessionInProgress"] = "false";
            Application.Current.Properties["ChatControlLoaded"] = "false";
            // The null check comes first because unboxing a missing entry as Boolean would throw.
            if (Application.Current.Properties["RemoteAssistReg"] != null && (Boolean)Application.Current.Properties["RemoteAssistReg"])
            {
                try
                {
                    api.unregRemAssistance();
                    Application.Current.Properties["RemoteAssistReg"] = false;
                }
                catch { }
            }
        }

        /// <summary>
        /// On leaving, the closing hook is removed and the main frame's newest back entry, this
        /// page, is dropped so Back does not return here; the session exit is then recorded.
        /// </summary>
        void RAProgress_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.MainWindow.Closing -= new CancelEventHandler(MainWindow_Closing);
                BelneVel mWin = (BelneVel)Application.Current.MainWindow;
                mWin.cfMainFrame.RemoveBackEntry();
            }
            catch { }
            // Runs even if the unhooking above failed.
            addExitSession();
        }

        /// <summary>
        /// Closing the window while this page is hooked records the exit as well.
        /// </summary>
        void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            addExitSession();
        }

        /// <summary>
        /// Stamps the session with AssistSurvey 0 and the time elapsed since AssistDurationTime,
        /// then shows a modal feedback dialog when PromptFeedback is "true". Both Unloaded and
        /// window closing call it, and it does nothing without an HPSF_Session entry.
        /// </summary>
        void addExitSession()
        {
            if (Application.Current.Properties["HPSF_Session"] != null)
            {
                SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                SFSession.AssistSurvey = 0;
                TimeSpan tsAssist = DateTime.Now - SFSession.AssistDurationTime;
                SFSession.AssistDuration = tsAssist.Days.ToString() + "." + tsAssist.Hours.ToString() + "." + tsAssist.Minutes.ToString() + "." + tsAssist.Seconds.ToString();
                Application.Current.Properties["HPSF_Session"] = SFSession;
                if ((string)Application.Current.Properties["PromptFeedback"] == "true")
                {
                    GalroMex.DialogWindows.GenMessage goFeedback = new GalroMex.DialogWindows.GenMessage(GalroMex.DialogWindows.GenMessage.GenericMessage.GetFeedback);
                    // ShowDialog blocks until the feedback dialog is closed.
                    goFeedback.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Worker-thread entry. Without a previous case ID it submits a new request unless the chat
        /// is already loaded; with one it resumes the case, first reloading contact services into
        /// arrC when the case is not yet assigned.
        /// </summary>
        internal void loadRemoteAssistance()
        {                   
            if (String.IsNullOrEmpty(strPreviousCaseID))
            {
                if ((string)Application.Current.Properties["ChatControlLoaded"] != "true")
                {
                    loadRA();
                }
            }
            else
            {
                if (!bIsCaseAssigned)
                {
                    Application.Current.Properties["ChatControlLoaded"] = "false";
                    ContactHelper ch = new ContactHelper();
                    arrC = ch.getContactServices();
                }
                // Resuming sends nothing to the service; it registers remote assistance and reuses
                // the case ID.
                openPreviousSession();
            }

        }

        /// <summary>
        /// Builds and submits a new service request. It fills missing registration fields, joins
        /// the contact phones into AgentPhone, registers remote assistance and derives the system
        /// ID, then picks one of six clients by text or voice, test mode and the
        /// GetAssistConsumerQueue flag. Each branch sends the same three data blocks and fields,
        /// stores the result in objSubmitResult and lets LoadingCompleted read it.
        /// </summary>
        private void loadRA()
        {
            try
            {              
                    // This local copy is written back into application properties before
                    // LoadingCompleted runs, which takes the field or, when it is null, the same
                    // property.
                    GalroMex.Classes.RegistrationInfo regInfo = (GalroMex.Classes.RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
                    // Empty names, email and phone get fixed default values so the request always
                    // carries these fields.
                    if (String.IsNullOrEmpty(regInfo.FirstName)) { regInfo.FirstName = "NotProvided"; }
                    if (String.IsNullOrEmpty(regInfo.LastName)) { regInfo.LastName = "NotProvided"; }
                    if (String.IsNullOrEmpty(regInfo.Email)) { regInfo.Email = "support@vendor.example"; }
                    if (String.IsNullOrEmpty(regInfo.Phone)) { regInfo.Phone = "555-555-5555"; }
                    String sTmpPhones = "";
                    // Phones are joined with ", " and the trailing separator cut off:
                    // {"111","222"} gives "111, 222"; with no phones the string stays empty and
                    // the length test skips the cut.
                    foreach (String s in ContactProperty.Phones)
                    {
                        sTmpPhones = sTmpPhones + s + ", ";
                    }
                    if (sTmpPhones.Length > 2)
                    {
                        sTmpPhones = sTmpPhones.Remove(sTmpPhones.Length - 2, 2);
                    }
                    regInfo.AgentPhone = sTmpPhones;
                
                    // RemoteAssistReg records the registration so clearGAVariables knows to undo
                    // it.
                    api.regRemAssistance();
                    Application.Current.Properties["RemoteAssistReg"] = true;
                    HP.ActiveSupportLibrary.HPSystemInformation si = api.getSystemInformation();

                    // System ID is the product number with every '#' removed, then the serial:
                    // product "AB12#XYZ" with serial "S1" gives "AB12XYZS1".
                    string sSystemID = si.ProductNumber.Replace("#", "") + si.SerialNumber;
                    regInfo.SystemID = sSystemID;

                    // The product number sent to the service keeps only the part before the first
                    // '#', so "AB12#XYZ" becomes "AB12".
                    String sTmpProductNumber = si.ProductNumber;
                    if (sTmpProductNumber.Contains("#"))
                    {
                        sTmpProductNumber = sTmpProductNumber.Substring(0, sTmpProductNumber.IndexOf("#"));
                    }
                    Application.Current.Properties["RegistrationInfo"] = regInfo;

                    // Saves the filled-in registration data and clears the SaveRegistrationInfo
                    // flag.
                    regInfo.saveRegInfo();
                    Application.Current.Properties["SaveRegistrationInfo"] = false;
                    bHasOpenSR = false;

                    if (!bHasOpenSR)
                    {
                        if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Text)
                        {
                            // Text requests try the chat test-mode switch first, then the consumer
                            // flag, then fall back to the commercial client.
                            if (SFSettings.isRaChatTestMode())
                            {
                                //--------RemoteAssistance Test--------
                                GalroMex.RemoteAssistTextTest.ClientServices mySrCreationservice = new GalroMex.RemoteAssistTextTest.ClientServices();

                                // The test client uses the test server URL from settings; the
                                // other branches use RAServiceURL from application properties.
                                mySrCreationservice.Url = SFSettings.getRaChatTestServer();

                                // Three data blocks in fixed order: asset agent, diagnostics list,
                                // active-check results.
                                GalroMex.RemoteAssistTextTest.SRData[] srDataArray = new GalroMex.RemoteAssistTextTest.SRData[3];

                                for (int i = 0; i < srDataArray.Length; i++)
                                {
                                    srDataArray[i] = new GalroMex.RemoteAssistTextTest.SRData();
                                }

                                srDataArray[0].type = GalroMex.RemoteAssistTextTest.SRDataType.assetAgent;
                                srDataArray[1].type = GalroMex.RemoteAssistTextTest.SRDataType.diagDiscovery;
                                srDataArray[2].type = GalroMex.RemoteAssistTextTest.SRDataType.activecheck;

                                StringBuilder AAssetAgentResults = new StringBuilder();
                                // The asset agent XML is embedded as a fragment: the declaration,
                                // the HPAsset-Lite root tags and CRLF pairs are removed, so a file
                                // holding a declaration line and <HPAsset-Lite><A/></HPAsset-Lite>
                                // yields <A/>. A missing file sends an EMPTY element instead.
                                if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                {
                                    sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                    AAssetAgentResults.Append(sr.ReadToEnd());
                                }
                                else
                                {
                                    AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                }
                                AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                AAssetAgentResults.Replace("\r\n", string.Empty);
                                srDataArray[0].data = AAssetAgentResults.ToString();
                                // sr holds a reader only if the asset file was read; it is closed
                                // before being reused for the diagnostics list.
                                if (sr != null) { sr.Close(); }
                                // A missing diagnostics list sends an empty string.
                                if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                {
                                    sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                    srDataArray[1].data = sr.ReadToEnd();
                                    sr.Close();
                                }
                                else
                                {
                                    srDataArray[1].data = "";
                                }
                                // getActiveCheckResults catches its own errors and returns a
                                // zero-count element, so this block is never null.
                                srDataArray[2].data = getActiveCheckResults();
                                // Values are written before the call, so the file exists even when
                                // SubmitSR fails.
                                writeTestValues(RemoteAssistType.TextTest, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                // Every branch passes an empty string as the fifth argument, null
                                // for the two after the description, and false last.
                                GalroMex.RemoteAssistTextTest.ResultSubmitSR result =
                                    mySrCreationservice.SubmitSR(
                                    regInfo.FirstName,
                                    regInfo.LastName,
                                    regInfo.SystemID,
                                    regInfo.Phone,
                                    "",
                                    regInfo.Email,
                                    SFSettings.getSRDashCountry(regInfo.CountryISO),
                                    SFSettings.getAslLanguage(),
                                    si.ComputerModel,
                                    si.SerialNumber,
                                    sTmpProductNumber,
                                    regInfo.supporCategory.ToString(),
                                    regInfo.ProblemDescription,
                                    null,
                                    null,
                                    srDataArray,
                                    SFSettings.getProductLine(),
                                    false);


                                // Stored as object because each client returns its own
                                // ResultSubmitSR type.
                                objSubmitResult = result;
                            }
                            else
                            {
                                //--------First look at getassist consumer queue key--------                                    
                                if ((string)Application.Current.Properties["GetAssistConsumerQueue"] == "True")
                                {
                                    // Consumer text client, used only when GetAssistConsumerQueue
                                    // holds exactly "True"; any other value or a missing entry
                                    // selects the commercial client.
                                    GalroMex.RemoteAssistTextConsumer.ClientServices mySrCreationservice = new GalroMex.RemoteAssistTextConsumer.ClientServices();
                                    mySrCreationservice.Url = (string)Application.Current.Properties["RAServiceURL"];

                                    // Same three blocks, built the same way as in the test branch.
                                    GalroMex.RemoteAssistTextConsumer.SRData[] srDataArray = new GalroMex.RemoteAssistTextConsumer.SRData[3];

                                    for (int i = 0; i < srDataArray.Length; i++)
                                    {
                                        srDataArray[i] = new GalroMex.RemoteAssistTextConsumer.SRData();
                                    }

                                    srDataArray[0].type = GalroMex.RemoteAssistTextConsumer.SRDataType.assetAgent;
                                    srDataArray[1].type = GalroMex.RemoteAssistTextConsumer.SRDataType.diagDiscovery;
                                    srDataArray[2].type = GalroMex.RemoteAssistTextConsumer.SRDataType.activecheck;

                                    StringBuilder AAssetAgentResults = new StringBuilder();
                                    if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                        AAssetAgentResults.Append(sr.ReadToEnd());
                                    }
                                    else
                                    {
                                        AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                    }
                                    AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                    AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("\r\n", string.Empty);
                                    srDataArray[0].data = AAssetAgentResults.ToString();
                                    if (sr != null) { sr.Close(); }
                                    if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                        srDataArray[1].data = sr.ReadToEnd();
                                        sr.Close();
                                    }
                                    else
                                    {
                                        srDataArray[1].data = "";
                                    }
                                    srDataArray[2].data = getActiveCheckResults();
                                    // TextCon tells writeTestValues which array type to cast back
                                    // to.
                                    writeTestValues(RemoteAssistType.TextCon, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                    GalroMex.RemoteAssistTextConsumer.ResultSubmitSR result =
                                        mySrCreationservice.SubmitSR(
                                        regInfo.FirstName,
                                        regInfo.LastName,
                                        regInfo.SystemID,
                                        regInfo.Phone,
                                        "",
                                        regInfo.Email,
                                        SFSettings.getSRDashCountry(regInfo.CountryISO),
                                        SFSettings.getAslLanguage(),
                                        si.ComputerModel,
                                        si.SerialNumber,
                                        sTmpProductNumber,
                                        regInfo.supporCategory.ToString(),
                                        regInfo.ProblemDescription,
                                        null,
                                        null,
                                        srDataArray,
                                        SFSettings.getProductLine(),
                                        false);


                                    objSubmitResult = result;
                                }
                                else
                                {
                                    //--------RemoteAssistance Commercial--------
                                    GalroMex.RemoteAssistTextCommercial.ClientServices mySrCreationservice = new GalroMex.RemoteAssistTextCommercial.ClientServices();
                                    // Commercial text client, the default when neither test mode
                                    // nor the consumer flag applies.
                                    mySrCreationservice.Url = (string)Application.Current.Properties["RAServiceURL"];

                                    GalroMex.RemoteAssistTextCommercial.SRData[] srDataArray = new GalroMex.RemoteAssistTextCommercial.SRData[3];

                                    for (int i = 0; i < srDataArray.Length; i++)
                                    {
                                        srDataArray[i] = new GalroMex.RemoteAssistTextCommercial.SRData();
                                    }

                                    srDataArray[0].type = GalroMex.RemoteAssistTextCommercial.SRDataType.assetAgent;
                                    srDataArray[1].type = GalroMex.RemoteAssistTextCommercial.SRDataType.diagDiscovery;
                                    srDataArray[2].type = GalroMex.RemoteAssistTextCommercial.SRDataType.activecheck;

                                    StringBuilder AAssetAgentResults = new StringBuilder();
                                    if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                        AAssetAgentResults.Append(sr.ReadToEnd());
                                    }
                                    else
                                    {
                                        AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                    }
                                    AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                    AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("\r\n", string.Empty);
                                    srDataArray[0].data = AAssetAgentResults.ToString();
                                    if (sr != null) { sr.Close(); }
                                    if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                        srDataArray[1].data = sr.ReadToEnd();
                                        sr.Close();
                                    }
                                    else
                                    {
                                        srDataArray[1].data = "";
                                    }
                                    srDataArray[2].data = getActiveCheckResults();
                                    // TextCom selects the matching cast in writeTestValues.
                                    writeTestValues(RemoteAssistType.TextCom, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                    GalroMex.RemoteAssistTextCommercial.ResultSubmitSR result =
                                        mySrCreationservice.SubmitSR(
                                        regInfo.FirstName,
                                        regInfo.LastName,
                                        regInfo.SystemID,
                                        regInfo.Phone,
                                        "",
                                        regInfo.Email,
                                        SFSettings.getSRDashCountry(regInfo.CountryISO),
                                        SFSettings.getAslLanguage(),
                                        si.ComputerModel,
                                        si.SerialNumber,
                                        sTmpProductNumber,
                                        regInfo.supporCategory.ToString(),
                                        regInfo.ProblemDescription,
                                        null,
                                        null,
                                        srDataArray,
                                        SFSettings.getProductLine(),
                                        false);


                                    objSubmitResult = result;
                                }
                            }
                        }
                        else if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice)
                        {
                            // Voice requests use the phone test-mode switch, separate from the
                            // chat one.
                            if (SFSettings.isRaPhoneTestMode())
                            {
                                //--------RemoteAssistance Test--------
                                GalroMex.RemoteAssistVoiceTest.ClientServices mySrCreationservice = new GalroMex.RemoteAssistVoiceTest.ClientServices();
                                // Phone test server URL from settings.
                                mySrCreationservice.Url = SFSettings.getRaPhoneTestServer();

                                GalroMex.RemoteAssistVoiceTest.SRData[] srDataArray = new GalroMex.RemoteAssistVoiceTest.SRData[3];

                                for (int i = 0; i < srDataArray.Length; i++)
                                {
                                    srDataArray[i] = new GalroMex.RemoteAssistVoiceTest.SRData();
                                }

                                srDataArray[0].type = GalroMex.RemoteAssistVoiceTest.SRDataType.assetAgent;
                                srDataArray[1].type = GalroMex.RemoteAssistVoiceTest.SRDataType.diagDiscovery;
                                srDataArray[2].type = GalroMex.RemoteAssistVoiceTest.SRDataType.activecheck;

                                StringBuilder AAssetAgentResults = new StringBuilder();
                                if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                {
                                    sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                    AAssetAgentResults.Append(sr.ReadToEnd());
                                }
                                else
                                {
                                    AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                }
                                AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                AAssetAgentResults.Replace("\r\n", string.Empty);
                                srDataArray[0].data = AAssetAgentResults.ToString();
                                if (sr != null) { sr.Close(); }
                                if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                {
                                    sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                    srDataArray[1].data = sr.ReadToEnd();
                                    sr.Close();
                                }
                                else
                                {
                                    srDataArray[1].data = "";
                                }
                                srDataArray[2].data = getActiveCheckResults();
                                // VoiceTest selects the matching cast in writeTestValues.
                                writeTestValues(RemoteAssistType.VoiceTest, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                GalroMex.RemoteAssistVoiceTest.ResultSubmitSR result =
                                    mySrCreationservice.SubmitSR(
                                    regInfo.FirstName,
                                    regInfo.LastName,
                                    regInfo.SystemID,
                                    regInfo.Phone,
                                    "",
                                    regInfo.Email,
                                    SFSettings.getSRDashCountry(regInfo.CountryISO),
                                    SFSettings.getAslLanguage(),
                                    si.ComputerModel,
                                    si.SerialNumber,
                                    sTmpProductNumber,
                                    regInfo.supporCategory.ToString(),
                                    regInfo.ProblemDescription,
                                    null,
                                    null,
                                    srDataArray,
                                    SFSettings.getProductLine(),
                                    false);


                                objSubmitResult = result;
                            }
                            else
                            {
                                //--------First look at getassist consumer queue key--------
                                if ((string)Application.Current.Properties["GetAssistConsumerQueue"] == "True")
                                {
                                    // Consumer voice client, under the same exact "True" rule as
                                    // the text one.
                                    GalroMex.RemoteAssistVoiceConsumer.ClientServices mySrCreationservice = new GalroMex.RemoteAssistVoiceConsumer.ClientServices();
                                                                        
                                    mySrCreationservice.Url = (string)Application.Current.Properties["RAServiceURL"];                                    

                                    GalroMex.RemoteAssistVoiceConsumer.SRData[] srDataArray = new GalroMex.RemoteAssistVoiceConsumer.SRData[3];

                                    for (int i = 0; i < srDataArray.Length; i++)
                                    {
                                        srDataArray[i] = new GalroMex.RemoteAssistVoiceConsumer.SRData();
                                    }

                                    srDataArray[0].type = GalroMex.RemoteAssistVoiceConsumer.SRDataType.assetAgent;
                                    srDataArray[1].type = GalroMex.RemoteAssistVoiceConsumer.SRDataType.diagDiscovery;
                                    srDataArray[2].type = GalroMex.RemoteAssistVoiceConsumer.SRDataType.activecheck;

                                    StringBuilder AAssetAgentResults = new StringBuilder();
                                    if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                        AAssetAgentResults.Append(sr.ReadToEnd());
                                    }
                                    else
                                    {
                                        AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                    }
                                    AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                    AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("\r\n", string.Empty);
                                    srDataArray[0].data = AAssetAgentResults.ToString();
                                    if (sr != null) { sr.Close(); }
                                    if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                        srDataArray[1].data = sr.ReadToEnd();
                                        sr.Close();
                                    }
                                    else
                                    {
                                        srDataArray[1].data = "";
                                    }
                                    srDataArray[2].data = getActiveCheckResults();
                                    // VoiceCon tag for writeTestValues.
                                    writeTestValues(RemoteAssistType.VoiceCon, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                    GalroMex.RemoteAssistVoiceConsumer.ResultSubmitSR result =
                                        mySrCreationservice.SubmitSR(
                                        regInfo.FirstName,
                                        regInfo.LastName,
                                        regInfo.SystemID,
                                        regInfo.Phone,
                                        "",
                                        regInfo.Email,
                                        SFSettings.getSRDashCountry(regInfo.CountryISO),
                                        SFSettings.getAslLanguage(),
                                        si.ComputerModel,
                                        si.SerialNumber,
                                        sTmpProductNumber,
                                        regInfo.supporCategory.ToString(),
                                        regInfo.ProblemDescription,
                                        null,
                                        null,
                                        srDataArray,
                                        SFSettings.getProductLine(),
                                        false);

                                    objSubmitResult = result;                                    
                                    
                                }
                                else
                                {
                                    //--------RemoteAssistance Commercial--------
                                    GalroMex.RemoteAssistVoiceCommercial.ClientServices mySrCreationservice = new GalroMex.RemoteAssistVoiceCommercial.ClientServices();

                                    // Commercial voice client, the voice default.
                                    mySrCreationservice.Url = (string)Application.Current.Properties["RAServiceURL"];

                                    GalroMex.RemoteAssistVoiceCommercial.SRData[] srDataArray = new GalroMex.RemoteAssistVoiceCommercial.SRData[3];
                                    
                                    for (int i = 0; i < srDataArray.Length; i++)
                                    {
                                        srDataArray[i] = new GalroMex.RemoteAssistVoiceCommercial.SRData();
                                    }

                                    srDataArray[0].type = GalroMex.RemoteAssistVoiceCommercial.SRDataType.assetAgent;
                                    srDataArray[1].type = GalroMex.RemoteAssistVoiceCommercial.SRDataType.diagDiscovery;
                                    srDataArray[2].type = GalroMex.RemoteAssistVoiceCommercial.SRDataType.activecheck;

                                    StringBuilder AAssetAgentResults = new StringBuilder();
                                    if (System.IO.File.Exists(SFSettings.getLogPath() + "systeminfosi.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getLogPath() + "systeminfosi.xml");
                                        AAssetAgentResults.Append(sr.ReadToEnd());
                                    }
                                    else
                                    {
                                        AAssetAgentResults.Append("<EMPTY>Log not collected</EMPTY>");
                                    }
                                    AAssetAgentResults.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);
                                    AAssetAgentResults.Replace("<HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("</HPAsset-Lite>", string.Empty);
                                    AAssetAgentResults.Replace("\r\n", string.Empty);
                                    srDataArray[0].data = AAssetAgentResults.ToString();
                                    if (sr != null) { sr.Close(); }
                                    if (System.IO.File.Exists(SFSettings.getHPDOMPath() + "diaglist.xml"))
                                    {
                                        sr = new System.IO.StreamReader(SFSettings.getHPDOMPath() + "diaglist.xml");
                                        srDataArray[1].data = sr.ReadToEnd();
                                        sr.Close();
                                    }
                                    else
                                    {
                                        srDataArray[1].data = "";
                                    }
                                    srDataArray[2].data = getActiveCheckResults();
                                    // VoiceCom tag for writeTestValues.
                                    writeTestValues(RemoteAssistType.VoiceCom, srDataArray, si, sTmpProductNumber, mySrCreationservice.Url, regInfo);

                                    GalroMex.RemoteAssistVoiceCommercial.ResultSubmitSR result =
                                        mySrCreationservice.SubmitSR(
                                        regInfo.FirstName,
                                        regInfo.LastName,
                                        regInfo.SystemID,
                                        regInfo.Phone,
                                        "",
                                        regInfo.Email,
                                        SFSettings.getSRDashCountry(regInfo.CountryISO),
                                        SFSettings.getAslLanguage(),
                                        si.ComputerModel,
                                        si.SerialNumber,
                                        sTmpProductNumber,
                                        regInfo.supporCategory.ToString(),
                                        regInfo.ProblemDescription,
                                        null,
                                        null,
                                        srDataArray,
                                        SFSettings.getProductLine(),
                                        false);

                                    objSubmitResult = result;
                                    
                                }
                            }
                        }
                        // Registration data with the defaults, AgentPhone and SystemID is stored
                        // again before LoadingCompleted reads it.
                        Application.Current.Properties["RegistrationInfo"] = regInfo;
                        // LoadingCompleted runs on this worker thread, before RunWorkerCompleted
                        // reads what it set.
                        LoadingCompleted();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or sending the request is logged and treated as
                    // a failed submission, so LoadingCompleted sets the generic connection error.
                    logRemoteAssistanceError(ex);
                    objSubmitResult = null;
                    LoadingCompleted();
                }
            finally
            {
                // Disposes the last reader held in sr, whether or not the request succeeded.
                if(sr != null)
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the exception's message, stack trace, source and inner message to a text file in
        /// the local application data folder, replacing the previous contents each time. Failures
        /// while logging are ignored.
        /// </summary>
        private void logRemoteAssistanceError(System.Exception ex)
        {   
            try
            {
                string path = Environment.GetEnvironmentVariable("localappdata") + @"\MellaDor\HP Support Framework\RemoteAssistance.txt";
                StringBuilder sb = new StringBuilder();
                sb.Append("Message: " + ex.Message);
                sb.AppendLine("");
                // Only the message is followed by a line break; stack trace, source and inner
                // message run on without separators.
                sb.Append("StackTrace: " + ex.StackTrace);
                sb.Append("Source: " + ex.Source);
                if (ex.InnerException != null)
                {
                    sb.Append("Inner Exception Message: " + ex.InnerException.Message);
                }
                System.IO.File.WriteAllText(path, sb.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dumps the server URL, the three data blocks and the request fields to a values file in
        /// the local application data folder, replacing earlier contents. The typed SRData array
        /// arrives as object[] through array covariance and is cast back by typ. On failure the
        /// exception message is written instead; if that write also throws, the exception reaches
        /// loadRA's catch.
        /// </summary>
        private void writeTestValues(RemoteAssistType typ, object[] dat, HP.ActiveSupportLibrary.HPSystemInformation si, string strProductNumber, string Server, GalroMex.Classes.RegistrationInfo reg)
        {
            string path = Environment.GetEnvironmentVariable("localappdata") + @"\MellaDor\HP Support Framework\RemoteAssistanceValues.txt";
            try
            {
                StringBuilder objSB = new StringBuilder();
                objSB.AppendLine("ServerURL: " + Server);
                objSB.AppendLine();
                // A typ that does not match the array's real type makes the cast throw, which
                // lands in the catch below.
                switch (typ)
                {
                    case RemoteAssistType.TextCom:
                        GalroMex.RemoteAssistTextCommercial.SRData[] srDataArrayTextCom = (GalroMex.RemoteAssistTextCommercial.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayTextCom[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayTextCom[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayTextCom[2].data);
                        break;
                    case RemoteAssistType.TextCon:
                        GalroMex.RemoteAssistTextConsumer.SRData[] srDataArrayTextCon = (GalroMex.RemoteAssistTextConsumer.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayTextCon[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayTextCon[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayTextCon[2].data);
                        break;
                    case RemoteAssistType.VoiceCom:
                        GalroMex.RemoteAssistVoiceCommercial.SRData[] srDataArrayVoiceCom = (GalroMex.RemoteAssistVoiceCommercial.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayVoiceCom[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayVoiceCom[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayVoiceCom[2].data);
                        break;
                    case RemoteAssistType.VoiceCon:
                        GalroMex.RemoteAssistVoiceConsumer.SRData[] srDataArrayVoiceCon = (GalroMex.RemoteAssistVoiceConsumer.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayVoiceCon[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayVoiceCon[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayVoiceCon[2].data);
                        break;
                    case RemoteAssistType.TextTest:
                        GalroMex.RemoteAssistTextTest.SRData[] srDataArrayTextTest = (GalroMex.RemoteAssistTextTest.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayTextTest[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayTextTest[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayTextTest[2].data);
                        break;
                    case RemoteAssistType.VoiceTest:
                        GalroMex.RemoteAssistVoiceTest.SRData[] srDataArrayVoiceTest = (GalroMex.RemoteAssistVoiceTest.SRData[])dat;
                        objSB.AppendLine("Asset Agent Results:");
                        objSB.Append(srDataArrayVoiceTest[0].data);
                        objSB.AppendLine();
                        objSB.AppendLine("DiagList Results:");
                        objSB.Append(srDataArrayVoiceTest[1].data);
                        objSB.AppendLine();
                        objSB.AppendLine("ActiveCheck Results:");
                        objSB.Append(srDataArrayVoiceTest[2].data);
                        break;
                }
                objSB.AppendLine();
                objSB.AppendLine("First Name: " + reg.FirstName);
                objSB.AppendLine("Last Name: " + reg.LastName);
                objSB.AppendLine("SystemID: " + reg.SystemID);
                objSB.AppendLine("Phone: " + reg.Phone);
                objSB.AppendLine("Email: " + reg.Email);
                // Country and language are computed the same way loadRA passes them to SubmitSR.
                objSB.AppendLine("Country ISO: " + SFSettings.getSRDashCountry(reg.CountryISO));
                objSB.AppendLine("Language: " + SFSettings.getAslLanguage());
                objSB.AppendLine("ComputerModel: " + si.ComputerModel);
                objSB.AppendLine("SerialNumber: " + si.SerialNumber);
                objSB.AppendLine("ProductNumber: " + strProductNumber);
                objSB.AppendLine("Category: " + reg.supporCategory.ToString());
                objSB.AppendLine("Description: " + reg.ProblemDescription);
                objSB.AppendLine("ProductLine: " + SFSettings.getProductLine());
                System.IO.File.WriteAllText(path, objSB.ToString());
            }
            catch (Exception ex)
            {
                System.IO.File.WriteAllText(path, ex.Message);
            }
        }

        /// <summary>
        /// Builds the active-check XML block from two issue-result files. Counts from both are
        /// added; from each file, issues are dropped when not detected, marked failed, pending or
        /// ignored, or not supported in the UI. Surviving issues go inside one ISSUERESULT element,
        /// and any error returns a zero-count element.
        /// </summary>
        private string getActiveCheckResults()
        {
            try
            {
                StringBuilder sbIssues = new StringBuilder();

                System.Xml.XmlDocument xmlActiveCheck = new System.Xml.XmlDocument();
                // A null XmlResolver stops both documents from resolving external resources while
                // loading.
                xmlActiveCheck.XmlResolver = null;
                System.Xml.XmlDocument xmlActiveCheck2 = new System.Xml.XmlDocument();
                xmlActiveCheck2.XmlResolver = null;

                int iTestedCount = 0;
                int iDetectedCount = 0;
                int iFailedCount = 0;

                bool bIssueResult = false;
                bool bIssueResult2 = false;

                if (System.IO.File.Exists(SFSettings.getAssetAgentPath() + "issueresultmobile.xml"))
                {
                    xmlActiveCheck.Load(SFSettings.getAssetAgentPath() + "issueresultmobile.xml");
                    // Tested, Detected and Failed must exist on the root; a missing attribute
                    // throws and yields the zero-count fallback.
                    iTestedCount = Convert.ToInt32(xmlActiveCheck.DocumentElement.Attributes["Tested"].Value);
                    iDetectedCount = Convert.ToInt32(xmlActiveCheck.DocumentElement.Attributes["Detected"].Value);
                    iFailedCount = Convert.ToInt32(xmlActiveCheck.DocumentElement.Attributes["Failed"].Value);

                    // Decides whether this file's issues are appended later; it is set before
                    // filtering.
                    if (xmlActiveCheck.DocumentElement.HasChildNodes)
                    {
                        bIssueResult = true;
                    }

                    if (bIssueResult)
                    {
                        // GUIDs to drop are collected first and removed in a second pass, because
                        // removing children while indexing ChildNodes would shift the indices and
                        // skip nodes.
                        int iCount = (xmlActiveCheck.DocumentElement.ChildNodes.Count);
                        string[] strIssues = new string[iCount];
                        for (int c = 0; c < iCount; c++)
                        {
                            string sGuidTmp = xmlActiveCheck.DocumentElement.ChildNodes[c].Attributes["GUID"].Value;
                            if (!SFSettings.isIssueDetected(sGuidTmp) || SFSettings.isFailedIssue(sGuidTmp) || SFSettings.isPendingIssue(sGuidTmp) || SFSettings.isIgnoredIssue(sGuidTmp)
                                    || !isSupportedInUI(xmlActiveCheck, sGuidTmp))
                            {
                                strIssues[c] = sGuidTmp;
                            }

                        }

                        for (int t = 0; t < iCount; t++)
                        {
                            if (strIssues[t] != null && strIssues[t] != "")
                            {
                                // Removes the first ISSUE child carrying that GUID.
                                System.Xml.XmlNode xnTemp = xmlActiveCheck.DocumentElement.SelectSingleNode("ISSUE[@GUID='" + strIssues[t] + "']");
                                xmlActiveCheck.DocumentElement.RemoveChild(xnTemp);

                            }
                        }
                    }
                }
                if (System.IO.File.Exists(SFSettings.getAssetAgentPath() + "issueresult2.xml"))
                {
                    xmlActiveCheck2.Load(SFSettings.getAssetAgentPath() + "issueresult2.xml");
                    // Counts add up across files: Tested 5 in the first file and 3 in the second
                    // gives Tested='8'.
                    iTestedCount = iTestedCount + Convert.ToInt32(xmlActiveCheck2.DocumentElement.Attributes["Tested"].Value);
                    iDetectedCount = iDetectedCount + Convert.ToInt32(xmlActiveCheck2.DocumentElement.Attributes["Detected"].Value);
                    iFailedCount = iFailedCount + Convert.ToInt32(xmlActiveCheck2.DocumentElement.Attributes["Failed"].Value);

                    if (xmlActiveCheck2.DocumentElement.HasChildNodes)
                    {
                        bIssueResult2 = true;
                    }

                    if (bIssueResult2)
                    {
                        // Same two-pass filtering as for the first file.
                        int iCount = (xmlActiveCheck2.DocumentElement.ChildNodes.Count);
                        string[] strIssues = new string[iCount];
                        for (int c = 0; c < iCount; c++)
                        {
                            string sGuidTmp = xmlActiveCheck2.DocumentElement.ChildNodes[c].Attributes["GUID"].Value;
                            if (!SFSettings.isIssueDetected(sGuidTmp) || SFSettings.isFailedIssue(sGuidTmp) || SFSettings.isPendingIssue(sGuidTmp) || SFSettings.isIgnoredIssue(sGuidTmp) 
                                || !isSupportedInUI(xmlActiveCheck2, sGuidTmp))
                            {
                                strIssues[c] = sGuidTmp;
                            }

                        }
                        for (int t = 0; t < iCount; t++)
                        {
                            if (strIssues[t] != null && strIssues[t] != "")
                            {
                                System.Xml.XmlNode xnTemp2 = xmlActiveCheck2.DocumentElement.SelectSingleNode("ISSUE[@GUID='" + strIssues[t] + "']");
                                xmlActiveCheck2.DocumentElement.RemoveChild(xnTemp2);
                            }
                        }
                    }
                }
                // Counts are written as single-quoted attributes on the wrapper.
                sbIssues.Append("<ISSUERESULT Tested='" + iTestedCount.ToString() + "' Detected='" + iDetectedCount.ToString() + "' Failed='" + iFailedCount.ToString() + "'>");
                // The second file's issues are placed before the first file's.
                if (bIssueResult2) { sbIssues.Append(xmlActiveCheck2.DocumentElement.InnerXml); }
                if (bIssueResult) { sbIssues.Append(xmlActiveCheck.DocumentElement.InnerXml); }
                sbIssues.Append("</ISSUERESULT>");
                // In test mode the result is also saved as SRDashResults.xml in the temp folder.
                if (SFSettings.isTestMode())
                {
                    System.IO.File.WriteAllText(System.Environment.GetEnvironmentVariable("temp") + "\\SRDashResults.xml", sbIssues.ToString());
                }
                return sbIssues.ToString();
            }
            catch
            {
                // Fallback is an empty ISSUERESULT element with all counts zero.
                return "<ISSUERESULT Tested='0' Detected='0' Failed='0'/>";
            }
        }

        /// <summary>
        /// Turns the submission outcome into state for bgLoading_RunWorkerCompleted. A null result
        /// or a recorded exception gives the generic error. Otherwise the result is cast back by
        /// repeating loadRA's branch tests, and its error code is mapped: empty means success, a
        /// leading "1" or "2" gets a specific message, anything else is logged.
        /// </summary>
        private void LoadingCompleted()
        {            
            string sError;
            string sSRid;
            if (objSubmitResult == null || exSubmit != null)
            {
                if (exSubmit != null)
                {
                    logRemoteAssistanceError(exSubmit);
                }

                sErrorMessage = SFSettings.getResourceTranslation("GA_Connect_Err3");                
            }
            else
            {
                sError = "";
                sSRid = "";
                if (!bHasOpenSR)
                {
                    if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Text)
                    {
                        if (SFSettings.isRaChatTestMode())
                        {
                            // The cast must follow the branch loadRA took; the switches and flag
                            // are read again here, so they must not change between the two calls.
                            GalroMex.RemoteAssistTextTest.ResultSubmitSR result = (GalroMex.RemoteAssistTextTest.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;
                        }
                        else if ((string)Application.Current.Properties["GetAssistConsumerQueue"] == "True")
                        {
                            GalroMex.RemoteAssistTextConsumer.ResultSubmitSR result = (GalroMex.RemoteAssistTextConsumer.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;
                        }
                        else
                        {
                            GalroMex.RemoteAssistTextCommercial.ResultSubmitSR result = (GalroMex.RemoteAssistTextCommercial.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;
                        }
                    }
                    else if (remOption == GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice)
                    {
                        if (SFSettings.isRaPhoneTestMode())
                        {
                            GalroMex.RemoteAssistVoiceTest.ResultSubmitSR result = (GalroMex.RemoteAssistVoiceTest.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;
                        }
                        else if ((string)Application.Current.Properties["GetAssistConsumerQueue"] == "True")
                        {
                            GalroMex.RemoteAssistVoiceConsumer.ResultSubmitSR result = (GalroMex.RemoteAssistVoiceConsumer.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;                            
                        }
                        else
                        {
                            GalroMex.RemoteAssistVoiceCommercial.ResultSubmitSR result = (GalroMex.RemoteAssistVoiceCommercial.ResultSubmitSR)objSubmitResult;
                            sError = result.error;
                            sSRid = result.SRid;
                        }
                    }
                    // Success: the returned SRid becomes the case ID on the stored registration
                    // data, and the chat will be shown.
                    if (String.IsNullOrEmpty(sError))
                    {
                        this.bDisplayChatWindow = true;
                        if (regInfo == null)
                        {
                            regInfo = (GalroMex.Classes.RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
                        }
                        regInfo.UniqueCaseID = sSRid;

                        Application.Current.Properties["RegistrationInfo"] = regInfo;

                        bDisplayChatWindow = true;
                    }
                    else if (sError.StartsWith("1"))
                    {
                        // An error code starting with "1" maps to GA_Connect_Err2.
                        sErrorMessage = SFSettings.getResourceTranslation("GA_Connect_Err2");                        
                    }
                    else if (sError.StartsWith("2"))
                    {
                        // A code starting with "2" stores the marker that displayErrors turns into
                        // the out-of-hours view.
                        sErrorMessage = "time";                       
                    }
                    else
                    {
                        // Other codes give the generic error, and the raw code is logged as an
                        // exception message.
                        sErrorMessage = SFSettings.getResourceTranslation("GA_Connect_Err3");
                        logRemoteAssistanceError(new System.Exception(sError));
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether an issue can be shown. It returns true when its ISSUE node has
        /// FREEINFO/TYPE, or when guid\&lt;GUID&gt;.xml under the app path has a TITLE, ALERT or
        /// ADVICE entry for the current language, tried in that order. A missing file, no localized
        /// entry or any error returns false.
        /// </summary>
        private bool isSupportedInUI(System.Xml.XmlDocument xdoc, string sGuid)
        {
            try{
                if (xdoc.DocumentElement.SelectSingleNode("ISSUE[@GUID='" + sGuid + "']/FREEINFO/TYPE") == null)
                {
                    if (System.IO.File.Exists(SFSettings.getAppPath() + "guid\\" + sGuid + ".xml"))
                    {
                        System.Xml.XmlDocument xdocGUID = new System.Xml.XmlDocument();
                        xdocGUID.XmlResolver = null;
                        xdocGUID.Load(SFSettings.getAppPath() + "guid\\" + sGuid + ".xml");
                        System.Xml.XmlNode xnItem = xdocGUID.SelectSingleNode("LOCALIZATION/TITLE/" + SFSettings.getAslLanguage());
                        if (xnItem == null)
                        {
                            xnItem = xdocGUID.SelectSingleNode("LOCALIZATION/ALERT/" + SFSettings.getAslLanguage());
                        }
                        if (xnItem == null)
                        {
                            xnItem = xdocGUID.SelectSingleNode("LOCALIZATION/ADVICE/" + SFSettings.getAslLanguage());
                        }

                        if (xnItem != null)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
                // Reached when the file exists but has no entry for the language.
                return false;
            }
            catch{
                return false;
            }

        }

        /// <summary>
        /// Resume path: registers remote assistance, puts strPreviousCaseID on the stored
        /// registration data and marks the chat to be shown. No request is sent, so
        /// LoadingCompleted is not involved and sErrorMessage stays unset.
        /// </summary>
        private void openPreviousSession()
        {
            api.regRemAssistance();
            Application.Current.Properties["RemoteAssistReg"] = true;

            GalroMex.Classes.RegistrationInfo regInfo = (GalroMex.Classes.RegistrationInfo)Application.Current.Properties["RegistrationInfo"];
            regInfo.UniqueCaseID = strPreviousCaseID;
            Application.Current.Properties["RegistrationInfo"] = regInfo;
            bDisplayChatWindow = true;
        }
    }
}
