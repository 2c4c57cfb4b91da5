/*
 * Installs a provisioning package by generating a PowerShell script and running it in a hidden
 * powershell.exe process. The script's exit code carries the result: errors from
 * Install-ProvisioningPackage are swallowed, and success is judged afterwards by looking the
 * package up again. Standard output and error are captured and logged. A nonzero exit still passes
 * when CommonHelper.CheckDriverVersion returns a non-empty string, and any exception is logged
 * with its full details and returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    /// <summary>
    /// 安装PPKG驱动时，且PPKG路径与安装包不在同一个磁盘时，会报错：拒绝访问临时文件
    /// 错误日志：Setup failed to Access file C:\Users\Public\AppData\Local\Temp\45075298\XMLfile1.xml tokens 0x1B0
    /// </summary>
    internal class PpkgInstaller : IInstaller
    {
        public bool Install(DriverInfo driver, ILogger logger)
        {
            string filePath = Path.Combine(InstallerFactory.BasePath, driver.DirName, driver.InstallFile);
            if (!File.Exists(filePath))
            {
                logger.Fatal("PPKG file not found: " + filePath);
                return false;
            }

            // The path goes inside single-quoted PowerShell literals, where a single quote must be
            // written twice, so "a'b" becomes "a''b".
            string quotedPath = filePath.Replace("'", "''");
            // Braces are doubled because this is an interpolated string, and TEMP and TMP change
            // only for this PowerShell session and what it starts. The script exits 0 only when a
            // package with exactly this path is found, has zero failures, and has a LastResult
            // containing "Success".
            string script = $@"
$env:TEMP = 'C:\Windows\Temp'
$env:TMP  = 'C:\Windows\Temp'

try {{
    Install-ProvisioningPackage -PackagePath '{quotedPath}' -QuietInstall
}} catch {{
    
}}

# 检查安装结果
$pkg = Get-ProvisioningPackage | Where-Object {{ $_.PackagePath -eq '{quotedPath}' }}
if ($pkg -and $pkg.NumberOfFailures -eq 0 -and $pkg.LastResult -like '*Success*') {{
    exit 0
}} else {{
    exit 1
}}
";
            return RunPpkg(driver, script, logger);
        }

        private bool RunPpkg(DriverInfo driver, string command, ILogger logger)
        {
            try
            {
                // The full script text, including the package path, is written to the log.
                logger.Info("Running PPKG command: " + command);

                using Process proc = new ();
                proc.StartInfo.FileName = "powershell.exe";
                // The script contains no double quotes, so wrapping it in them passes it to
                // -Command as a single argument.
                proc.StartInfo.Arguments = $"-NoProfile -ExecutionPolicy Bypass -Command \"{command}\"";
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;

                proc.Start();
                // Both streams are read to the end before WaitForExit, standard error in the
                // background, so a full buffer on either pipe cannot leave both processes waiting on
                // each other.
                var errorTask = proc.StandardError.ReadToEndAsync();
                string output = proc.StandardOutput.ReadToEnd();
                string error = errorTask.Result;
                proc.WaitForExit();

                if (!string.IsNullOrWhiteSpace(output))
                    logger.Info(output);

                if (!string.IsNullOrWhiteSpace(error))
                    logger.Fatal(error);

                if (proc.ExitCode == 0)
                {
                    logger.Info("PPKG installed successfully.");
                    return true;
                }


                if (!string.IsNullOrEmpty(CommonHelper.CheckDriverVersion(driver)))
                {
                    logger.Info("PPKG installed successfully.");
                    return true;
                }

                logger.Fatal($"PPKG install failed, ExitCode={proc.ExitCode}");
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal($"PPKG execution exception: {ex}");
                return false;
            }
        }

    }
}
