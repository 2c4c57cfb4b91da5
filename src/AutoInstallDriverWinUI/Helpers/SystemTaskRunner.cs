/*
 * Runs a PowerShell command under the SYSTEM account by registering a one-time scheduled task with
 * schtasks.exe, triggering it, polling until it stops running and then deleting it. Every schtasks
 * call goes through RunSchtasks, which logs the command line and its output and treats exit code 0
 * as success. Each failure after creation deletes the task, so a failed run does not leave it
 * registered.
 */
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Helpers;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class SystemTaskRunner
    {
        /// <summary>
        /// Run a PowerShell command as SYSTEM using schtasks.
        /// </summary>
        /// <param name="taskName">Name of the scheduled task.</param>
        /// <param name="command">PowerShell command to run.</param>
        /// <param name="logger">Logger instance.</param>
        /// <param name="timeoutMs">Maximum wait time in milliseconds.</param>
        public static bool RunAsSystem(
            string taskName,
            string command,
            ILogger logger,
            int timeoutMs = 30000)
        {
            // 1. Create task
            if (!RunSchtasks(
                $"/Create /F /RU SYSTEM /RL HIGHEST " +
                $"/SC ONCE /ST 00:00 " +
                $"/TN \"{taskName}\" " +
                $"/TR \"cmd.exe /c powershell.exe -NoProfile -ExecutionPolicy Bypass -Command \\\"{command}\\\"\"",
                logger))
                return false;

            // 2. Start task
            if (!RunSchtasks($"/Run /TN \"{taskName}\"", logger))
            {
                // The task was created but could not be started, so it is removed before reporting
                // failure.
                RunSchtasks($"/Delete /TN \"{taskName}\" /F", logger);
                return false;
            }

            // 3. Wait for completion
            if (!WaitForTaskFinish(taskName, timeoutMs, logger))
            {
                // A timeout means the status never reached a finished state within timeoutMs.
                logger.Fatal("SYSTEM task timeout.");
                RunSchtasks($"/Delete /TN \"{taskName}\" /F", logger);
                return false;
            }

            // 4. Clean up
            RunSchtasks($"/Delete /TN \"{taskName}\" /F", logger);

            // True means the task stopped running, including the Could not start and Disabled
            // states, so it does not confirm that the PowerShell command succeeded.
            return true;
        }

        /// <summary>
        /// Execute a schtasks command and log stdout/stderr.
        /// </summary>
        private static bool RunSchtasks(string args, ILogger logger)
        {
            // Every schtasks command line is logged, including the embedded PowerShell command.
            logger.Info("schtasks " + args);

            var psi = new ProcessStartInfo
            {
                FileName = "schtasks.exe",
                Arguments = args,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using var proc = Process.Start(psi);
            string stdOut = proc.StandardOutput.ReadToEnd();
            string stdErr = proc.StandardError.ReadToEnd();

            proc.WaitForExit();

            if (!string.IsNullOrWhiteSpace(stdOut))
                logger.Info(stdOut);

            if (!string.IsNullOrWhiteSpace(stdErr))
                logger.Fatal(stdErr);

            // Only exit code 0 counts as success; output on stderr is logged as Fatal but does not
            // by itself change the result.
            return proc.ExitCode == 0;
        }

        /// <summary>
        /// Poll task status until it finishes or timeout occurs.
        /// </summary>
        private static bool WaitForTaskFinish(string taskName, int timeoutMs, ILogger logger)
        {
            // elapsed grows by 1000 per pass regardless of how long each query took, so the
            // default 30000 allows at most 30 status queries.
            int elapsed = 0;

            while (elapsed < timeoutMs)
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "schtasks.exe",
                    Arguments = $"/Query /TN \"{taskName}\" /FO LIST",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };

                using var proc = Process.Start(psi);
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();

                // The task has completed execution.
                // For ONE_TIME one-shot tasks started with /Run, the status changes to "Ready".
                // "Could not start" means the task did not run correctly.
                // Disabled indicates that it will not actually run.

                // schtasks pads the label, so any white space may stand between "Status:" and the state.
                if (Regex.IsMatch(output, @"Status:\s+(Ready|Could not start|Disabled)"))
                {
                    // The final status listing is logged at Fatal level whichever of the three
                    // states ended the wait.
                    logger.Fatal("output : " + output);
                    return true;
                }

                System.Threading.Thread.Sleep(1000);
                elapsed += 1000;
            }

            // Returns false once the query budget is spent without a finished status, including
            // when the task name is not found and no status line appears.
            return false;
        }
    }
}
