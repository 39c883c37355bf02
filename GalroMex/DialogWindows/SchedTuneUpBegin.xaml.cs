/*
 * Shows a countdown popup before a scheduled tune-up. The popup starts at 10 minutes in the
 * bottom-right corner of the work area. A one-minute System.Timers timer decrements `iMinutes` off
 * the UI thread and marshals `updateCounter` onto the dispatcher once the count is below 11. At
 * zero, `updateCounter` launches HPSF.exe with "/L Tuneup" and closes the window. Postpone hides
 * the window and replaces the count with the chosen delay. Start, Settings, Cancel and Close stop
 * the timer and close; these rely on `Window_Loaded` having created it.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;



namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SchedTuneUpBegin.xaml
    /// </summary>
    public partial class SchedTuneUpBegin : Window
    {
        private System.Timers.Timer timTuneup;
        /// <summary>
        /// Minutes left before the scan; the timer thread and the UI thread both write it.
        /// </summary>
        private int iMinutes;
        private delegate void updateCountDown();
        private csSettings SFSettings = new csSettings();
        public SchedTuneUpBegin()
        {
            // Set before InitializeComponent so the first title text below can show it.
            this.iMinutes = 10;
            InitializeComponent();

            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                
                btnStart.LayoutTransform = new RotateTransform(180);
            }


            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];


            string strTitle = SFSettings.getResourceTranslationXML("MESS_TUNE_Beg2");
            // The translated text carries a `<DNT>…</DNT>` span; the whole span, tags included, is
            // replaced by the minute count. The +6 is the length of "</DNT>": "in <DNT>x</DNT>
            // min" becomes "in 10 min". Text without these tags makes Substring throw.
            int start = strTitle.IndexOf("<DNT>");
            int end = strTitle.IndexOf("</DNT>")+6;
            string dntToReplace = strTitle.Substring(start, end - start);
            strTitle = strTitle.Replace(dntToReplace, this.iMinutes.ToString());
            

            txtTitle.Text = strTitle;

            // Places the window 5 px inside the bottom-right corner: a 1920x1040 work area and a
            // 400x200 window give Left 1515 and Top 835.
            this.Left = SystemParameters.WorkArea.Width - this.Width - 5;
            this.Top = SystemParameters.WorkArea.Height - this.Height - 5;
            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        #region window control methods
        /// <summary>
        /// This event handler manages the DragDelta event of the WindowControlBarThumb within the ControlTemplate for this Window.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">DragEventArgs that contains the event data.</param>
        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (this.FlowDirection == FlowDirection.RightToLeft)
                this.Left -= e.HorizontalChange;
            else
                this.Left += e.HorizontalChange;

            this.Top += e.VerticalChange;
        }
        /// <summary>
        /// This event handler manages the Click event of the WindowControlButtonClose within the ControlTemplate for this Window.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">RoutedEventArgs that contains the event data.</param>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // The timer only exists after `Window_Loaded`, so this needs the window to have
            // loaded.
            timTuneup.Stop();
            this.Close();
        }
        #endregion

        #region user methods
        private void btnPospone_Click(object sender, RoutedEventArgs e)
        {
            // Hide, not Close, keeps the window and its running timer alive through the
            // postponement.
            this.Hide();

            ComboBoxItem cbi = (ComboBoxItem)cbxPostPone.SelectedItem;

            // The Tag holds a boxed int set in `Window_Loaded`, so the unboxing cast works. The
            // choice replaces the remaining count rather than adding to it. Choosing 60 leaves the
            // window hidden for 50 ticks, and it reappears when the count reaches 10.
            this.iMinutes = (int)cbi.Tag;
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the main application on its tune-up settings; a failed launch is ignored
                // and the window closes anyway.
                System.Diagnostics.Process.Start(SFSettings.getMainAppPath() + "HPSF.exe", "/L Settings Tuneup");
            }
            catch { }
            timTuneup.Stop();
            this.Close();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Launches the scan at once instead of waiting for the countdown.
            this.startTuneUP();
            timTuneup.Stop();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            timTuneup.Stop();
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timTuneup = new System.Timers.Timer();
            // 60000 ms gives one tick per minute, and AutoReset repeats it until stopped.
            timTuneup.Interval = 60000;
            timTuneup.AutoReset = true;
            
            // Without a SynchronizingObject, Elapsed runs on a thread-pool thread, which is why
            // the handler goes through the Dispatcher to touch the UI.
            timTuneup.Elapsed += new System.Timers.ElapsedEventHandler(this.timTuneup_Elapsed);
            timTuneup.Start();


            // Any items from the XAML are replaced with translated labels whose Tags are minutes:
            // 20, 60, 240 and 1440 (24 hours).
            cbxPostPone.Items.Clear();


            ComboBoxItem cbi1 = new ComboBoxItem();
            cbi1.Content = SFSettings.getResourceTranslation("MESS_TUNE_Post1");
            cbi1.Tag = 20;
            // The first choice is preselected so Postpone always finds a selected item.
            cbi1.IsSelected = true;
            // The style is looked up by resource key at run time, so it must exist in the
            // application's resources.
            cbi1.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");

            this.cbxPostPone.Items.Add(cbi1);

            ComboBoxItem cbi2 = new ComboBoxItem();
            cbi2.Content = SFSettings.getResourceTranslation("MESS_TUNE_Post2");
            cbi2.Tag = 60;
            cbi2.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");

            this.cbxPostPone.Items.Add(cbi2);

            ComboBoxItem cbi3 = new ComboBoxItem();
            cbi3.Content = SFSettings.getResourceTranslation("MESS_TUNE_Post3");
            cbi3.Tag = 240;
            cbi3.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");

            this.cbxPostPone.Items.Add(cbi3);

            ComboBoxItem cbi4 = new ComboBoxItem();
            cbi4.Content = SFSettings.getResourceTranslation("MESS_TUNE_Post4");
            cbi4.Tag = 1440;
            cbi4.SetResourceReference(FrameworkElement.StyleProperty, "NoirMouseComboBoxItem");

            this.cbxPostPone.Items.Add(cbi4);
        }
        #endregion

        #region timer methods
        private void timTuneup_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            // Interlocked, because this runs on a timer thread while Postpone can set the count on
            // the UI thread.
            System.Threading.Interlocked.Decrement(ref iMinutes);

            // While a postponement keeps the count above 10, ticks only count down silently.
            if (iMinutes < 11)
            {
                updateCountDown UPD = new updateCountDown(updateCounter);
                // Invoke is synchronous: the timer thread waits until the UI update finishes.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, UPD);
            }
        }
        private void updateCounter()
        {

            // At zero the timer stops, the scan starts and the window closes; otherwise the window
            // is shown again and the text refreshed.
            if (this.iMinutes > 0)
            {
                if (this.Visibility != Visibility.Visible)
                {
                    this.Visibility = Visibility.Visible;
                }


                string strTitle = "";
                // One minute uses its own singular text; the same DNT substitution applies to both
                // texts.
                if (iMinutes == 1)
                {
                    strTitle = SFSettings.getResourceTranslationXML("MESS_TUNE_Beg1");
                }
                else
                {
                    strTitle = SFSettings.getResourceTranslationXML("MESS_TUNE_Beg2");
                }
                int start = strTitle.IndexOf("<DNT>");
                int end = strTitle.IndexOf("</DNT>")+6;
                string dntToReplace = strTitle.Substring(start, end - start);
                strTitle = strTitle.Replace(dntToReplace, this.iMinutes.ToString());

                txtTitle.Text = strTitle;
            }
            else
            {
                // Stopped before the launch so no further tick arrives while the window closes.
                timTuneup.Stop();
                this.startTuneUP();
                this.Close();
            }
        }
        #endregion

        #region start tuneup
        /// <summary>
        /// Any failure to start HPSF.exe is swallowed, so the countdown still ends normally.
        /// </summary>
        private void startTuneUP()
        {
            try
            {
                System.Diagnostics.Process.Start(SFSettings.getMainAppPath() + "HPSF.exe", "/L Tuneup");
            }
            catch { }
        }
        #endregion

    }
}
