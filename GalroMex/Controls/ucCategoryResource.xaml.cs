/*
 * A user control that lists the troubleshooting resources configured for one support category and
 * launches the chosen one. The constructor stores the category and builds the list at once; each
 * configured resource whose category list contains it becomes an icon button and a title, laid out
 * two to a row. A button's click handler looks the resource up again by name and, depending on its
 * command, opens a web address, starts a help updater dialog, shows a progress dialog for custom
 * resources or launches an executable. It records the outcome on a session object shared through
 * the application properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Management;

namespace GalroMex.Controls
{
    /// <summary>
    /// Interaction logic for ucCategoryResource.xaml
    /// </summary>
    public partial class ucCategoryResource : UserControl
    {
        /// <summary>
        /// Settings helper that supplies the language, the layout direction, the application path
        /// and the executable launcher.
        /// </summary>
        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Category whose resources this control shows; it is compared by its string form against
        /// each resource's category names.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.SupportCategories scat;
        string stackPanelLast;
        /// <summary>
        /// Session that receives the launch details; it is re-read from or created on every click
        /// and then stored back in the application properties.
        /// </summary>
        HP.ActiveSupportLibrary.Issues.HPSFSession SFSession;
        public ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories sc)
        {
            scat = sc;
            // The category must be set and the XAML built, so that spResources exists, before
            // addResources runs.
            this.InitializeComponent();
            addResources();
        }
        private void addResources()
        {
            // Stays false unless at least one resource matches, which decides whether the control
            // is shown or collapsed at the end.
            bHasResources = false;
            try
            {
                // The config helper is read from the application properties; any exception here or
                // in the loop lands in the empty catch below, so rows built so far are kept and
                // the rest are skipped.
                GARRIRAConfigReader.ConfigHelper ch = (GARRIRAConfigReader.ConfigHelper)Application.Current.Properties["ConfigHelper"];
                string asllang = SFSettings.getAslLanguage();
                Configurator.Troubleshoot cRes = ch.getTroubleshootProperties();
                for (int i = 0; i < cRes.Resources.Length; ++i)
                {
                    Configurator.Troubleshoot.Resource r = cRes.Resources[i];
                    for (int j = 0; j < r.Categories.Count; ++j)
                    {
                        // There is no break after a match, so a resource that lists the same
                        // category twice gets two buttons.
                        if (r.Categories[j] == scat.ToString())
                        {
                            bHasResources = true;
                            string name = r.Name;
                            string title = r.Title;
                            title = ch.getLocalization(title, asllang);
                            string description = r.Description;
                            description = ch.getLocalization(description, asllang);
                            string restype = r.Type;
                            string PPath = r.Path;
                            string command = r.Command;
                            string duration = r.Duration;
                            string customUI = r.CustomUI;
                            string reboot = r.Reboot;

                            string iconType = r.IconType;
                            //Build the resource UIElements
                            Image OpenIcon = new Image();
                            // "Tip" resources get a 26-pixel book icon; every other icon type,
                            // null included, gets a 21-pixel arrow icon.
                            if (iconType == "Tip")
                            {
                                BitmapImage logo = new BitmapImage(new Uri("/Resources/Shared/book.png", UriKind.Relative));
                                OpenIcon.Width = 26;
                                OpenIcon.Source = logo;

                            }
                            else
                            { 
                                BitmapImage logo = new BitmapImage(new Uri("/Resources/Shared/Next.png", UriKind.Relative));
                                OpenIcon.Width = 21;
                                OpenIcon.Source = logo;
                            }

                            // The click handler reads index 0 as the resource name and index 1 as
                            // the command string it launches.
                            string[] cNameCmd = new string[] { name, command };
                            Button b = new Button();
                            if (SFSettings.isBidirectionalLanguage())
                            {
                                // In right-to-left languages the button is rotated half a turn so
                                // the arrow icon points the other way.
                                b.LayoutTransform = new RotateTransform(180);
                            }
                            b.SetResourceReference(System.Windows.Controls.Button.StyleProperty, "NoirMouseButton");
                            b.Content = OpenIcon;
                            b.Tag = cNameCmd;
                            b.ToolTip = description;
                            b.Click += new RoutedEventHandler(btnResource_Click);

                            TextBlock tb = new TextBlock();
                            tb.SetResourceReference(TextBlock.StyleProperty, "bodyTextSmall");
                            tb.Text = title;
                            // Long titles are cut to the 275-pixel width with an ellipsis, and the
                            // tooltip shows the full text.
                            tb.TextTrimming = TextTrimming.WordEllipsis;
                            tb.ToolTip = title;
                            tb.Width = 275;

                            StackPanel panel = new StackPanel();
                            panel.Orientation = Orientation.Horizontal;
                            panel.Children.Add(b);
                            panel.Children.Add(tb);
                            // Resources fill rows of two. For example, the first match starts a
                            // new row on the left, the second finds a row with one child and joins
                            // it on the right, and the third finds two children and starts a new
                            // row.
                            if (spResources.Children.Count > 0)
                            {
                                // Every row added to spResources by this method is a StackPanel,
                                // which this cast relies on.
                                StackPanel lastpanel = (StackPanel)spResources.Children[spResources.Children.Count - 1];
                                int count = lastpanel.Children.Count;
                                if (count == 1)
                                {
                                    panel.HorizontalAlignment = HorizontalAlignment.Right;
                                    lastpanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                                    lastpanel.Children.Add(panel);
                                }
                                else
                                {
                                    StackPanel newpanel = new StackPanel();
                                    panel.HorizontalAlignment = HorizontalAlignment.Left;
                                    newpanel.Orientation = Orientation.Horizontal;
                                    newpanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                                    newpanel.Children.Add(panel);
                                    spResources.Children.Add(newpanel);
                                }
                            }
                            else
                            {
                                StackPanel newpanel = new StackPanel();
                                newpanel.Orientation = Orientation.Horizontal;
                                newpanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                                panel.HorizontalAlignment = HorizontalAlignment.Left;
                                newpanel.Children.Add(panel);
                                spResources.Children.Add(newpanel);
                            }
                        } //if scat equals the resource category
                    } //for j categories
                } //for i
            }
            catch
            {
            }
            // Collapsed when nothing matched, so an empty category takes up no space;
            // bHasResources lets other code check the same result.
            if(bHasResources)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        } // end of addResources
        /// <summary>
        /// Returns the launched-from-category value only when the page in the main window's frame
        /// has the type name TroubleshootCategory; any other page counts as the category view.
        /// </summary>
        private HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceLaunchEnum getLaunchPoint()
        {
            BelneVel mainWin = (BelneVel)(Application.Current.MainWindow);
            System.Windows.Controls.Page pageCont = (System.Windows.Controls.Page)(mainWin.cfMainFrame.Content);
            if (pageCont.GetType().Name == "TroubleshootCategory")
            {
                return HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceLaunchEnum.LaunchedFromTroubleshootCategory;
            }
            return HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceLaunchEnum.LaunchedFromTroubleshootCategoryView;
        }
        private void btnResource_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string[] tag = (string[])b.Tag;
            try
            {
                // A session stored by earlier code is reused, so details from several launches
                // build up on one object; a new one is created only when none is stored.
                if (Application.Current.Properties["HPSF_Session"] != null)
                {
                    SFSession = (HP.ActiveSupportLibrary.Issues.HPSFSession)Application.Current.Properties["HPSF_Session"];
                }
                else
                {
                    SFSession = new HP.ActiveSupportLibrary.Issues.HPSFSession(HP.ActiveSupportLibrary.Issues.HPSFSession.LaunchPoint.StartMainPageFromSystemDependency);
                }
                //First resource field is the name
                SFSession.ResourceName = tag[0];
                SFSession.ResourceLaunch = getLaunchPoint();
                // The launch start time is recorded before the launch itself.
                SFSession.ResourceDurationTime = System.DateTime.Now;
                GARRIRAConfigReader.ConfigHelper ch = (GARRIRAConfigReader.ConfigHelper)Application.Current.Properties["ConfigHelper"];
                Configurator.Troubleshoot cRes = ch.getTroubleshootProperties();
                // The resource is fetched again by its name to get its type, custom-UI flag, path,
                // duration and reboot settings.
                Configurator.Troubleshoot.Resource r = cRes.getResource(tag[0]);
                //Set the Type String
                SFSession.ResourceTypeString = r.Type;
                SFSession.ResourceIsCustomUI = r.CustomUI;
                // The command string, not the resource's Path, decides the branch: it is checked
                // case-insensitively for http or www, then for mshelp:, and everything else is
                // treated as an executable.
                string path = tag[1];
                if (path.ToLower().StartsWith("http") || path.ToLower().StartsWith("www"))
                {
                    try
                    {
                        if (path.ToLower().StartsWith("www"))
                        {
                            path = "http://" + path;
                        }
                        Process.Start(path);
                        SFSession.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.UnknownCompletion;
                        SFSession.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = SFSession;
                    }
                    catch
                    {
                        throw;
                    }
                }
                else if (path.ToLower().StartsWith("mshelp:"))
                {
                    try
                    {
                        // Creating the help updater dialog with the mshelp path is all this branch
                        // does before recording an unknown completion.
                        GalroMex.DialogWindows.HelpUpdaterProgress hup = new GalroMex.DialogWindows.HelpUpdaterProgress(path);
                        SFSession.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.UnknownCompletion;
                        SFSession.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = SFSession;
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    // By default the executable comes from the Resources folder under the
                    // application path; a non-empty Path replaces that folder.
                    string fullpath = SFSettings.getMainAppPath() + "Resources\\" + ch.getExecutableName(r.Command);
                    if (!string.IsNullOrEmpty(r.Path))
                    {
                        fullpath = ch.getExecutablePath(r.Path) + ch.getExecutableName(r.Command);
                    }
                    // Custom resources whose CustomUI flag is "0" run inside the ResourceProgress
                    // dialog; this branch sets no ResourceResult and does not store the session
                    // back.
                    if (r.Type == "Custom" && r.CustomUI == "0")
                    {
                        GalroMex.DialogWindows.ResourceProgress.CustomRes cr = new GalroMex.DialogWindows.ResourceProgress.CustomRes();
                        cr.Title = ch.getLocalization(r.Title, SFSettings.getAslLanguage());
                        cr.Description = ch.getLocalization(r.Description, SFSettings.getAslLanguage());
                        if (!string.IsNullOrEmpty(r.Duration))
                        {
                            // A non-numeric Duration makes Convert.ToInt32 throw, which reaches
                            // the outer catch and records LaunchFailed; an empty Duration gives 0.
                            cr.MaxDuration = Convert.ToInt32(r.Duration);
                        }
                        else
                        {
                            cr.MaxDuration = 0;
                        }
                        cr.Command = ch.getExecutableArguments(r.Command);
                        cr.Name = r.Name;
                        cr.Path = fullpath;
                        cr.Reboot = r.Reboot;
                        cr.ReqConfirm = r.Confirmation;
                        GalroMex.DialogWindows.ResourceProgress rp = new GalroMex.DialogWindows.ResourceProgress(cr);
                        rp.ShowDialog();
                    }
                    else
                    {
                        // The launcher's return value becomes the session's result before the
                        // resource info is added and the session is stored.
                        SFSession.ResourceResult = SFSettings.launchResource(fullpath, ch.getExecutableArguments(r.Command));
                        SFSession.addResourceInfo();
                        Application.Current.Properties["HPSF_Session"] = SFSession;
                    }
                }
            }
            // Didn't work
            catch (Exception eX)
            {
                // Any failure is shown to the user with its message, then recorded as LaunchFailed
                // and stored like a normal result.
                MessageBox.Show(eX.Message);
                SFSession.ResourceResult = HP.ActiveSupportLibrary.Issues.HPSFSession.ResourceResultEnum.LaunchFailed;
                SFSession.addResourceInfo();
                Application.Current.Properties["HPSF_Session"] = SFSession;
            }
        } //end of btnResource

        /// <summary>
        /// Set by addResources; true once at least one button has been added.
        /// </summary>
        internal bool bHasResources;
    }
}
