/*
 * Reads appsettings.json from the app folder into one shared instance that exposes its
 * CustomSettings section, an in-memory key-value store and boolean flags kept in the app's local
 * settings. The constructor is private, so CreateInstance is the way in and every caller shares
 * one registry dictionary.
 */
using AutoInstallDriverWinUI.Helpers;
using System.Collections.Generic;
using Windows.Storage;
using Microsoft.Extensions.Configuration;
using System;

namespace AutoInstallDriverWinUI.Config
{
    class AppConfig
    {
        private readonly IConfigurationRoot _configurationRoot;
        private static AppConfig _staticConfig;
        /// <summary>
        /// Builds on the first call and hands back the same instance afterwards, so later edits to
        /// appsettings.json are not read.
        /// </summary>
        public static AppConfig CreateInstance()
        {
            if (_staticConfig != null)
            {
                return _staticConfig;
            }

            _staticConfig = new AppConfig("");
            return _staticConfig;
        }

        Dictionary<string, object> registryValue = new Dictionary<string, object>();

        /// <summary>
        /// publisherName is not used to pick a file.
        /// </summary>
        private AppConfig(string publisherName)
        {
            var basedir = AppContext.BaseDirectory;

            var configurationBuilder = new ConfigurationBuilder()
                .SetBasePath(basedir)
                .AddJsonFile($"appsettings.json", optional: true);
            _configurationRoot = configurationBuilder.Build();
        }

        /// <summary>
        /// Binds the section anew on each access, giving a new object each time, or null when the
        /// file or section is absent.
        /// </summary>
        public CustomSettings settings => GetSection<CustomSettings>("CustomSettings");

        /// <summary>
        /// 获取指定名称的配置信息
        /// </summary>
        /// <typeparam name="T">配置类型</typeparam>
        /// <param name="key">配置键值</param>
        /// <returns></returns>
        private T GetSection<T>(string key)
        {
            return _configurationRoot.GetSection(key).Get<T>();
        }

        public void SetRegistryMessage(Dictionary<string, object> message)
        {
            // Only the first non-empty dictionary is kept, and the caller's own dictionary is
            // stored, so its later edits show up here.
            if (registryValue.Count == 0)
            {
                registryValue = message;
            }
        }
        public string GetRegistryMessage(string key)
        {
            object value = null;
            registryValue.TryGetValue(key, out value);
            return value == null ? null : value.ToString();
        }
        public void AddRegistryMessage(string key, string value)
        {
            // Ignored until SetRegistryMessage has stored entries; after that a non-empty value
            // adds or overwrites the key, and null or empty values are dropped.
            if (registryValue.Count == 0)
            {
                return;
            }
            if (!string.IsNullOrEmpty(value) && registryValue.ContainsKey(key))
            {
                registryValue[key] = value;

            }
            else if (!string.IsNullOrEmpty(value) && !registryValue.ContainsKey(key))
            {
                registryValue.Add(key, value);
            }
        }

        public bool GetLocalSettingsByKey(string key)
        {
            bool status = true;
            // A key with no stored value counts as true, and true is written back so later reads
            // find it.
            var value = ApplicationData.Current.LocalSettings.Values[key];
            if (value != null)
            {
                status = Convert.ToBoolean(value);
            }
            else
            {
                SetLocalSettingsByKey(key, status);
            }
            return status;
        }

        public void SetLocalSettingsByKey(string key, bool status)
        {
            ApplicationData.Current.LocalSettings.Values[key] = status;
        }
    }
}
