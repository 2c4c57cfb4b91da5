/*
 * Picks an installer from the lower-cased extension of InstallFile, so "Setup.EXE" gives
 * ExeInstaller. An empty name, or a name with no extension, gives AutoExeInstaller. An unlisted
 * extension such as ".zip" gives null, which callers must handle.
 */
using System.Diagnostics;
using System.IO;
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.Models;

namespace AutoInstallDriverWinUI.Installers
{
    public static class InstallerFactory
    {
        public static IInstaller? CreateInstaller(DriverInfo driver)
        {
            string ext = "";
            if (driver.InstallFile != "")
            {
                ext = Path.GetExtension(driver.InstallFile).ToLower();
            }
            switch (ext)
            {
                case ".exe": return new ExeInstaller();
                case ".msi": return new MsiInstaller();
                case ".bat": return new BatInstaller();
                case ".inf": return new InfInstaller();
                case ".ppkg": return new PpkgInstaller();
                case "": return new AutoExeInstaller();
                default: return null;
            }
        }

        /// <summary>
        /// This is the package root every installer combines with DirName: a "Package" folder
        /// beside the running executable. It is computed once, before the class is first used.
        /// </summary>
        public static string BasePath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "Package");
    }
}
