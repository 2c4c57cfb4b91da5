/*
 * System lookups shared by the view model and the installers: BIOS serial number, registry values,
 * installed versions of drivers and programs, and files beside the exe.
 */
using AutoInstallDriverWinUI.Models;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class CommonHelper
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The BIOS serial number, trimmed; empty on any failure.
        /// </summary>
        public static string GetSerialNumber()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS");
                foreach (var bios in searcher.Get())
                {
                    return bios["SerialNumber"]?.ToString().Trim() ?? "";
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Value name of key "SYSTEM" + subKey in the 64-bit view of hive; defaultValue when missing
        /// or on any failure.
        /// </summary>
        public static object RegistrySystemKeyRead(RegistryHive hive, string subKey, string name, object defaultValue)
        {
            try
            {
                using var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
                using var key = baseKey.OpenSubKey("SYSTEM" + subKey);
                return key?.GetValue(name, defaultValue) ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string CheckDriverVersion(DriverInfo driver)
        {
            return CheckDriverVersion(driver.CheckVersion, driver.InstallFile);
        }

        /// <summary>
        /// The installed version of what checkVersion names: for an .inf or .ppkg install file the
        /// driver store, else the installed programs. Empty when nothing matches or on any failure.
        /// </summary>
        public static string CheckDriverVersion(string checkVersion, string installFile)
        {
            if (string.IsNullOrEmpty(checkVersion))
            {
                return "";
            }
            try
            {
                string ext = Path.GetExtension(installFile ?? "").ToLower();
                return ext == ".inf" || ext == ".ppkg" ? GetDriverStoreVersion(checkVersion) : GetInstalledProgramVersion(checkVersion);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// From the entries of "pnputil /enum-drivers", the first that mentions checkVersion: the
        /// version after the date on its "Driver Version" line.
        /// </summary>
        private static string GetDriverStoreVersion(string checkVersion)
        {
            var psi = new ProcessStartInfo
            {
                FileName = "pnputil.exe",
                Arguments = "/enum-drivers",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using var p = Process.Start(psi);
            string output = p!.StandardOutput.ReadToEnd();
            p.WaitForExit();

            foreach (string entry in Regex.Split(output, @"\r?\n\s*\r?\n"))
            {
                if (entry.IndexOf(checkVersion, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                Match match = Regex.Match(entry, @"Driver Version\s*:\s*\S+\s+(\S+)");
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }
            return "";
        }

        /// <summary>
        /// The DisplayVersion of the first program under the Uninstall keys of HKLM, 64-bit view then
        /// 32-bit view, whose DisplayName contains checkVersion.
        /// </summary>
        private static string GetInstalledProgramVersion(string checkVersion)
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var uninstall = baseKey.OpenSubKey(UninstallKey);
                if (uninstall == null)
                {
                    continue;
                }
                foreach (string name in uninstall.GetSubKeyNames())
                {
                    using var program = uninstall.OpenSubKey(name);
                    string displayName = program?.GetValue("DisplayName")?.ToString();
                    if (displayName != null && displayName.Contains(checkVersion))
                    {
                        return program.GetValue("DisplayVersion")?.ToString() ?? "";
                    }
                }
            }
            return "";
        }

        public static async Task<string> ReadTextFromFile(string path)
        {
            return await File.ReadAllTextAsync(path);
        }

        /// <summary>
        /// A bitmap of Assets/relativePath in the exe folder.
        /// </summary>
        public static ImageSource GetImageSource(string relativePath)
        {
            return new BitmapImage(new Uri(Path.Combine(AppContext.BaseDirectory, "Assets", relativePath)));
        }
    }
}
