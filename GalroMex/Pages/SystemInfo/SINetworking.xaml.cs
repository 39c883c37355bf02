/*
 * Shows the networking part of the system information view. On each load it rebuilds the health
 * and resource controls for the networking category. It then lists which of three known browsers
 * are installed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using HP.ActiveSupportLibrary.Issues;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SINetworking.xaml
    /// </summary>
    public partial class SINetworking : DockPanel
    {
        public SINetworking()
        {
            InitializeComponent();
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps a single control of each kind when the panel loads more than
            // once.
            spHealth.Children.Clear();
            spHealth.Children.Add(new Controls.ucCategoryHealth(SupportCategories.Networking));
            spResources.Children.Clear();
            spResources.Children.Add(new Controls.ucCategoryResource(SupportCategories.Networking));

            setInstalledBrowsers();
        }

        private void setInstalledBrowsers()
        {
            string iebrowsers = "";
            string programEnv = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string program32Env = Environment.GetEnvironmentVariable("programfiles(x86)");
            // viewFirst records whether a name is already in the text, so a newline goes before
            // each later name; if the first and third are found, the text has two lines and no
            // trailing newline.
            bool viewFirst = false;

            // A browser counts as installed when its executable is in either the native or the x86
            // program files folder.
            if (System.IO.File.Exists(programEnv + "\\Internet Explorer\\iexplore.exe") ||
                System.IO.File.Exists(program32Env + "\\Internet Explorer\\iexplore.exe"))
            {
                iebrowsers = "Internet Explorer";
                viewFirst = true;
            }

            if (System.IO.File.Exists(programEnv + "\\Mozilla Firefox\\firefox.exe") ||
                System.IO.File.Exists(program32Env + "\\Mozilla Firefox\\firefox.exe"))
            {
                if (viewFirst)
                {
                    iebrowsers = iebrowsers + "\n";
                }

                iebrowsers = iebrowsers + "Mozilla Firefox";
                viewFirst = true;
            }

            if (System.IO.File.Exists(programEnv + "\\Opera\\opera.exe") ||
                System.IO.File.Exists(program32Env + "\\Opera\\opera.exe"))
            {
                if (viewFirst)
                {
                    iebrowsers = iebrowsers + "\n";
                }

                iebrowsers = iebrowsers + "Opera";
            }

            // When no browser is found, the text is set empty.
            txtBrowsers.Text = iebrowsers;
        }
    }
}
