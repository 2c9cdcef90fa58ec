/*
 * Loads settings.json on first use of Settings and keeps one shared instance. Cookies are held
 * decrypted in memory and encrypted only in the file. Refresh rereads the file, and a missing file
 * gives default settings.
 */
using System.IO;
using AnalysisApp.Models;
using Newtonsoft.Json;

namespace AnalysisApp.Services
{
    internal class SettingsServices
    {
        private static string _path = Path.Combine(Main.DefaultPath, "settings.json");
        private static Settings _settings;
        public static Settings Settings => _settings != null ? _settings : _settings = Read();
        private static Settings Read()
        {
            Refresh();
            return _settings;
        }

        public static void Refresh()
        {
            if (!File.Exists(_path))
            {
                _settings = new Settings();
                return;
            }
            // Refresh replaces the instance, so references taken earlier keep the old values.
            _settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(_path));
            _settings.Cookies = EncryptionHelper.Decrypt(_settings.Cookies);
        }

        /// <summary>
        /// Save uses the loaded instance, so Settings or Refresh must have run first; the folder is
        /// created when missing.
        /// </summary>
        public static void Save()
        {
            if (!Directory.Exists(Main.DefaultPath))
                Directory.CreateDirectory(Main.DefaultPath);

            // The clear cookies are put back after writing, also when writing throws.
            var cookies = _settings.Cookies;
            _settings.Cookies = EncryptionHelper.Encrypt(_settings.Cookies);
            try
            {
                File.WriteAllText(_path, JsonConvert.SerializeObject(_settings));
            }
            finally
            {
                _settings.Cookies = cookies;
            }
        }
    }
}
