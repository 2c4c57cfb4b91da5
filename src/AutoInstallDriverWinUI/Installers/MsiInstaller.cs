/*
 * Installs the .msi named by InstallFile from the driver's package folder by running msiexec and
 * waiting for it. A missing file fails before any process starts. Exit code 0 counts as success,
 * and so does a nonzero exit when CommonHelper.CheckDriverVersion returns a non-empty string. An
 * exception while starting or waiting is logged and returns false, and InstallCmd is not used
 * here.
 */
using System;
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    public class MsiInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            string msiPath = Path.Combine(InstallerFactory.BasePath, driver.DirName, driver.InstallFile);
            if (!File.Exists(msiPath))
            {
                logger.Fatal("MSI not found: " + msiPath);
                return false;
            }

            // /i installs the package and /qn suppresses all UI so it runs unattended; the path is
            // quoted to survive spaces.
            string cmd = "/i \"" + msiPath + "\" /qn";
            return RunMsiexec(driver, cmd, logger);
        }

        private bool RunMsiexec(DriverInfo driver, string args, ILogger logger)
        {
            try
            {
                // The whole argument string, including the full package path, goes to the log.
                logger.Info("Installing MSI: " + args);

                using Process proc = new Process();
                proc.StartInfo.FileName = "msiexec.exe";
                proc.StartInfo.Arguments = args;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                proc.WaitForExit();
                if (proc.ExitCode == 0)
                {
                    logger.Info("MSI install success.");
                    return true;
                }

                if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
                {
                    logger.Info("MSI installed successfully.");
                    return true;
                }

                logger.Fatal($"MSI install failed, ExitCode={proc.ExitCode}");
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal("MSI install exception: " + ex.Message);
                return false;
            }
        }
    }
}
