using System;
using System.Windows.Forms.Integration;

namespace GalroMex.Controls
{
    /// <summary>
    /// Connection to the remote assistance chat: hosts the chat control in a page.
    /// </summary>
    public class chatWrapper : WindowsFormsHost
    {
        public enum RemoteAssistOption
        {
            Text,
            Voice
        }

        /// <summary>
        /// Hosts uc, the chat control opened for a session of kind ro.
        /// </summary>
        public chatWrapper(RemoteAssistOption ro, ucChatControl uc)
        {
            Child = uc;
        }
    }
}
