using System;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// Pop-up window that slides in above the taskbar.
    /// </summary>
    public class TaskbarNotifier : System.Windows.Window
    {
    }
}
