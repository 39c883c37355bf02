/*
 * Window that shows a solution topic inside a SolutionControl hosted as the child of wfhSolution.
 * It takes the application name as its title, mirrors itself for right-to-left languages, and is
 * dragged by its control bar thumb.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using GalroMex.Controls;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for SolutionViewer.xaml
    /// </summary>
    public partial class SolutionViewer : Window
    {
        private csSettings SFSettings = new csSettings();

        /// <summary>
        /// Shows the local solution topic in a SolutionControl; the topic page sets txtTitle
        /// through SolutionControl.setDocTitle.
        /// </summary>
        public SolutionViewer(string sTopicID)
        {
            InitializeComponent();
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            this.Title = (string)Application.Current.Properties["HPSF_AppName"];
            // A new SolutionControl is created for each viewer, so every window loads its own
            // topic independently.
            wfhSolution.Child = new SolutionControl(sTopicID);

            this.windowControlBarThumb.DragDelta += new DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Under RightToLeft the thumb's horizontal change comes in mirrored and is subtracted;
            // vertical movement is applied unchanged.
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
