using System;

namespace GalroMex.Controls.TaskbarNotify
{
    /// <summary>
    /// One notice of the taskbar pop-up.
    /// </summary>
    public class NotifyObject
    {
    }
}
