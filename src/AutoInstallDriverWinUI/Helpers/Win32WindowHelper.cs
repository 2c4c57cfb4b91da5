/*
 * Enforces a minimum drag size on a WinUI window by subclassing its native window procedure.
 * SetWindowMinMaxSize stores the size and installs WndProc the first time it is called. WndProc
 * then rewrites the minimum track size in each WM_GETMINMAXINFO and hands every message, changed
 * or not, to the previous procedure.
 */
using Microsoft.UI.Xaml;
using System;
using System.Runtime.InteropServices;
using WinRT.Interop;

namespace AutoInstallDriverWinUI.Helpers
{
    /// <summary>
    /// Keeps a window from being sized below a minimum by answering WM_GETMINMAXINFO.
    /// </summary>
    public class Win32WindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        private readonly Window _window;
        private POINT _minWindowSize;
        /// <summary>
        /// Held in a field so the delegate that native code calls back is not collected while the
        /// window lives.
        /// </summary>
        private Win32.WinProc _newWndProc;
        private IntPtr _oldWndProc = IntPtr.Zero;

        public Win32WindowHelper(Window window)
        {
            _window = window;
        }

        public void SetWindowMinMaxSize(POINT minWindowSize)
        {
            _minWindowSize = minWindowSize;
            // The window procedure is replaced once; later calls only change the size it answers.
            if (_newWndProc == null)
            {
                _newWndProc = WndProc;
                _oldWndProc = Win32.SetWindowProc(WindowNative.GetWindowHandle(_window), _newWndProc);
            }
        }

        private IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == Win32.WM_GETMINMAXINFO)
            {
                // lParam points to the system's MINMAXINFO; it is copied out, changed and written
                // back in place, with fDeleteOld false because the struct holds only integers.
                var minMaxInfo = Marshal.PtrToStructure<MINMAXINFO>(lParam);
                minMaxInfo.ptMinTrackSize = _minWindowSize;
                Marshal.StructureToPtr(minMaxInfo, lParam, false);
            }
            return Win32.CallWindowProc(_oldWndProc, hWnd, msg, wParam, lParam);
        }
    }
}
