using System;
using System.Runtime.InteropServices;

namespace GalroMex
{
    /// <summary>
    /// Monitor calls of user32 that size a maximized window.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// MonitorFromWindow flag: the monitor nearest the window.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        /// <summary>
        /// A point in screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Sizes and positions of WM_GETMINMAXINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// A rectangle in screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Bounds and work area of a monitor; a class so GetMonitorInfo fills it in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Handle of the monitor that holds the window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Fills the bounds and work area of a monitor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);
    }
}
