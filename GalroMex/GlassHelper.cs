using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace GalroMex
{
    /// <summary>
    /// Extends the desktop window manager's glass frame into a window.
    /// </summary>
    public static class GlassHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        /// <summary>
        /// True when desktop composition (glass) is on.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// Extends the glass frame by the given margins into the window's client area; false when
        /// composition is off or the window has no handle yet.
        /// </summary>
        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            if (!DwmIsCompositionEnabled())
            {
                return false;
            }

            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            // The glass shows only where both WPF and the window's own background are transparent.
            window.Background = Brushes.Transparent;
            HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

            MARGINS margins = new MARGINS();
            margins.cxLeftWidth = (int)margin.Left;
            margins.cxRightWidth = (int)margin.Right;
            margins.cyTopHeight = (int)margin.Top;
            margins.cyBottomHeight = (int)margin.Bottom;
            DwmExtendFrameIntoClientArea(hwnd, ref margins);
            return true;
        }
    }
}
