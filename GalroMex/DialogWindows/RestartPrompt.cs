/*
 * Shows a countdown window before the machine restarts. The constructor binds the translations for
 * the current language, starts the count at 10 minutes and fills the title with that count. It
 * picks the message from the ScheduledTask property and places the window at the bottom right of
 * the work area. Once the window has loaded, a one-minute repeating timer decrements the count on
 * a pool thread. When the count is below 11, it passes the update to the UI thread. Postponing
 * hides the window and resets the count from the chosen item's tag, so the window reappears at ten
 * minutes. At zero, or when Start is pressed, shutdown.exe /g runs, bDoRestart is set and the
 * window closes. The Closing handler then registers the startup task.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Windows.Data;
using System.Timers;

using System.Threading;
using System.Xml.XPath;
using System.Printing;
using System.ComponentModel;
using Microsoft.Win32;

using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Scheduler;
using GalroMex.Classes;

namespace GalroMex.DialogWindows
{
	/// <summary>
	/// Interaction logic for RestartPrompt.xaml
	/// </summary>
	public partial class RestartPrompt : Window
	{
        private csSettings SFSettings = new csSettings();
        /// <summary>
        /// Signature used to pass updateCounter to the Dispatcher from the timer thread.
        /// </summary>
        private delegate void updateCountDown();
        private System.Timers.Timer timTuneup;
        /// <summary>
        /// Minutes left before the restart. It is lowered by the timer thread through Interlocked
        /// and reset on the UI thread from the postpone choice.
        /// </summary>
        private int iMinutes;
        /// <summary>
        /// Set by both restart paths just before Close, so that RestartPrompt_Closing knows to
        /// register the startup task. A plain close leaves it false.
        /// </summary>
        private bool bDoRestart;

		public RestartPrompt()
		{

            // This runs before InitializeComponent, so the lookup can only find a resource that
            // exists outside this window's own markup, such as an application resource.
            XmlDataProvider xdpTranslations = this.FindResource("GARRIRA_Trans") as XmlDataProvider;
            // Points the provider at the node for the current language under GARRIRA_LOCALIZE.
            xdpTranslations.XPath = "GARRIRA_LOCALIZE/" + SFSettings.getAslLanguage();
            Application.Current.Properties["GARRIRA_Loc"] = xdpTranslations.Document;
            // Set before the title is built below, so the first text the user sees shows 10.
            this.iMinutes = 10;

			this.InitializeComponent();

            if (SFSettings.isBidirectionalLanguage() == true)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                // Turns the start button half a turn when the layout is mirrored for right-to-left
                // languages.
                this.btnStart.LayoutTransform = new RotateTransform(180);
            }

            this.lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];

            // The translated text holds one <DNT>…</DNT> span, and that whole span, tags included,
            // is replaced by the count. Example: for "Restart in <DNT>n</DNT> min", i1 is the
            // index of the first '<' and i2 lands just past the closing tag (+6 is the length of
            // "</DNT>"). The span "<DNT>n</DNT>" becomes "10". If the opening tag is missing, i1
            // is -1 and Substring throws.
            string msg = SFSettings.getResourceTranslationXML("MESS_RESTART2");
            int i1 = msg.IndexOf("<DNT>");
            int i2 = msg.IndexOf("</DNT>") + 6;
            string del = msg.Substring(i1, i2 - i1);
            msg = msg.Replace(del, this.iMinutes.ToString());
            this.txtTitle.Text = msg;

            // The property is read once here; Window_Loaded clears it afterwards.
            if ((string)Application.Current.Properties["ScheduledTask"] == "Analysis")
                this.txtMessage.Text = SFSettings.getResourceTranslation("MESS_RESTART_Update");
            else
                this.txtMessage.Text = SFSettings.getResourceTranslation("MESS_RESTART_Tuneup");

            // Places the window 5 pixels in from the right and bottom edges of the work area. This
            // relies on Width and Height being fixed numbers in XAML, because an automatic size
            // would be NaN here.
            this.Left = SystemParameters.WorkArea.Width - this.Width - 5;
            this.Top = SystemParameters.WorkArea.Height - this.Height - 5; 
            
            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(windowControlBarThumb_DragDelta);
            this.Closing += new System.ComponentModel.CancelEventHandler(RestartPrompt_Closing);
		}

        /// <summary>
        /// When a restart was chosen, a startup task is registered so the assistant runs again
        /// after reboot. The countdown stops with the window.
        /// </summary>
        private void RestartPrompt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The timer is still null if the window closes before Window_Loaded has run.
            if (this.timTuneup != null)
                this.timTuneup.Stop();
            if (this.bDoRestart == true)
            {
                ActiveSupportLibrary api = new ActiveSupportLibrary();
                api.createStartUpTask("HP Assistant Restart", SFSettings.getResourceTranslation("MESS_TUNE_End"), true);
                // Keeps the task through App_Exit, which deletes it otherwise.
                Application.Current.Properties["HP Assistant Restart"] = "True";
            }
            
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // In a mirrored window the thumb reports horizontal movement with the opposite sign,
            // so it is subtracted to keep the window under the mouse.
            if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
                this.Left -= e.HorizontalChange;
            else
                this.Left += e.HorizontalChange;

            
            this.Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding, not closing, keeps the timer running, so the close button acts as a
            // postpone. For example, choosing the 60 item sets the count to 60. The window shows
            // again after 50 ticks, when the count reaches 10.
            this.Hide();
            ComboBoxItem cbi = (ComboBoxItem)this.cbxPostPone.SelectedItem;
            // Tag holds a boxed int set in Window_Loaded, so this unboxing cast matches. The first
            // item is preselected, so SelectedItem is not null.
            this.iMinutes = (int)cbi.Tag;
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo ();
			psi.CreateNoWindow = true;
			psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			psi.FileName = "shutdown.exe";
			// The /g switch makes shutdown.exe restart the computer and then restart applications
			// registered for it.
			psi.Arguments = "/g";
			System.Diagnostics.Process.Start(psi);
            // This must be set before Close, because the Closing handler reads it to register the
            // startup task.
            this.bDoRestart = true;
            this.Close();
            Application.Current.Shutdown();
        }

        private void btnPospone_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            ComboBoxItem cbi = (ComboBoxItem)this.cbxPostPone.SelectedItem;
            this.iMinutes = (int)cbi.Tag;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The constructor has already read this value, so clearing it here does not change the
            // message shown.
            Application.Current.Properties["ScheduledTask"] = null;
            this.timTuneup = new System.Timers.Timer();
            // 60000 ms gives one tick per minute, and AutoReset repeats it until the timer is
            // stopped.
            this.timTuneup.Interval = 60000;
            this.timTuneup.AutoReset = true;
            this.timTuneup.Elapsed += new ElapsedEventHandler(timTuneup_Elapsed);
            this.timTuneup.Start();

            #region Handle Postpone Dropdown
            this.cbxPostPone.Items.Clear();
            ComboBoxItem cbi1 = new ComboBoxItem();
            cbi1.Content = SFSettings.getResourceTranslation("MESS_RESTART_Post1");
            // Tags are minutes: 20, 60, 240 and 1440 (a full day). This item is selected by
            // default.
            cbi1.Tag = 20;
            cbi1.IsSelected = true;
            cbi1.SetResourceReference(ComboBoxItem.StyleProperty, "NoirMouseComboBoxItem");
            this.cbxPostPone.Items.Add(cbi1);

            ComboBoxItem cbi2 = new ComboBoxItem();
            cbi2.Content = SFSettings.getResourceTranslation("MESS_RESTART_Post2");
            cbi2.Tag = 60;
            cbi2.SetResourceReference(ComboBoxItem.StyleProperty, "NoirMouseComboBoxItem");
            this.cbxPostPone.Items.Add(cbi2);

            ComboBoxItem cbi3 = new ComboBoxItem();
            cbi3.Content = SFSettings.getResourceTranslation("MESS_RESTART_Post3");
            cbi3.Tag = 240;
            cbi3.SetResourceReference(ComboBoxItem.StyleProperty, "NoirMouseComboBoxItem");
            this.cbxPostPone.Items.Add(cbi3);

            ComboBoxItem cbi4 = new ComboBoxItem();
            cbi4.Content = SFSettings.getResourceTranslation("MESS_RESTART_Post4");
            cbi4.Tag = 1440;
            cbi4.SetResourceReference(ComboBoxItem.StyleProperty, "NoirMouseComboBoxItem");
            this.cbxPostPone.Items.Add(cbi4);
            #endregion
        }

        private void timTuneup_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This runs on a pool thread, hence the Interlocked decrement and the dispatcher call.
            // From 11 upward, the tick only lowers the count and leaves the hidden window alone.
            Interlocked.Decrement(ref this.iMinutes);
            if (this.iMinutes < 11)
            {
                updateCountDown cd = new updateCountDown(updateCounter);
                // Invoke blocks this timer thread until updateCounter has finished on the UI
                // thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, cd);
            }
        }

        private void updateCounter()
        {
            
            if (this.iMinutes > 0)
            {
                // Shows the window again after a postpone hid it.
                if (this.Visibility != System.Windows.Visibility.Visible)
                    this.Visibility = System.Windows.Visibility.Visible;

                string msg = "";
                // A count of exactly 1 uses the MESS_RESTART1 text; any other count above zero
                // uses MESS_RESTART2. Both texts go through the same <DNT> substitution as in the
                // constructor.
                if (this.iMinutes == 1)
                    msg = SFSettings.getResourceTranslationXML("MESS_RESTART1");
                else
                    msg = SFSettings.getResourceTranslationXML("MESS_RESTART2");

                int i1 = msg.IndexOf("<DNT>");
                int i2 = msg.IndexOf("</DNT>") + 6;
                string del = msg.Substring(i1, i2 - i1);
                msg = msg.Replace(del, this.iMinutes.ToString());
                this.txtTitle.Text = msg;
            }
            else
            {
                // At zero the machine restarts. The window closes, and its Closing handler stops the
                // timer.
                this.Hide();
                this.bDoRestart = true;
                System.Diagnostics.Process.Start("shutdown.exe", "/g");
                this.Close();
            }
        }
    }
    
}
