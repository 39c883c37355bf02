/*
 * Checks whether the registered system has open remote-assist requests and lists them, so the user
 * can reopen one or withdraw it. On load the page reuses or creates the shared session object and
 * reads registration data by running an external decrypt utility on one of two files. When a
 * system ID is found, a background worker resolves the chat and phone service URLs for the
 * consumer and commercial queues, or uses the test servers, and queries each service. The worker
 * passes back a four-slot result array, and sets open flags held in fields. The completion handler
 * turns these into rows or moves to Contact; a row's link hands the case to RAProgress, and its
 * close button withdraws the case through the client the worker created, then reloads. Home and
 * Settings on the main window stay disabled until loading has been handled or the page unloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;

using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Net.Security;

using HP.ActiveSupportLibrary.Issues;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for Sessions.xaml
    /// </summary>
    public partial class Sessions : System.Windows.Controls.Page
    {
        /// <summary>
        /// A new worker is created by doLoading on each load, including the reload that follows a
        /// withdraw.
        /// </summary>
        private BackgroundWorker bgLoadService;
        /// <summary>
        /// Each open flag means the matching service returned at least one open request. DoWork
        /// clears and sets the flags on the worker thread, and RunWorkerCompleted reads them on the
        /// UI thread.
        /// </summary>
        private bool openTextCon = false;
        private bool openTextCom = false;
        private bool openVoiceCon = false;
        private bool openVoiceCom = false;
        private bool openTextTest = false;
        private bool openVoiceTest = false;

        /// <summary>
        /// Clients are created in DoWork only for the services that run queries. They are kept so
        /// that btnClose_Click can call WithdrawSR on the client that listed the case; a client
        /// stays unassigned until some run queries its service.
        /// </summary>
        private RemoteAssistTextTest.ClientServices ClientServicesTextTest;
        private RemoteAssistTextCommercial.ClientServices ClientServicesTextComm;
        private RemoteAssistTextConsumer.ClientServices ClientServicesTextCons;
        private RemoteAssistVoiceTest.ClientServices ClientServicesVoiceTest;
        private RemoteAssistVoiceCommercial.ClientServices ClientServicesVoiceComm;
        private RemoteAssistVoiceConsumer.ClientServices ClientServicesVoiceCons;

        /// <summary>
        /// Filled by getGARRIRARegData or by loadRegDataTotalCare. Its SystemID is the key for
        /// every open-request query and every withdraw.
        /// </summary>
        private GalroMex.Classes.RegistrationInfo regInfo;
        /// <summary>
        /// Taken from the application properties in doLoading and written back there when the page
        /// unloads.
        /// </summary>
        private HPSFSession SFSession;
        private csSettings SFSettings = new csSettings();
        private bool isConsumerQueue;

        /// <summary>
        /// Filled from the configured contact services in DoWork. hyp_Click copies the matching URL
        /// into the RAServiceURL property for the next page.
        /// </summary>
        private string sTextConURL;
        private string sTextComURL;
        private string sPhoneConURL;
        private string sPhoneComURL;

        public Sessions()
        {
            InitializeComponent();

            // Back stays disabled until the worker's results are shown; RunWorkerCompleted enables
            // it again at the end of its normal path.
            btnBack.IsEnabled = false;
            // The main window is assumed to be a BelneVel, or this cast throws while the page is
            // being built.
            BelneVel parentWin = (BelneVel)System.Windows.Application.Current.MainWindow;
            // Home and Settings stay disabled for the same span. They are enabled again at the end
            // of RunWorkerCompleted's normal path, or in Sessions_Unloaded when the page is left.
            parentWin.btnHome.IsEnabled = false;
            parentWin.btnSettings.IsEnabled = false;

            // For a right-to-left language the whole page flows right to left, and the back button
            // is also rotated 180 degrees.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }

            // On unload the session is handed back and the main window buttons are enabled again,
            // whichever path loading took.
            this.Unloaded += new RoutedEventHandler(Sessions_Unloaded);
        }

        private void Sessions_Unloaded(object sender, RoutedEventArgs e)
        {
            // Storing the session lets the next doLoading reuse this object instead of creating a
            // new one.
            Application.Current.Properties["HPSF_Session"] = SFSession;
            // If the cast fails, for example when the main window is not a BelneVel, the error is
            // ignored and the buttons keep their state.
            try
            {
                BelneVel parentWin = (BelneVel)System.Windows.Application.Current.MainWindow;
                parentWin.btnHome.IsEnabled = true;
                parentWin.btnSettings.IsEnabled = true;
            }
            catch
            {
                //do nothing
            }
        }


        /// <summary>
        /// Goes to Contact, the same page used when no open requests are found.
        /// </summary>
        private void btnChat_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Contact());
        }

        /// <summary>
        /// Back always creates a new DiagnoseMain page rather than returning through the navigation
        /// journal.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            //clean relevant session params before heading to other windows
            System.Windows.Application.Current.Properties["PromptFeedback"] = "false";
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The new-session panel and the previous-requests label stay hidden until
            // RunWorkerCompleted decides what to show.
            spNewSession.Visibility = Visibility.Collapsed;
            lblPrevious.Visibility = Visibility.Collapsed;

            //Check if we should show Back button
            //Check if we came from Support Home, in this case we should make NavigationService
            //RemoveBacEntry what will disable Back button
            if (!String.IsNullOrEmpty((string)System.Windows.Application.Current.Properties["LoadTopLevel"]))
            {
                // Removing the back entry means the journal cannot return to the previous page.
                // Clearing the property makes this a one-time flag, so the next load of this page
                // does not do the same.
                NavigationService.RemoveBackEntry();
                spBack.Visibility = Visibility.Hidden;
                System.Windows.Application.Current.Properties["LoadTopLevel"] = null;
            }
            else
            {
                // Otherwise the back panel is shown only when the navigation journal has a page to
                // go back to.
                if (NavigationService.CanGoBack)
                {
                    spBack.Visibility = Visibility.Visible;
                }
                else
                {
                    spBack.Visibility = Visibility.Collapsed;
                }
            }

            doLoading();

        }

        private void doLoading()
        {
            // A session left in the application properties, for example by Sessions_Unloaded, is
            // reused; otherwise a fresh one with an unset launch point is made.
            if (System.Windows.Application.Current.Properties["HPSF_Session"] != null)
            {
                SFSession = ((HPSFSession)System.Windows.Application.Current.Properties["HPSF_Session"]);
            }
            else
            {
                SFSession = new HPSFSession(HPSFSession.LaunchPoint.NotSet);
            }
            // Each load stamps the current time and marks the request as new. hyp_Click sets
            // AssistNewRequest to 0 when an existing case is opened instead.
            SFSession.AssistDurationTime = DateTime.Now;
            SFSession.AssistNewRequest = 1;

            // The newer registration file is tried first. getGARRIRARegData also returns false
            // when the first name is empty or "NotProvided", so the older setup registration is
            // then tried as a fallback.
            bool foundRegInfo = false;
            //Opening xml with registration info that was decrypted in background already
            string sDecr = GalroMex.Classes.RegistrationInfo.RegFile;
            if (File.Exists(sDecr))
            {
                foundRegInfo = getGARRIRARegData(sDecr);
            }

            if (!foundRegInfo)
            {
                // The fallback path comes from the settings object, and that file is read with the
                // older XML layout in loadRegDataTotalCare.
                string sDecrFile = SFSettings.getHPSetupRegistrationPath();
                if (File.Exists(sDecrFile))
                {
                    foundRegInfo = loadRegDataTotalCare(sDecrFile);
                }
            }

            // The worker starts only when registration data were read and carry a non-empty system
            // ID, because every service query is keyed on it. Otherwise the page goes straight to
            // Contact.
            if (foundRegInfo && regInfo != null && !string.IsNullOrEmpty(regInfo.SystemID))
            {
                bgLoadService = new BackgroundWorker();
                bgLoadService.WorkerSupportsCancellation = true;
                bgLoadService.DoWork += new DoWorkEventHandler(bgLoadService_DoWork);
                bgLoadService.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgLoadService_RunWorkerCompleted);
                // Started from the UI thread, the worker raises RunWorkerCompleted back on the UI
                // thread, where the handler can change controls.
                bgLoadService.RunWorkerAsync();
            }
            else
            {
                NavigationService.Navigate(new Contact());
            }

        }

        private void bgLoadService_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork sets Cancel whenever its body throws, for instance on a web service timeout,
            // so a failed query sends the user to Contact. Reading e.Result would throw in this
            // case, which is why this check comes first.
            if (e.Cancelled)
            {
                NavigationService.Navigate(new Contact());
                return;
            }

            // With no result the page stays and shows the new-session panel. The loading label is
            // hidden, unless the InternetConnection property is false; then the label is reused to
            // show the translated connection notice.
            if (e.Result == null)
            {
                if (!(bool)System.Windows.Application.Current.Properties["InternetConnection"])
                {
                    lblLoading.Content = SFSettings.getResourceTranslation("GA_Contact_InetConReq");
                    spNewSession.Visibility = Visibility.Visible; ;
                }
                else
                {
                    lblLoading.Visibility = Visibility.Hidden;
                    spNewSession.Visibility = Visibility.Visible;
                }
                return;
            }

            // Slot 0 holds the test or consumer chat result and slot 1 the test or consumer phone
            // result; slots 2 and 3 hold the commercial chat and phone results. DoWork writes only
            // non-empty arrays, so a slot is read only when its matching open flag was set.
            object[] workerResults = (object[])e.Result;
            // Rows from an earlier load, such as the one before a withdraw, are removed before the
            // new list is built.
            spOpen.Children.Clear();
            bool foundSR = false;
            // Any chat flag means at least one chat row will be listed, and the same holds for the
            // phone flags below. foundSR then decides between showing the list and going to
            // Contact.
            if ((openTextTest || openTextCom || openTextCon))
            {
                foundSR = true;
                object objResult = workerResults[0];
                // In chat test mode, slot 0 holds the array returned by the test chat service.
                if (SFSettings.isRaChatTestMode())
                {
                    RemoteAssistTextTest.SRForUniqueIDResult[] testTextResult = (RemoteAssistTextTest.SRForUniqueIDResult[])objResult;
                    for (int i = 0; i < testTextResult.Length; i++)
                    {
                        string caseOpen = "";
                        RemoteAssistTextTest.SRForUniqueIDResult obTestTextResult = testTextResult[i];
                        // The row text is the case ID, then the description after its first colon,
                        // then the creation date. For CaseID 123 and ProblemDesc "Printing:Jams
                        // often", IndexOf gives 8, so the text starts "123: Jams often - ". With
                        // no colon IndexOf is -1, so the whole description is kept.
                        caseOpen = obTestTextResult.CaseID + ": " + obTestTextResult.ProblemDesc.Substring(obTestTextResult.ProblemDesc.IndexOf(":") + 1);
                        caseOpen = caseOpen + " - " + obTestTextResult.created.ToShortDateString();
                        // The kind string becomes the link's Name and part of the close button's
                        // tag. It picks the result type in hyp_Click and the service client in
                        // btnClose_Click.
                        addOpenCases("TextTest", caseOpen, obTestTextResult);
                    }
                }
                else
                {
                    // In normal mode both the commercial and the consumer chat flags can be set.
                    // The commercial array is read from slot 2 and the consumer array from slot 0.
                    if (openTextCom)
                    {
                        RemoteAssistTextCommercial.SRForUniqueIDResult[] comTextResult = (RemoteAssistTextCommercial.SRForUniqueIDResult[])workerResults[2];
                        for (int i = 0; i < comTextResult.Length; i++)
                        {
                            string caseOpen = "";
                            RemoteAssistTextCommercial.SRForUniqueIDResult obComTextResult = comTextResult[i];
                            caseOpen = obComTextResult.CaseID + ": " + obComTextResult.ProblemDesc.Substring(obComTextResult.ProblemDesc.IndexOf(":") + 1);
                            caseOpen = caseOpen + " - " + obComTextResult.created.ToShortDateString();
                            // Commercial chat rows are added before consumer chat rows, so
                            // commercial cases appear first in the chat part of the list.
                            addOpenCases("TextCom", caseOpen, obComTextResult);
                        }
                    }
                    if (openTextCon)
                    {
                        RemoteAssistTextConsumer.SRForUniqueIDResult[] conTextResult = (RemoteAssistTextConsumer.SRForUniqueIDResult[])objResult;
                        for (int i = 0; i < conTextResult.Length; i++)
                        {
                            string caseOpen = "";
                            RemoteAssistTextConsumer.SRForUniqueIDResult obConTextResult = conTextResult[i];
                            caseOpen = obConTextResult.CaseID + ": " + obConTextResult.ProblemDesc.Substring(obConTextResult.ProblemDesc.IndexOf(":") + 1);
                            caseOpen = caseOpen + " - " + obConTextResult.created.ToShortDateString();
                            addOpenCases("TextCon", caseOpen, obConTextResult);
                        }
                    }
                }
            }
            if ((openVoiceTest || openVoiceCom || openVoiceCon))
            {
                foundSR = true;
                // Slot 1 is the phone counterpart of slot 0: the test array in phone test mode,
                // otherwise the consumer array.
                object objResult = workerResults[1];
                if (SFSettings.isRaPhoneTestMode())
                {
                    RemoteAssistVoiceTest.SRForUniqueIDResult[] testVoiceResult = (RemoteAssistVoiceTest.SRForUniqueIDResult[])objResult;
                    for (int i = 0; i < testVoiceResult.Length; i++)
                    {
                        string caseOpen = "";
                        RemoteAssistVoiceTest.SRForUniqueIDResult obTestVoiceResult = testVoiceResult[i];
                        caseOpen = obTestVoiceResult.CaseID + ": " + obTestVoiceResult.ProblemDesc.Substring(obTestVoiceResult.ProblemDesc.IndexOf(":") + 1);
                        caseOpen = caseOpen + " - " + obTestVoiceResult.created.ToShortDateString();
                        // A VoiceTest row is opened by hyp_Click only while phone test mode is
                        // still on.
                        addOpenCases("VoiceTest", caseOpen, obTestVoiceResult);
                    }
                }
                else
                {
                    // The phone branch checks consumer before commercial, the reverse of the chat
                    // branch. The consumer array is read from slot 1 and the commercial one from
                    // slot 3.
                    if (openVoiceCon)
                    {
                        RemoteAssistVoiceConsumer.SRForUniqueIDResult[] conVoiceResult = (RemoteAssistVoiceConsumer.SRForUniqueIDResult[])objResult;
                        for (int i = 0; i < conVoiceResult.Length; i++)
                        {
                            string caseOpen = "";
                            RemoteAssistVoiceConsumer.SRForUniqueIDResult obConVoiceResult = conVoiceResult[i];
                            caseOpen = obConVoiceResult.CaseID + ": " + obConVoiceResult.ProblemDesc.Substring(obConVoiceResult.ProblemDesc.IndexOf(":") + 1);
                            caseOpen = caseOpen + " - " + obConVoiceResult.created.ToShortDateString();
                            addOpenCases("VoiceCon", caseOpen, obConVoiceResult);
                        }
                    }
                    if (openVoiceCom)
                    {
                        RemoteAssistVoiceCommercial.SRForUniqueIDResult[] comVoiceResult = (RemoteAssistVoiceCommercial.SRForUniqueIDResult[])workerResults[3];
                        for (int i = 0; i < comVoiceResult.Length; i++)
                        {
                            string caseOpen = "";
                            RemoteAssistVoiceCommercial.SRForUniqueIDResult obComVoiceResult = comVoiceResult[i];
                            caseOpen = obComVoiceResult.CaseID + ": " + obComVoiceResult.ProblemDesc.Substring(obComVoiceResult.ProblemDesc.IndexOf(":") + 1);
                            caseOpen = caseOpen + " - " + obComVoiceResult.created.ToShortDateString();
                            addOpenCases("VoiceCom", caseOpen, obComVoiceResult);
                        }
                    }
                }
            }

            // The list is shown only if at least one flag was set. A run that returns no requests
            // goes to Contact, the same as a failed query.
            if (foundSR)
            {
                lblPrevious.Visibility = Visibility.Visible;
                spOpen.Visibility = Visibility.Visible;
                spNewSession.Visibility = Visibility.Visible;
            }
            else
            {
                NavigationService.Navigate(new Contact());
            }

            // Both outcomes end loading, so the loading label is collapsed and Back, Home and
            // Settings are enabled again here.
            lblLoading.Visibility = Visibility.Collapsed;
            btnBack.IsEnabled = true;
            BelneVel parentWin = (BelneVel)System.Windows.Application.Current.MainWindow;
            parentWin.btnHome.IsEnabled = true;
            parentWin.btnSettings.IsEnabled = true;
        }

        /// <summary>
        /// Builds one row in spOpen: a globe icon, a 350-wide label holding a hyperlink with the
        /// case text, a close button, and a translated Close caption. The hyperlink carries the
        /// service result object in Tag and the kind string in Name for hyp_Click. The close button
        /// carries the case text and the kind for btnClose_Click.
        /// </summary>
        private void addOpenCases(string sName, string sCase, object objCase)
        {
            StackPanel spCase = new StackPanel();
            spCase.Orientation = Orientation.Horizontal;
            spCase.HorizontalAlignment = HorizontalAlignment.Left;

            BitmapImage typeSrc = new BitmapImage(new Uri("/Resources/Shared/globe.png", UriKind.Relative));
            Image imgType = new Image();
            imgType.Width = 26;
            imgType.Source = typeSrc;
            
            Run run = new Run(sCase);
            Hyperlink httHyp = new Hyperlink(run);
            httHyp.Tag = objCase;
            httHyp.Name = sName;
            httHyp.Click += new RoutedEventHandler(hyp_Click);
            // SetResourceReference looks up the named style dynamically, so the link follows any
            // later change to that resource.
            httHyp.SetResourceReference(Hyperlink.StyleProperty, "bodyLink");

            Label lblSRInfo = new Label();
            lblSRInfo.Width = 350;
            lblSRInfo.Content = httHyp;

            Button btnClose = new Button();
            btnClose.SetResourceReference(Button.StyleProperty, "NoirMouseButton");
            btnClose.Width = 45;
            btnClose.Height = 25;
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
            // The margins leave space between the case link, the close button and its caption.
            btnClose.Margin = new Thickness(10, 0, 5, 0);

            Image imgClose = new Image();
            BitmapImage btnSrc = new BitmapImage(new Uri("/Resources/Shared/stop.png", UriKind.Relative));
            imgClose.Width = 21;
            imgClose.Source = btnSrc;
            btnClose.Content = imgClose;
            btnClose.Tag = new string[] { sCase, sName };

            TextBlock txtClose = new TextBlock();
            txtClose.SetResourceReference(TextBlock.StyleProperty, "bodyText");
            txtClose.Text = SFSettings.getResourceTranslation("COMMON_Close");

            spCase.Children.Add(imgType);
            spCase.Children.Add(lblSRInfo);
            spCase.Children.Add(btnClose);
            spCase.Children.Add(txtClose);
            // Rows stack in the order addOpenCases is called, which is the order
            // RunWorkerCompleted walks the result arrays.
            spOpen.Children.Add(spCase);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // All rows are cleared first, so the old list disappears while the withdraw runs and
            // the page reloads.
            spOpen.Children.Clear();
            try
            {
                Button btn = (Button)sender;
                string[] btnStrArray = (string[])btn.Tag;
                // The case ID is the row text before its first colon, so "123: Jams often - ..."
                // gives "123". The kind string then picks the client that listed this case in the
                // last DoWork run.
                string caseID = btnStrArray[0].Substring(0, btnStrArray[0].IndexOf(":"));
                if (btnStrArray[1] == "TextTest")
                {
                    ClientServicesTextTest.WithdrawSR(caseID, regInfo.SystemID);
                }
                if (btnStrArray[1] == "TextCom")
                {
                    ClientServicesTextComm.WithdrawSR(caseID, regInfo.SystemID);
                }
                if (btnStrArray[1] == "TextCon")
                {
                    ClientServicesTextCons.WithdrawSR(caseID, regInfo.SystemID);
                }
                if (btnStrArray[1] == "VoiceTest")
                {
                    ClientServicesVoiceTest.WithdrawSR(caseID, regInfo.SystemID);
                }
                if (btnStrArray[1] == "VoiceCon")
                {
                    ClientServicesVoiceCons.WithdrawSR(caseID, regInfo.SystemID);
                }
                if (btnStrArray[1] == "VoiceCom")
                {
                    ClientServicesVoiceComm.WithdrawSR(caseID, regInfo.SystemID);
                }
            }
            catch
            { 
                //do nothing
            }

            // Whether or not the withdraw succeeded, the loading label returns and doLoading runs
            // again, reading registration data and querying the services anew. If no open request
            // remains, that run moves to Contact.
            lblLoading.Visibility = Visibility.Visible;
            doLoading();
        }


        /// <summary>
        /// Opening a case hands it to RAProgress with the category parsed from the ProblemDesc
        /// prefix. For example, "Printing:Jams often" yields category "Printing".
        /// </summary>
        private void hyp_Click(object sender, RoutedEventArgs e)
        {
            // Chat cases always continue the existing case. For phone cases, a status of "New"
            // turns this off below.
            bool continueExistingCase = true; 
            // The main window is maximized before the progress page is shown.
            if (System.Windows.Application.Current.MainWindow.WindowState != WindowState.Maximized)
            {
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }

            // Zero marks the session as continuing an existing request, replacing the 1 that
            // doLoading set.
            SFSession.AssistNewRequest = 0;
            string problemType = "";

            Hyperlink hypLink = (Hyperlink)sender;
            // TextTest and VoiceTest links open only while the matching test mode is still on.
            // Unlike the other kinds, they set neither the queue flag nor the service URL
            // property.
            if (hypLink.Name == "TextTest" && SFSettings.isRaChatTestMode())
            {
                RemoteAssistTextTest.SRForUniqueIDResult objCase = (RemoteAssistTextTest.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                // If the text before the first colon (the whole text when there is none) is not a
                // SupportCategories name (case-sensitive), sType keeps the default category, so the
                // case still opens.
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                // RAProgress takes an array of categories; here it always gets a single category.
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[]{sType};
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Text, sTypeArray, continueExistingCase));
            }
            if (hypLink.Name == "TextCon")
            {
                // The queue flag and the service URL are left in the application properties for
                // the next page. A consumer case gets "True" with the consumer URL, and a
                // commercial case gets "False" with the commercial URL.
                System.Windows.Application.Current.Properties["GetAssistConsumerQueue"] = "True";
                System.Windows.Application.Current.Properties["RAServiceURL"] = sTextConURL;
                RemoteAssistTextConsumer.SRForUniqueIDResult objCase = (RemoteAssistTextConsumer.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[] { sType };
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Text, sTypeArray, continueExistingCase));
            }
            if (hypLink.Name == "TextCom")
            {
                System.Windows.Application.Current.Properties["GetAssistConsumerQueue"] = "False";
                System.Windows.Application.Current.Properties["RAServiceURL"] = sTextComURL;
                RemoteAssistTextCommercial.SRForUniqueIDResult objCase = (RemoteAssistTextCommercial.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[] { sType };
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Text, sTypeArray, continueExistingCase));
            }
            if (hypLink.Name == "VoiceTest" && SFSettings.isRaPhoneTestMode())
            {
                RemoteAssistVoiceTest.SRForUniqueIDResult objCase = (RemoteAssistVoiceTest.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[] { sType };
                //Check if this is re-connect to existing case
                if (objCase.statusName == "New") continueExistingCase = false;
                // Phone cases open RAProgress with the Voice option; chat cases use the Text
                // option.
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice, sTypeArray, continueExistingCase));
            }
            if (hypLink.Name == "VoiceCon")
            {
                // Phone cases set the same two properties as chat cases, using the phone URLs
                // instead.
                System.Windows.Application.Current.Properties["GetAssistConsumerQueue"] = "True";
                System.Windows.Application.Current.Properties["RAServiceURL"] = sPhoneConURL;
                RemoteAssistVoiceConsumer.SRForUniqueIDResult objCase = (RemoteAssistVoiceConsumer.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[] { sType };
                //Check if this is re-connect to existing case
                if (objCase.statusName == "New") continueExistingCase = false;
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice, sTypeArray, continueExistingCase));
            }
            if (hypLink.Name == "VoiceCom")
            {
                System.Windows.Application.Current.Properties["GetAssistConsumerQueue"] = "False";
                System.Windows.Application.Current.Properties["RAServiceURL"] = sPhoneComURL;
                RemoteAssistVoiceCommercial.SRForUniqueIDResult objCase = (RemoteAssistVoiceCommercial.SRForUniqueIDResult)hypLink.Tag;
                problemType = objCase.ProblemDesc.Split(':')[0];
                HP.ActiveSupportLibrary.Issues.SupportCategories sType;
                Enum.TryParse(problemType, out sType);
                HP.ActiveSupportLibrary.Issues.SupportCategories[] sTypeArray = new HP.ActiveSupportLibrary.Issues.SupportCategories[] { sType };
                //Check if this is re-connect to existing case
                if (objCase.statusName == "New") continueExistingCase = false;
                NavigationService.Navigate(new RAProgress(objCase.CaseID, GalroMex.Controls.chatWrapper.RemoteAssistOption.Voice, sTypeArray, continueExistingCase));
            }
        }



        /// <summary>
        /// Runs on a worker thread, so it must not touch controls. It fills the service URL fields,
        /// the client fields and the open flags, and returns a four-slot array through e.Result.
        /// </summary>
        private void bgLoadService_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception in this body, including a failed or timed-out service call, is caught
            // below and ends the run as cancelled.
            try
            {
                // The flags are cleared first because the worker runs again after a withdraw. A
                // flag left over from the earlier run would make RunWorkerCompleted read a slot
                // this run did not fill.
                openTextCom = false;
                openTextCon = false;
                openTextTest = false;
                openVoiceCom = false;
                openVoiceCon = false;
                openVoiceTest = false;
                // Contact services come from the configuration reader, and only entries of type
                // "2" and "3" are used.
                GARRIRAConfigReader.ContactHelper objContactHelper = new GARRIRAConfigReader.ContactHelper();
                ArrayList svcLst = objContactHelper.getContactServices();
                for (int i = 0; i < svcLst.Count; i++)
                {
                    Configurator.ServiceProperties svc = (Configurator.ServiceProperties)svcLst[i];
                    // Type "2" fills a chat URL and type "3" a phone URL. Queue "com" picks the
                    // commercial field, and any other queue the consumer one. When two entries
                    // share a type and queue, the later one wins.
                    if (svc.Type == "3" || svc.Type == "2")
                    {
                        if (svc.Queue == "com")
                        {
                            if (svc.Type == "2")
                            {
                                sTextComURL = svc.RAServiceURL;
                            }else
                            {
                                sPhoneComURL = svc.RAServiceURL;
                            }
                        }
                        else
                        {
                            if (svc.Type == "2")
                            {
                                sTextConURL = svc.RAServiceURL;
                            }
                            else
                            {
                                sPhoneConURL = svc.RAServiceURL;
                            }
                        }
                    }
                }

                // A slot stays null unless its service returned at least one request. The
                // completion handler relies on that, reading only slots whose flag is set.
                object[] workerResults = new Object[4];

                // If either test mode is on, both test services are queried and the consumer and
                // commercial services are skipped. Each test client gets the configured test
                // server only when its own mode is on; otherwise it keeps its default URL.
                if (SFSettings.isRaChatTestMode() || SFSettings.isRaPhoneTestMode())
                {
                    ClientServicesTextTest = new RemoteAssistTextTest.ClientServices();
                    if (SFSettings.isRaChatTestMode()) ClientServicesTextTest.Url = SFSettings.getRaChatTestServer();
                    // Timeout is in milliseconds, so 10000 allows ten seconds per call. A timeout
                    // throws, and the run ends as cancelled.
                    ClientServicesTextTest.Timeout = 10000;
                    RemoteAssistTextTest.SRForUniqueIDResult[] testTextResult = ClientServicesTextTest.GetOpenSRsForUniqueID(regInfo.SystemID);

                    ClientServicesVoiceTest = new RemoteAssistVoiceTest.ClientServices();
                    if (SFSettings.isRaPhoneTestMode()) ClientServicesVoiceTest.Url = SFSettings.getRaPhoneTestServer();
                    RemoteAssistVoiceTest.SRForUniqueIDResult[] testVoiceResult = ClientServicesVoiceTest.GetOpenSRsForUniqueID(regInfo.SystemID);

                    // A null or empty array leaves the flag false, so only a non-empty array is
                    // stored in a slot.
                    if (testTextResult != null)
                    {
                        if (testTextResult.Length > 0)
                        {
                            openTextTest = true;
                        }
                    }
                    if (testVoiceResult != null)
                    {
                        if (testVoiceResult.Length > 0)
                        {
                            openVoiceTest = true;
                        }
                    }

                    if (openTextTest)
                    {
                        workerResults[0] = testTextResult;
                    }
                    if (openVoiceTest)
                    {
                        workerResults[1] = testVoiceResult;
                    }
                    // In test mode, slots 2 and 3 always stay null.
                    e.Result = workerResults;
                    return;
                }
                else
                {
                    // A service is queried only when its URL was found in the configuration. The
                    // order is consumer chat, consumer phone, commercial chat, then commercial
                    // phone. The whole body shares one try block, so a failing call stops the rest
                    // of the queries.
                    if (!string.IsNullOrEmpty(sTextConURL))
                    {
                        ClientServicesTextCons = new RemoteAssistTextConsumer.ClientServices();
                        ClientServicesTextCons.Url = sTextConURL;
                        ClientServicesTextCons.Timeout = 10000;                        
                        RemoteAssistTextConsumer.SRForUniqueIDResult[] conTextResult = ClientServicesTextCons.GetOpenSRsForUniqueID(regInfo.SystemID);
                        if (conTextResult != null)
                        {
                            if (conTextResult.Length > 0)
                            {
                                openTextCon = true;
                            }
                        }
                        if (openTextCon)
                        {
                            workerResults[0] = conTextResult;
                        }
                    }

                    if (!string.IsNullOrEmpty(sPhoneConURL))
                    {
                        ClientServicesVoiceCons = new RemoteAssistVoiceConsumer.ClientServices();
                        ClientServicesVoiceCons.Url = sPhoneConURL;
                        ClientServicesVoiceCons.Timeout = 10000;                        
                        RemoteAssistVoiceConsumer.SRForUniqueIDResult[] conVoiceResult = ClientServicesVoiceCons.GetOpenSRsForUniqueID(regInfo.SystemID);
                        if (conVoiceResult != null)
                        {
                            if (conVoiceResult.Length > 0)
                            {
                                openVoiceCon = true;
                            }
                        }
                        if (openVoiceCon)
                        {
                            workerResults[1] = conVoiceResult;
                        }
                    }

                    if (!string.IsNullOrEmpty(sTextComURL))
                    {
                        ClientServicesTextComm = new RemoteAssistTextCommercial.ClientServices();
                        ClientServicesTextComm.Url = sTextComURL;
                        ClientServicesTextComm.Timeout = 10000;                        
                        RemoteAssistTextCommercial.SRForUniqueIDResult[] comTextResult = ClientServicesTextComm.GetOpenSRsForUniqueID(regInfo.SystemID);
                        if (comTextResult != null)
                        {
                            if (comTextResult.Length > 0)
                            {
                                openTextCom = true;
                            }
                        }
                        if (openTextCom)
                        {
                            // Slot 2 keeps it apart from any consumer chat array in slot 0.
                            workerResults[2] = comTextResult;
                        }
                    }

                    if (!string.IsNullOrEmpty(sPhoneComURL))
                    {
                        ClientServicesVoiceComm = new RemoteAssistVoiceCommercial.ClientServices();
                        ClientServicesVoiceComm.Url = sPhoneComURL;
                        ClientServicesVoiceComm.Timeout = 10000;                        
                        RemoteAssistVoiceCommercial.SRForUniqueIDResult[] comVoiceResult = ClientServicesVoiceComm.GetOpenSRsForUniqueID(regInfo.SystemID);
                        if (comVoiceResult != null)
                        {
                            if (comVoiceResult.Length > 0)
                            {
                                openVoiceCom = true;
                            }
                        }
                        if (openVoiceCom)
                        {
                            // Slot 3 keeps it apart from any consumer phone array in slot 1.
                            workerResults[3] = comVoiceResult;
                        }
                    }

                    // The array is returned even when every slot is null. The completion handler
                    // then finds no flag set and moves to Contact.
                    e.Result = workerResults;
                    return;
                }
            }
            catch (Exception ex)
            {
                //Just in case calls to remote assist webservices time out.
                //Continue not doing anything with the result in the run worker completed
                e.Cancel = true;
            }
        }



        /// <summary>
        /// Reads registration data using the older XML layout. An external utility in the main app
        /// folder decrypts the file to DecyptedFile.xml in the temp folder, and the method waits
        /// for it to exit before reading. It returns true only when every field below was read, and
        /// it then also publishes regInfo under RegistrationInfo.
        /// </summary>
        private bool loadRegDataTotalCare(string sDecr)
        {
            string sOut = Environment.GetEnvironmentVariable("temp") + "\\DecyptedFile.xml";
            try
            {

                XmlDocument doc = new XmlDocument();
                // A null resolver stops the loader from fetching external resources that the XML
                // refers to.
                doc.XmlResolver = null;

                Process p;
                p = new Process();
                p.StartInfo.FileName = SFSettings.getMainAppPath() + "HPSF_Utils.exe";
                // Both paths are wrapped in quotes, so a path with spaces reaches the utility as
                // one argument.
                p.StartInfo.Arguments = "decrypt \"" + sDecr + "\" \"" + sOut + "\"";
                p.Start();
                // This blocks the UI thread until decrypting ends, because doLoading runs on that
                // thread.
                p.WaitForExit();
                //Opening decrypted file
                if (File.Exists(sOut))
                {
                    // If the utility wrote no output file, the else branch returns false and
                    // nothing is read.
                    doc.Load(sOut);
                    regInfo = new GalroMex.Classes.RegistrationInfo();
                    // First name, last name and email are required attributes. If any is missing,
                    // the null dereference is caught below, the decrypted file is deleted there and
                    // the method returns false.
                    regInfo.FirstName = doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["pers_give_nm"].Value;
                    regInfo.LastName = doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["pers_last_nm"].Value;
                    regInfo.Email = doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["email_add_nm"].Value;
                    // The phone number is the city code, taken from the personal attribute or else
                    // the business one, then a dash and the number chosen the same way. For
                    // tele_city_cd "555" and tele_phone_nr "1234567" it becomes "555-1234567". If
                    // neither city code attribute exists, the exception path returns false.
                    if (doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_city_cd"] != null)
                    {
                        regInfo.Phone = doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_city_cd"].Value;
                    }
                    else
                    {
                        regInfo.Phone = doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_city_cd_bus"].Value;
                    }

                    if (doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_phone_nr"] != null)
                    {
                        regInfo.Phone = regInfo.Phone + "-" + doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_phone_nr"].Value;
                    }
                    else
                    {
                        regInfo.Phone = regInfo.Phone + "-" + doc.DocumentElement.SelectSingleNode("payload/registration/FoundationBlock").Attributes["tele_phone_nr_bus"].Value;
                    }

                    // The registration is published for other pages only after every field has
                    // been read.
                    System.Windows.Application.Current.Properties["RegistrationInfo"] = regInfo;
                    //Delete decrypted file for safety
                    File.Delete(sOut);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                //Delete decrypted file for safety
                File.Delete(sOut);
                return false;
            }
        }


        /// <summary>
        /// Reads registration data from the newer file. The same utility decrypts it to
        /// RegistrationInfo.xml in the temp folder, and XmlSerializer turns that into a
        /// RegistrationInfo. Any exception from the process, the serializer or the file makes the
        /// method return false.
        /// </summary>
        private bool getGARRIRARegData(string sDecr)
        {
            try
            {
                string sOut = Environment.GetEnvironmentVariable("temp") + "\\RegistrationInfo.xml";

                Process p;
                p = new Process();
                p.StartInfo.FileName = SFSettings.getMainAppPath() + "HPSF_Utils.exe";
                p.StartInfo.Arguments = "decrypt \"" + sDecr + "\" \"" + sOut + "\"";
                p.Start();
                // As in the older reader, the UI thread waits here until the utility exits.
                p.WaitForExit();
                //Opening decrypted file
                if (File.Exists(sOut))
                {
                    // A fresh instance is made first, and its type is what the serializer is built
                    // for.
                    regInfo = new GalroMex.Classes.RegistrationInfo();
                    System.Xml.Serialization.XmlSerializer mySerializer = null;
                    FileStream myFileStream = null;

                    // create an instance of the XmlSerializer class
                    // specifies the object type and an XML document
                    try
                    {
                        mySerializer = new System.Xml.Serialization.XmlSerializer(regInfo.GetType());
                        // open the file using the FileStream object
                        myFileStream = new FileStream(sOut, FileMode.Open, FileAccess.Read);
                        // create an instance of the class that was deserialized
                        regInfo = (GalroMex.Classes.RegistrationInfo)mySerializer.Deserialize(myFileStream);
                        
                    }
                    finally
                    {
                        // The stream is closed before File.Delete, which would otherwise fail on
                        // the open file. The file is deleted even when deserializing fails.
                        if (myFileStream != null) myFileStream.Close();
                        //Delete decrypted file for safety
                        File.Delete(sOut);
                    }

                    // regInfo is published even when the first-name check below fails. A
                    // successful fallback in doLoading then overwrites both the field and the
                    // property.
                    System.Windows.Application.Current.Properties["RegistrationInfo"] = regInfo;

                    //Check if we imported first name properly, if it looks odd, return false so we can return other type of reg data
                    if (!string.IsNullOrEmpty(regInfo.FirstName) && regInfo.FirstName != "NotProvided")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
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

    }
}
