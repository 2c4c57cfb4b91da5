/*
 * Observable model for one driver entry: it carries the package location and install instructions
 * the installers read, plus UI state such as checked, enabled, progress, status and action. Every
 * property setter goes through SetProperty, which raises PropertyChanged only when the new value
 * differs, so bound views refresh on real changes. The four command properties are assigned from
 * outside. Two helper methods turn a status or action value into a Chinese or English label
 * depending on the current app language.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AutoInstallDriverWinUI.AppSettings;

namespace AutoInstallDriverWinUI.Models
{
    public class DriverInfo : ObservableObject
    {

        private string? _name;
        public string? Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string? _cnname;
        public string? CNName
        {
            get { return _cnname; }
            set { SetProperty(ref _cnname, value); }
        }

        private string? _enname;
        public string? ENName
        {
            get { return _enname; }
            set { SetProperty(ref _enname, value); }
        }

        /// <summary>
        /// Subfolder under InstallerFactory.BasePath that holds this driver's package; every
        /// installer combines the two.
        /// </summary>
        private string? _dirname;
        public string? DirName
        {
            get { return _dirname; }
            set { SetProperty(ref _dirname, value); }
        }

        /// <summary>
        /// Its extension chooses the installer in InstallerFactory, and an empty string makes
        /// AutoExeInstaller run every .exe in the folder.
        /// </summary>
        private string? _installFile;
        public string? InstallFile
        {
            get { return _installFile; }
            set { SetProperty(ref _installFile, value); }
        }

        /// <summary>
        /// Only ExeInstaller and AutoExeInstaller pass this as command-line arguments; the batch,
        /// MSI, INF and PPKG installers ignore it.
        /// </summary>
        private string? _installCmd;
        public string? InstallCmd
        {
            get { return _installCmd; }
            set { SetProperty(ref _installCmd, value); }
        }

        private string? _version;
        public string? Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }

        private string? _checkVersion;
        public string? CheckVersion
        {
            get { return _checkVersion; }
            set { SetProperty(ref _checkVersion, value); }
        }

        private string? _checkHWID;
        public string? CheckHWID
        {
            get { return _checkHWID; }
            set { SetProperty(ref _checkHWID, value); }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        private bool _isEnable;
        public bool IsEnable
        {
            get { return _isEnable; }
            set { SetProperty(ref _isEnable, value); }
        }

        private string? _isVisibility;
        public string? IsVisibility
        {
            get { return _isVisibility; }
            set { SetProperty(ref _isVisibility, value); }
        }

        /// <summary>
        /// Unlike the other flags this starts true, so a new entry is operable until something
        /// clears it.
        /// </summary>
        private bool _canOperate = true;
        public bool CanOperate
        {
            get { return _canOperate; }
            set { SetProperty(ref _canOperate, value); }
        }
        /// <summary>
        /// No range is enforced; the setter stores any double it is given.
        /// </summary>
        private double _installProgress;
        public double InstallProgress
        {
            get { return _installProgress; }
            set { SetProperty(ref _installProgress, value); }
        }
        /// <summary>
        /// Stored as given; the text shown for it comes from GetDriverInstallStatusText.
        /// </summary>
        private DriverInstallStatus _installStatus;
        public DriverInstallStatus InstallStatus
        {
            get { return _installStatus; }
            set
            {
                SetProperty(ref _installStatus, value);
            }
        }
        private DriverInstallAction _installAction;
        public DriverInstallAction InstallAction
        {
            get { return _installAction; }
            set { SetProperty(ref _installAction, value); }
        }


        /// <summary>
        /// Leaves every field at its default, so all strings and commands are null and only
        /// CanOperate is true, from its initializer.
        /// </summary>
        public DriverInfo()
        {
        }

        /// <summary>
        /// Copies the sixteen data and state properties through their setters but not the four
        /// command properties, so the copy starts with null commands that must be assigned again.
        /// String values are shared references, which is harmless because strings are immutable.
        /// </summary>
        public DriverInfo(DriverInfo driverInfo)
        {
            Name = driverInfo.Name;
            CNName = driverInfo.CNName;
            ENName = driverInfo.ENName;
            DirName = driverInfo.DirName;
            InstallFile = driverInfo.InstallFile;
            InstallCmd = driverInfo.InstallCmd;
            Version = driverInfo.Version;
            CheckVersion = driverInfo.CheckVersion;
            CheckHWID = driverInfo.CheckHWID;
            IsChecked = driverInfo.IsChecked;
            IsEnable = driverInfo.IsEnable;
            IsVisibility = driverInfo.IsVisibility;
            CanOperate = driverInfo.CanOperate;
            InstallProgress = driverInfo.InstallProgress;
            InstallStatus = driverInfo.InstallStatus;
            InstallAction = driverInfo.InstallAction;
        }

        #region 命令
        /// <summary>
        /// The setter uses SetProperty, so a view bound to the command notices when it is replaced.
        /// </summary>
        public RelayCommand<DriverInfo>? ItemCheckedCommand
        {
            get { return _itemCheckedCommand; }
            set { SetProperty(ref _itemCheckedCommand, value); }
        }
        private RelayCommand<DriverInfo>? _itemCheckedCommand;

        public RelayCommand<DriverInfo>? ItemUnCheckedCommand
        {
            get { return _itemUnCheckedCommand; }
            set { SetProperty(ref _itemUnCheckedCommand, value); }
        }
        private RelayCommand<DriverInfo>? _itemUnCheckedCommand;

        public RelayCommand<DriverInfo>? InstallDriverCommand
        {
            get { return _installDriverCommand; }
            set { SetProperty(ref _installDriverCommand, value); }
        }
        private RelayCommand<DriverInfo>? _installDriverCommand;

        public RelayCommand<DriverInfo>? UnInstallDriverCommand
        {
            get { return _unInstallDriverCommand; }
            set { SetProperty(ref _unInstallDriverCommand, value); }
        }
        private RelayCommand<DriverInfo>? _unInstallDriverCommand;
        #endregion

        #region 一般方法
        /// <summary>
        /// Maps a status to its label: a CurrentLanguage of "zh-CN" lower-cases to "zh-cn" and
        /// gives the Chinese text, while "en-US" gives "Installed" for
        /// DriverInstallStatus.Installed. Unknown values fall back to the not-installed label. The
        /// method uses its argument, not this instance's InstallStatus.
        /// </summary>
        public string GetDriverInstallStatusText(DriverInstallStatus status)
        {
            switch (status)
            {
                case DriverInstallStatus.NotInstalled:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "未安装" : "Not Installed";
                case DriverInstallStatus.Installed:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "已安装" : "Installed";
                case DriverInstallStatus.InstallWaiting:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "等待安装" : "Waiting";
                case DriverInstallStatus.Installing:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "安装中" : "Installing";
                case DriverInstallStatus.InstallFailed:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "安装失败" : "Install Failed";
                default:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "未安装" : "Not Installed";
            }
        }

        /// <summary>
        /// Uses the same language test as the status labels. None yields an empty string in either
        /// language, and unknown actions fall back to the install label.
        /// </summary>
        public string GetDriverInstallActionText(DriverInstallAction action)
        {
            switch (action)
            {
                case DriverInstallAction.None:
                    return "";
                case DriverInstallAction.Install:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "安装" : "Install";
                case DriverInstallAction.CancelInstall:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "取消" : "Cancel";
                case DriverInstallAction.UnInstall:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "卸载" : "Uninstall";
                default:
                    return AppSetting.CurrentLanguage.ToLower().StartsWith("zh") ? "安装" : "Install";
            }
        }
        #endregion
    }
}
