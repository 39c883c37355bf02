using System;
using System.Windows.Controls;

namespace GalroMex.Controls
{
    /// <summary>
    /// Chat panel of a remote assistance session.
    /// </summary>
    public class ucChatControl : UserControl
    {
    }
}
