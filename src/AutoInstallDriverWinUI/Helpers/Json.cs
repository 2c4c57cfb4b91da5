/*
 * Turns JSON into objects with Newtonsoft.Json: ToObject parses a string into any type, and
 * LoadFromJsonAsync reads a whole file asynchronously and parses it into a map of strings to
 * strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutoInstallDriverWinUI.Helpers
{
    /// <summary>
    /// JSON reading with Newtonsoft.Json.
    /// </summary>
    public static class Json
    {
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static async Task<Dictionary<string, string>> LoadFromJsonAsync(string path)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(await CommonHelper.ReadTextFromFile(path));
        }
    }
}
