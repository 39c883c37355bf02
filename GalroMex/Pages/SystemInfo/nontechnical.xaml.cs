/*
 * Shows the non-technical registration and warranty page: the product name, category health and
 * resources, and a list of warranty services. The constructor may ask for warranty consent before
 * the page appears, and the Loaded handler then fills the panels. When the opt-in is set, the
 * warranty lookup runs on a BackgroundWorker, and loadWarranty draws the result once it completes.
 * The main window's warranty button is disabled for the whole lookup and enabled again at the end.
 * Without the opt-in, the warranty section and the start date are hidden.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using HP.ActiveSupportLibrary.Issues;
using Configurator;
using HP.ActiveSupportLibrary;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using GARRIRAConfigReader;
using Microsoft.Win32;

namespace GalroMex.Pages.SystemInfo
{
    public partial class NonTechnical : DockPanel
    {
        csSettings SFSettings = new csSettings();
        BackgroundWorker bgWork;
        ContactHelper ch = new ContactHelper();
        ArrayList arrW;
        bool bShowWar = false;

        public NonTechnical()
        {
            InitializeComponent();

            bool bshow = true;
            // This local hides the ContactHelper field of the same name. If no ConfigHelper is
            // stored in the application properties, the prompt stays allowed; otherwise only a
            // Button value of exactly "1" allows it.
            ConfigHelper ch = (ConfigHelper) Application.Current.Properties["ConfigHelper"];
            if (ch != null)
            {
                Configurator.Warranty warrantyConfig = ch.getWarrantyProperties();
                if (warrantyConfig.Button != "1")
                    bshow = false;
            }

            // The consent dialogs appear only while the warranty opt-in is unset and the
            // configuration allows the prompt.
            if (SFSettings.isWarrantyOptinSet() == false)
            {

                if (bshow)
                {
                    WarrantyConsent wc = new WarrantyConsent(false);
                    wc.ShowDialog();

                    // The consent dialog decides whether a product-info dialog follows it, and a
                    // false result from whichever dialog comes last ends the constructor early.
                    if (wc.bDisplayProdInfo == false)
                    {
                        if ((bool)!wc.DialogResult)
                        {
                            bshow = false;
                            return;
                        }
                    }
                    else
                    {
                        WarrantyProdInfo wpi = new WarrantyProdInfo(true);
                        wpi.ShowDialog();
                        if ((bool) !wpi.DialogResult)
                        {
                            bshow = false;
                            return;
                        }
                    }


                }
            }
 
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps repeated Loaded events from stacking duplicate controls.
            spHealth.Children.Clear();
            ucCategoryHealth health = new ucCategoryHealth(SupportCategories.eNonTechRegWarrantyServices);
            spHealth.Children.Add(health);

            spResources.Children.Clear();
            ucCategoryResource resource = new ucCategoryResource(SupportCategories.eNonTechRegWarrantyServices);
            spResources.Children.Add(resource);

            
            if (SFSettings.isWarrantyOptinSet() == true)
            {
                BelneVel hpa = (BelneVel)Application.Current.MainWindow;
                // The button stays disabled from here until loadWarranty runs after the worker
                // finishes.
                hpa.btnWarranty.IsEnabled = false;

                bgWork = new BackgroundWorker();
                bgWork.DoWork += new DoWorkEventHandler(bgWork_DoWork);
                bgWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWork_RunWorkerCompleted);
                bgWork.RunWorkerAsync();
            }
            else
            {
                spWarrantyMain.Visibility = System.Windows.Visibility.Collapsed;
                lblStartDate.Visibility = System.Windows.Visibility.Collapsed;
                txtStartDate.Visibility = System.Windows.Visibility.Collapsed;
            }

            HP.ActiveSupportLibrary.ActiveSupportLibrary asl = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
            // Product name and serial number come only from existing system information, and when
            // a scan is needed txtProduct is left unchanged.
            if (!asl.isSystemInfoScanNeeded())
            {
                HPSystemInformation systemInfo = asl.getSystemInformation();
                txtProduct.Text = systemInfo.ProductName + " (" + systemInfo.SerialNumber + ")";
                systemInfo = null;
            }
        }

        private void bgWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // In WPF, RunWorkerCompleted is raised on the UI thread, so loadWarranty can work with
            // controls directly.
            loadWarranty();
        }

        private void bgWork_DoWork(object sender, DoWorkEventArgs e)
        {

            // Any exception is swallowed, and arrW keeps its earlier value, which is null after a
            // failed first lookup.
            try
            {
                arrW = ch.getWarrantyBoxServices();
            }
            catch
            {
            }

        }

        private void loadWarranty()
        {
            // The panel is emptied first so that a second completion replaces the rows instead of
            // appending to them.
            spWarranty.Children.Clear();

            Configurator.WarrantyProperties wProp;
            System.Windows.Controls.StackPanel sp;
            System.Windows.Controls.TextBlock tb1, tb2;

            // A failed lookup leaves arrW null: no rows are added, but the start date is still
            // shown and the warranty button re-enabled.
            for (int i = 0; arrW != null && i < arrW.Count; i++)
            {
                wProp = (Configurator.WarrantyProperties)arrW[i];

                sp = new System.Windows.Controls.StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                tb1 = new System.Windows.Controls.TextBlock();
                tb1.SetResourceReference(System.Windows.Controls.TextBlock.StyleProperty, "bodyText");
                tb1.Text = wProp.TitleWar;
                // The fixed widths of 250 and 200 keep the title and expiration columns lined up
                // across rows.
                tb1.Width = 250;
                sp.Children.Add(tb1);

                tb2 = new System.Windows.Controls.TextBlock();
                tb2.SetResourceReference(System.Windows.Controls.TextBlock.StyleProperty, "bodyText");
                tb2.Text = wProp.Expiration;
                tb2.Width = 200;
                sp.Children.Add(tb2);

                spWarranty.Children.Add(sp);
            }

            txtStartDate.Text = SFSettings.getWarrantyStartDate();

            BelneVel hpa = (BelneVel)Application.Current.MainWindow;
            hpa.btnWarranty.IsEnabled = true;
        }
    }
}
