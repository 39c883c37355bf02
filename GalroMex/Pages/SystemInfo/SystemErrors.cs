/*
 * Builds the system errors panel once, in the constructor, adding health and resource controls for
 * that category and recording whether either offers content.
 */
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GalroMex.Pages.SystemInfo;

public partial class SystemErrors : DockPanel
{
    /// <summary>
    /// Set true when the health control has actions or the resource control has resources.
    /// </summary>
    internal bool hasSubItems;

    public SystemErrors()
    {
        InitializeComponent();
        hasSubItems = false;
        ucCategoryHealth health = new ucCategoryHealth(SupportCategories.SystemErrors);
        spHealth.Children.Add(health);
        if (health.bHasActions)
        {
            hasSubItems = true;
        }
        spResources.Children.Clear();
        ucCategoryResource resource = new ucCategoryResource(SupportCategories.SystemErrors);
        spResources.Children.Add(resource);
        if (resource.bHasResources)
        {
            hasSubItems = true;
        }
    }

    /// <summary>
    /// Nothing runs on load, since all content is built in the constructor.
    /// </summary>
    private void DockPanel_Loaded(object sender, RoutedEventArgs e)
    {
    }
}
