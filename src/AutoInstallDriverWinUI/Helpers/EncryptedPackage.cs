/*
 * The package lists' format: a JSON object with base64 string fields "key", "iv" and "data". "key" is a
 * 32-byte AES key encrypted with the package's RSA key (OAEP, SHA-1), "iv" is 16 bytes, and "data" is
 * the UTF-8 list encrypted with AES-256-CBC and PKCS7 padding.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class EncryptedPackage
    {
        private static readonly object _writeLock = new object();

        /// <summary>
        /// True when the file exists and is an object with string fields key, iv and data.
        /// </summary>
        public static bool IsEncryptedJson(string path)
        {
            try
            {
                return File.Exists(path)
                    && JToken.Parse(File.ReadAllText(path)) is JObject package
                    && package["key"]?.Type == JTokenType.String
                    && package["iv"]?.Type == JTokenType.String
                    && package["data"]?.Type == JTokenType.String;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decrypts encPath with the private key in pemPath, writes the text to decPath and returns it.
        /// A wrong key or damaged data throws.
        /// </summary>
        public static string DecryptJsonFile(string encPath, string decPath, string pemPath)
        {
            var package = JObject.Parse(File.ReadAllText(encPath));
            using var rsa = RSA.Create();
            rsa.ImportFromPem(File.ReadAllText(pemPath));
            byte[] key = rsa.Decrypt(Convert.FromBase64String((string)package["key"]), RSAEncryptionPadding.OaepSHA1);

            using var aes = Aes.Create();
            aes.Key = key;
            byte[] data = aes.DecryptCbc(Convert.FromBase64String((string)package["data"]), Convert.FromBase64String((string)package["iv"]), PaddingMode.PKCS7);
            string text = Encoding.UTF8.GetString(data);

            // Both lists are decrypted at once into the same file, so the writes take turns.
            lock (_writeLock)
            {
                File.WriteAllText(decPath, text);
            }
            return text;
        }
    }
}
