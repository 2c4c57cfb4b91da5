/*
 * xUnit tests of how HomePageViewModel loads the package lists: activation through the service
 * container, plain or undecryptable lists, a Chinese UI culture, and
 * CommonHelper.CheckDriverVersion reading the driver store. Each test builds its own SamplePackage
 * and disposes it at the end.
 */
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using WinUIGallery.ViewModels;
using Xunit;

namespace AutoInstallDriverWinUI.Tests
{
    public class PackageListTests
    {
        [Fact]
        public async Task ActivatingTheViewModelLoadsBothListsWithTheirInstallState()
        {
            using var package = new SamplePackage();
            package.StoreDriver("SerialIO/SerialIO.inf");
            // Registers the services so the view model can be resolved from Ioc.Default as the
            // page does.
            SamplePackage.BuildServices();
            var vm = await SamplePackage.Load(Ioc.Default.GetRequiredService<HomePageViewModel>());

            // The hidden entry and the card reader, whose hardware is absent, are left out.
            Assert.Equal(new[] { "Audio Driver", "Network Driver", "Serial IO Driver", "Touchpad Driver", "Bluetooth Driver" }, vm.DriverInfos.Select(d => d.Name));
            // Applications are not filtered by hardware: the game center's device is absent too.
            Assert.Equal(new[] { "Browser", "Office", "Manual", "Tools", "Game Center" }, vm.ApplicationInfos.Select(d => d.Name));
            Assert.Same(vm.DriverInfos, vm.CurrentInfos);
            Assert.True(vm.IsEncrypted);

            var serialIO = vm.DriverInfos.Single(d => d.DirName == "SerialIO");
            // The stored SerialIO driver shows as installed with its store version, disabled and
            // with no action.
            Assert.Equal((DriverInstallStatus.Installed, "30.100.2031.2", false, DriverInstallAction.None), (serialIO.InstallStatus, serialIO.Version, serialIO.IsEnable, serialIO.InstallAction));
            foreach (var item in vm.DriverInfos.Concat(vm.ApplicationInfos).Where(d => d != serialIO))
            {
                Assert.Equal((DriverInstallStatus.NotInstalled, true, DriverInstallAction.Install), (item.InstallStatus, item.IsEnable, item.InstallAction));
                // Only Browser has a version found; every other entry that is not installed shows
                // "-".
                Assert.Equal(item.DirName == "Browser" ? "120.0" : "-", item.Version);
            }
        }

        [Fact]
        public async Task PlainOrUndecryptableListsGiveEmptyLists()
        {
            using var package = new SamplePackage();
            // The drivers' list is plain JSON instead of the encrypted object, and the fresh key
            // matches no package, so both lists come out empty.
            File.WriteAllText(Path.Combine(SamplePackage.BinDir, "data.enc.json"), "[{\"ENName\":\"Plain\",\"DirName\":\"Plain\",\"InstallFile\":\"\"}]");
            File.WriteAllText(Path.Combine(SamplePackage.BinDir, "decrypt.pem"), RSA.Create(2048).ExportPkcs8PrivateKeyPem());

            var vm = await SamplePackage.Load(new HomePageViewModel());

            Assert.Empty(vm.DriverInfos);
            Assert.Empty(vm.ApplicationInfos);
            Assert.False(vm.IsEncrypted);
            // A missing file also gives an empty list rather than an exception.
            Assert.Empty(vm.GetDriverInfos("missing.enc.json"));

            // Deactivating before the lists have loaded finds nothing to clear yet.
            var early = new HomePageViewModel();
            // The completion source turns LoadCompleted into an awaitable task; WaitAsync throws
            // if loading has not finished within SamplePackage.Timeout.
            var loaded = new TaskCompletionSource();
            early.LoadCompleted += (s, e) => loaded.TrySetResult();
            early.IsActive = true;
            early.IsActive = false;
            await loaded.Task.WaitAsync(SamplePackage.Timeout);
        }

        [Fact]
        public async Task ChineseSystemLanguageGivesChineseTextsAndNames()
        {
            using var package = new SamplePackage();
            var culture = CultureInfo.CurrentUICulture;
            // The UI culture picks the language; both it and the default language are reset in
            // finally so later tests see English.
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            try
            {
                var vm = await SamplePackage.Load(new HomePageViewModel());

                Assert.Equal("zh-cn", AppSetting.CurrentLanguage);
                Assert.Equal("开始安装", vm.strStartInstall);
                Assert.Equal("音频驱动", vm.DriverInfos[0].Name);
                // Status texts follow the language too.
                Assert.Equal("未安装", vm.DriverInfos[0].GetDriverInstallStatusText(vm.DriverInfos[0].InstallStatus));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
                AppSetting.SetDefaultLanguage("en-us");
            }
        }

        [Fact]
        public void CheckDriverVersionReadsTheDriverStoreAndOtherwiseAnswersEmpty()
        {
            using var package = new SamplePackage();
            package.StoreDriver("Network/Network.inf");

            // Both the driver store search and the extension check ignore case: "NETWORK.INF" is
            // found, and ".PPKG" is routed to the driver store like ".inf".
            Assert.Equal("2.1.0.7", CommonHelper.CheckDriverVersion("NETWORK.INF", "Network.inf"));
            Assert.Equal("2.1.0.7", CommonHelper.CheckDriverVersion("Sample Network", "Network.PPKG"));
            // An empty name returns empty before pnputil runs, and a name found in no entry also
            // gives empty.
            Assert.Equal("", CommonHelper.CheckDriverVersion("", "Network.inf"));
            Assert.Equal("", CommonHelper.CheckDriverVersion("Sample Audio", "SampleAudio.inf"));
            // Programs are looked up in the registry, which is not there off Windows.
            Assert.Equal("", CommonHelper.CheckDriverVersion("Sample Network", "Setup.exe"));

            // With PATH empty pnputil.exe cannot be started; CheckDriverVersion catches the
            // exception and answers empty.
            Environment.SetEnvironmentVariable("PATH", "");
            Assert.Equal("", CommonHelper.CheckDriverVersion("network.inf", "Network.inf"));
        }
    }
}
