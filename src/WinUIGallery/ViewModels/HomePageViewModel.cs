/*
 * Backs a home page that lists drivers and applications, finds out which are already installed,
 * and installs the checked ones one at a time. The constructor fills the machine name, OS caption,
 * brand flags and serial number. Activation loads the language, then InitSoftWareList decrypts and
 * filters both package lists, assigns names and commands, publishes CurrentInfos, and starts
 * background passes that probe each item's version and post the results to the UI thread. The
 * selection commands and per-item handlers keep IsAllSelected in step with the items that are not
 * installed. StartInstallCommand walks those items in order, checking IsCanceling between items,
 * and raises RestartOS when at least one install succeeded.
 */
using AutoInstallDriverWinUI.Abstractions;
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Helpers;
using AutoInstallDriverWinUI.Models;
using AutoInstallDriverWinUI.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using Windows.Storage;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Preview.Notes;
using AutoInstallDriverWinUI.Config;
using AutoInstallDriverWinUI.Define;
using System.Security.Cryptography;
using Windows.Media.Protection.PlayReady;

namespace WinUIGallery.ViewModels;

/// <summary>
/// 首页的数据视图模型。
/// <para>
/// 用于管理驱动和应用的列表及安装
/// </para>
/// </summary>
public class HomePageViewModel : ViewModelBase
{

    /// <summary>
    /// Assigned through SetUiRecoverService. StartInstallCommand calls it without a null check for
    /// items whose DirName contains "VGA", so it must be set before an install that includes such
    /// an item.
    /// </summary>
    private UiRecoverService _uiRecoverService;
    //发送重启通知
    public event EventHandler? RestartOS;
    /// <summary>
    /// Raised only from RequestEncryptedInquire, which passes the caller's flag through unchanged.
    /// </summary>
    public event EventHandler<bool>? EncryptedInquire;
    /// <summary>
    /// Raised as soon as both lists are built, before the background version probes have finished,
    /// so items may still lack their final install state.
    /// </summary>
    public event EventHandler? LoadCompleted;
    //开始安装某个驱动时，请求滚动到该项
    public event EventHandler<DriverInfo>? ScrollToDriverRequested;

    private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
    private PeriodicTimer _timer = new(TimeSpan.FromSeconds(2));
    private CancellationTokenSource _cancellationTokenSource = new();
    private bool _isCanExecute = true;
    /// <summary>
    /// Three states: true when every not-installed item is checked, false when none is, and null
    /// when some but not all are.
    /// </summary>
    private bool? _isAllSelected = false;
    private ObservableCollection<DriverInfo> _driverInfos = [];
    private ObservableCollection<DriverInfo> _applicationInfos = [];
    private ObservableCollection<DriverInfo> _installCollection = [];
    private string _pcName = "";
    private string _windowsProductName = "";
    private string _appVersion = "1.0.0.1";
    /// <summary>
    /// These two flags are written by the two background state passes in InitSoftWareList and read
    /// by the other pass.
    /// </summary>
    private bool _isDriversLoaded = false;
    private bool _isAppsLoaded = false;
    public HomePageViewModel()
    {
        // The logger is created before InitConfig because InitConfig logs through it. It is
        // static, so each new instance replaces the shared logger.
        _logger = new NLogLogger();
        AppSetting.SetSupportLanguage();
        AppSetting.SetDefaultLanguage("");
        InitConfig();
    }

    /// <summary>
    /// The language load runs on a worker thread. InitSoftWareList runs only after it has finished,
    /// because item names are chosen from AppSetting.CurrentLanguage.
    /// </summary>
    protected override async void OnActivated()
    {
        await Task.Run(async () =>
        {
            await AppSetting.LoadLanguage();
        });
        LoadLanguage();
        InitSoftWareList();
        base.OnActivated();
    }

    protected override void OnDeactivated()
    {
        // The token source is cancelled before it is disposed. After this, the instance's timer
        // and token source cannot be used again.
        _cancellationTokenSource.Cancel();
        _timer.Dispose();
        _cancellationTokenSource.Dispose();
        // Both stay null until the lists have loaded.
        CurrentInfos?.Clear();
        DriverInfos.Clear();
        ApplicationInfos.Clear();
        tmpCurrentInfos?.Clear();
        // Removes every messenger registration made for this recipient, so no handler fires on a
        // deactivated view model.
        base.Messenger.UnregisterAll(this);
        base.OnDeactivated();
    }

    public void SetUiRecoverService(UiRecoverService service)
    {
        _uiRecoverService = service;
    }

    /// <summary>
    /// Loads the driver list and the application list at the same time, publishes the driver list
    /// as the visible one, and then fills in install states in the background.
    /// </summary>
    private async void InitSoftWareList()
    {
        var driverTask = Task.Run(async () =>
        {
            // A driver entry is kept only if its CheckHWID is empty or appears in the
            // connected-device list. Each entry starts its own pnputil process, so a list of n
            // drivers starts up to n processes.
            DriverInfos = LoadInfos("data.enc.json", info =>
            {
                return CheckDeviceExists(info.CheckHWID);
            });
            await Parallel.ForEachAsync(DriverInfos, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(2, Environment.ProcessorCount) }, async (item, token) =>
            {
                // Matches any language code beginning with "zh", case-insensitively. For example,
                // "zh-CN" gives CNName and "en-US" gives ENName.
                item.Name = (AppSetting.CurrentLanguage.ToLower().StartsWith("zh")) ? item.CNName : item.ENName;
                // ??= keeps any command already attached to the item and creates one only when
                // none is present.
                item.ItemCheckedCommand ??= new RelayCommand<DriverInfo>(DriverItemChecked);
                item.ItemUnCheckedCommand ??= new RelayCommand<DriverInfo>(DriverItemUnChecked);
            });
        });

        var appTask = Task.Run(async () =>
        {
            // Application entries get only the visibility filter, with no device check.
            ApplicationInfos = LoadInfos("data.app.enc.json");
            await Parallel.ForEachAsync(ApplicationInfos, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(2, Environment.ProcessorCount) }, async (item, token) =>
            {
                item.Name = (AppSetting.CurrentLanguage.ToLower().StartsWith("zh")) ? item.CNName : item.ENName;
                item.ItemCheckedCommand ??= new RelayCommand<DriverInfo>(DriverItemChecked);
                item.ItemUnCheckedCommand ??= new RelayCommand<DriverInfo>(DriverItemUnChecked);
            });
        });

        // Both lists must be complete before CurrentInfos is published and LoadCompleted fires.
        await Task.WhenAll(driverTask, appTask);

        // The drivers tab is shown first. tmpCurrentInfos is paired with the unfiltered driver
        // list, because the install queue receives the unfiltered list.
        CurrentInfos = DriverInfos;
        tmpCurrentInfos = tmpDriverInfos;
        LoadCompleted?.Invoke(this, EventArgs.Empty);
        // Commands ignore input until this is set. It is set after LoadCompleted handlers have
        // run.
        _isLoadCompleted = true;

        // Stays true until the second of the two state passes below has finished.
        IsLoading = true;

        // The driver and application state passes run independently. Each sets its own done flag
        // and then checks the other's, so the pass that finishes second is the one that clears
        // IsLoading on the UI thread. The barrier keeps each flag's write ahead of the other's read,
        // so two passes that end together cannot both miss each other.
        _ = Task.Run(async () =>
        {
            await Parallel.ForEachAsync(DriverInfos, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(2, Environment.ProcessorCount) }, async (item, token) =>
            {
                // The version probe runs on the worker thread. Only the property updates are
                // posted to the UI thread.
                ApplyInstallStateAsync(item);
            });
            _isDriversLoaded = true;
            Thread.MemoryBarrier();
            if (_isAppsLoaded)
            {
                UIHelper.BeginInvokeOnUI(() =>
                {
                IsLoading = false;
                });
            }
        });

        _ = Task.Run(async () =>
        {
            await Parallel.ForEachAsync(ApplicationInfos, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(2, Environment.ProcessorCount) }, async (item, token) =>
            {
                ApplyInstallStateAsync(item);
            });
            _isAppsLoaded = true;
            Thread.MemoryBarrier();
            if (_isDriversLoaded)
            {
                UIHelper.BeginInvokeOnUI(() =>
                {
                IsLoading = false;
                });

            }
        });
    }

    /// <summary>
    /// Hold each list exactly as it was decoded, including hidden entries and entries for absent
    /// devices. They are static, so all instances share them.
    /// </summary>
    public static ObservableCollection<DriverInfo> tmpDriverInfos;
    public static ObservableCollection<DriverInfo> tmpAppInfos;
    /// <summary>
    /// Builds a filtered copy of a decoded list. An entry is kept when IsVisibility is empty or "1"
    /// and extraFilter, if given, returns true. For example, "0" is dropped and "" is kept. A null
    /// or empty decode gives an empty collection.
    /// </summary>
    private ObservableCollection<DriverInfo> LoadInfos(string jsonFile, Func<DriverInfo, bool>? extraFilter = null)
    {
        var list = new ObservableCollection<DriverInfo>();
        var tmplist = GetDriverInfos(jsonFile);
        // The raw list is stored only for these two exact, case-sensitive file names. Any other
        // name is filtered without being stored.
        if (jsonFile == "data.enc.json")
        {
            tmpDriverInfos = tmplist;
        }
        else if (jsonFile == "data.app.enc.json")
        {
            tmpAppInfos = tmplist;
        }
        if (tmplist == null || tmplist.Count == 0)
        {
            return list;
        }
        foreach (var driver in tmplist)
        {
            if (!string.IsNullOrEmpty(driver.IsVisibility) && driver.IsVisibility != "1") continue;
            if (extraFilter != null && !extraFilter(driver)) continue;
            list.Add(driver);
        }
        return list;
    }

    /// <summary>
    /// Created in InitConfig and static, so each new instance replaces it.
    /// </summary>
    private static AppConfig config;
    private static ILogger _logger;
    /// <summary>
    /// The unfiltered list for the visible tab. UpdateSelectedState switches it together with
    /// CurrentInfos, and StartInstallCommand passes it to DriverInstallQueue.InstallDriver.
    /// </summary>
    public static ObservableCollection<DriverInfo> tmpCurrentInfos;
    /// <summary>
    /// Fills PCName, the brand flags, WindowsProductName and SerialNumber. The two try blocks are
    /// separate, so a failed registry read does not stop the OS name lookup.
    /// </summary>
    private void InitConfig()
    {
        // compare customize
        try
        {
            config = AppConfig.CreateInstance();
            var currManufacturer = CommonHelper.RegistrySystemKeyRead(RegistryHive.LocalMachine, @"\HardwareConfig\current", "SystemManufacturer", "").ToString();
            var currProductName = CommonHelper.RegistrySystemKeyRead(RegistryHive.LocalMachine, @"\HardwareConfig\current", "SystemProductName", "").ToString();
            // Both values are required. If either is empty, the machine name is shown instead of a
            // half-filled two-line label.
            if (!string.IsNullOrEmpty(currManufacturer) && !string.IsNullOrEmpty(currProductName))
            {
                PCName = currManufacturer + "\r\n" + currProductName;
            }
            else
            {
                PCName = Environment.MachineName;
            }

            // The warning is raised only when the build targets Welvolin but the registry
            // manufacturer is something else. The name is compared case-insensitively.
            if (currManufacturer.Equals("welvolin", StringComparison.CurrentCultureIgnoreCase) == false && config.settings.customizeTarget==Customize.Welvolin)
            {
                IsBrandWarning = true;
            }

            // The title logo depends only on the customize target, not on the registry
            // manufacturer.
            if (config.settings.customizeTarget == Customize.Welvolin)
            {
                IsShowTitleLogo = true;
            }
        }
        catch (Exception)
        {
            // If the config or the registry read throws, both brand flags keep their default of
            // false, because they are set after those calls.
            PCName = Environment.MachineName;
        }
        try
        {
            // An empty or null caption, or a WMI failure, falls back to "Windows 11". The failure
            // case is also logged.
            string osname = GetOsName();
            if (!string.IsNullOrEmpty(osname))
            {
                WindowsProductName = osname;
            }
            else
            {
                WindowsProductName = "Windows 11";
            }
        }
        catch (Exception e)
        {
            _logger.Fatal("WindowsProductName error:" + e.Message);
            WindowsProductName = "Windows 11";
        }

        SerialNumber = CommonHelper.GetSerialNumber();
    }

    /// <summary>
    /// get OS name
    /// </summary>
    /// <returns></returns>
    public static string? GetOsName()
    {
        // Returns the Caption of the first Win32_OperatingSystem instance with every "Microsoft "
        // removed. For example, "Microsoft Windows 11 Pro" becomes "Windows 11 Pro". Returns null
        // when there is no instance or the caption is null.
        using var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
        foreach (var os in searcher.Get())
        {
            return os["Caption"]?.ToString().Replace("Microsoft ", "");
        }
        return null;
    }

    /// <summary>
    /// Sets the state synchronously from the DriverInfo overload of CheckDriverVersion. A non-empty
    /// version means installed, no action, and disabled. An empty one means install action, not
    /// installed, and enabled.
    /// </summary>
    private void ApplyInstallState(DriverInfo info)
    {
        var version = CommonHelper.CheckDriverVersion(info);
        if (!string.IsNullOrEmpty(version))
        {
            info.Version = version;
            info.InstallStatus = DriverInstallStatus.Installed;
            info.InstallAction = DriverInstallAction.None;
            info.IsEnable = false;
        }
        else
        {
            info.InstallAction = DriverInstallAction.Install;
            info.InstallStatus = DriverInstallStatus.NotInstalled;
            info.IsEnable = true;
            // Keeps a version already on the item and uses "-" only when none is present.
            info.Version = string.IsNullOrEmpty(info.Version) ? "-" : info.Version;
        }
    }
    /// <summary>
    /// Probes on the calling thread through the CheckVersion/InstallFile overload. It then posts
    /// the same state mapping as ApplyInstallState to the UI thread, because these properties are
    /// bound to the view.
    /// </summary>
    private void ApplyInstallStateAsync(DriverInfo info)
    {
        // The probe runs here, outside the posted lambda, so the UI thread never waits on the
        // version check.
        var version = CommonHelper.CheckDriverVersion(info.CheckVersion, info.InstallFile);
        UIHelper.BeginInvokeOnUI(() =>
        {
            if (!string.IsNullOrEmpty(version))
            {
                info.Version = version;
                info.InstallStatus = DriverInstallStatus.Installed;
                info.InstallAction = DriverInstallAction.None;
                info.IsEnable = false;
            }
            else
            {
                info.InstallAction = DriverInstallAction.Install;
                info.InstallStatus = DriverInstallStatus.NotInstalled;
                info.IsEnable = true;
                info.Version = string.IsNullOrEmpty(info.Version) ? "-" : info.Version;
            }
        });
    }

    /// <summary>
    /// Looks under Package\bin next to the running executable. Returns an empty collection when the
    /// file is not recognized as encrypted or when any step throws. Both list files use the same
    /// decPath and pemPath.
    /// </summary>
    public ObservableCollection<DriverInfo> GetDriverInfos(string jsonPath)
    {
        var driverinfos = new ObservableCollection<DriverInfo>();
        try
        {
            //Read the content from the json file
            string exeDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName);
            string encPath = Path.Combine(exeDir, @"Package\bin", jsonPath);
            string decPath = Path.Combine(exeDir, @"Package\bin", "data.dec.json");
            string pemPath = Path.Combine(exeDir, @"Package\bin", "decrypt.pem");

            // Both lists load at once, so each decides on its own answer, not on the shared field.
            bool isEncrypted = EncryptedPackage.IsEncryptedJson(encPath);
            // The shared field keeps the result of whichever list set it last.
            IsEncrypted = isEncrypted;
            if (!isEncrypted)
            {
                return driverinfos;
            }

            // If deserialization yields null, LoadInfos handles it through its null check and
            // returns an empty list.
            driverinfos = (Json.ToObject<ObservableCollection<DriverInfo>>(EncryptedPackage.DecryptJsonFile(encPath, decPath, pemPath)))!;

            _logger.Info("IsEncrypted : " + isEncrypted);

        }
        catch (Exception e)
        {
            // Any failure clears IsEncrypted, logs the exception, and falls through to return the
            // empty collection.
            IsEncrypted = false;
            _logger.Fatal(e);
        }
        return driverinfos;
    }

    public void RequestEncryptedInquire(bool code)
    {
        EncryptedInquire?.Invoke(this, code);
    }

    private static bool CheckDeviceExists(string hwid)
    {
        try
        {
            // An entry with no hardware ID has no device requirement, so it is always kept.
            if (string.IsNullOrEmpty(hwid))
            {
                return true;
            }

            var psi = new ProcessStartInfo
            {
                FileName = "pnputil",
                Arguments = "/enum-devices /connected",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using var p = Process.Start(psi);
            // The output is read to the end before WaitForExit, so a child process that fills the
            // redirected pipe cannot block while the parent waits. The hardware ID is then matched
            // as a case-insensitive substring of the whole listing.
            var output = p!.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.IndexOf(hwid, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        catch (Exception e)
        {
            _logger.Fatal("CheckDeviceExists execution exception: " + e.Message);
            // A failed run counts as "device absent", so the entry is dropped from the driver
            // list.
            return false;
        }
    }


    /// <summary>
    /// Created on first access. It checks or unchecks every not-installed item on the visible tab,
    /// leaving installed items unchanged. ToList takes a snapshot before any IsChecked change
    /// notifications fire.
    /// </summary>
    public RelayCommand<bool> SelectAllCommand => _selectAllCommand ?? (_selectAllCommand = new RelayCommand<bool>(
    (isOn) =>
    {
    if (!_isLoadCompleted)
        {
            return;
        }
        if (isOn)
        {
            foreach (var item in CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList())
            {
            item.IsChecked = true;
        }
        }
        else if(!isOn)
        {
            foreach (var item in CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList())
                {
                item.IsChecked = false;
            }
        }
        else
        {
            IsAllSelected = false;
        }
    }, (isOn) => _isCanExecute));


    /// <summary>
    /// When every not-installed item is already checked, this resets IsAllSelected to false. For
    /// example, 3 of 3 checked gives false, and 2 of 3 leaves the value unchanged. With no
    /// available items, 0 equals 0, so it also gives false.
    /// </summary>
    public RelayCommand IndeterminateCommand => _indeterminateCommand ?? (_indeterminateCommand = new RelayCommand(
    () =>
    {
    if (!_isLoadCompleted)
        {
            return;
        }
        var availableItems = CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList();
        var total = availableItems.Count;
        var checkedCount = availableItems.Where(d => d.IsChecked).Count();
        if (total == checkedCount)
        {
        IsAllSelected = false;
        }
    }, () => _isCanExecute));

    /// <summary>
    /// The installs run one after another. Each item's install is awaited on a worker thread before
    /// the next one starts, so items never install in parallel.
    /// </summary>
    public RelayCommand StartInstallCommand => _startInstallCommand ?? (_startInstallCommand = new RelayCommand(
    async () =>
    {
    if (!_isLoadCompleted)
        {
            return;
        }

        IsInstalling = true;

        // A snapshot of the not-installed items. Checked ones are marked InstallWaiting up front
        // so the whole queue is visible before the first install starts.
        var selectItem = CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList();
        // Locks every row of the visible tab, installed ones included, until the run ends or is
        // cancelled.
        CurrentInfos.ToList().ForEach(f => f.CanOperate = false);
        selectItem.ForEach(f =>
        {
            if (f.IsChecked)
            {
            f.InstallStatus = DriverInstallStatus.InstallWaiting;
            }
        });
        foreach (var driver in selectItem)
        {
            // Cancellation is checked only between items, so an install already running always
            // finishes first. Waiting items go back to NotInstalled. The count is reset after the
            // restart check, so the check after the loop does not raise RestartOS a second time.
            if (IsCanceling)
            {
                CurrentInfos.ToList().ForEach(f => {
                    f.CanOperate = true;
                    if (f.InstallStatus == DriverInstallStatus.InstallWaiting)
                        f.InstallStatus = DriverInstallStatus.NotInstalled;
                });
                if (_installCompletedCount > 0)
                {
                    RestartOS?.Invoke(this, null);
                }
                _installCompletedCount = 0;
                IsCanceled = true;
                IsCanceling = false;
                break;
            }
            if (driver.IsChecked)
            {
                driver.InstallStatus = DriverInstallStatus.Installing;
                ScrollToDriverRequested?.Invoke(this, driver);
                // Runs the install, and the surrounding recovery calls, off the UI thread. The
                // await keeps the loop on one item at a time.
                await Task.Run(() =>
                {
                    // A case-sensitive substring test. The recovery service is told before and
                    // after each item whose DirName contains "VGA".
                    if (driver.DirName.Contains("VGA"))
                    {
                        _logger.Info("OnDriverInstallStarted ");
                        _uiRecoverService.OnDriverInstallStarted(DriverType.VGA);
                    }

                    // Both callbacks post their work to the UI thread. The success counter is
                    // therefore incremented there, together with the item's final state.
                    DriverInstallQueue.InstallDriver(new DriverInstallInfo(driver)
                    {
                        OnProgress = progressValue =>
                        {
                            UIHelper.BeginInvokeOnUI(() =>
                            {
                                driver.InstallProgress = progressValue;
                            });
                        },
                        CallBack = (success, driveritem) =>
                        {
                            UIHelper.BeginInvokeOnUI(() =>
                            {
                                if (success)
                                {
                                    driver.Version = driveritem.Version;
                                    driver.IsEnable = false;
                                    driver.InstallStatus = DriverInstallStatus.Installed;
                                    driver.InstallAction = DriverInstallAction.None;
                                    _installCompletedCount++;
                                }
                                else
                                {
                                    driver.InstallStatus = DriverInstallStatus.InstallFailed;
                                }
                                // The item is unchecked after it succeeds or fails, so a later run
                                // does not retry it unless the user checks it again.
                                driver.IsChecked = false;
                            });
                        }
                    }, tmpCurrentInfos);

                    //驱动安装后操作，GPU安装后恢复安装GPU控制中心
                    if (driver.DirName.Contains("VGA"))
                    {
                        _logger.Info("OnDriverInstallFinished ");
                        _uiRecoverService.OnDriverInstallFinished(DriverType.VGA, _logger);
                    }
                });
            }
        }
        // Unlocks every row once the loop ends, whether it ran to the end or stopped through
        // cancellation.
        CurrentInfos.ToList().ForEach(f => { f.CanOperate = true; });
        IsInstalling = false;
        // A restart is offered only when at least one item reported success through its callback.
        if (_installCompletedCount > 0)
        {
            RestartOS?.Invoke(this, null);
        }
        _installCompletedCount = 0;
        IsCanceling= false;
    }));

    /// <summary>
    /// Only sets the flag. StartInstallCommand acts on it before the next item.
    /// </summary>
    public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(
        () =>
        {
            IsCanceling = true;
        }));

    /// <summary>
    /// Opens the brand website address through the shell. Any exception is caught and ignored, so
    /// an empty or invalid address does nothing visible.
    /// </summary>
    public RelayCommand GotoWebsiteCommand => _gotoWebsiteCommand ?? (_gotoWebsiteCommand = new RelayCommand(
    () =>
    {
    try
        {
            Process.Start(new ProcessStartInfo { FileName = strBrandWebsite, UseShellExecute = true });
        }
        catch (Exception)
        {
        }
    }));
    /// <summary>
    /// Compares references, so switching to the tab that is already visible does nothing and does
    /// not recompute the selection.
    /// </summary>
    public RelayCommand SwitchDriverItemCmd => _switchDriverItemCmd ?? (_switchDriverItemCmd = new RelayCommand(
        () =>
        {
            if (CurrentInfos != DriverInfos)
            {
                UpdateSelectedState(SoftwareType.Driver);
            }
        }));
    public RelayCommand SwitchAppItemCmd => _switchAppItemCmd ?? (_switchAppItemCmd = new RelayCommand(
        () =>
        {
        if (CurrentInfos != ApplicationInfos)
            {
            UpdateSelectedState(SoftwareType.Application);
        }
    }));

    /// <summary>
    /// Checks the item, then recomputes the header state over the not-installed items. For example,
    /// with 4 available items, 4 checked gives true and 2 checked gives null.
    /// </summary>
    private void DriverItemChecked(DriverInfo driverInfo)
    {
        driverInfo.IsChecked = true;
        var availableItems = CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList();
        var total = availableItems.Count;
        var checkedCount = availableItems.Count(d => d.IsChecked);
        if (total == checkedCount)
        {
            IsAllSelected = true;
            return;
        }
        if (total != checkedCount)
        {
            IsAllSelected = null;
        }
    }

    /// <summary>
    /// Unchecks the item, then recomputes the header state. For example, with 4 available items, 0
    /// checked gives false and 1 checked gives null.
    /// </summary>
    private void DriverItemUnChecked(DriverInfo driverInfo)
    {
        driverInfo.IsChecked = false;
        var availableItems = CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList();
        var total = availableItems.Count;
        var checkedCount = availableItems.Count(d => d.IsChecked);
        if (checkedCount == 0)
        {
            IsAllSelected = false;
            return;
        }
        if (total != checkedCount)
        {
            IsAllSelected = null;
        }
    }

    /// <summary>
    /// Switches the visible list and its unfiltered partner together, then derives the three-state
    /// header. If all are checked the result is true, if none are checked it is false, and
    /// otherwise it is null. With zero available items, 0 equals 0, so the result is true.
    /// </summary>
    private void UpdateSelectedState(SoftwareType softwareType)
    {
        if (softwareType == SoftwareType.Application)
        {
            CurrentInfos = ApplicationInfos;
            tmpCurrentInfos = tmpAppInfos;
        }
        else
        {
            CurrentInfos = DriverInfos;
            tmpCurrentInfos = tmpDriverInfos;
        }
        var availableItems = CurrentInfos.Where(d => d.InstallStatus != DriverInstallStatus.Installed).ToList();
        var total = availableItems.Count;
        var checkedCount = availableItems.Count(d => d.IsChecked);
        if (total == checkedCount)
        {
            IsAllSelected = true;
            return;
        }
        if (checkedCount == 0)
        {
            IsAllSelected = false;
            return;
        }
        IsAllSelected = null;
    }

    /// <summary>
    /// Backing fields for the command properties above. Each is created on first access and reused
    /// after that.
    /// </summary>
    private RelayCommand<bool> _selectAllCommand;
    private RelayCommand _indeterminateCommand;
    private RelayCommand _startInstallCommand;
    private RelayCommand _cancelCommand;
    private RelayCommand _gotoWebsiteCommand;
    private RelayCommand _switchDriverItemCmd;
    private RelayCommand _switchAppItemCmd;
    /// <summary>
    /// English defaults for the bound labels. Each setter raises a change notification for the
    /// view.
    /// </summary>
    private string _strYes = "Yes";
    private string _strNo = "No";
    private string _strExitAsk = "About to exit the program, do you want to exit?";
    private string _strRestartOS = "Restart the computer to complete the installation/update\r\n?";
    private string _strRestartNow = "Restart now";
    private string _strRestartLater = "Restart later";
    private string _strLogoTitle = "";
    private string _strLogoTitleControlCenter = "";
    /// <summary>
    /// A plain public field with no change notification. The commands read it to ignore input until
    /// loading is complete.
    /// </summary>
    public bool _isLoadCompleted = false;
    private string _strSelectAll = "Select all";
    private string _strStartInstall = "Start installation";
    private string _strTitleSelect = "";
    private string _strTitleDriverName = "Name";
    private string _strTitleDriverVersion = "Version";
    private string _strTitleDriverStatus = "Status";
    private string _strTitleDriverOperation = "Action";
    private string _strVersion = "Version";
    private string _strDriversListNotFound = "";
    private string _strCancelInstall = "Cancel installation";
    private string _strCancelInstalling = "Cancel...";
    private string _strBrandWarning = "";
    private string _strBrandWebsite = "";
    private string _strCopied = "Copied";
    private string _strProgressText = "";
    private bool _isAppSelected;
    private ObservableCollection<DriverInfo> _currentInfos;

    /// <summary>
    /// Reset to 0 at the end of every run and on cancellation, so each run counts only its own
    /// successes.
    /// </summary>
    private int _installCompletedCount = 0; // 成功安装计数器
    private int _aPVersionCheck = 0;
    private string _strDrivers = "Drivers";
    private string _strApplications = "Applications";
    private bool _isInstalling = false;
    private bool _isCanceling = false;
    private bool _isCanceled = false;
    private bool _isBrandWarning = false;
    private bool _isShowTitleLogo = false;
    private string _serialNumber = "";
    private bool _isLoading = false;
    /// <summary>
    /// A plain field without change notification. Bindings do not see updates made by
    /// GetDriverInfos.
    /// </summary>
    public bool IsEncrypted = false;
    public string strYes { get => _strYes; set => SetProperty(ref _strYes, value); }
    public string strNo { get => _strNo; set => SetProperty(ref _strNo, value); }
    public string strExitAsk { get => _strExitAsk; set => SetProperty(ref _strExitAsk, value); }

    public string strRestartOS { get => _strRestartOS; set => SetProperty(ref _strRestartOS, value); }

    public string strRestartNow { get => _strRestartNow; set => SetProperty(ref _strRestartNow, value); }

    public string strRestartLater { get => _strRestartLater; set => SetProperty(ref _strRestartLater, value); }

    public string strLogoTitle { get => _strLogoTitle; set => SetProperty(ref _strLogoTitle, value); }
    public string strLogoTitleControlCenter { get => _strLogoTitleControlCenter; set => SetProperty(ref _strLogoTitleControlCenter, value); }
    public string strSelectAll { get => _strSelectAll; set => SetProperty(ref _strSelectAll, value); }

    public string strStartInstall { get => _strStartInstall; set => SetProperty(ref _strStartInstall, value); }

    public string strTitleSelect { get => _strTitleSelect; set => SetProperty(ref _strTitleSelect, value); }
    public string strTitleDriverName { get => _strTitleDriverName; set => SetProperty(ref _strTitleDriverName, value); }

    public string strTitleDriverVersion { get => _strTitleDriverVersion; set => SetProperty(ref _strTitleDriverVersion, value); }

    public string strTitleDriverStatus { get => _strTitleDriverStatus; set => SetProperty(ref _strTitleDriverStatus, value); }

    public string strTitleDriverOperation { get => _strTitleDriverOperation; set => SetProperty(ref _strTitleDriverOperation, value); }

    public string strVersion { get => _strVersion; set => SetProperty(ref _strVersion, value); }

    public string strDriversListNotFound { get => _strDriversListNotFound; set => SetProperty(ref _strDriversListNotFound, value); }

    public string strCancelInstall { get => _strCancelInstall; set => SetProperty(ref _strCancelInstall, value); }
    public string strCancelInstalling { get => _strCancelInstalling; set => SetProperty(ref _strCancelInstalling, value); }

    public string strBrandWarning { get => _strBrandWarning; set => SetProperty(ref _strBrandWarning, value); }
    public string strBrandWebsite { get => _strBrandWebsite; set => SetProperty(ref _strBrandWebsite, value); }
    public string strCopied { get => _strCopied; set => SetProperty(ref _strCopied, value); }
    public string strProgressText { get => _strProgressText; set => SetProperty(ref _strProgressText, value); }
    /// <summary>
    /// Bound to the three-state select-all control. null is the mixed state.
    /// </summary>
    public bool? IsAllSelected
    {
        get => _isAllSelected;
        set => SetProperty(ref _isAllSelected, value);
    }
    public bool IsAppSelected {
        get => _isAppSelected;
        set => SetProperty(ref _isAppSelected, value);
    }

    public ObservableCollection<DriverInfo> DriverInfos
    {
        get => _driverInfos;
        set => SetProperty(ref _driverInfos, value);
    }

    public ObservableCollection<DriverInfo> ApplicationInfos
    {
        get => _applicationInfos;
        set => SetProperty(ref _applicationInfos, value);
    }

    public ObservableCollection<DriverInfo> InstallCollection
    {
        get => _installCollection;
        set => SetProperty(ref _installCollection, value);
    }

    /// <summary>
    /// Always refers to the same instance as either DriverInfos or ApplicationInfos, which lets the
    /// switch commands detect the active tab by reference.
    /// </summary>
    public ObservableCollection<DriverInfo> CurrentInfos
    {
        get => _currentInfos;
        set => SetProperty(ref _currentInfos, value);
    }

    public int APVersionCheck
    {
        get => _aPVersionCheck;
        set => SetProperty(ref _aPVersionCheck, value);
    }

    public string PCName
    {
        get => _pcName;
        set => SetProperty(ref _pcName, value);
    }

    public string WindowsProductName
    {
        get => _windowsProductName;
        set => SetProperty(ref _windowsProductName, value);
    }

    /// <summary>
    /// Read from the executing assembly's file version resource on every get.
    /// </summary>
    public string AppVersion
    {
        get
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }
    }

    public string strDrivers
    {
        get => _strDrivers;
        set => SetProperty(ref _strDrivers, value);
    }
    public string strApplications
    {
        get => _strApplications;
        set => SetProperty(ref _strApplications, value);
    }

    public bool IsInstalling
    {
        get => _isInstalling;
        set => SetProperty(ref _isInstalling, value);
    }
    public bool IsCanceling
    {
        get => _isCanceling;
        set => SetProperty(ref _isCanceling, value);
    }
    public bool IsCanceled
    {
        get => _isCanceled;
        set => SetProperty(ref _isCanceled, value);
    }
    public bool IsBrandWarning
    {
        get => _isBrandWarning;
        set => SetProperty(ref _isBrandWarning, value);
    }
    public bool IsShowTitleLogo
    {
        get => _isShowTitleLogo;
        set => SetProperty(ref _isShowTitleLogo, value);
    }
    public string? SerialNumber
    {
        get => _serialNumber;
        set => SetProperty(ref _serialNumber, value);
    }
    /// <summary>
    /// Set to true after the lists are published, and back to false on the UI thread once both
    /// state passes have finished.
    /// </summary>
    public bool IsLoading
    {
        get=>_isLoading;
        set=>SetProperty(ref _isLoading,value);
    }
}
