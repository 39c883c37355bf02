/*
 * Shows an exception's message, source, stack trace and inner-exception message in a dialog that
 * can be dragged by a thumb, copied or closed. The constructor stores the exception and the load
 * handler fills the text boxes from it. Copying reads back those text boxes, not the exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for ExceptionWindow.xaml
    /// </summary>
    public partial class ExceptionWindow : Window
    {
        /// <summary>
        /// Kept from construction until the window loads; a null exception throws in the load
        /// handler.
        /// </summary>
        Exception _Exception;

        /// <summary>
        /// creates a simple exception handler used for testing
        /// </summary>
        /// <param name="ex">passed from caller</param>
        public ExceptionWindow(Exception ex)
        {
            _Exception = ex;
            this.InitializeComponent();
            // Wired here so dragging the title-bar thumb moves the window; the handler below turns
            // the drag into position changes.
            this.windowControlBarThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.windowControlBarThumb_DragDelta);
            lblAppName.Content = "Test Mode Unhandled Exception";
        }

        /// <summary>
        /// default windows loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtExceptionMessage.Text = _Exception.Message;
            txtExceptionSource.Text = _Exception.Source;
            txtExceptionTrace.Text = _Exception.StackTrace;
            if (_Exception.InnerException != null)
            {
                txtInnerMessage.Text = _Exception.InnerException.Message;
            }
            else
            {
                // Hidden rather than Collapsed, so the empty box still takes its layout space.
                txtInnerMessage.Visibility = Visibility.Hidden;
            }
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Window dragging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowControlBarThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // In right-to-left layout the horizontal change is mirrored, so it is subtracted: a
            // drag reporting +10 moves Left by -10.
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

        private void btnInform_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // The first three fields are separated by blank lines, but the trace and inner message
            // by one line break only, since Append then AppendLine("") adds just a newline.
            System.Text.StringBuilder bc = new System.Text.StringBuilder();
            bc.AppendLine(txtExceptionMessage.Text);
            bc.AppendLine("");
            bc.AppendLine(txtExceptionSource.Text);
            bc.AppendLine("");
            bc.Append(txtExceptionTrace.Text);
            bc.AppendLine("");
            bc.Append(txtInnerMessage.Text);
            Clipboard.SetText(bc.ToString(), TextDataFormat.Text);
        }

    }
}
