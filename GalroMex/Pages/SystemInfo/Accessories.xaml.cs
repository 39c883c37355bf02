using System.Windows.Controls;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Controls;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Tab page of the Accessories category: its detected issues and its help resources.
    /// </summary>
    public partial class Accessories : DockPanel
    {
        /// <summary>
        /// True when the category has health actions or resources; the tab is hidden otherwise.
        /// </summary>
        internal bool hasSubItems = false;

        public Accessories()
        {
            InitializeComponent();

            // Built in the constructor so hasSubItems is known as soon as the page is created.
            ucCategoryHealth health = new ucCategoryHealth(SupportCategories.Accessories);
            spHealth.Children.Add(health);
            if (health.bHasActions)
                hasSubItems = true;

            ucCategoryResource resource = new ucCategoryResource(SupportCategories.Accessories);
            spResources.Children.Add(resource);
            if (resource.bHasResources)
                hasSubItems = true;
        }
    }
}
