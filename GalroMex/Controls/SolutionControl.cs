/*
 * Displays one solution topic in an embedded browser and acts as the script bridge for that page.
 * The constructor builds the browser, then loadControl reads the topic XML for the current
 * language. It runs that XML through an XSLT stylesheet embedded in the assembly and streams the
 * resulting HTML into the browser, registering the control itself as ObjectForScripting. The
 * public methods are the calls the page's script can make: start linked programs or help topics,
 * look up translated text and image paths, set the viewer title, and read the font size and cursor
 * position. Errors in loading and launching are shown in a message box rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using HelpPane;
using HP.ActiveSupportLibrary;

namespace GalroMex.Controls
{
    /// <summary>
    /// COM visibility lets the browser's script reach the public methods once this instance is set
    /// as ObjectForScripting.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class SolutionControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser webBrowser;

        /// <summary>
        /// Supplies the application folder, the language and the translated strings used by the
        /// methods below.
        /// </summary>
        private csSettings SFSettings = new csSettings();
        private string _sTopicID;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegDisableReflectionKey(IntPtr hBase);


        /// <summary>
        /// Shows the solution topic with the given id.
        /// </summary>
        public SolutionControl(string sTopicID)
        {
            // InitializeComponent must run first because loadControl uses the webBrowser it
            // creates.
            InitializeComponent();
            this.Dock = DockStyle.Fill;

            _sTopicID = sTopicID;

            loadControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(506, 442);
            this.webBrowser.TabIndex = 1;
            // 
            // SolutionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.webBrowser);
            this.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SolutionControl";
            this.Size = new System.Drawing.Size(506, 442);
            this.ResumeLayout(false);
        }


        private void loadControl()
        {
            try
            {
                string sLanguage = SFSettings.getAslLanguage();
                XmlDocument xmlFile = new XmlDocument();
                // With no resolver, external references in the topic file are not fetched while it
                // is parsed.
                xmlFile.XmlResolver = null;
                // The topic is expected at the application path plus Solutions\<language>\<topic
                // id>.xml.
                xmlFile.Load(SFSettings.getMainAppPath() + @"Solutions\" + sLanguage + @"\" + _sTopicID + ".xml");

                // The root element must carry an xmlns attribute; without one this line throws,
                // and only the error message is shown instead of the topic.
                xmlFile.DocumentElement.Attributes["xmlns"].Value = "";

                MemoryStream msXslt = new MemoryStream();
                // The document is re-read from its OuterXml text, so the transform works on the
                // edited markup.
                StringReader srReader = new StringReader(xmlFile.OuterXml);
                XmlReader xmlReader = XmlReader.Create(srReader);

                XslCompiledTransform xctTranslate = new XslCompiledTransform();
                // The stylesheet is read from the assembly's embedded resources under this exact
                // name.
                Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("GalroMex.Resources.SolutionViewer.xslt");
                XmlReader xmlRead = new XmlTextReader(stream);

                xctTranslate.Load(xmlRead);
                xctTranslate.Transform(xmlReader, null, msXslt);
                xmlReader.Close();
                xmlRead.Close();
                // Rewinding is needed because writing the transform output leaves the position at
                // the end, and the browser reads the stream from its current position.
                msXslt.Position = 0;

                webBrowser.ObjectForScripting = this;
                webBrowser.DocumentStream = msXslt;

                webBrowser.Dock = DockStyle.Fill;
                this.Controls.Add(webBrowser);
                webBrowser.Show();
            }
            catch (Exception Ex) { MessageBox.Show(Ex.Message); }
        }

        public void launchExeFile(string sFile)
        {
            try
            {
                if (!string.IsNullOrEmpty(sFile))
                {
                    if (sFile.ToLower().StartsWith("mshelp://"))
                    {
                        HxHelpPaneClass ahelpPane = new HxHelpPaneClass();
                        ahelpPane.DisplayTask(sFile);
                        return;
                    }

                    string[] arrParameters = sFile.Split(' ');
                    if (arrParameters != null)
                    {
                        string sInstallPath = SFSettings.getMainAppPath() + @"Solutions\";
                        // Only a program inside the Solutions folder is started; any other link opens
                        // only as an http(s) address.
                        bool bInFolder = System.IO.File.Exists(sInstallPath + arrParameters[0]) && Path.GetFullPath(sInstallPath + arrParameters[0]).StartsWith(Path.GetFullPath(sInstallPath), StringComparison.OrdinalIgnoreCase);

                        // bInFolder also rejects a path such as "..\x.exe" whose full path leaves
                        // the Solutions folder. For example, "tool.exe /q /r" builds sCommand " /q
                        // /r", each argument prefixed by a space.
                        string sCommand = "";
                        if (arrParameters.Length > 1)
                        {
                            if (!bInFolder) { return; }
                            for (int i = 1; i < arrParameters.Length; i++)
                            {
                                sCommand = sCommand + " " + arrParameters[i];
                            }
                            Process.Start("\"" + sInstallPath + arrParameters[0] + "\"", sCommand);
                        }
                        else
                        {
                            if (arrParameters[0].ToLower().StartsWith("http://") || arrParameters[0].ToLower().StartsWith("https://"))
                            {
                                Process.Start("\"" + arrParameters[0] + "\"");
                            }
                            else if (bInFolder)
                            {
                                Process.Start("\"" + sInstallPath + arrParameters[0] + "\"");
                            }
                        }
                    }
                }
            }
            catch (Exception Ex) { MessageBox.Show(Ex.Message); }
        }

        public string getResourceTrans(string sID)
        {
            // Two ids are handled here; every other id is looked up directly in the translated
            // resources.
            switch (sID)
            {
                case "COMMON_Copyright":
                    // The year comes from the clock at each call, not from a stored string.
                    return ("&#169;" + DateTime.Now.Year.ToString() + " Velvito-Calmelix Development Company, L.P.");
                case "Maintain_TopicNA":
                    // The restart text is chosen only when the updater process is running and a
                    // Windows Update reboot is pending; otherwise the indexing text is returned.
                    if(isUpdaterRunning() && isRebootRequired())
                        return(SFSettings.getResourceTranslation("Maintain_TopicNARestart"));
                    else
                        return (SFSettings.getResourceTranslation("Maintain_TopicNAIndexing"));
                default:
                    return SFSettings.getResourceTranslation(sID);
            }
        }

        public string getImagePath(string sImage)
        {
            sImage = sImage.ToLower().Replace("mshelp://oem/?id=", "");

            if (System.IO.File.Exists(SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".png"))
                return (SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".png");
            else if (System.IO.File.Exists(SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".gif"))
                return (SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".gif");
            else if (System.IO.File.Exists(SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".jpg"))
                return (SFSettings.getMainAppPath() + @"Solutions\" + sImage + ".jpg");

            // When no image file exists, the stripped id itself is returned rather than a path.
            return sImage;
        }

        public void setDocTitle(string sTitle)
        {
            // Only the first WPF window named winSolutionViewer is updated; if there is no such
            // window, nothing changes.
            foreach (System.Windows.Window win in System.Windows.Application.Current.Windows)
            {
                if (win.Name == "winSolutionViewer")
                {
                    GalroMex.DialogWindows.SolutionViewer child = (GalroMex.DialogWindows.SolutionViewer)win;
                    child.txtTitle.Text = sTitle;
                    break;
                }
            }
        }

        public bool isOemTopicLink(string sID)
        {
            // The match ignores case and can occur anywhere in sID.
            if (sID.ToLower().Contains("mshelp://oem"))
                return true;

            return false;
        }


        public string getBodyFontSize()
        {
            // Application properties must hold a double under "ScaleFactor", or this cast throws.
            // The base size of 15 is scaled, rounded to even by Math.Round and clamped to 8..18.
            // Scale 1.1 gives 16.5, which rounds to 16, and 1.25 gives 18.75, which rounds to 19
            // and is clamped to 18.
            double dScale = (double)System.Windows.Application.Current.Properties["ScaleFactor"];
            double dFontSize = Math.Round((15 * dScale), 0);

            if (dFontSize < 8)
                dFontSize = 8;

            if (dFontSize > 18)
                dFontSize = 18;

            return dFontSize.ToString();
        }

        public int getCursorX()
        {
            // Cursor.Position is in screen coordinates; PointToClient makes it relative to this
            // control's client area.
            return this.PointToClient(System.Windows.Forms.Cursor.Position).X;
        }

        public int getCursorY()
        {
            return this.PointToClient(System.Windows.Forms.Cursor.Position).Y;
        }

        public bool isTopicUnAvailable(string sID)
        {
            // Topics with an oem link are reported unavailable only while the updater process
            // runs, and the link test ignores case.
            if (isUpdaterRunning() && sID.ToLower().Contains("mshelp://oem"))
                return true;

            return false;
        }

        private bool isUpdaterRunning()
        {
            // Processes are looked up by name, and the returned handles are disposed because only
            // their count matters.
            Process[] oProcess = Process.GetProcessesByName("HPHelpUpdater");
            if (oProcess != null)
            {
                if (oProcess.Length > 0)
                {
                    foreach (Process p in oProcess) { p.Dispose(); }
                    oProcess = null;
                    return true;
                }
            }
            oProcess = null;
            return false;
        }

        private bool isRebootRequired()
        {
            HP.ActiveSupportLibrary.ActiveSupportLibrary AslLibrary = new HP.ActiveSupportLibrary.ActiveSupportLibrary();
            // Asks the support library whether Windows Update is waiting for a restart.
            return AslLibrary.isWindowsUpdateRebootPending();
        }
    }
}
