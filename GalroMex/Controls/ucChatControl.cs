using System;
using System.Windows.Forms;
using Configurator;
using GalroMex.Classes;
using GARRIRAConfigReader;

namespace GalroMex.Controls
{
    /// <summary>
    /// Chat panel of a remote assistance session: a browser on the agent's page of the case.
    /// </summary>
    public class ucChatControl : UserControl
    {
        /// <summary>
        /// Browser showing the session page.
        /// </summary>
        public WebBrowser wb;

        /// <summary>
        /// True while the browser is still on its way to the session page.
        /// </summary>
        public bool isNavigating { get; private set; }

        /// <summary>
        /// Builds the panel and opens the session of kind ro for the case of ri.
        /// </summary>
        public ucChatControl(RegistrationInfo ri, chatWrapper.RemoteAssistOption ro)
        {
            wb = new WebBrowser();
            wb.Dock = DockStyle.Fill;
            Controls.Add(wb);
            openSession(ri, ro);
        }

        /// <summary>
        /// Points the browser at the agent's page of the case: the page address (Command) of the chosen
        /// contact service of kind ro, or else of the first one of that kind and queue in the configuration.
        /// Without an address nothing opens, and the caller's timeout reports the problem.
        /// </summary>
        private void openSession(RegistrationInfo ri, chatWrapper.RemoteAssistOption ro)
        {
            try
            {
                string type = ro == chatWrapper.RemoteAssistOption.Voice ? "3" : "2";
                ServiceProperties service = System.Windows.Application.Current.Properties["RAServiceProperties"] as ServiceProperties;
                if (service == null || service.Type != type)
                {
                    // "False" marks the commercial queue ("com"); Contact and Sessions set it.
                    bool commercial = (string)System.Windows.Application.Current.Properties["GetAssistConsumerQueue"] == "False";
                    service = null;
                    foreach (ServiceProperties sp in new ContactHelper().getContactServices())
                    {
                        if (sp.Type == type && (sp.Queue == "com") == commercial)
                        {
                            service = sp;
                            break;
                        }
                    }
                }
                if (service == null || String.IsNullOrEmpty(service.Command))
                {
                    return;
                }

                // A voice session shows its page only when the agent joins: the page loads again after the
                // session page, which makes the browser visible and lets the caller open the chat window.
                wb.Visible = ro != chatWrapper.RemoteAssistOption.Voice;
                wb.Navigated += new WebBrowserNavigatedEventHandler(wb_Navigated);
                isNavigating = true;
                wb.Navigate(service.Command + (service.Command.Contains("?") ? "&" : "?") + "caseid=" + Uri.EscapeDataString(ri.UniqueCaseID)
                    + "&mode=" + (ro == chatWrapper.RemoteAssistOption.Voice ? "voice" : "text"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// The session page arrived; any later page shows the browser.
        /// </summary>
        private void wb_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (!isNavigating)
            {
                wb.Visible = true;
            }
            isNavigating = false;
        }
    }
}
