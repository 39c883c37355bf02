using System;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// Icon of the assistant in the notification area.
    /// </summary>
    public class NotifyIcon : System.Windows.FrameworkElement
    {
    }
}
