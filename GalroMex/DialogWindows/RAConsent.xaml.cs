/*
 * Shows a consent dialog. Its body text is read from a UTF-8 file whose path is passed in, its
 * border is scaled by an application-wide factor, and it can be dragged by a thumb. Yes and No
 * store the opt-in choice through the settings object, then close with DialogResult true or false.
 * The close button returns false and stores nothing. A failed read or empty text is reported
 * through a modal exception window.
 */
#region

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

#endregion

namespace GalroMex.DialogWindows
{
    /// <summary>
    /// Interaction logic for RAConsent.xaml
    /// </summary>
    public partial class RAConsent : Window
    {
        /// <summary>
        /// One settings instance serves both the language lookup and the saving of the opt-in
        /// choice.
        /// </summary>
        private readonly csSettings SFSettings = new csSettings();

        public RAConsent(string discLocation)
        {
            // The "ScaleFactor" application property must hold a boxed double, or this unboxing
            // cast throws; a value of 1.5 makes the border half again as large in both directions.
            var scaleFactor = (double) Application.Current.Properties["ScaleFactor"];
            var scaleTransform = new ScaleTransform(scaleFactor, scaleFactor, 0.5, 0.5);

            InitializeComponent();
            // The handler is attached after InitializeComponent because the thumb only exists once
            // the XAML has been loaded.
            windowControlBarThumb.DragDelta += windowControlBarThumb_DragDelta;
            brdMain.LayoutTransform = scaleTransform;
            
            var discfText = loadDisclaimerText(discLocation);
            // A failed read and an empty file both reach this branch; the exception window then
            // shows a blank exception, and the constructor carries on and assigns the empty text.
            if (discfText == "")
            {
                exit(new Exception());
            }
            txtLine1.Text = discfText;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void windowControlBarThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Under right-to-left flow the horizontal axis is mirrored, so a drag change of +10
            // must move the window 10 pixels left on screen.
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                Left -= e.HorizontalChange;
            }
            else
            {
                Left += e.HorizontalChange;
            }

            Top += e.VerticalChange;
        }

        private void closeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // False tells the ShowDialog caller the dialog was dismissed without a choice, leaving
            // any stored opt-in as it was.
            DialogResult = false;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
           
            // The choice is saved first because setting DialogResult on a modal window closes it.
            SFSettings.setGetAssistOptin(true);
            
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
         
            SFSettings.setGetAssistOptin(false);
            
            DialogResult = false;
            Close();
        }

        private string loadDisclaimerText(string discfName)
        {
            var discText = "";
            var language = SFSettings.getAslLanguage();

            try
            {
                // StreamReader still detects a byte order mark here, so a UTF-16 file with a BOM
                // is read correctly.
                using (var reader = new StreamReader(discfName, Encoding.UTF8))
                {
                    discText = reader.ReadToEnd();
                }

                return discText;
            }
            catch (Exception exception)
            {
                // Any failure, such as a missing file or denied access, shows the exception window
                // and falls through to return the empty string.
                exit(exception);
            }

            return discText;
        }

        private void exit(Exception ex)
        {
            // ShowDialog blocks until the user dismisses the exception window.
            var exceptionWindow = new ExceptionWindow(ex);
            exceptionWindow.ShowDialog();
        }

        /// <summary>
        /// Maps a country and language to a lower-case locale tag, matching case-insensitively
        /// through ToUpper, so null arguments throw. Only US, CH, BE and CA look at the language:
        /// ("ch","it") gives "it-ch", ("ch","en") falls to "de-ch", and an unlisted country such as
        /// "JP" gives "en-us".
        /// </summary>
        private string loadDiscFilename(string country, string language)
        {
            country = country.ToUpper();
            language = language.ToUpper();

            switch (country)
            {
                case "US":
                    switch (language)
                    {
                        case "ES":
                            return "es-es";
                        case "EN":
                        default:
                            return "en-us";
                    }
                case "FR":
                    return "fr-fr";
                case "IT":
                    return "it-it";
                case "IE":
                    return "en-ie";
                case "CH":
                    switch (language)
                    {
                        case "FR":
                            return "fr-ch";
                        case "IT":
                            return "it-ch";
                        case "DE":
                        default:
                            return "de-ch";
                    }
                case "DK":
                    return "da-dk";
                case "AT":
                    return "de-at";
                case "ES":
                    return "es-es";
                case "BE":
                    switch (language)
                    {
                        case "NL":
                            return "nl-be";
                        case "FR":
                        default:
                            return "fr-be";
                    }
                case "PT":
                    return "pt-pt";
                case "NO":
                    return "no-no";
                case "DE":
                    return "de-de";
                case "GB":
                    return "en-gb";
                case "NL":
                    return "nl-nl";
                case "SE":
                    return "sv-se";
                case "MX":
                    return "es-mx";
                case "CA":
                    switch (language)
                    {
                        case "FR":
                            return "fr-ca";
                        case "EN":
                        default:
                            return "en-ca";
                    }
                default:
                    return "en-us";
            }
        }
    }
}
