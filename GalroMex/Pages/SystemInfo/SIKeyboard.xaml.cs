/*
 * Shows keyboard details from the shared XML document, bound once in the constructor. On every
 * load it also shows the non-empty names from MouseItems, one per line, and fills the keyboard
 * health and resources panels.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalroMex.Controls;
using GalroMex.DialogWindows;
using HP.ActiveSupportLibrary.Issues;
using System.Xml;
using GalroMex.Classes.SystemInfo;

namespace GalroMex.Pages.SystemInfo
{
    /// <summary>
    /// Interaction logic for SIKeyboard.xaml
    /// </summary>
    public partial class SIKeyboard : DockPanel
    {
        public SIKeyboard()
        {
            InitializeComponent();
            loadDictionary();
        }

        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Mouse names are read again on each Loaded event, unlike the keyboard data.
            loadMouseInfo();
            //Health Panel
            spHealth.Children.Clear();
            spHealth.Children.Add(new ucCategoryHealth(HP.ActiveSupportLibrary.Issues.SupportCategories.Keyboard));
            //Resources Panel
            spResources.Children.Clear();
            spResources.Children.Add(new ucCategoryResource(HP.ActiveSupportLibrary.Issues.SupportCategories.Keyboard));
        }
        /// <summary>
        /// Assigns data to the XML data providers
        /// </summary>
        public void loadDictionary()
        {
            try
            {
                XmlDocument xDoc = (XmlDocument)Application.Current.Properties["SystemInfoSI"];
                XmlDataProvider xmlProviderSKB = this.FindResource("Win32_Keyboard") as XmlDataProvider;
                // A failure in the lookup or the cast is caught and ignored, leaving the keyboard
                // data unbound.
                xmlProviderSKB.Document = xDoc;
            }
            catch
            {
                
            }
        }
        private void loadMouseInfo()
        {
            try
            {
                
                String sDevMice = "";
                bool bAtLeastOne = false;

                    foreach (MouseItem mouse in new MouseItems().MouseList)
                    {
                        // Entries with an empty name are skipped; a null name passes this test,
                        // adds no text, yet still sets bAtLeastOne.
                        if (mouse.DisplayName != "")
                        {
                            // The separator goes before every name after the first, so the names
                            // "A", "" and "B" give "A\nB" with no trailing newline.
                            if (bAtLeastOne)
                            {
                                sDevMice += "\n";
                            }
                            sDevMice += mouse.DisplayName;
                            bAtLeastOne = true;
                        }
                    }
                    // With no usable names, the label and the text block keep the visibility and
                    // text they had before.
                    if (bAtLeastOne)
                    {
                        lblMice.Visibility = Visibility.Visible;
                        txtMice.Visibility = Visibility.Visible;
                        txtMice.Text = sDevMice;
                    }
            }
            catch
            {
            }
        }
    }
}
