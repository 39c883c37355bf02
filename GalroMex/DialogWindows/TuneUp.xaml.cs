/*
 * Shows a small modal dialog that lets the user choose between starting a tune-up and opening
 * settings. The choice goes back to MaintainTuneup through its static ResultAction: 1 for tune-up
 * and 2 for settings, and in both cases DialogResult is true. The back and close buttons leave
 * DialogResult unset, so ShowDialog returns false and ResultAction is not touched.
 */
using System.Windows;
using System.Windows.Controls;

using GalroMex.Data;
using GalroMex.Pages;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for TuneUp.xaml
    /// </summary>
    public partial class TuneUp : Window
    {
        //Used to return the status of the DIalog Window 
        internal static int ResultAction = 0;

        csSettings SFSettings = new csSettings();

        public TuneUp()
        {
            this.InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);
        }

        /// <summary>
        /// Moves the window by the drag delta; in a right-to-left layout the horizontal delta
        /// arrives mirrored, so its sign is reversed.
        /// </summary>
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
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
            Close();
        }

        private void btnTuneUp_Click(object sender, RoutedEventArgs e)
        {
            // The caller's static field is set before DialogResult, so the value is already in
            // place when ShowDialog returns.
            Pages.MaintainTuneup.ResultAction = 1;
            this.DialogResult = true;
            Close();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Same handshake as the tune-up button, but with 2 to mean settings.
            Pages.MaintainTuneup.ResultAction = 2;
            this.DialogResult = true;
            Close();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
