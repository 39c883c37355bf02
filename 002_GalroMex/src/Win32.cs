using System;

namespace GalroMex
{
    /// <summary>
    /// Monitor calls of user32 that size a maximized window.
    /// </summary>
    public static class Win32
    {
    }
}
