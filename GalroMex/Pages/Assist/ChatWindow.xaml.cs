using System;
using System.Windows;
using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;
using GalroMex;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using GalroMex.Pages.Assist;
using GalroMex.Classes;

namespace GalroMex.Pages.Assist
{
    /// <summary>
    /// Interaction logic for ChatWindow.xaml
    /// </summary>
    public partial class ChatWindow : Page
    {
        private csSettings SFSettings = new csSettings();
        private HP.ActiveSupportLibrary.Issues.SupportCategories[] supptCategory;
        private bool bIsRemoteAssist;
        private Configurator.ServiceProperties ContactProperty;
        private bool bIsFromPrevious;
        private chatWrapper.RemoteAssistOption remOption;
        private string strPreviousCaseID;
        private HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;
        private ucChatControl ucChat;
        private RegistrationInfo regInfo;
        private GalroMex.Controls.TaskbarNotify.BalloonWindow balloon;

        public ChatWindow(chatWrapper.RemoteAssistOption ro, ucChatControl ucChatControl, bool isFromPrevSession)
        {
            this.Unloaded += new RoutedEventHandler(ChatWindow_Unloaded);

            //handle control if application is shutting down
            Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            remOption = ro;

            bIsFromPrevious = isFromPrevSession;

            regInfo = (RegistrationInfo)Application.Current.Properties["RegistrationInfo"];

            if (regInfo != null && !string.IsNullOrEmpty(regInfo.UniqueCaseID))
            {
                strPreviousCaseID = regInfo.UniqueCaseID;
            }

            InitializeComponent();

            //check language used and reverse flow if bidirectional
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new System.Windows.Media.RotateTransform(180);
            }

            resizeTextBlock();

            //get the ucChatControl
            ucChat = ucChatControl;
            ucChat.wb.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(wb_DocumentCompleted);
        }

        /// <summary>
        /// The chat page loads again when a message arrives; while the assistant is in the
        /// background, the tray icon's notice tells of it.
        /// </summary>
        private void wb_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            if (Application.Current.MainWindow.IsActive)
            {
                return;
            }
            if (balloon == null)
            {
                balloon = new GalroMex.Controls.TaskbarNotify.BalloonWindow(GalroMex.Controls.TaskbarNotify.BalloonWindow.BaloonMessages.ChatMessageReceived, ucChat.wb.DocumentTitle);
            }
            else
            {
                balloon.TaskbarNotifier.Notify();
            }
        }

        private void resizeTextBlock()
        {
            // The cast assumes the main window is a BelneVel; any other window type throws
            // InvalidCastException.
            GalroMex.BelneVel targetMainWindow = (GalroMex.BelneVel)Application.Current.MainWindow;
            targetMainWindow.WindowState = WindowState.Maximized; //maximize window

            // Sizing, title-bar dragging, settings and restore stay locked while this page is
            // shown. The Unloaded handler re-enables them.
            targetMainWindow.windowResizeThumb.IsEnabled = false;
            targetMainWindow.PART_TitleBarThumb.IsEnabled = false;
            targetMainWindow.btnSettings.IsEnabled = false;
            targetMainWindow.PART_RestoreButton.IsEnabled = false;
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            addExitSession();
        }

        /// <summary>
        /// Back Button Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            //Process Chat Window Cleanup
            Application.Current.Properties["PromptFeedback"] = "false";
            clearGAVariables();
            // Records the session end here, before navigating away. Prompting is already off for
            // this path.
            addExitSession();

            if (bIsFromPrevious)
            {
                NavigationService.Navigate(new Sessions());
            }
            else
            {
                NavigationService.Navigate(new Contact());
            }
        }

        /// <summary>
        /// Home Button Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            //Process Chat Window Cleanup
            Application.Current.Properties["PromptFeedback"] = "true";
            clearGAVariables();

            // No exit record here; the Unloaded handler records it and, with the flag "true", asks
            // for feedback.
            NavigationService.Navigate(new DiagnoseMain());
        }

        private void ChatWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            ucChat.wb.DocumentCompleted -= wb_DocumentCompleted;
            try
            {
                Application.Current.MainWindow.Closing -= MainWindow_Closing;
                GalroMex.BelneVel targetMainWindow = (GalroMex.BelneVel)Application.Current.MainWindow;

                //restore resize capabilities
                targetMainWindow.PART_RestoreButton.IsEnabled = true;
                targetMainWindow.windowResizeThumb.IsEnabled = true;
                targetMainWindow.PART_TitleBarThumb.IsEnabled = true;
                targetMainWindow.btnSettings.IsEnabled = true;

                // Drops the newest journal entry so the navigation history does not return to this
                // page.
                targetMainWindow.cfMainFrame.RemoveBackEntry();
                // Back sets the flag to "false", so the chat controls are kept on that path. Home
                // and a normal load leave it "true".
                if ((string)Application.Current.Properties["PromptFeedback"] == "true")
                {
                    //stop and remove all emoticons animation
                    spMainChat.Children.Clear(); //frees all controls
                }
            }
            catch
            {
            }
            // This runs after the main window controls are re-enabled, so a feedback dialog opens
            // over a usable window.
            addExitSession(); //very last thing
        }

        /// <summary>
        /// Add remote assist session end data to the GARRIRA Session object
        /// </summary>
        private void addExitSession()
        {
            //Add Exit Session Data, if a session exists
            if (Application.Current.Properties["HPSF_Session"] != null)
            {
                SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                // 0 marks an abnormal exit; every call resets the value to 0.
                SFSession.AssistSurvey = 0; //default = Exited Abnormally; 1 = exited norm
                TimeSpan ts = DateTime.Now - SFSession.AssistDurationTime;
                SFSession.AssistDuration = ts.Days.ToString() + "." + ts.Hours.ToString() + "." + ts.Minutes.ToString() + "." + ts.Seconds.ToString();
                // Writes the updated session back under the same key so later readers get the new
                // duration.
                Application.Current.Properties["HPSF_Session"] = SFSession;

                // The feedback dialog is modal and blocks until closed. Back sets the flag to
                // "false" first, so leaving by Back never prompts.
                if ((string)Application.Current.Properties["PromptFeedback"] == "true")
                {
                    new GenMessage(GenMessage.GenericMessage.GetFeedback).ShowDialog();
                }
            }
        }

        /// <summary>
        /// clears session variables used by the GA agent
        /// </summary>
        private void clearGAVariables()
        {
            // Both flags are stored as the strings "false" and "true", not as bools.
            Application.Current.Properties["AssistSessionInProgress"] = "false";
            Application.Current.Properties["ChatControlLoaded"] = "false";
            if (Application.Current.Properties["RemoteAssistReg"] != null)
            {
                // The value is stored as a boxed bool, so a value of any other type makes this
                // cast throw.
                if ((bool)Application.Current.Properties["RemoteAssistReg"])
                {
                    //unregister remote assistance application and exit if still registered
                    try
                    {
                        HP.ActiveSupportLibrary.ActiveSupportLibrary objASL = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
                        objASL.unregRemAssistance();

                        // The flag is cleared only after unregistering succeeds. On an exception
                        // it stays true, so the next call tries again.
                        Application.Current.Properties["RemoteAssistReg"] = false;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Update Xaml Text Prefixes with correct Spacing for the numbering and Add into all appropriate page content textblock
        /// </summary>
        private void addTextPrefixes()
        {
            //Append text prefix for Label1.Content
            lblCall.Content = "1. " + SFSettings.getResourceTranslationXML  ("GA_Please_Call");

            //Append text prefix for Label2.Content
            lblSessionID.Content = "2. " + SFSettings.getResourceTranslationXML("GA_Provide_ID_Open");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Closing -= MainWindow_Closing;
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            addTextPrefixes();
            // "true" by default, so an unload or shutdown asks for feedback unless Back sets it to
            // "false".
            Application.Current.Properties["PromptFeedback"] = "true";
            // The chat wrapper is added on every load, so the panel is filled before it is made
            // visible.
            spMainChat.Children.Add(new chatWrapper(remOption, ucChat));
            spMainChat.Visibility = System.Windows.Visibility.Visible;
            if (remOption == chatWrapper.RemoteAssistOption.Voice)
            {                
                spPhoneDetail.Visibility = System.Windows.Visibility.Visible;
                txtPhone.Text = regInfo.AgentPhone;
                txtSessionID.Text = regInfo.UniqueCaseID;
            }
            else
            {
                spChatDetail.Visibility = System.Windows.Visibility.Visible;
                txtSessionIDChat.Text = regInfo.UniqueCaseID;
                // Sized to 40% of the main window width: 1000 px gives 400 px.
                txtChatLongDesc.Width = Application.Current.MainWindow.ActualWidth * .4;
            }
        }
    }
}
