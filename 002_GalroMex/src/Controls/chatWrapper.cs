using System;

namespace GalroMex.Controls
{
    /// <summary>
    /// Connection to the remote assistance chat.
    /// </summary>
    public class chatWrapper
    {
        public enum RemoteAssistOption
        {
            Text,
            Voice
        }
    }
}
