/*
 * Keeps one shared builder whose methods return that same instance so calls can chain;
 * BuilderServices registers the background service, VM configuration and HomePageViewModel as
 * singletons and installs the provider in Ioc.Default.
 */
using AutoInstallDriverWinUI.AlmenexIoc;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using WinUIGallery.ViewModels;

namespace AutoInstallDriverWinUI
{
    public class AppBuilder
    {
        private AppBuilder() { }
        static AppBuilder _instance = new AppBuilder();
        public static AppBuilder Instance => _instance;

        public AppBuilder BuilderLogger()
        {
            NLogHelper.BuilderLogger();
            return _instance;
        }

        public AppBuilder BuilderServices()
        {
            var provider = new ServiceCollection()
                .AddSingleton<IBackgroundService, BackgroundService>()
                .AddSingleton<IVMConfiguration, VMConfiguration>()
                .AddSingleton<HomePageViewModel>()
                 .BuildServiceProvider();
            // Ioc.Default accepts a provider only once, so this method must run once per process.
            Ioc.Default.ConfigureServices(provider);
            return _instance;
        }
    }
}
