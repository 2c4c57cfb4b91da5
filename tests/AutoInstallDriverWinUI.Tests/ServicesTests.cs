/*
 * Checks the app's service container, settings and logger through their public behaviour. Tests
 * that need Ioc.Default go through SamplePackage.BuildServices, because the container can be
 * configured only once per process; the others construct objects directly. The logger tests read
 * real files under the shared AutoInstallDriver folder in common application data. Unique markers
 * and file creation times keep these tests apart from older log content.
 */
using AutoInstallDriverWinUI.AlmenexIoc;
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Config;
using AutoInstallDriverWinUI.Helpers;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WinUIGallery.ViewModels;
using Xunit;

namespace AutoInstallDriverWinUI.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Base folder the logger tests read from; Info and Fatal are subfolders of it.
        /// </summary>
        private static readonly string LogDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AutoInstallDriver");

        [Fact]
        public async Task ResetControlStringsSwitchesTheTextsOfTheViewModel()
        {
            SamplePackage.BuildServices();
            // The assertions read this instance, so they pass only if the language helper updates
            // the same object Ioc hands out.
            var vm = Ioc.Default.GetRequiredService<HomePageViewModel>();
            var languages = LanguageChangeHelper.CreateInstance;
            languages.InitialViewModel();

            await languages.ResetControlStrings("zh-cn");
            Assert.Equal("开始安装", vm.strStartInstall);
            Assert.Equal("驱动", vm.strDrivers);

            // Switching back checks that texts revert, and it leaves the shared view model in
            // English for the other tests.
            await languages.ResetControlStrings("en-us");
            Assert.Equal("Start installation", vm.strStartInstall);
            Assert.Equal("Drivers", vm.strDrivers);
            Assert.Equal("No drivers or applications were found for this computer.", vm.strDriversListNotFound);
        }

        [Fact]
        public void IocHandsOutOneConfigurationAndBackgroundService()
        {
            SamplePackage.BuildServices();
            var config = Ioc.Default.GetRequiredService<IVMConfiguration>();
            // SetSysConfigs and Initialize must both return the same object, so calls can be
            // chained.
            Assert.Same(config, config.SetSysConfigs(new Dictionary<string, string> { ["IsAc"] = "True" }).Initialize());
            Assert.True(Ioc.Default.GetRequiredService<IVMConfiguration>().IsAc);
            config.AddSysConfig("IsAc", "false");
            // The value is read through a fresh lookup, so it changes only if Ioc returns one
            // shared configuration.
            Assert.False(Ioc.Default.GetRequiredService<IVMConfiguration>().IsAc);
            config.SetSysConfigs(new Dictionary<string, string>());
            Assert.False(config.IsAc);

            string background = null;
            // The handler is attached on one lookup and the event is raised through another, so
            // the handler runs only if both lookups return the same service.
            Ioc.Default.GetRequiredService<IBackgroundService>().BackgroundChanged += (s, path) => background = path;
            Ioc.Default.GetRequiredService<IBackgroundService>().SetBackground("Backgrounds/Background_PurpleFlower.png");
            Assert.Equal("Backgrounds/Background_PurpleFlower.png", background);
        }

        [Fact]
        public void HeaderFallsBackWhereRegistryAndWmiAreMissing()
        {
            // Built without Ioc; where the registry and WMI give nothing, the header falls back to
            // these values.
            var vm = new HomePageViewModel();

            Assert.Equal(Environment.MachineName, vm.PCName);
            Assert.Equal("Windows 11", vm.WindowsProductName);
            Assert.Equal("", vm.SerialNumber);
            Assert.Equal("1.0.0.0", vm.AppVersion);
            // appsettings.json targets Standard, not Welvolin.
            Assert.False(vm.IsBrandWarning);
            Assert.False(vm.IsShowTitleLogo);
        }

        [Fact]
        public void SettingsKeepTheirRules()
        {
            var config = AppConfig.CreateInstance();
            Assert.Equal(1, config.settings.customizeTarget);
            // Added before any SetRegistryMessage, so the value is not kept.
            config.AddRegistryMessage("Model", "X1");
            Assert.Null(config.GetRegistryMessage("Model"));
            config.SetRegistryMessage(new Dictionary<string, object> { ["Model"] = "X2" });
            // The second set must not overwrite the first: Model stays "X2". An empty value is
            // ignored, and Bios, added after a set, is kept.
            config.SetRegistryMessage(new Dictionary<string, object> { ["Model"] = "X3" });
            config.AddRegistryMessage("Model", "");
            config.AddRegistryMessage("Bios", "1.02");
            Assert.Equal("X2", config.GetRegistryMessage("Model"));
            Assert.Equal("1.02", config.GetRegistryMessage("Bios"));

            // GetRadarData needs the dictionary filled first; IsFanBoostOn picks the table, and an
            // unknown mode gets all 0.5.
            AppSetting.InitRadarDataDict();
            AppSetting.IsFanBoostOn = true;
            Assert.Equal(Tuple.Create(0.5, 0.7, 0.5, 1.0, 0.4), AppSetting.GetRadarData("Balance"));
            AppSetting.IsFanBoostOn = false;
            Assert.Equal(Tuple.Create(0.5, 0.5, 0.5, 0.5, 0.5), AppSetting.GetRadarData("Unknown"));
        }

        [Fact]
        public void NLogLoggerWritesInfoAndFatalIntoTheirFolders()
        {
            // A fresh Guid tells this run's lines apart from lines earlier runs left in the same
            // files.
            string marker = Guid.NewGuid().ToString();
            var logger = new NLogLogger();
            logger.Info("info " + marker);
            logger.Fatal("fatal " + marker);
            // Flush so the written lines are on disk before the files are read.
            LogManager.Flush();

            string info = ReadLogs("Info");
            string fatal = ReadLogs("Fatal");
            Assert.Contains("info " + marker, info);
            Assert.DoesNotContain("fatal " + marker, info);
            Assert.Contains("fatal " + marker, fatal);
            Assert.DoesNotContain("info " + marker, fatal);
        }

        [Fact]
        public void StartingTheLoggerPurgesLogsOverSevenDaysOld()
        {
            string infoDir = Path.Combine(LogDir, "Info");
            Directory.CreateDirectory(infoDir);
            string old = Path.Combine(infoDir, "old.log");
            string recent = Path.Combine(infoDir, "recent.log");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");
            // Nine and six days straddle the seven-day limit.
            File.SetCreationTime(old, DateTime.Now.AddDays(-9));
            File.SetCreationTime(recent, DateTime.Now.AddDays(-6));

            // Constructing the logger alone must purge the old file.
            new NLogLogger();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // Removes the leftover file so a later run starts without it.
            File.Delete(recent);
        }

        private static string ReadLogs(string folder)
        {
            return string.Concat(Directory.GetFiles(Path.Combine(LogDir, folder)).Select(File.ReadAllText));
        }
    }
}
