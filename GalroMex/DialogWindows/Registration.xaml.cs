/*
 * Code-behind for a borderless registration dialog. The constructor mirrors the layout for
 * bidirectional languages and lets a title-bar thumb drag the window; the close button shuts it.
 */
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Automation;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for Registration.xaml
    /// </summary>
    public partial class Registration : Window
    {
        private csSettings SFSettings = new csSettings();

        public Registration()
        {
            InitializeComponent();

            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            // In right-to-left layout the thumb reports horizontal movement mirrored, so it is
            // subtracted: dragging 30 px right gives a change of -30, and Left still grows by 30.
            if (this.FlowDirection == FlowDirection.RightToLeft)
                this.Left -= e.HorizontalChange;
            else
                this.Left += e.HorizontalChange;

            this.Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



    }
}
