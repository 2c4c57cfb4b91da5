/*
 * Installs a driver whose entry has no install file by running each .exe found directly in its
 * package folder, in the order Directory.GetFiles returns them. Each run gets the driver's
 * InstallCmd as its arguments, Install waits for one to finish before starting the next, and the
 * overall result is the AND of all the runs.
 */
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    public class AutoExeInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            // 查找目录下所有 exe 文件
            string basePath = Path.Combine(InstallerFactory.BasePath, driver.DirName);

            if (!Directory.Exists(basePath))
            {
                logger.Fatal("Directory not found: " + basePath);
                return false;
            }

            string[] exeFiles = Directory.GetFiles(basePath, "*.exe");
            // success starts true, so a folder with no .exe files reports success. The
            // non-short-circuit &= still runs the later files after a failure, so results true,
            // false, true give false.
            bool success = true;
            foreach (string exeFile in exeFiles)
            {
                logger.Info("Auto installing EXE: " + exeFile);
                success &= RunProcess(driver, exeFile, driver.InstallCmd, logger);
            }
            return success;
        }

        private bool RunProcess(DriverInfo driver, string exe, string args, ILogger logger)
        {
            using Process proc = new Process();
            proc.StartInfo.FileName = exe;
            proc.StartInfo.Arguments = args;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
            if (proc.ExitCode == 0)
            {
                logger.Info("Install success.");
                return true;
            }

            // A nonzero exit still counts as success when CommonHelper.CheckDriverVersion returns
            // any non-empty string.
            if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
            {
                logger.Info("Install success.");
                return true;
            }
            logger.Fatal($"Install failed: {exe}, ExitCode={proc.ExitCode}");
            return false;
        }
    }
}
