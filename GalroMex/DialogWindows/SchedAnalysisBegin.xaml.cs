/*
 * Small notice window that shows the application name, opens at the bottom-right corner of the
 * work area, mirrors itself for right-to-left languages, and can be dragged by its control bar
 * thumb and closed by its button.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SchedAnalysisBegin.xaml
    /// </summary>
    public partial class SchedAnalysisBegin : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Notice, at the bottom-right of the screen, that the scheduled analysis has started while
        /// the main window stays hidden.
        /// </summary>
        public SchedAnalysisBegin()
        {
            InitializeComponent();
            // For right-to-left languages the whole window, including its layout and the drag
            // thumb, is mirrored.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];

            // This keeps a 5-pixel margin from the right and bottom edges of the primary work
            // area. It relies on Width and Height being set explicitly in XAML, because with
            // automatic sizing they are NaN and so would be the position.
            this.Left = SystemParameters.WorkArea.Width - this.Width - 5;
            this.Top = SystemParameters.WorkArea.Height - this.Height - 5;
            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // In a mirrored window the thumb reports horizontal movement with its sign reversed,
            // so it is subtracted to keep the window following the pointer.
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

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
