/*
 * Base of the view models: an ObservableRecipient whose public string properties are filled from a
 * language table, each from the key of the same name.
 */
using AutoInstallDriverWinUI.AppSettings;
using AutoInstallDriverWinUI.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Reflection;

namespace AutoInstallDriverWinUI.ViewModels
{
    public class ViewModelBase : ObservableRecipient
    {
        /// <summary>
        /// Sets every public string property of item whose name is a key of texts, on the UI thread,
        /// because the properties are bound to the pages.
        /// </summary>
        public void RefreshUIString(Dictionary<string, string> texts, ViewModelBase item)
        {
            UIHelper.BeginInvokeOnUI(() =>
            {
                foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.PropertyType == typeof(string) && property.CanWrite && texts.TryGetValue(property.Name, out string text))
                    {
                        property.SetValue(item, text);
                    }
                }
            });
        }

        /// <summary>
        /// Fills this view model's texts from the current language, once AppSetting has loaded it.
        /// </summary>
        public void LoadLanguage()
        {
            if (AppSetting.Languages.TryGetValue(AppSetting.CurrentLanguage, out Dictionary<string, string> texts))
            {
                RefreshUIString(texts, this);
            }
        }
    }
}
