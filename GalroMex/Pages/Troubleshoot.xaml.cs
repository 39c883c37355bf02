/*
 * Shows a grid of troubleshooting tiles, each opening a TroubleshootCategory page with a fixed set
 * of support categories, and shows a highlight border on each tile whose categories appear in the
 * shared results data set. The instruction text is sized from the main window width divided by the
 * scale factor and follows window resizes while the page is loaded. Refresh runs a
 * BackgroundWorker that reloads system information and stores the parsed XML. It disables
 * navigation until the worker completes and the borders are read again. State shared with the rest
 * of the app goes through the Application.Current.Properties keys "ScaleFactor", "ds",
 * "SystemInfoSI" and "LoadTopLevel", and through the main window's loading label and home button.
 */
using System.IO;

using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using HP.ActiveSupportLibrary;
using HP.ActiveSupportLibrary.Issues;
using GalroMex.Data;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace GalroMex.Pages
{
	public partial class Troubleshoot : Page
	{
		/// <summary>
		/// A new worker is created on each refresh, and the visibility handler cancels the one
		/// started last.
		/// </summary>
		BackgroundWorker bgProcess;
		/// <summary>
		/// The cast throws when the page is built if the main window is not a BelneVel.
		/// </summary>
		BelneVel mainWin = (BelneVel)Application.Current.MainWindow;
		csSettings SFSettings = new csSettings();

		public Troubleshoot()
		{
			InitializeComponent();

			this.IsVisibleChanged += Troubleshoot_IsVisibleChanged;

			// Width is ActualWidth divided by "ScaleFactor", then 90 percent of that: 1200 px at
			// factor 1.5 gives 800, so the text is 720 wide. The unboxing cast needs "ScaleFactor"
			// stored as a double before the page is built.
			double panelWidth = (double)Application.Current.Properties["ScaleFactor"];
			panelWidth = Application.Current.MainWindow.ActualWidth / panelWidth;
			txtInst.Width = panelWidth * 0.9;

			// Unloaded detaches this handler, and Page_Loaded attaches it again when the page
			// returns.
			Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
			this.Unloaded += Troubleshoot_Unloaded;

			// For right-to-left languages the whole page is mirrored, and the back button is
			// rotated 180 degrees within that mirrored layout.
			if (SFSettings.isBidirectionalLanguage())
			{
				this.FlowDirection = FlowDirection.RightToLeft;
				btnBack.LayoutTransform = new RotateTransform(180);
			}
		}

		private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A growing window uses 95 percent instead of 90. Widening to 1600 px at factor 2
			// gives 800 and a width of 760, while shrinking to the same size gives 720.
			double forPanel = 0.9;
			if (e.NewSize.Width > e.PreviousSize.Width)
			{
				forPanel = 0.95;
			}

			double panelWidth = (double)Application.Current.Properties["ScaleFactor"];
			// This uses ActualWidth, as the constructor does, so a maximized window counts.
			panelWidth = Application.Current.MainWindow.ActualWidth / panelWidth;
			txtInst.Width = panelWidth * forPanel;
		}

		void Troubleshoot_Unloaded(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
		}

		void bgProcess_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. The XML file is read from the log path after this call,
			// and if it is absent the stored "SystemInfoSI" document is left as it was.
			ActiveSupportLibrary SFLib = new ActiveSupportLibrary();
			SFLib.loadSystemInformation();

			// The three-second pause runs on the worker thread, so the UI stays responsive
			// meanwhile.
			System.Threading.Thread.Sleep(3000);
			XmlDocument xSysInfoDoc = new XmlDocument();

			if (File.Exists(SFSettings.getLogPath() + "SystemInfoSI.xml") == true)
			{
				xSysInfoDoc.Load(SFSettings.getLogPath() + "SystemInfoSI.xml");
				// Pages that read "SystemInfoSI" afterwards get this newly parsed document.
				Application.Current.Properties["SystemInfoSI"] = xSysInfoDoc;
			}
		}

		/// <summary>
		/// Runs on the UI thread once DoWork ends, whether or not it threw. It re-reads the borders
		/// and re-enables every control that btnRefresh_Click disabled.
		/// </summary>
		void bgProcess_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			mainWin.lblLoadingData.Visibility = Visibility.Hidden;
			setActionsBorder();
			btnRefresh.IsEnabled = true;
			lblRefresh.IsEnabled = true;
			mainWin.btnHome.IsEnabled = true;
			btnBack.IsEnabled = true;
			svTrouble.IsEnabled = true;
		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.GoBack();
		}

		private void btnRefresh_Click(object sender, RoutedEventArgs e)
		{
			mainWin.lblLoadingData.Content = SFSettings.getResourceTranslation("MAINTAIN_Gathering");
			mainWin.lblLoadingData.Visibility = Visibility.Visible;
			// The refresh button stays disabled until completion, so a second worker can't be
			// started from this page while one is running.
			bgProcess = new BackgroundWorker();
			bgProcess.DoWork += new DoWorkEventHandler(bgProcess_DoWork);
			bgProcess.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgProcess_RunWorkerCompleted);
			bgProcess.WorkerSupportsCancellation = true;
			bgProcess.RunWorkerAsync();

			// Disabling after starting is safe because the completion handler is posted to the UI
			// thread and can only run after this click handler returns.
			btnRefresh.IsEnabled = false;
			lblRefresh.IsEnabled = false;
			mainWin.btnHome.IsEnabled = false;
			btnBack.IsEnabled = false;
			svTrouble.IsEnabled = false;
		}
		
		private void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate(new Settings());
		}

		private void btnTrouble_Click(object sender, RoutedEventArgs e)
		{
			// Dispatches on the clicked button's Name, and a name that matches no case does
			// nothing. Several tiles pass more than one category; btnDrives, for example, passes
			// four drive-related categories under AllParts.
			Button clickTrouble = (Button)sender;
			switch (clickTrouble.Name)
			{
				case "btnDrives":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.HardDiskDrive, SupportCategories.HardwareOpticalDrives, SupportCategories.FlashMediaReader, SupportCategories.BackupRecovery }, SupportTopCategories.AllParts));
					break;
				case "btnSpecifications":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.GenSpecifications }, SupportTopCategories.Specifications));
					break;
				case "btnGraphics":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.Graphic }, SupportTopCategories.GraphicSound));
					break;
				case "btnNetwork":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.Networking }, SupportTopCategories.ConnectionNetwork));
					break;
				case "btnAudio":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.Audio }, SupportTopCategories.Audio));
					break;
				case "btnRegistration":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.eNonTechRegWarrantyServices }, SupportTopCategories.Registration));
					break;
				case "btnPerformance":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.Performance, SupportCategories.Software, SupportCategories.SystemErrors }, SupportTopCategories.PerformanceSoftware));
					break;
				case "btnAround":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.Keyboard, SupportCategories.Printing, SupportCategories.Accessories }, SupportTopCategories.AroundHouse));
					break;
				case "btnPower":
					NavigationService.Navigate(new TroubleshootCategory(new SupportCategories[] { SupportCategories.eMechanical, SupportCategories.Power, SupportCategories.Thermal }, SupportTopCategories.PowerMechanical));
					break;
			}
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding leaves exactly one subscription, whether or not the
			// constructor's subscription is still attached, because removing a handler that isn't
			// attached has no effect.
			Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
			Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
			// A non-empty "LoadTopLevel" drops the previous journal entry and hides the back
			// panel, which still takes its space. The flag is then cleared so it applies to one
			// load only. Otherwise the back panel shows only when there is history and is
			// collapsed when there is none.
			if (!string.IsNullOrEmpty((string)Application.Current.Properties["LoadTopLevel"]))
			{
				NavigationService.RemoveBackEntry();
				spBack.Visibility = Visibility.Hidden;
				Application.Current.Properties["LoadTopLevel"] = null;
			}
			else if (NavigationService.CanGoBack)
			{
				spBack.Visibility = Visibility.Visible;
			}
			else
			{
				spBack.Visibility = Visibility.Collapsed;
			}

			btnTrouble.Content = SFSettings.getResourceTranslation("HOME_TS_title");
			setActionsBorder();
		}

		private void setActionsBorder()
		{
			// The results data set is cached in application properties. When it is absent, it is
			// built with loadAcData and stored so later loads reuse it.
			dsActiveCheckRes ds = (dsActiveCheckRes)Application.Current.Properties["ds"];
			if (ds == null)
			{
				ds = new dsActiveCheckRes();
				ds.loadAcData("", false);
				Application.Current.Properties["ds"] = ds;
			}

			// Borders are only ever switched on here, so a refresh never hides a highlight that is
			// already showing. Several categories share one border; for example HardDiskDrive,
			// HardwareOpticalDrives, FlashMediaReader and BackupRecovery all mark the Drives tile.
			foreach (DataRow rowResults in ds.AC_Results)
			{
				// Category values that match no case leave every border unchanged.
				switch ((string)rowResults["Category"])
				{
					case "Accessories":
						brdAround.Visibility = Visibility.Visible;
						break;
					case "Audio":
						brdAudio.Visibility = Visibility.Visible;
						break;
					case "BackupRecovery":
						brdDrives.Visibility = Visibility.Visible;
						break;
					case "Networking":
						brdNetwork.Visibility = Visibility.Visible;
						break;
					case "FlashMediaReader":
						brdDrives.Visibility = Visibility.Visible;
						break;
					case "Graphic":
						brdGraphics.Visibility = Visibility.Visible;
						break;
					case "HardDiskDrive":
						brdDrives.Visibility = Visibility.Visible;
						break;
					case "Keyboard":
						brdAround.Visibility = Visibility.Visible;
						break;
					case "eMechanical":
						brdPower.Visibility = Visibility.Visible;
						break;
					case "eNonTechRegWarrantyServices":
						brdRegistration.Visibility = Visibility.Visible;
						break;
					case "HardwareOpticalDrives":
						brdDrives.Visibility = Visibility.Visible;
						break;
					case "Performance":
						brdPerformance.Visibility = Visibility.Visible;
						break;
					case "Power":
						brdPower.Visibility = Visibility.Visible;
						break;
					case "Printing":
						brdAround.Visibility = Visibility.Visible;
						break;
					case "Software":
						brdPerformance.Visibility = Visibility.Visible;
						break;
					case "GenSpecifications":
						brdSpecs.Visibility = Visibility.Visible;
						break;
					case "SystemErrors":
						brdPerformance.Visibility = Visibility.Visible;
						break;
					case "Thermal":
						brdPower.Visibility = Visibility.Visible;
						break;
				}
			}
		}

		/// <summary>
		/// Any visibility change, whether showing or hiding, requests cancellation of the last
		/// refresh worker, and any exception from that request is ignored.
		/// </summary>
		private void Troubleshoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (bgProcess != null)
					bgProcess.CancelAsync();
			}
			catch { }
		}
	}
}
