/*
 * xUnit tests of the install flow of HomePageViewModel: installing every checked driver and
 * application, cancelling mid-run, the three-state select-all header, and running a command
 * through a one-time system task. Each test makes its own SamplePackage and disposes it at the
 * end. Entries are compared as (folder, status, version) triples in list order.
 */
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WinUIGallery.ViewModels;
using Xunit;

namespace AutoInstallDriverWinUI.Tests
{
    public class InstallTests
    {
        [Fact]
        public async Task StartInstallInstallsTheCheckedEntriesOfEveryKind()
        {
            using var package = new SamplePackage();
            var vm = await SamplePackage.Load(new HomePageViewModel());
            int restarts = 0;
            var scrolled = new List<string>();
            vm.RestartOS += (s, e) => restarts++;
            vm.ScrollToDriverRequested += (s, driver) => scrolled.Add(driver.Name);

            // Selecting all on the driver list checks each entry, so one run installs all five.
            vm.SelectAllCommand.Execute(true);
            await SamplePackage.Install(vm);

            // Each driver entry is scrolled to once, in list order.
            Assert.Equal(vm.DriverInfos.Select(d => d.Name), scrolled);
            // Network's second INF is refused, but the version found afterwards makes it a success.
            AssertEntries(vm, ("Audio", DriverInstallStatus.Installed, "6.0.9600.1"), ("Network", DriverInstallStatus.Installed, "2.1.0.7"),
                ("SerialIO", DriverInstallStatus.Installed, "30.100.2031.2"), ("Touchpad", DriverInstallStatus.Installed, "-"), ("Bluetooth", DriverInstallStatus.Installed, "-"));
            // Progress ends at 100 for every entry, whatever its number of steps.
            Assert.All(vm.DriverInfos, d => Assert.Equal(100, d.InstallProgress));
            // The hidden entry of the audio folder is installed with it.
            Assert.Contains("AudioConsole.exe /quiet", File.ReadAllText(package.InstallLog));
            Assert.True(File.Exists(Path.Combine(package.WorkDir, "provisioning", "Touchpad.ppkg.txt")));
            // The driver run raises the restart event once; the application run below raises it a
            // second time.
            Assert.Equal(1, restarts);

            // Switching makes the application list the current one, so select all and
            // AssertEntries now act on applications.
            vm.SwitchAppItemCmd.Execute(null);
            vm.SelectAllCommand.Execute(true);
            await SamplePackage.Install(vm);

            // An unsupported file fails without stopping the entries after it.
            AssertEntries(vm, ("Browser", DriverInstallStatus.Installed, "120.0"), ("Office", DriverInstallStatus.Installed, "-"),
                ("Manual", DriverInstallStatus.InstallFailed, "-"), ("Tools", DriverInstallStatus.Installed, "-"), ("Game", DriverInstallStatus.InstallFailed, "-"));
            // Each installed application's command line must appear in the install log, and for
            // the tools both ToolA and ToolB must be there.
            string log = File.ReadAllText(package.InstallLog);
            Assert.Contains("BrowserSetup.exe /S", log);
            Assert.Contains("OfficeSetup.msi", log);
            Assert.Contains("ToolA.exe /silent", log);
            Assert.Contains("ToolB.exe /silent", log);
            Assert.Equal(2, restarts);
            // After the run nothing is installing, and every entry of the shown list is operable
            // and unchecked again.
            Assert.False(vm.IsInstalling);
            Assert.All(vm.CurrentInfos, d => Assert.True(d.CanOperate && !d.IsChecked));
        }

        /// <summary>
        /// Cancelling right after the start lets the running entry, Browser, finish while the rest
        /// stay not installed.
        /// </summary>
        [Fact]
        public async Task CancelStopsAfterTheRunningEntry()
        {
            using var package = new SamplePackage();
            var vm = await SamplePackage.Load(new HomePageViewModel());
            int restarts = 0;
            vm.RestartOS += (s, e) => restarts++;
            vm.SwitchAppItemCmd.Execute(null);
            vm.SelectAllCommand.Execute(true);

            vm.StartInstallCommand.Execute(null);
            vm.CancelCommand.Execute(null);
            // StartInstallCommand returns before the installs end, so the test waits for
            // IsInstalling to drop before checking.
            await SamplePackage.Until(() => !vm.IsInstalling);

            AssertEntries(vm, ("Browser", DriverInstallStatus.Installed, "120.0"), ("Office", DriverInstallStatus.NotInstalled, "-"),
                ("Manual", DriverInstallStatus.NotInstalled, "-"), ("Tools", DriverInstallStatus.NotInstalled, "-"), ("Game", DriverInstallStatus.NotInstalled, "-"));
            // IsCanceled stays set after the run while IsCanceling has cleared, and one restart
            // prompt is still raised.
            Assert.True(vm.IsCanceled);
            Assert.False(vm.IsCanceling);
            Assert.Equal(1, restarts);
            Assert.All(vm.CurrentInfos, d => Assert.True(d.CanOperate));
        }

        /// <summary>
        /// Walks the header's three states: null while some but not all checkable entries are
        /// checked, true when all are, false when none are.
        /// </summary>
        [Fact]
        public async Task TheHeaderFollowsTheCheckedEntriesOfTheShownList()
        {
            using var package = new SamplePackage();
            package.StoreDriver("SerialIO/SerialIO.inf");
            var vm = await SamplePackage.Load(new HomePageViewModel());
            // SerialIO is in the driver store, so its entry counts as installed and is kept out of
            // the checkable set.
            var installable = vm.DriverInfos.Where(d => d.DirName != "SerialIO").ToList();

            installable[0].ItemCheckedCommand.Execute(installable[0]);
            Assert.Null(vm.IsAllSelected);
            installable.Skip(1).ToList().ForEach(d => d.ItemCheckedCommand.Execute(d));
            // The installed entry cannot be checked and does not count.
            Assert.True(vm.IsAllSelected);
            // After the indeterminate command the header reads false, yet the entries stay
            // checked: unchecking one next gives null again.
            vm.IndeterminateCommand.Execute(null);
            Assert.False(vm.IsAllSelected);
            installable[0].ItemUnCheckedCommand.Execute(installable[0]);
            Assert.Null(vm.IsAllSelected);
            installable.Skip(1).ToList().ForEach(d => d.ItemUnCheckedCommand.Execute(d));
            Assert.False(vm.IsAllSelected);

            vm.SelectAllCommand.Execute(true);
            Assert.All(vm.DriverInfos, d => Assert.Equal(d.DirName != "SerialIO", d.IsChecked));
            // Each list keeps its own header state: the application list starts at false, and
            // switching back restores true for the drivers.
            vm.SwitchAppItemCmd.Execute(null);
            Assert.Same(vm.ApplicationInfos, vm.CurrentInfos);
            Assert.False(vm.IsAllSelected);
            vm.SwitchDriverItemCmd.Execute(null);
            Assert.Same(vm.DriverInfos, vm.CurrentInfos);
            Assert.True(vm.IsAllSelected);
            vm.SelectAllCommand.Execute(false);
            Assert.All(vm.DriverInfos, d => Assert.False(d.IsChecked));
        }

        /// <summary>
        /// RunAsSystem must run the command as a scheduled task, leave the tasks folder empty, and
        /// report false when the run step fails.
        /// </summary>
        [Fact]
        public void RunAsSystemRunsAOneTimeTaskAndDeletesIt()
        {
            using var package = new SamplePackage();
            var logger = new RecordingLogger();
            string ran = Path.Combine(package.WorkDir, "ran.txt");
            string tasks = Path.Combine(package.WorkDir, "tasks");

            Assert.True(SystemTaskRunner.RunAsSystem("AutoInstallDriverTest", "echo ran > " + ran, logger));
            Assert.Equal("ran", File.ReadAllText(ran).Trim());
            Assert.Empty(Directory.GetFiles(tasks));

            // Without cmd.exe on PATH the task is created, but /Run fails.
            string onlySchtasks = Directory.CreateDirectory(Path.Combine(package.WorkDir, "bin")).FullName;
            // The link gives the new folder a schtasks.exe without any other program from the
            // Stubs folder.
            File.CreateSymbolicLink(Path.Combine(onlySchtasks, "schtasks.exe"), Path.Combine(SamplePackage.Stubs, "schtasks.exe"));
            var path = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator).Where(d => d != SamplePackage.Stubs);
            // PATH loses the Stubs folder and gains the new one first, so schtasks.exe is found
            // but cmd.exe is not.
            Environment.SetEnvironmentVariable("PATH", string.Join(Path.PathSeparator, path.Prepend(onlySchtasks)));
            logger.Lines.Clear();
            Assert.False(SystemTaskRunner.RunAsSystem("AutoInstallDriverTest", "echo ran", logger));
            Assert.Contains(logger.Lines, line => line.StartsWith("schtasks /Run"));
            // The last schtasks line must be the delete, so the task is removed even after a
            // failed run.
            Assert.StartsWith("schtasks /Delete", logger.Lines.Last(line => line.StartsWith("schtasks")));
            Assert.Empty(Directory.GetFiles(tasks));
        }

        /// <summary>
        /// Collects every message, keeping only the message text of exceptions, so tests can search
        /// the lines.
        /// </summary>
        private sealed class RecordingLogger : ILogger
        {
            public List<string> Lines { get; } = new List<string>();

            public void Info(string message) => Lines.Add(message);

            public void Fatal(string message) => Lines.Add(message);

            public void Fatal(Exception ex) => Lines.Add(ex.Message);
        }

        private static void AssertEntries(HomePageViewModel vm, params (string DirName, DriverInstallStatus Status, string Version)[] expected)
        {
            // Order counts: the current list must match the expected triples one for one.
            Assert.Equal(expected, vm.CurrentInfos.Select(d => (d.DirName, d.InstallStatus, d.Version)));
        }
    }
}
