/*
 * Code-behind of the main page. On navigation it hands the shared view model a recovery service
 * built from the page's root grid and the window, and subscribes to the model's restart and scroll
 * events; leaving the page unsubscribes them. Both event handlers post their work to the page's
 * dispatcher queue, so it runs on the UI thread whichever thread raised the event. Switch button
 * and check box handlers turn clicks into view model commands, and public static helpers map
 * values to flags, visibility and text.
 */
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using WinUIGallery.ViewModels;

namespace AutoInstallDriverWinUI.Pages
{
    /// <summary>
    /// The lists, their install state and the install commands. The view model is the singleton that
    /// MainWindow activated; the navigation parameter is the MainWindow.
    /// </summary>
    public sealed partial class HomePage : Page
    {
        /// <summary>
        /// Resolved when the page is constructed; GetRequiredService throws if the view model is
        /// not registered.
        /// </summary>
        public HomePageViewModel ViewModel { get; } = Ioc.Default.GetRequiredService<HomePageViewModel>();

        public HomePage()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // A graphics install uses the recovery service, so it is handed over before any install.
            ViewModel.SetUiRecoverService(new UiRecoverService(RootGrid, (Window)e.Parameter));
            ViewModel.RestartOS += ViewModel_RestartOS;
            ViewModel.ScrollToDriverRequested += ViewModel_ScrollToDriverRequested;
        }

        /// <summary>
        /// Removing the handlers keeps the longer-lived view model from calling into a page that is
        /// gone, and keeps a return visit from subscribing a second time.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ViewModel.RestartOS -= ViewModel_RestartOS;
            ViewModel.ScrollToDriverRequested -= ViewModel_ScrollToDriverRequested;
            base.OnNavigatedFrom(e);
        }

        public static bool Not(bool value) => !value;

        public static bool IsOperable(bool isEnable, bool canOperate) => isEnable && canOperate;

        public static Visibility InstallingVisibility(DriverInstallStatus status) => status == DriverInstallStatus.Installing ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A null list counts as empty, so the empty state shows before the lists exist.
        /// </summary>
        public static Visibility EmptyListVisibility(ObservableCollection<DriverInfo> infos) => infos == null || infos.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Picks the in-progress caption while a cancel is pending, else the plain one; both
        /// captions come from the caller.
        /// </summary>
        public static string CancelText(bool isCanceling, string cancelInstall, string cancelInstalling) => isCanceling ? cancelInstalling : cancelInstall;

        private void ViewModel_RestartOS(object sender, EventArgs e)
        {
            // The dialog needs the page's XamlRoot, and only the primary button restarts; closing
            // the dialog leaves the machine running.
            DispatcherQueue.TryEnqueue(async () =>
            {
                var dialog = new ContentDialog
                {
                    Content = new TextBlock { Text = ViewModel.strRestartOS, FontSize = 20, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center },
                    PrimaryButtonText = ViewModel.strRestartNow,
                    CloseButtonText = ViewModel.strRestartLater,
                    XamlRoot = this.XamlRoot
                };
                if (await dialog.ShowAsync() == ContentDialogResult.Primary)
                {
                    // Restarts Windows at once: /r reboots and /t 0 sets no delay.
                    Process.Start(new ProcessStartInfo { FileName = "shutdown", Arguments = "/r /t 0", CreateNoWindow = true, UseShellExecute = false });
                }
            });
        }

        private void ViewModel_ScrollToDriverRequested(object sender, DriverInfo driver)
        {
            DispatcherQueue.TryEnqueue(() => DriverListView.ScrollIntoView(driver));
        }

        private void SwitchButton_LeftSelected(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchDriverItemCmd.Execute(null);
        }

        private void SwitchButton_RightSelected(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchAppItemCmd.Execute(null);
        }

        /// <summary>
        /// The header box's checked, unchecked and indeterminate states map to select all, select
        /// none and the indeterminate command.
        /// </summary>
        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectAllCommand.Execute(true);
        }

        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectAllCommand.Execute(false);
        }

        private void SelectAllCheckBox_Indeterminate(object sender, RoutedEventArgs e)
        {
            ViewModel.IndeterminateCommand.Execute(null);
        }

        private void ItemCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The item's DataContext is its DriverInfo; the command lives on the entry and may be
            // null, in which case the click changes nothing in the model.
            if (((FrameworkElement)sender).DataContext is DriverInfo driver)
            {
                driver.ItemCheckedCommand?.Execute(driver);
            }
        }

        private void ItemCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is DriverInfo driver)
            {
                driver.ItemUnCheckedCommand?.Execute(driver);
            }
        }
    }
}
