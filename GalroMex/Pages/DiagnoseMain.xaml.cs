using System.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace GalroMex.Pages
{
    public partial class DiagnoseMain : Page
    {
        /// <summary>
        /// The owner type is Page, not DiagnoseMain, so the name "IsFirstLoad" is registered on
        /// Page itself. Registering the same name on Page again from another class would throw at
        /// type initialisation.
        /// </summary>
        public static readonly DependencyProperty IsFirstLoadProperty =
            DependencyProperty.Register("IsFirstLoad", typeof(bool), typeof(Page), new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether [is first load].
        /// </summary>
        /// <value><c>true</c> if [is first load]; otherwise, <c>false</c>.</value>
        public bool IsFirstLoad
        {
            get { return (bool)GetValue(IsFirstLoadProperty); }
            set { SetValue(IsFirstLoadProperty, value); }
        }

        double _MainScrollerHeight;

        /// <summary>
        /// Gets or sets the height of the main scroller.
        /// </summary>
        /// <value>The height of the main scroller.</value>
        private double MainScrollerHeight
        {
            get { return _MainScrollerHeight; }
            set { _MainScrollerHeight = value; }
        }

        csSettings SFSettings = new csSettings();
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnoseMain"/> class.
        /// </summary>
        public DiagnoseMain()
        {
            // This replaces the instance created by the field initializer. Each page therefore
            // reads the language setting from a fresh csSettings.
            SFSettings = new csSettings();
            InitializeComponent();
            // to subscribe when the page is unloaded
            this.Unloaded += new RoutedEventHandler(DiagnoseMain_Unloaded);
            // For a right-to-left language the page is mirrored. The back button is turned 180
            // degrees so its arrow still points toward the reading start.
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }

        // overloaded
        public DiagnoseMain(bool isFirst)
        {
            SFSettings = new csSettings();
            // IsFirstLoad is always set to true here, whatever value isFirst has. It is set before
            // InitializeComponent, so it is already in place when Page_Loaded reads it.
            IsFirstLoad = true;
            InitializeComponent();
            // to subscribe when the page is unloaded
            this.Unloaded += new RoutedEventHandler(DiagnoseMain_Unloaded);
            if (SFSettings.isBidirectionalLanguage())
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                btnBack.LayoutTransform = new RotateTransform(180);
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the brdAssistance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void brdAssistance_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double click raises MouseDown a second time with ClickCount 2. Checking ClickCount
            // lets only the first press navigate, so the target page is not created and pushed
            // twice.
            if (e.ClickCount < 2)
            {
                NavigationService.Navigate(new GalroMex.Pages.Assist.Sessions());
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the brdLearn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void brdLearn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press navigates; the second press of a double click is ignored.
            if (e.ClickCount < 2)
            {
                NavigationService.Navigate(new GalroMex.Pages.Learn.LearnMain());
            }
        }

        /// <summary>
        ///Handles the MouseDowm event of the brdMaintain control
        /// </summary>
        /// <param name="sender"> The source of the event</param>
        /// <param name="e"> The(System.Windows.Input.MousButtonEventArgs) instance containing the event data</param>
        private void brdMaintain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press navigates; the second press of a double click is ignored.
            if (e.ClickCount < 2)
            {
                NavigationService.Navigate(new MaintainActions());
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the brdTroubleshoot control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void brdTroubleshoot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press navigates; the second press of a double click is ignored.
            if (e.ClickCount < 2)
            {
                NavigationService.Navigate(new Troubleshoot());
            }
        }

        /// <summary>
        /// Handles the Click event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // to check if there is any object reference to go back in navigation history
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
       

        /// <summary>
        /// Handles the Click event of the btnHome control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // This creates a new start page with the default constructor, so IsFirstLoad stays
            // false and the journal is not trimmed.
            NavigationService.Navigate(new DiagnoseMain());
        }

        /// <summary>
        /// Handles the Click event of the btnLearn control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLearn_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new GalroMex.Pages.Learn.LearnMain());
        }

        /// <summary>
        /// Handles the Click event of the btnMaitain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMaitain_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new MaintainActions());
        }

        /// <summary>
        /// Handles the Click event of the btnSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new GalroMex.Pages.Settings());
        }

        /// <summary>
        /// Handles the Click event of the btnTroubleshoot control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnTroubleshoot_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Troubleshoot());
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new GalroMex.Pages.Assist.Inform());
        }

        /// <summary>
        /// Handles the Unloaded event of the DiagnoseMain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void DiagnoseMain_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded can fire while the main window is not an BelneVel. Any exception here is
            // swallowed so that leaving the page never throws.
            try
            {
                // While this page is shown the home button stays hidden. It is restored first so
                // that it reappears even if stopping the animations fails.
                BelneVel HPMain = (BelneVel)Application.Current.MainWindow;
                HPMain.btnHome.Visibility = Visibility.Visible;

                // to signal off the animation part of the DiagnoseMain Page
                brdTroubleshoot.BeginAnimation(UIElement.OpacityProperty, null, HandoffBehavior.SnapshotAndReplace);
                brdMaintain.BeginAnimation(UIElement.OpacityProperty, null, HandoffBehavior.SnapshotAndReplace);
                brdLearn.BeginAnimation(UIElement.OpacityProperty, null, HandoffBehavior.SnapshotAndReplace);
                brdAssistance.BeginAnimation(UIElement.OpacityProperty, null, HandoffBehavior.SnapshotAndReplace);
            }
            catch
            {
            }
        }

        /// <summary>
        /// When page is first loaded: Clear the history (initial) so that back() cannot access previous
        /// Every round the page is reloaded, the code checks whether it can go back or not
        /// and it reflects on the back
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // IsFirstLoad is true only when the page is built through the bool constructor.
            // Removing the back entry then drops the page that navigated here, so Back cannot
            // return to it. This must run before the CanGoBack check below, which has to see the
            // trimmed journal.
            if (IsFirstLoad)
            {
                this.NavigationService.RemoveBackEntry();
            }

            // determine whether to show back button or not
            if (!this.NavigationService.CanGoBack)
            {
                spBack.Visibility = Visibility.Hidden;
            }
            else
            {
                spBack.Visibility = Visibility.Visible;
            }

            // The page assumes the main window is an BelneVel. Any other window type throws here,
            // and nothing in this handler catches it.
            BelneVel HPMain = (BelneVel)Application.Current.MainWindow;
            HPMain.btnHome.Visibility = Visibility.Hidden;
            // The help text is capped at 80% of the main window's width at load time, e.g. 800 px
            // gives a cap of 640 px. It does not follow later resizes.
            txtHowToUse.MaxWidth = Application.Current.MainWindow.ActualWidth * 0.8;

            //To fix the layout to LTR, so that in HEBREW the story board apears in order
            grdMaintanHomeAnim.FlowDirection = FlowDirection.LeftToRight;
            grdAnimAssist.FlowDirection = FlowDirection.LeftToRight;
            grdLearnAnim.FlowDirection = FlowDirection.LeftToRight;
            grdTSHome.FlowDirection = FlowDirection.LeftToRight;
        }
    }
}
