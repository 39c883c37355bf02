/*
 * Window that shows the symptom and description text of one update result, with the application
 * name as its label and title. It mirrors itself for right-to-left languages and is moved by
 * dragging its control bar thumb.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for UpdateDetails.xaml
    /// </summary>
    public partial class UpdateDetails : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Shows the symptom and the description of a software update result.
        /// </summary>
        public UpdateDetails(string sSymptom, string sDescription)
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            lblAppName.Content = (string)Application.Current.Properties["HPSF_AppName"];
            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            // Both strings are shown as given, with no check for null or empty values.
            txtTitle.Text = sSymptom;
            txtDescription.Text = sDescription;

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Because the window is mirrored, the thumb reports horizontal drag with its sign
            // reversed, so subtracting it keeps the window under the pointer.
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
            Close();
        }
    }
}
