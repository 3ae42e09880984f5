/*
 * Declares two Win32 window functions from user32.dll. The enum's values are the numbers
 * ShowWindow takes as its second argument.
 */
using System;
using System.Runtime.InteropServices;

namespace HelperLibrary
{
    public static class User32
    {
        public enum ShowWindowFlags
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            ShowNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActive = 7,
            ShowNA = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimize = 11
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// The Win32 call returns true when the window was visible before the call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowFlags flags);
    }
}
