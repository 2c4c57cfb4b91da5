/*
 * Runs the one batch file named by InstallFile in the driver's package folder through cmd.exe,
 * waits for it, and turns the exit code into a success flag. A missing file fails before any
 * process starts. A nonzero exit still counts as success when CommonHelper.CheckDriverVersion
 * returns a non-empty string, and any exception while starting or waiting is logged and reported
 * as failure.
 */
namespace AutoInstallDriverWinUI.Installers
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using AutoInstallDriverWinUI.Abstractions;
    using AutoInstallDriverWinUI.Helpers;
    using AutoInstallDriverWinUI.Models;

    public class BatInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            string batPath = Path.Combine(InstallerFactory.BasePath, driver.DirName, driver.InstallFile);
            if (!File.Exists(batPath))
            {
                logger.Fatal("BAT file not found: " + batPath);
                return false;
            }
            return RunCmd(driver, batPath, logger);
        }

        private bool RunCmd(DriverInfo driver, string batPath, ILogger logger)
        {
            try
            {
                logger.Info("Running BAT: " + batPath);

                using Process proc = new Process();
                proc.StartInfo.FileName = "cmd.exe";
                // /c runs the script and then closes the shell, and the quotes keep a path with
                // spaces as one argument.
                proc.StartInfo.Arguments = "/c \"" + batPath + "\"";
                // The working directory is the batch file's own folder, so relative paths inside
                // the script resolve against the package.
                proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(batPath);
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                proc.WaitForExit();
                if (proc.ExitCode == 0)
                {
                    logger.Info("BAT executed successfully.");
                    return true;
                }

                if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
                {
                    logger.Info("BAT executed successfully.");
                    return true;
                }
                logger.Fatal($"BAT execution failed, ExitCode={proc.ExitCode}");
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal("BAT execution exception: " + ex.Message);
                return false;
            }
        }
    }
}
