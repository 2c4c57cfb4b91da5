/*
 * Hosts the app's single window: it shows a splash page at once, resolves the shared
 * HomePageViewModel and swaps to HomePage when the view model raises LoadCompleted. The title bar
 * is drawn by the page content, so custom minimize, maximize/restore and close buttons drive the
 * OverlappedPresenter, and a SizeChanged handler keeps the maximize toggle in step with the real
 * window state. Closing while the view model reports an install in progress first asks for
 * confirmation.
 */
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Config;
using AutoInstallDriverWinUI.Define;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Pages;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using WinUIGallery.ViewModels;
using Process = System.Diagnostics.Process;

namespace AutoInstallDriverWinUI
{
    /// <summary>
    /// Main window
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        private bool _isAnimationCompleted = false;

        HomePageViewModel ViewModel;

        AppConfig config;

        /// <summary>
        /// Public copy of rootFrame, assigned only after HomePage has been navigated to, so it is
        /// null before LoadCompleted fires.
        /// </summary>
        public Frame _rootFrame;

        public MainWindow()
        {

            this.InitializeComponent();
            this.Closed += MainWindow_Closed;
            // The splash page stays until ViewModel_LoadCompleted navigates to HomePage.
            rootFrame.Navigate(typeof(SplashScreenPage));
            //initializ Data
            Init();
            this.ExtendsContentIntoTitleBar = true;
            this.SetTitleBar(AppTitleBar);
            if (Microsoft.UI.Windowing.AppWindowTitleBar.IsCustomizationSupported())
            {
                this.AppWindow.TitleBar.ExtendsContentIntoTitleBar = true;
                var titleBar = this.AppWindow.TitleBar;
                titleBar.PreferredHeightOption = Microsoft.UI.Windowing.TitleBarHeightOption.Collapsed;
                titleBar.IconShowOptions = Microsoft.UI.Windowing.IconShowOptions.HideIconAndSystemMenu;
            }
            // Removing before adding keeps exactly one subscription even if this code runs again.
            this.SizeChanged -= MainWindow_SizeChanged;
            this.SizeChanged += MainWindow_SizeChanged;
        }

        private void MainWindow_Closed(object sender, WindowEventArgs args)
        {
            _isAnimationCompleted = false;
            this.SizeChanged -= MainWindow_SizeChanged;
            // Detaching stops a late LoadCompleted from navigating a closed window, since the view
            // model is a container singleton that outlives it.
            ViewModel.LoadCompleted -= ViewModel_LoadCompleted;
        }



        private void Init()
        {
            CommonHelper.GetSerialNumber();
            config = AppConfig.CreateInstance();
            var appWindow = this.AppWindow;

            var iconPath = Path.Combine(Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Package"), "bin", "Controlcenter.ico");

            var exeDir = AppContext.BaseDirectory;
            // Default icon; the two OEM customize targets below swap in their own copy from an OEM
            // subfolder, and any other target keeps this one.
            iconPath = Path.Combine(exeDir, "Assets/Tiles/Controlcenter.ico");
            if (config.settings.customizeTarget == Customize.STD_GX)
            {
                iconPath = Path.Combine(exeDir, "OEM", "STD_GX", "Tiles", "Controlcenter.ico");
            }
            else if (config.settings.customizeTarget == Customize.Welvolin_GX)
            {

                iconPath = Path.Combine(exeDir, "OEM", "Welvolin_GX", "Tiles", "Controlcenter.ico");
            }

            appWindow.SetIcon(iconPath);
            UpLayer.Source = CommonHelper.GetImageSource("Backgrounds/Background_PurpleFlower.png");
            // GetRequiredService throws when the type is not registered, which is why App builds
            // services before constructing this window.
            ViewModel = Ioc.Default.GetRequiredService<HomePageViewModel>();
            // The handler is attached before IsActive is set, so any LoadCompleted raised from
            // that point on reaches it.
            ViewModel.LoadCompleted += ViewModel_LoadCompleted;
            ViewModel.IsActive = true;
        }

        private void ViewModel_LoadCompleted(object sender, EventArgs e)
        {
            // The event may arrive off the UI thread, so navigation and visibility changes are
            // queued onto this window's DispatcherQueue, where XAML elements can be touched.
            _ = Task.Factory.StartNew(async () =>
              {
                  this.DispatcherQueue.TryEnqueue(async () =>
                  {
                      // Passes this window to HomePage as the navigation parameter; the custom
                      // title bar becomes visible only once the splash is gone.
                      rootFrame.Navigate(typeof(HomePage), this);
                      AppTitleBar.Visibility = Visibility.Visible;
                     
                     
                      _rootFrame= rootFrame;
                  });
              });
        }



        private void MainWindow_SizeChanged(object sender, WindowSizeChangedEventArgs args)
        {
            if (this.AppWindow.Presenter is OverlappedPresenter overlappedPresenter)
            {
                if (overlappedPresenter.State == OverlappedPresenterState.Maximized)
                {
                    // Setting IsChecked raises Checked or Unchecked, whose handlers check the
                    // state first, so this sync does not maximize or restore the window again.
                    DiyMaxRestoreButton.IsChecked = true;
                }
                else
                {
                    DiyMaxRestoreButton.IsChecked = false;
                }
            }
        }

        private void DiyMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.AppWindow.Presenter is OverlappedPresenter overlappedPresenter)
            {
                if (overlappedPresenter.State != OverlappedPresenterState.Minimized)
                {
                    overlappedPresenter.Minimize();
                }
            }
        }

        private void DiyMaxRestoreButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.AppWindow.Presenter is OverlappedPresenter overlappedPresenter)
            {
                // Skipping when already maximized stops the SizeChanged sync from triggering a
                // second Maximize.
                if (overlappedPresenter.State != OverlappedPresenterState.Maximized)
                {
                    overlappedPresenter.Maximize();
                }
            }
        }

        private void DiyMaxRestoreButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.AppWindow.Presenter is OverlappedPresenter overlappedPresenter)
            {
                // Restores only from maximized, so an uncheck from the SizeChanged sync after a
                // minimize does nothing.
                if (overlappedPresenter.State == OverlappedPresenterState.Maximized)
                {
                    overlappedPresenter.Restore();
                }
            }
        }

        private async void DiyCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // While an install runs, closing needs a Yes from the dialog; otherwise the window
            // closes at once, which triggers App's cleanup and exit.
            if (ViewModel.IsInstalling)
            {
                // A ContentDialog in a desktop window needs an XamlRoot; the frame's root places
                // it in this window.
                ContentDialog diaPrompt = new ContentDialog
                {
                    Content = new TextBlock()
                    {
                        Text = ViewModel.strExitAsk,
                        FontSize = 20,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                    },
                    SecondaryButtonText = ViewModel.strNo,
                    PrimaryButtonText = ViewModel.strYes,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    XamlRoot = rootFrame.XamlRoot
                };

                diaPrompt.PrimaryButtonClick += QueryBoxDialog_PrimaryButtonClick;
                diaPrompt.SecondaryButtonClick += QueryBoxDialog_SecondaryButtonClick;
                await diaPrompt.ShowAsync();
            }
            else
            {
                this.Close();
            }

        }

        private void QueryBoxDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        private void QueryBoxDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Yes closes the window through the same Closed handlers as an idle close; No only
            // dismisses the dialog.
            this.Close();
        }
    }
}
