using System.Windows;
using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Controls;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Tab page of the BackupRecovery category: its detected issues and its help resources.
    /// </summary>
    public partial class BackupRecovery : DockPanel
    {
        public BackupRecovery()
        {
            InitializeComponent();
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the page re-enters the visual tree, so the panels are
            // cleared first.
            spHealth.Children.Clear();
            spHealth.Children.Add(new ucCategoryHealth(SupportCategories.BackupRecovery));
            spResources.Children.Clear();
            spResources.Children.Add(new ucCategoryResource(SupportCategories.BackupRecovery));
        }
    }
}
