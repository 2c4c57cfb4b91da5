/*
 * Installs every .inf file found in the driver's package folder and all its subfolders through
 * pnputil, one process at a time. Each file passes on exit code 0 or on a non-empty
 * CommonHelper.CheckDriverVersion result. The per-file results are ANDed, and a failed overall
 * result gets one more version check before it is returned. An existing folder with no .inf files
 * fails, and because there is no try/catch here, an exception from starting pnputil propagates to
 * the caller.
 */
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    public class InfInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            string infDirPath = Path.Combine(InstallerFactory.BasePath, driver.DirName);
            if (!Directory.Exists(infDirPath))
            {
                logger.Fatal("INF directory not found: " + infDirPath);
                return false;
            }

            // 搜索目录下所有 INF 文件
            string[] files = Directory.GetFiles(infDirPath, "*.inf", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                logger.Fatal("No INF files found.");
                return false;
            }

            bool success = true;
            foreach (var file in files)
            {
                logger.Info("Installing INF: " + file);
                // &= does not short-circuit, so every INF is attempted even after one fails;
                // outcomes true, false give false.
                success &= RunPnpUtil(driver, file, logger);
            }
            if(!success && !string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
            {
                logger.Info("INF installed successfully.");
                return true;
            }
            return success;
        }

        private bool RunPnpUtil(DriverInfo driver, string inf, ILogger logger)
        {
            using Process proc = new Process();
            proc.StartInfo.FileName = "pnputil.exe";
            // -a adds the package to the driver store and -i installs it on matching devices,
            // while the quotes keep paths with spaces intact.
            proc.StartInfo.Arguments = "-i -a \"" + inf + "\"";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
            if (proc.ExitCode == 0)
            {
                logger.Info("INF installed successfully.");
                return true;
            }

            if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
            {
                logger.Info("INF installed successfully.");
                return true;
            }

            logger.Fatal($"INF install failed: ExitCode={proc.ExitCode} inf={inf}");
            return false;
        }
    }
}
