/*
 * A modal confirmation window: Next returns true, while Cancel and the header close button return
 * false. A thumb on the title bar drags the window, and right-to-left languages mirror the layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SaveConfirm.xaml
    /// </summary>
    public partial class SaveConfirm : Window
    {
        csSettings SFSettings = new csSettings();
        public SaveConfirm()
        {
            InitializeComponent();
            //Sets window directionality
            if (SFSettings.isBidirectionalLanguage())
            {
                // Mirroring the whole window here is why the drag handler below reverses the
                // horizontal movement.
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            //Setup the window move events
            windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(windowControlBarThumb_DragDelta);
        }
        /// <summary>
        /// Closing from the header answers no, as Cancel does: Settings reads ShowDialog().Value.
        /// </summary>
        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
           this.DialogResult =true;
           this.Close();
        }
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // In a right-to-left window the thumb reports horizontal change mirrored, so it is
            // subtracted to keep the window following the pointer.
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                this.Left -= e.HorizontalChange;
            }
            else
            {
                this.Left += e.HorizontalChange;
            }
            this.Top += e.VerticalChange;
        }
    }
}
