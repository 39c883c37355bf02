/*
 * Builds the mechanical-category page by replacing the contents of the health and resource panels
 * with controls built for the mechanical category.
 */
using System.Windows;
using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Controls;
using Microsoft.Win32;

namespace GalroMex.Pages.SystemInfo
{
    public partial class Mechanical : DockPanel
    {
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Becomes true if the health control has actions or the resource control has resources,
        /// and stays false when neither does.
        /// </summary>
        internal bool hasSubItems = false;

        public Mechanical()
        {
            InitializeComponent();

            spHealth.Children.Clear();
            ucCategoryHealth health = new ucCategoryHealth(SupportCategories.eMechanical);
            spHealth.Children.Add(health);

            if (health.bHasActions)
                hasSubItems = true;

            spResources.Children.Clear();
            ucCategoryResource resource = new ucCategoryResource(SupportCategories.eMechanical);
            spResources.Children.Add(resource);

            if (resource.bHasResources)
                hasSubItems = true;
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
