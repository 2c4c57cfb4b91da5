/*
 * Restores the window after a graphics driver install: a start call marks the install, a finish
 * call starts a background wait, and once the wait ends the root element's layout is rebuilt and
 * the window is nudged one pixel wider and back on the UI thread. Only DriverType.VGA moves
 * the state; other driver types return at once. _state runs DriverInstalling, WaitDisplayStable,
 * UIRecovering, Idle, and a newer finish call cancels a wait that is still running.
 */
using AutoInstallDriverWinUI.Abstractions;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics;
using WinRT.Interop;

namespace AutoInstallDriverWinUI.Helpers
{
    public sealed class UiRecoverService
    {
        public UiRecoverState _state;
        private DateTime _lastDisplayChange;
        private CancellationTokenSource? _cts;
        private readonly FrameworkElement _root;
        private readonly Window window;

        public UiRecoverService(FrameworkElement root , Window window)
        {
            _root = root;

            this.window = window;
            Initialize();        
        }

        public void Initialize()
        {
            // The delegate is kept in a field so that it lives as long as the window calls it.
            newWndProc = WndProc;
            oldWndProc = Win32.SetWindowProc(WindowNative.GetWindowHandle(window), newWndProc);
        }

        /// <summary>
        /// A display change during a graphics install marks the display as resetting and restarts
        /// the stability wait; every message goes on to the old window procedure.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == Win32.WM_DISPLAYCHANGE && _state != UiRecoverState.Idle)
            {
                _state = UiRecoverState.DisplayResetting;
                _lastDisplayChange = DateTime.Now;
            }
            return Win32.CallWindowProc(oldWndProc, hWnd, msg, wParam, lParam);
        }

        public void OnDriverInstallStarted(DriverType type)
        {
            if (type != DriverType.VGA) return;

            _state = UiRecoverState.DriverInstalling;
            // With DateTime.MinValue the stability wait sees a gap far over 1.5 s, so unless this
            // field is moved forward, recovery starts on the first check.
            _lastDisplayChange = DateTime.MinValue;
        }

        public void OnDriverInstallFinished(DriverType type , ILogger logger)
        {
            if (type != DriverType.VGA) return;

            // From any other state, such as Idle when no start call was seen, the finish call does
            // nothing.
            if (_state == UiRecoverState.DisplayResetting ||
                _state == UiRecoverState.DriverInstalling)
            {   
                EnterWaitStable(logger);
            }
        }

        private void EnterWaitStable(ILogger logger)
        {
            _state = UiRecoverState.WaitDisplayStable;
            // Cancelling the previous source makes its pending Task.Delay throw
            // TaskCanceledException, which WaitAndRecoverAsync swallows, so only the newest wait
            // reaches recovery.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();

            WaitAndRecoverAsync(_cts.Token , logger);
        }

        private async Task WaitAndRecoverAsync(CancellationToken token , ILogger logger)
        {
            try
            {
                // Polls every 300 ms until 1.5 s have passed since _lastDisplayChange.
                while (DateTime.Now - _lastDisplayChange < TimeSpan.FromSeconds(1.5))
                {
                    await Task.Delay(300, token);
                }

                _state = UiRecoverState.UIRecovering;

                UIHelper.BeginInvokeOnUI(() =>
                {
                    RecoverUI(logger);
                    ForceWindowResize(logger);
                    _state = UiRecoverState.Idle;
                });
            }
            catch (TaskCanceledException) { }
        }

        private void RecoverUI(ILogger logger)
        {
            // UpdateLayout flushes the collapse before the element turns visible again, so the
            // root is laid out again from a collapsed state.
            _root.Visibility = Visibility.Collapsed;
            _root.UpdateLayout();
            _root.Visibility = Visibility.Visible;
            _root.InvalidateMeasure();
            _root.InvalidateArrange();
            _root.UpdateLayout();
            logger.Info("RecoverUI End");
        }

        private void ForceWindowResize(ILogger logger)
        {
            try
            {
                var hwnd = WindowNative.GetWindowHandle(window);
                var windowId = Win32Interop.GetWindowIdFromWindow(hwnd);
                var appWindow = AppWindow.GetFromWindowId(windowId);

                var size = appWindow.Size;

                // For example, 1280x720 becomes 1281x720 and then 1280x720 again, so the window
                // ends at its old size after two real size changes; any failure is logged and
                // swallowed.
                appWindow.Resize(new SizeInt32(size.Width + 1, size.Height));
                appWindow.Resize(size);

                logger.Info("Resize recover End");
            }
            catch (Exception e)
            {
                logger.Fatal("Resize recover failed: " + e.Message);
            }
        }


        private static Win32.WinProc newWndProc = null;
        private static IntPtr oldWndProc = IntPtr.Zero;

    }
}
