/*
 * Starts the WinUI application: the constructor applies the saved theme, and launch builds the
 * service container before creating MainWindow, then fixes the window at a non-resizable 1068x624
 * centred on the primary work area. Window close and the static OnAppExit hook both run one
 * cleanup that clears settings, stops the dispatcher queue and exits. The static Win32WindowHelper
 * is only assigned during launch, so the minimum-size helpers work only after it.
 */
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Config;
using AutoInstallDriverWinUI.AlmenexIoc;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using System;
using System.Diagnostics;
using Windows.ApplicationModel.Core;
using Windows.Graphics;
using Process = System.Diagnostics.Process;

namespace AutoInstallDriverWinUI
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        public static MainWindow startupWindow;
        public static Action OnAppExit;
        static Win32WindowHelper win32WindowHelper;


        public App()
        {
            this.InitializeComponent();
            AppSetting.SetMainTheme();

        }

        /// <summary>
        /// load
        /// </summary>
        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            // Must run before new MainWindow(), because the window's constructor resolves
            // HomePageViewModel from Ioc.Default.
            AppBuilder.Instance.BuilderServices();

            startupWindow = new MainWindow();
            // Get the presenter for this window
            try
            {
                if (startupWindow.AppWindow != null)
                {
                    var overlappedPresenter = startupWindow.AppWindow.Presenter as OverlappedPresenter;
                    if (overlappedPresenter != null)
                    {
                        overlappedPresenter.IsResizable = false;
                    }
                }
            }
            catch (Exception ex) { }
            win32WindowHelper = new Win32WindowHelper(startupWindow);

            // Set the window to a custom size and position
            int windowWidth = 1068;
            int windowHeight = 624;
            // Centres on the primary work area; e.g. a 1920x1040 area gives x = (1920-1068)/2 =
            // 426 and y = (1040-624)/2 = 208, while an area narrower than the window gives a
            // negative offset.
            int xPosition = (DisplayArea.Primary.WorkArea.Width - windowWidth) / 2;
            int yPosition = (DisplayArea.Primary.WorkArea.Height - windowHeight) / 2;
            startupWindow.AppWindow.MoveAndResize(new RectInt32(xPosition, yPosition, windowWidth, windowHeight));

            // Clean up when the window is closed
            UIHelper.SetDispatcherQueue(startupWindow.DispatcherQueue);
            startupWindow.Closed += (s, e) => Cleanup();
            // Lets code outside this class run the same shutdown path as closing the window.
            OnAppExit = Cleanup;
            startupWindow.Activate();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless overload below, because C# prefers a
        /// candidate that needs no default values; both apply 1030x740.
        /// </summary>
        public static void SetMinWindowSize(int width = 1030, int height = 740)
        {
            win32WindowHelper.SetWindowMinMaxSize(new Win32WindowHelper.POINT { x = width, y = height });
        }

        /// <summary>
        /// Performs necessary cleanup tasks when the application is closed.  
        /// </summary>
        private void Cleanup()
        {

            AppSetting.Clear();
            UIHelper.ShutdownDispatcherQueue();
            Application.Current.Exit();
        }

        public static void SetMinWindowSize()
        {
            win32WindowHelper.SetWindowMinMaxSize(new Win32WindowHelper.POINT { x = 1030, y = 740 });
        }
    }

}
