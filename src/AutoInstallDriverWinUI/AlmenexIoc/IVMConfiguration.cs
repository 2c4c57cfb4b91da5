/*
 * Fluent contract: SetSysConfigs and Initialize return the configuration for chaining, while
 * AddSysConfig adds one key-value pair.
 */
using Microsoft.UI.Xaml;
using System.Collections.Generic;
using WinUIGallery.ViewModels;

namespace AutoInstallDriverWinUI.AlmenexIoc;

public interface IVMConfiguration
{
    bool IsAc { get; }

    IVMConfiguration SetSysConfigs(IDictionary<string, string> sysConfigs);

    void AddSysConfig(string key, string value);

    IVMConfiguration Initialize();
}
