/*
 * Holds named system settings as text, either replaced all at once by a copy of the given map or
 * set one key at a time, and derives the IsAc flag from them; SetSysConfigs and Initialize return
 * the instance so calls can be chained.
 */
using AutoInstallDriverWinUI.AlmenexIoc;
using System.Collections.Generic;

namespace AutoInstallDriverWinUI.Helpers
{
    /// <summary>
    /// Keeps the system configs by name; IsAc reads the "IsAc" config as a boolean.
    /// </summary>
    public class VMConfiguration : IVMConfiguration
    {
        private Dictionary<string, string> _sysConfigs = new Dictionary<string, string>();

        /// <summary>
        /// A missing key and text that bool.TryParse rejects, such as "yes", both give false;
        /// "TRUE" gives true because the parse ignores case.
        /// </summary>
        public bool IsAc => _sysConfigs.TryGetValue("IsAc", out string value) && bool.TryParse(value, out bool isAc) && isAc;

        public IVMConfiguration SetSysConfigs(IDictionary<string, string> sysConfigs)
        {
            _sysConfigs = new Dictionary<string, string>(sysConfigs);
            return this;
        }

        public void AddSysConfig(string key, string value)
        {
            _sysConfigs[key] = value;
        }

        public IVMConfiguration Initialize()
        {
            return this;
        }
    }
}
