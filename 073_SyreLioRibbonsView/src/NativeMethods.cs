using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SyreLio.Ribbons.View
{
    internal static class NativeMethods
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Brings a minimized window back to the state it had before, normal or maximized; a window
        /// that is not minimized is left as it is.
        /// </summary>
        public static void RestoreWindow(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero && IsIconic(handle))
            {
                ShowWindow(handle, SW_RESTORE);
            }
        }
    }
}
