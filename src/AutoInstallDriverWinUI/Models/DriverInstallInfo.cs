using System;

namespace AutoInstallDriverWinUI.Models
{
    /// <summary>
    /// One install request. The entry is copied, so the install works off the UI thread on its own
    /// object and reports back through OnProgress (percent) and CallBack (success, copy).
    /// </summary>
    public class DriverInstallInfo
    {
        public DriverInstallInfo(DriverInfo driver)
        {
            Driver = new DriverInfo(driver);
        }

        public DriverInfo Driver { get; }

        public Action<double> OnProgress { get; set; }

        public Action<bool, DriverInfo> CallBack { get; set; }
    }
}
