/*
 * Supplies the process entry point and makes the app single-instance. Main loads the Windows App
 * SDK runtime and COM wrappers, then registers this process under a fixed key; the first process
 * to register starts the XAML application, while any later launch forwards its activation to that
 * process, brings its window forward and returns 0 without creating App. In the surviving process,
 * OnActivated handles those forwarded activations by restoring and focusing its main window.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using WinRT;
using Process = System.Diagnostics.Process;

namespace AutoInstallDriverWinUI
{
    public class Program
    {
        // Import SetForegroundWindow from User32.dll
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        // This API signals the event.
        [DllImport("kernel32.dll")]
        static extern bool SetEvent(IntPtr hEvent);

        // This API waits on an event with a timeout.
        [DllImport("ole32.dll")]
        static extern UInt32 CoWaitForMultipleObjects(
            UInt32 dwFlags,
            UInt32 dwMilliseconds,
            ulong nHandles,
            IntPtr[] pHandles,
            out UInt32 dwIndex);
        public const int SW_RESTORE = 9;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private static IntPtr redirectEventHandle = IntPtr.Zero;

        // Use STAThread instead of WinMain.
        [STAThread]
        static int Main(string[] args)
        {
            // Loads the self-contained Windows App SDK runtime beside the exe before any WinRT call.
            Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS.NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
            WinRT.ComWrappersSupport.InitializeComWrappers();
            bool isRedirect = DecideRedirection();
            if (!isRedirect)
            {
                Application.Start((p) =>
                {
                    // Installs a context on the UI thread so awaited continuations in App and its
                    // windows resume on the dispatcher.
                    var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
                    SynchronizationContext.SetSynchronizationContext(context);
                    new App();
                });
            }
            
            // Both paths return 0; Application.Start blocks until the app exits, while a
            // redirected launch reaches here right after the handoff.
            return 0;
        }

        private static bool DecideRedirection()
        {
            bool isRedirect = false;
            var currentInstance = AppInstance.GetCurrent();
            var activatedEventArgs = currentInstance.GetActivatedEventArgs();


            // Find the app's existing key instance, or register this instance if it's the first time.
            var keyInstance = AppInstance.FindOrRegisterForKey("MySingleInstanceApp");
            // IsCurrent is true only in the process that first registered the key.
            if (keyInstance.IsCurrent)
            {
                // Register the "Activated" event handler for when activations are redirected to this instance.
                keyInstance.Activated += OnActivated;
            }
            else
            {
                isRedirect = true;
                // Redirect this new process instance to the "key instance", and abandon the new instance
                // that was just created.
                RedirectActivationTo(activatedEventArgs, keyInstance);
            }

            return isRedirect;
        }

        public static void RedirectActivationTo(AppActivationArguments args, AppInstance keyInstance)
        {
            // Manual-reset, initially unsignalled, unnamed event that the worker sets once
            // redirection finishes.
            redirectEventHandle = CreateEvent(IntPtr.Zero, true, false, null);
            // The redirect runs on a pool thread while the STA main thread waits below in
            // CoWaitForMultipleObjects, which keeps pumping COM calls instead of blocking the
            // apartment outright.
            Task.Run(() =>
            {
                keyInstance.RedirectActivationToAsync(args).AsTask().Wait();
                SetEvent(redirectEventHandle);
            });
            uint CWMO_DEFAULT = 0;
            // INFINITE, so the wait lasts until the redirect task signals the event.
            uint INFINITE = 0xFFFFFFFF;
            _ = CoWaitForMultipleObjects(
               CWMO_DEFAULT,
               INFINITE,
               1,
               new IntPtr[] { redirectEventHandle },
               out uint handleIndex);
            // After the handoff, the key process's main window is brought to the front so the user
            // sees the instance already running.
            var keyProcess = Process.GetProcessById((Int32)(keyInstance.ProcessId));
            var mainWindowHandle = keyProcess.MainWindowHandle;
            SetForegroundWindow(mainWindowHandle);
        }

        /// <summary>
        /// Runs in the key instance for each redirected launch; until App has created startupWindow
        /// it does nothing.
        /// </summary>
        private static void OnActivated(object sender, AppActivationArguments args)
        {
            if (App.startupWindow != null)
            {
                // Looking up the key here returns this process's own instance, so the handle is
                // this app's main window.
                var keyInstance = AppInstance.FindOrRegisterForKey("MySingleInstanceApp");
                var keyProcess = Process.GetProcessById((Int32)(keyInstance.ProcessId));
                var mainWindowHandle = keyProcess.MainWindowHandle;
                // SW_RESTORE un-minimizes the window before it is brought to the foreground.
                ShowWindow(keyProcess.MainWindowHandle, SW_RESTORE);
                SetForegroundWindow(mainWindowHandle);

            }
        }
    }
}
