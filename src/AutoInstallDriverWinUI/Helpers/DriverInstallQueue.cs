/*
 * Installs one entry at a time: the entry itself, then the entries hidden from the list that share its
 * folder, each through the installer that its install file asks for. Returns when all are done.
 */
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Installers;
using AutoInstallDriverWinUI.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class DriverInstallQueue
    {
        private static readonly object _installLock = new object();
        // Made once: each NLogLogger repeats the log folders' purge.
        private static readonly ILogger _logger = new NLogLogger();

        public static void InstallDriver(DriverInstallInfo info, ObservableCollection<DriverInfo> allInfos)
        {
            lock (_installLock)
            {
                DriverInfo driver = info.Driver;
                var hiddenInfos = allInfos.Where(d => !string.IsNullOrEmpty(d.IsVisibility) && d.IsVisibility != "1" && d.DirName == driver.DirName).ToList();
                int steps = hiddenInfos.Count + 1;

                bool success = Install(driver);
                info.OnProgress?.Invoke(100.0 / steps);
                for (int i = 0; i < hiddenInfos.Count; i++)
                {
                    Install(hiddenInfos[i]);
                    info.OnProgress?.Invoke(100.0 * (i + 2) / steps);
                }

                string version = CommonHelper.CheckDriverVersion(driver);
                if (!string.IsNullOrEmpty(version))
                {
                    driver.Version = version;
                }
                info.CallBack?.Invoke(success, driver);
            }
        }

        /// <summary>
        /// An unsupported install file or an installer's exception is a logged failure.
        /// </summary>
        private static bool Install(DriverInfo driver)
        {
            try
            {
                IInstaller installer = InstallerFactory.CreateInstaller(driver);
                if (installer == null)
                {
                    _logger.Fatal("Unsupported install file: " + driver.InstallFile);
                    return false;
                }
                _logger.Info("Install start: " + driver.DirName);
                return installer.Install(driver, _logger);
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                return false;
            }
        }
    }
}
