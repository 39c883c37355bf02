using System;
using System.Windows.Forms;
using GalroMex.Classes;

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
        /// Points the browser at the agent's page of the case.
        /// </summary>
        private void openSession(RegistrationInfo ri, chatWrapper.RemoteAssistOption ro)
        {
            throw new NotImplementedException();
        }
    }
}
