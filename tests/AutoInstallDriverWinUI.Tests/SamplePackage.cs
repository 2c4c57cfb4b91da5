using AutoInstallDriverWinUI;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WinUIGallery.ViewModels;
using Xunit;

// The tests share the package folder beside the host exe, PATH and the view model's static lists.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoInstallDriverWinUI.Tests
{
    /// <summary>
    /// Puts stubs/Package where the program looks for it, stubs/ first on PATH and the stand-ins'
    /// stores in a fresh folder; Dispose removes them.
    /// </summary>
    public sealed class SamplePackage : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public static readonly string Stubs = FindStubs();
        private static readonly string ExeDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName);
        // The same path expressions as HomePageViewModel.GetDriverInfos and InstallerFactory.BasePath.
        public static readonly string BinDir = Path.Combine(ExeDir, @"Package\bin");
        private static readonly string InstallDir = Path.Combine(ExeDir, "Package");
        private static readonly string OriginalPath = Environment.GetEnvironmentVariable("PATH");
        private static bool _servicesBuilt;

        public string WorkDir { get; } = Directory.CreateTempSubdirectory("autoinstall-tests-").FullName;

        public string InstallLog => Path.Combine(WorkDir, "install.log");

        public SamplePackage()
        {
            string package = Path.Combine(Stubs, "Package");
            CopyDirectory(Path.Combine(package, "bin"), BinDir);
            foreach (string dir in Directory.GetDirectories(package).Where(d => Path.GetFileName(d) != "bin"))
            {
                CopyDirectory(dir, Path.Combine(InstallDir, Path.GetFileName(dir)));
            }
            // Of the sample's hardware ids only the audio device is present.
            File.WriteAllText(Path.Combine(WorkDir, "devices.txt"), @"HDAUDIO\FUNC_01&VEN_10EC&DEV_0897&SUBSYS_1D72120F\4&2F6C3B1&0&0001" + "\n");
            Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + OriginalPath);
            Environment.SetEnvironmentVariable("PNPUTIL_DEVICES", Path.Combine(WorkDir, "devices.txt"));
            Environment.SetEnvironmentVariable("PNPUTIL_DRIVER_STORE", Path.Combine(WorkDir, "driverstore"));
            Environment.SetEnvironmentVariable("PROVISIONING_STORE", Path.Combine(WorkDir, "provisioning"));
            Environment.SetEnvironmentVariable("SCHTASKS_STORE", Path.Combine(WorkDir, "tasks"));
            Environment.SetEnvironmentVariable("SAMPLE_INSTALL_LOG", InstallLog);
        }

        public static void BuildServices()
        {
            // Ioc.Default can be configured once a process.
            if (!_servicesBuilt)
            {
                AppBuilder.Instance.BuilderServices();
                _servicesBuilt = true;
            }
        }

        /// <summary>
        /// Adds an INF of the package to the stand-in driver store, as if it were installed.
        /// </summary>
        public void StoreDriver(string inf)
        {
            using var pnputil = Process.Start("pnputil.exe", new[] { "-i", "-a", Path.Combine(InstallDir, inf) });
            pnputil.WaitForExit();
        }

        /// <summary>
        /// Activates the view model as MainWindow does and waits for the lists and their install state.
        /// </summary>
        public static async Task<HomePageViewModel> Load(HomePageViewModel vm)
        {
            var loaded = new TaskCompletionSource();
            var stateChecked = new TaskCompletionSource();
            vm.LoadCompleted += (s, e) => loaded.TrySetResult();
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(vm.IsLoading) && !vm.IsLoading)
                {
                    stateChecked.TrySetResult();
                }
            };
            vm.IsActive = true;
            await loaded.Task.WaitAsync(Timeout);
            await stateChecked.Task.WaitAsync(Timeout);
            return vm;
        }

        public static async Task Install(HomePageViewModel vm)
        {
            vm.StartInstallCommand.Execute(null);
            await Until(() => !vm.IsInstalling);
        }

        public static async Task Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Timeout)
                {
                    throw new TimeoutException();
                }
                await Task.Delay(20);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", OriginalPath);
            Directory.Delete(BinDir, true);
            Directory.Delete(InstallDir, true);
            Directory.Delete(WorkDir, true);
        }

        private static void CopyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
        }

        private static string FindStubs()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "stubs");
        }
    }
}
