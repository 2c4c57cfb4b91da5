/*
 * Static app-wide state: the display theme, language string tables, the bottom shortcut list and a
 * radar value table. Language setup runs in order: SetSupportLanguage fills the list that
 * SetDefaultLanguage checks, SetDefaultLanguage picks CurrentLanguage from an explicit choice or
 * the system UI culture, then LoadLanguage merges a JSON file and a resw file into one table
 * cached in Languages under that name. Clear empties the cache and the supported list so the
 * sequence can run again. InitRadarDataDict fills the radar table; until then GetRadarData returns
 * the all-0.5 default.
 */
using System.Collections.Generic;
using Windows.Storage;
using Newtonsoft.Json;
using AutoInstallDriverWinUI.Helpers;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Linq;
using Windows.System.Profile;
using Windows.ApplicationModel;
using Windows.Graphics.Display;
using System;
using Microsoft.UI;
using System.Management;
using System.Collections.ObjectModel;
using AutoInstallDriverWinUI.Config;
using AutoInstallDriverWinUI.Define;

namespace AutoInstallDriverWinUI.AppSettings
{
    /// <summary>
    /// 应用设置类
    /// </summary>
    public static class AppSetting
    {
        /// <summary>
        /// Cached AppConfig instance, assigned each time LoadLanguage reaches disk and read there
        /// only to choose the OEM string folder.
        /// </summary>
        private static AppConfig config;

        /// <summary>
        /// Creates both collections up front so Clear, SetDefaultLanguage and LoadLanguage can run
        /// before any other setup.
        /// </summary>
        static AppSetting()
        {
            Languages = new Dictionary<string, Dictionary<string, string>>();
            SupportLanguages = new ObservableCollection<string>();
        }
        /// <summary>
        /// 设置主题
        /// </summary>
        public static void SetMainTheme()
        {
            Microsoft.UI.Xaml.Application.Current.RequestedTheme = Microsoft.UI.Xaml.ApplicationTheme.Dark;
        }
        /// <summary>
        /// This flag and IsFanBoostOn are the second and third parts of the key GetRadarData looks
        /// up, so changing them changes the radar values returned.
        /// </summary>
        public static bool IsLiquidCoolingConnected { get; set; } = false;
        public static bool IsFanBoostOn { get; set; } = false;

        /// <summary>
        /// Returns a new list on each call, so callers may change it freely; with no stored
        /// DefaultShortcuts value, or a stored empty string, the eight built-in keys are returned.
        /// </summary>
        public static List<string> GetDefaultShortcutItems()
        {
            // 底部快捷获取想要显示的
            List<string> defaultShortcuts = new List<string> { "strwdTouchpadSwitch", "strwdBluetoothSwitch", "strwdWifiSwitch", "strWinKey", "strOSD", "strNumPad", "strFnKey", "strCopilotKey" };
            if (!ApplicationData.Current.LocalSettings.Values.ContainsKey("DefaultShortcuts"))
            {
                return defaultShortcuts;
            }
            string shortcuts = ApplicationData.Current.LocalSettings.Values["DefaultShortcuts"].ToString();
            if (!string.IsNullOrEmpty(shortcuts))
            {
                // Splits on commas and drops empty pieces, e.g. "strWinKey,,strOSD," gives
                // [strWinKey, strOSD]; pieces are not trimmed or checked against the built-in
                // keys.
                defaultShortcuts = shortcuts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            return defaultShortcuts;
        }

        #region 语言设置
        /// <summary>
        /// Keyed by (mode, liquid cooling connected, fan boost on); Tuple compares by value, so a
        /// freshly built key in GetRadarData finds the stored entry.
        /// </summary>
        public static Dictionary<Tuple<string, bool, bool>, Tuple<double, double, double, double, double>> RadarDataDict { get; set; } = new Dictionary<Tuple<string, bool, bool>, Tuple<double, double, double, double, double>>();

        /// <summary>
        /// 清除语言字典文件
        /// </summary>
        public static void Clear()
        {
            // Inner tables are emptied too, so any reference to a language table taken earlier
            // also becomes empty; CurrentLanguage is kept and the next LoadLanguage reloads it
            // from disk.
            foreach (string la in Languages.Keys)
            {
                Languages[la].Clear();
            }
            Languages.Clear();
            SupportLanguages.Clear();
        }

        public static string CurrentLanguage { get; private set; }

        public static Dictionary<string, Dictionary<string, string>> Languages { get; private set; }

        public static ObservableCollection<string> SupportLanguages { get; private set; }

        /// <summary>
        /// 设置当前支持的语言
        /// </summary>
        public static void SetSupportLanguage()
        {
            // Adds without checking for duplicates, so a second call without Clear lists each
            // language twice; entries are lower case to match the lowered culture names in
            // SetDefaultLanguage.
            SupportLanguages.Add("en-us");
            SupportLanguages.Add("zh-cn");
        }

        /// <summary>
        /// 设置当前默认语言
        /// </summary>
        /// <param name="lan"></param>
        public static void SetDefaultLanguage(string lan = "")
        {
            var uiCulture = System.Globalization.CultureInfo.CurrentUICulture;
            string currentSystemLanguageName = uiCulture.Name;
            // An explicit choice is stored as given, not lowered or checked against
            // SupportLanguages, so it must match the file name LoadLanguage builds.
            if (!string.IsNullOrEmpty(lan))
            {
                CurrentLanguage = lan;
            }
            else
            {
                // 用户没有选择语言时，默认先使用系统语言
                string defaultLocale = SupportLanguages.FirstOrDefault() ?? "en-us";
                // 判断当前系统语言是否在支持列表中
                if (!string.IsNullOrEmpty(currentSystemLanguageName) && SupportLanguages.Contains(currentSystemLanguageName.ToLower()))
                {
                    defaultLocale = currentSystemLanguageName.ToLower();
                }
                else
                {
                    // Unsupported Chinese cultures fall back to zh-cn, e.g. zh-TW lowers to zh-tw,
                    // is not listed and starts with zh; anything else, including the empty
                    // invariant culture name, gives en-us.
                    if (currentSystemLanguageName.StartsWith("zh"))
                    {
                        defaultLocale = "zh-cn";
                    }
                    else
                    {
                        defaultLocale = "en-us";
                    }
                }

                CurrentLanguage = defaultLocale;
            }
        }

        /// <summary>
        /// 加载当前语言字典文件
        /// </summary>
        /// <returns></returns>
        public static async Task LoadLanguage()
        {
            // Needs CurrentLanguage set by SetDefaultLanguage first; a null name makes the
            // dictionary lookup throw.
            string lan = CurrentLanguage;
            // 防止重复加载相同语言文件
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            // An already cached language returns at once, so repeated calls do no file work until
            // Clear empties the cache.
            if (Languages.TryGetValue(lan, out keyValues))
            {
                return;
            }

            // 先从json文件中加载语言字典
            try
            {
                config = AppConfig.CreateInstance();
                string jsonFilePath = Path.Combine(AppContext.BaseDirectory, "Strings_Json", $"{lan}.json");
                // The customize target from appsettings.json swaps in an OEM folder; with no
                // settings section the ?. yields null, the comparison fails and the default
                // Strings_Json folder is used.
                if (config.settings?.customizeTarget == Customize.STD_GX)
                {
                    jsonFilePath = Path.Combine(AppContext.BaseDirectory, "OEM", "STD_GX", "Strings_Json", $"{lan}.json");
                }
                else if (config.settings?.customizeTarget == Customize.Welvolin_GX)
                {
                    jsonFilePath = Path.Combine(AppContext.BaseDirectory, "OEM", "Welvolin_GX", "Strings_Json", $"{lan}.json");
                }
                var jsonText = await CommonHelper.ReadTextFromFile(jsonFilePath);
                keyValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonText);
            }
            catch
            {
                // Any exception while reading or parsing the JSON leaves an empty table, and
                // loading goes on with the resw file.
                keyValues = new Dictionary<string, string>();
            }


            // 再从strings文件加载语言字典
            try
            {
                var reswFilePath = Path.Combine(AppContext.BaseDirectory, "Strings", "en", $"{lan}.resw");
                // 使用LINQ to XML查询data元素
                XDocument doc = XDocument.Load(reswFilePath);

                // 遍历所有data元素
                foreach (XElement dataElement in doc.Descendants("data"))
                {
                    // 获取name属性值
                    string nameValue = dataElement.Attribute("name")?.Value;

                    // 获取value元素的文本
                    string value = dataElement.Element("value")?.Value;

                    // JSON values win: resw entries only fill keys the JSON lacked, and entries
                    // without a name or value are skipped.
                    if (!string.IsNullOrEmpty(nameValue) && value != null && !keyValues.ContainsKey(nameValue))
                    {
                        keyValues[nameValue] = value;
                    }
                }
            }
            catch { }

            // A resw failure keeps whatever was gathered, so the cached table may hold only JSON
            // strings or nothing; either way it stays cached until Clear.
            Languages.Add(lan, keyValues);
        }

        /// <summary>
        /// Uses Add, so it runs once per empty table; a second call throws on the first duplicate
        /// key. Six modes each get four rows, one per flag combination.
        /// </summary>
        public static void InitRadarDataDict()
        {
            // Within each mode the first three values are equal across the four rows, the fourth
            // is 1 whenever fan boost is on, and the fifth is highest with both flags off and
            // lowest with both on.
            RadarDataDict.Add(new Tuple<string, bool, bool>("Office", false, false), new Tuple<double, double, double, double, double>(0.4, 0.5, 0.4, 0.5, 0.5));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Office", false, true), new Tuple<double, double, double, double, double>(0.4, 0.5, 0.4, 1, 0.4));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Office", true, false), new Tuple<double, double, double, double, double>(0.4, 0.5, 0.4, 0.4, 0.3));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Office", true, true), new Tuple<double, double, double, double, double>(0.4, 0.5, 0.4, 1, 0.2));

            RadarDataDict.Add(new Tuple<string, bool, bool>("Balance", false, false), new Tuple<double, double, double, double, double>(0.5, 0.7, 0.5, 0.5, 0.6));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Balance", false, true), new Tuple<double, double, double, double, double>(0.5, 0.7, 0.5, 1, 0.4));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Balance", true, false), new Tuple<double, double, double, double, double>(0.5, 0.7, 0.5, 0.4, 0.3));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Balance", true, true), new Tuple<double, double, double, double, double>(0.5, 0.7, 0.5, 1, 0.2));

            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43", false, false), new Tuple<double, double, double, double, double>(0.7, 0.8, 0.7, 0.6, 0.7));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43", false, true), new Tuple<double, double, double, double, double>(0.7, 0.8, 0.7, 1, 0.6));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43", true, false), new Tuple<double, double, double, double, double>(0.7, 0.8, 0.7, 0.5, 0.5));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43", true, true), new Tuple<double, double, double, double, double>(0.7, 0.8, 0.7, 1, 0.4));

            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43OC", false, false), new Tuple<double, double, double, double, double>(0.8, 0.9, 0.7, 0.7, 0.8));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43OC", false, true), new Tuple<double, double, double, double, double>(0.8, 0.9, 0.7, 1, 0.7));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43OC", true, false), new Tuple<double, double, double, double, double>(0.8, 0.9, 0.7, 0.6, 0.6));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo43OC", true, true), new Tuple<double, double, double, double, double>(0.8, 0.9, 0.7, 1, 0.5));

            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46", false, false), new Tuple<double, double, double, double, double>(0.8, 0.85, 0.8, 0.8, 0.8));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46", false, true), new Tuple<double, double, double, double, double>(0.8, 0.85, 0.8, 1, 0.7));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46", true, false), new Tuple<double, double, double, double, double>(0.8, 0.85, 0.8, 0.7, 0.6));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46", true, true), new Tuple<double, double, double, double, double>(0.8, 0.85, 0.8, 1, 0.5));

            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46OC", false, false), new Tuple<double, double, double, double, double>(0.9, 0.95, 0.95, 0.8, 0.8));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46OC", false, true), new Tuple<double, double, double, double, double>(0.9, 0.95, 0.95, 1, 0.7));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46OC", true, false), new Tuple<double, double, double, double, double>(0.9, 0.95, 0.95, 0.7, 0.6));
            RadarDataDict.Add(new Tuple<string, bool, bool>("Turbo46OC", true, true), new Tuple<double, double, double, double, double>(0.9, 0.95, 0.95, 1, 0.5));
        }

        /// <summary>
        /// Builds the key from the mode and current flags, e.g. Turbo46 with liquid cooling on and
        /// fan boost off returns (0.8, 0.85, 0.8, 0.7, 0.6). The mode match is case-sensitive; an
        /// unknown or null mode gives the all-0.5 default.
        /// </summary>
        public static Tuple<double, double, double, double, double> GetRadarData(string mode)
        {
            try
            {
                Tuple<double, double, double, double, double> data = new Tuple<double, double, double, double, double>(0.5, 0.5, 0.5, 0.5, 0.5);
                Tuple<string, bool, bool> key = new Tuple<string, bool, bool>(mode, IsLiquidCoolingConnected, IsFanBoostOn);
                if (RadarDataDict.ContainsKey(key))
                {
                    data = RadarDataDict[key];
                }

                return data;
            }
            catch
            {
                // Returns the same neutral values as a missed lookup, so callers get a tuple
                // instead of an exception.
                return new Tuple<double, double, double, double, double>(0.5, 0.5, 0.5, 0.5, 0.5);
            }
        }

        #endregion
    }
}
