using System;
using System.Runtime.InteropServices;

namespace AutoInstallDriverWinUI.Helpers
{
    /// <summary>
    /// The user32 calls that replace a window's procedure and pass messages on to the old one.
    /// </summary>
    public static class Win32
    {
        public delegate IntPtr WinProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public const int GWLP_WNDPROC = -4;
        public const uint WM_GETMINMAXINFO = 0x0024;
        public const uint WM_DISPLAYCHANGE = 0x007E;

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, WinProc newProc);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        private static extern IntPtr SetWindowLong32(IntPtr hWnd, int nIndex, WinProc newProc);

        [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
        public static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Makes newProc the window procedure of hWnd and returns the old one. The caller keeps
        /// newProc referenced for as long as the window lives.
        /// </summary>
        public static IntPtr SetWindowProc(IntPtr hWnd, WinProc newProc)
        {
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, GWLP_WNDPROC, newProc) : SetWindowLong32(hWnd, GWLP_WNDPROC, newProc);
        }
    }
}
