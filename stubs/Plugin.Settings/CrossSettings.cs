// Stands in for Plugin.Settings: values kept in a JSON file under the phone's storage folder (BELTENIX_HOME).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string and DateTime overloads exist here; the plugin's interface also has them for
    /// bool, int, long, double, decimal and Guid.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
        void Remove(string key, string fileName = null);
        void Clear(string fileName = null);
        bool Contains(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    internal class FileSettings : ISettings
    {
        private readonly object sync = new object();

        private static string PathOf(string fileName)
        {
            var home = Environment.GetEnvironmentVariable("BELTENIX_HOME");
            if (string.IsNullOrEmpty(home))
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".beltenix");
            return Path.Combine(home, fileName ?? "settings");
        }

        private static Dictionary<string, string> Read(string fileName)
        {
            var path = PathOf(fileName);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private static void Write(Dictionary<string, string> values, string fileName)
        {
            var path = PathOf(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(values));
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            lock (sync)
                return Read(fileName).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null)
        {
            var text = GetValueOrDefault(key, (string)null, fileName);
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            lock (sync)
            {
                var values = Read(fileName);
                values[key] = value;
                Write(values, fileName);
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null)
        {
            return AddOrUpdateValue(key, value.ToString("O", CultureInfo.InvariantCulture), fileName);
        }

        public void Remove(string key, string fileName = null)
        {
            lock (sync)
            {
                var values = Read(fileName);
                if (values.Remove(key))
                    Write(values, fileName);
            }
        }

        public void Clear(string fileName = null)
        {
            lock (sync)
                Write(new Dictionary<string, string>(), fileName);
        }

        public bool Contains(string key, string fileName = null)
        {
            lock (sync)
                return Read(fileName).ContainsKey(key);
        }
    }
}
