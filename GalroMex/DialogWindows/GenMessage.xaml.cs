/*
 * Shows a small modal message whose text depends on the GenericMessage value passed to the
 * constructor; the text is looked up through csSettings translations when the window loads. The
 * constructor scales the border by the ScaleFactor application property, switches to right-to-left
 * flow for bidirectional languages, and takes the title from HPSF_AppName when it is set. Only the
 * GetFeedback kind adds a Cancel button and a Yes label. On close, that kind records the user's
 * answer in the stored session and resets the assist-related application flags.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using HP.ActiveSupportLibrary.Issues;
using System.Windows.Controls.Primitives;


namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for GenMessage.xaml
    /// </summary>
    public partial class GenMessage : Window
    {
        private csSettings SFSettings = new csSettings();
        public enum GenericMessage
        {
            PowerRequiredTuneUp = 1,
            GetFeedback =2,
            Disclaimer = 3,
            TuneUPOptions = 4,
            NoInternet = 5,
            GuestAccount = 6,
            AlreadyRunning = 7

        }

        /// <summary>
        /// The default value 0 matches no member until the constructor replaces it with gm.
        /// </summary>
        private GenericMessage genMessage = new GenericMessage();

        public GenMessage(GenericMessage gm)
        {
            // Falls back to 0.8 when no ScaleFactor is stored. A stored value must be a boxed
            // double, or the cast throws.
            double zm = 0.8;
            if (Application.Current.Properties["ScaleFactor"] != null)
            {
                zm = (double)Application.Current.Properties["ScaleFactor"];
            }
            ScaleTransform scale = new ScaleTransform(zm, zm, 0.5, 0.5);
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
            genMessage = gm;
            this.Closing += new System.ComponentModel.CancelEventHandler(GenMessage_Closing);
            
            lblAppName.Content = "IXVEVO Support Assistant";
            this.Title = "IXVEVO Support Assistant";
            
            // A stored name that is null or empty keeps the default title text.
            if (!string.IsNullOrEmpty((string)Application.Current.Properties["HPSF_AppName"]))
            {
                lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
                this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            }

             // Applied as a LayoutTransform, so the scaled size takes part in layout rather than
             // only in rendering.
             brdMain.LayoutTransform = scale;
        }

        /// <summary>
        /// Runs on every close, but only a GetFeedback message acts on it. It sets AssistSurvey
        /// from DialogResult, fills empty session fields with "n/a" and saves through
        /// addGetAssistInfo. It then clears three flags, and it does so even when no session is
        /// stored.
        /// </summary>
        void GenMessage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (genMessage == GenericMessage.GetFeedback)
            {
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    HPSFSession session = (HPSFSession)Application.Current.Properties["HPSF_Session"];
                    // DialogResult is true only when OK was pressed; a close that set no result
                    // (for example Alt+F4) leaves it null, which counts as declined.
                    if (DialogResult == true) session.AssistSurvey = 1;
                    else session.AssistSurvey = 0;
                    if (string.IsNullOrEmpty(session.AssistContact)) session.AssistContact = "n/a";
                    if (string.IsNullOrEmpty(session.AssistDuration)) session.AssistDuration = "n/a";
                    if (string.IsNullOrEmpty(session.AssistLocation)) session.AssistLocation = "n/a";
                    if (string.IsNullOrEmpty(session.AssistProblemText)) session.AssistProblemText = "n/a";
                    if (string.IsNullOrEmpty(session.AssistSurveyID)) session.AssistSurveyID = "n/a";
                    session.addGetAssistInfo();
                }
                Application.Current.Properties["PromptFeedback"] = "false";
                Application.Current.Properties["AssistSessionInProgress"] = "false";
                Application.Current.Properties["ChatControlLoaded"] = "false";

            }
        }

        /// <summary>
        /// In right-to-left flow the thumb reports horizontal movement mirrored. A 10-pixel drag to
        /// the right arrives as -10 and is subtracted, which moves Left by +10. Vertical movement
        /// is not mirrored.
        /// </summary>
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
            // Both closing buttons set false, so for GetFeedback the Closing handler records
            // AssistSurvey as 0.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// For GetFeedback, DialogResult is set true before closing so the Closing handler records
        /// AssistSurvey as 1. Other message kinds close without setting a result.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (genMessage == GenericMessage.GetFeedback)
            {
                this.DialogResult = true;
                SFSettings.loadHPCustomerFeedback(csSettings.CustomerFeedbackType.Application, csSettings.CustomerFeedbackLaunchPoint.GetAssist, "");

            }
            Close();
        }


        /// <summary>
        /// Values with no case, such as 0, leave txtMessage unchanged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch (genMessage)
            {
                case GenericMessage.PowerRequiredTuneUp:
                    txtMessage.Text = SFSettings.getResourceTranslation("MAINTAIN_Tuneup_Power");
                    break;
                case GenericMessage.GetFeedback:
                    txtMessage.Text = SFSettings.getResourceTranslation("GA_FB_Offer");
                    // Only this kind shows Cancel and relabels the OK button as Yes, giving the
                    // user a choice.
                    spCancel.Visibility = System.Windows.Visibility.Visible;
                    lblOk.Content =  SFSettings.getResourceTranslation("COMMON_Yes");
                    break;
                case GenericMessage.Disclaimer:
                    txtMessage.Text = SFSettings.getResourceTranslation("GA_Contact_Disclaim");
                    break;
                case GenericMessage.TuneUPOptions:
                    txtMessage.Text = SFSettings.getResourceTranslation("MESS_TUNE_Options");
                    break;
                case GenericMessage.NoInternet:
                    txtMessage.Text = SFSettings.getResourceTranslation("Internet connection required");
                    break;
                case GenericMessage.GuestAccount:
                    txtMessage.Text = SFSettings.getResourceTranslation("Error_guest_account");
                    break;
                case GenericMessage.AlreadyRunning:
                    txtMessage.Text = SFSettings.getResourceTranslation("Error_dual_account");
                    break;

            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
