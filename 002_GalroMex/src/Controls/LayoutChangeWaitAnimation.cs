using System;

namespace GalroMex.Controls
{
    /// <summary>
    /// Animation shown while a dialog waits.
    /// </summary>
    public class LayoutChangeWaitAnimation : System.Windows.Controls.Control
    {
    }
}
