/*
 * A taskbar popup holds a lazily created list of NotifyObject items; clicking a hyperlink tagged
 * with one brings the main window forward and closes the popup, while both buttons call
 * ForceHidden.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace GalroMex.Controls.TaskbarNotify
{
	/// <summary>
	/// Interaction logic for HPSFTaskbarNotifier.xaml
	/// </summary>
	public partial class HPSFTaskbarNotifier : TaskbarNotifier
	{

		/// <summary>
		/// Backing field for NotifyContent; stays null until the getter first runs.
		/// </summary>
		ObservableCollection<NotifyObject> notifyContent;
		public HPSFTaskbarNotifier()
		{
			InitializeComponent();
		}

		public ObservableCollection<NotifyObject> NotifyContent
		{
			get
			{
                // Creates an empty collection through the setter on first read, so callers never
                // receive null and later reads return that same instance.
                if (notifyContent == null)
                {
                    NotifyContent = new ObservableCollection<NotifyObject>();
                }
                return notifyContent;
			}
			set
			{
				notifyContent = value;
			}
		}

		/// <summary>
		/// Does nothing when the sender is not a Hyperlink or its Tag is not a NotifyObject.
		/// </summary>
		private void Item_Click(object sender, EventArgs e)
		{
            var hyperlink = sender as System.Windows.Documents.Hyperlink;
            if (hyperlink == null)
            {
                return;
            }
            var notify = hyperlink.Tag as NotifyObject;

            if (notify != null)
            {
                // Get a reference to our main window.
                BelneVel belneVel = (BelneVel)(Application.Current.MainWindow);

                //set focus onto main application
                belneVel.Focus();
                // Focus and Activate run before this popup is hidden and closed.
                belneVel.Activate();

                //hide window
                this.Visibility = Visibility.Hidden;

                //close window
                Close();
            }
        }

		/// <summary>
		/// Unlike Item_Click, this and HideButton_Click call ForceHidden instead of Close.
		/// </summary>
		private void closeWindowButton_Click(object sender, EventArgs e)
		{
			ForceHidden();
		}

		private void HideButton_Click(object sender, EventArgs e)
		{
			ForceHidden();
		}
	}
}
