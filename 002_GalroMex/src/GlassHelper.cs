using System;

namespace GalroMex
{
    /// <summary>
    /// Extends the desktop window manager's glass frame into a window.
    /// </summary>
    public static class GlassHelper
    {
    }
}
