/*
 * Runs the single executable named by InstallFile from the driver's package folder with InstallCmd
 * as its arguments, then waits for it to exit. Success is decided in this order: a path containing
 * "Chipset" passes, then exit code 0, then a non-empty result from
 * CommonHelper.CheckDriverVersion. Anything else, or an exception while starting or waiting, is
 * logged as fatal and returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    public class ExeInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            string exePath = Path.Combine(InstallerFactory.BasePath, driver.DirName, driver.InstallFile);
            if (!File.Exists(exePath))
            {
                logger.Fatal("Executable not found: " + exePath);
                return false;
            }
            return RunProcess(driver, exePath, driver.InstallCmd, logger);
        }

        private bool RunProcess(DriverInfo driver, string fileName, string args, ILogger logger)
        {
            try
            {
                logger.Info("Installing EXE: " + fileName);

                using Process proc = new Process();
                proc.StartInfo.FileName = fileName;
                proc.StartInfo.Arguments = args;
                // UseShellExecute false starts the file directly instead of through the shell,
                // which is what lets CreateNoWindow take effect.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                proc.WaitForExit();

                // Chipset驱动ExeCode为1
                if (fileName.Contains("Chipset"))
                {
                    logger.Info("EXE install success.");
                    return true;
                }

                if (proc.ExitCode == 0)
                {
                    logger.Info("EXE install success.");
                    return true;
                }

                if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
                {
                    logger.Info("EXE install success.");
                    return true;
                }

                logger.Fatal($"EXE install failed, ExitCode={proc.ExitCode}");
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal("EXE install exception: " + ex.Message);
                return false;
            }
        }
    }
}
