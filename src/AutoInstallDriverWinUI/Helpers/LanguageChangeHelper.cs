/*
 * Holds the current interface language and a merged string table, and pushes that table to
 * registered view models. InitialViewModel must run first to register the home page view model.
 * ResetControlStrings then builds the table through SetLanguageAsync and has every registered view
 * model refresh from JsonLan. All callers share the one instance returned by CreateInstance.
 */
using AutoInstallDriverWinUI.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AutoInstallDriverWinUI.Helpers
{
    public class LanguageChangeHelper
    {
        /// <summary>
        /// Sole instance; the private constructor keeps other code from creating more.
        /// </summary>
        private static readonly LanguageChangeHelper languageChangeHelper = new LanguageChangeHelper();
        public string currentLang = "en-us";
        public static LanguageChangeHelper CreateInstance { get { return languageChangeHelper; } }
        private List<ViewModelBase> viewModelList = new List<ViewModelBase>();
        public Dictionary<string, string> JsonLan = new Dictionary<string, string>();
        private LanguageChangeHelper() { }
        public void InitialViewModel()
        {
            var homePageViewModel = Ioc.Default.GetRequiredService<WinUIGallery.ViewModels.HomePageViewModel>();
            viewModelList.Add(homePageViewModel);
        }
        public async Task SetLanguageAsync(string lang)
        {
            currentLang = lang;
            // The resw file is looked up as Strings/en/<lang>.resw under the app folder; a missing
            // file yields an empty table rather than an error.
            string reswPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Strings", "en", $"{lang}.resw");
            var reswDict = File.Exists(reswPath) ? LoadResw(reswPath) : new Dictionary<string, string>();
            string jsonPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Strings_Json", $"{lang}.json");
            var jsonDict = File.Exists(jsonPath) ? await Json.LoadFromJsonAsync(jsonPath) : new Dictionary<string, string>();
            // JSON entries are copied over the resw ones, so a key in both ends with the JSON
            // text: resw Title=A and JSON Title=B give B.
            JsonLan = new Dictionary<string, string>(reswDict);

            foreach (var kv in jsonDict)
            {
                JsonLan[kv.Key] = kv.Value;
            }
        }

        public static Dictionary<string, string> LoadResw(string file)
        {
            var result = new Dictionary<string, string>();
            // A repeated name keeps its last value; entries with no name or no value element are
            // skipped, while an empty value is kept.
            foreach (var d in XDocument.Load(file).Descendants("data"))
            {
                string name = d.Attribute("name")?.Value;
                string value = d.Element("value")?.Value;
                if (!string.IsNullOrEmpty(name) && value != null)
                {
                    result[name] = value;
                }
            }
            return result;
        }

        public async Task ResetControlStrings(string lang)
        {
            try
            {
                // Any failure while loading files or refreshing is caught and written to the
                // console, so callers never see it.
                await SetLanguageAsync(lang);

                Parallel.ForEach(viewModelList, item =>
                {
                    item.RefreshUIString(JsonLan, item);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Language change failed: {ex}");
            }
        }

    }
}
