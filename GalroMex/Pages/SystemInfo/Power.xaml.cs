/*
 * Shows the power source and the battery charge, refreshing both every five seconds from a timer
 * that starts on load and is stopped and disposed on unload. The timer fires on a worker thread,
 * so each tick hands the update to the page's dispatcher before any control is touched. The page
 * also fills the health and resources panels for the power category. A click on the battery area
 * navigates the main frame to the battery check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary.Issues;
using System.Windows.Threading;
using System.Timers;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for Power.xaml
    /// </summary>
    public partial class Power : DockPanel
    {
        private csSettings SFSettings = new csSettings();
        private Timer timBatt;
        public Power()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Health Panel
            spHealth.Children.Clear();
            spHealth.Children.Add(new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.Power));
            //Resources Panel
            spResources.Children.Clear();
            spResources.Children.Add(new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.Power));



            // The status is set once right away so that values appear before the timer's first
            // tick.
            setPowerStatus();
            //Timer timBatt starts
            timBatt = new Timer();
            timBatt.AutoReset = true;
            timBatt.Interval = 5000;
            timBatt.Elapsed += new ElapsedEventHandler(timBatt_Elapsed);
            timBatt.Start();
        }

        //Timer timBatt
        private void timBatt_Elapsed(object sender, ElapsedEventArgs e)
        {
            setPower d = new setPower(setPowerStatus);
           // Invoke blocks the timer thread until setPowerStatus has run on the UI thread, where
           // the controls must be changed.
           this.Dispatcher.Invoke(DispatcherPriority.Normal, d);
        }

        //method to set power source and battery status
        private void setPowerStatus()
        {
            // No battery for Desktop( so far, hw production).
            if (SFSettings.isDesktopProduct())
            {
                // On a desktop product the battery area is collapsed and the method returns before
                // the power source text is set, and this repeats on every tick.
                brdBattery.Visibility = Visibility.Collapsed;
                return;
            }
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline)
                txtPower.Text = SFSettings.getResourceTranslation("TS_BatterySrc");
            else
                txtPower.Text = SFSettings.getResourceTranslation("TS_ACSrc");
            if (System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus != System.Windows.Forms.BatteryChargeStatus.NoSystemBattery)
            {
                // BatteryLifePercent is a fraction from 0 to 1; for example, about 0.73 is scaled
                // and rounded to 73 and then shown with the translated suffix.
                double fPct = System.Convert.ToDouble(System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent);
                fPct = Math.Round(fPct * 100.0, 0);
                txtBattery.Text = fPct.ToString() + SFSettings.getResourceTranslation("TS_BatteryAvail");
            }
            else
                txtBattery.Text = SFSettings.getResourceTranslation("COMMON_NA");
        }

        private void DockPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timBatt != null)
                {
                    timBatt.Stop();
                    timBatt.Dispose();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Parameterless delegate type that wraps setPowerStatus for Dispatcher.Invoke.
        /// </summary>
        private delegate void setPower();

        /// <summary>
        /// The battery part opens the battery check in the main frame.
        /// </summary>
        private void brdBattery_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((BelneVel)Application.Current.MainWindow).cfMainFrame.Navigate(new DiagnosticBattery());
        }
    }
}
