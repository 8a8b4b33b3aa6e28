// Stands in for Plugin.Settings (Xam.Plugins.Settings): a stand-in for the phone's settings plugin.
// Values live in settings.json (a string-to-string map) in the app's data folder; the file is read
// on each get and written on each set, so another process or a changed data folder sees the truth.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Plugins;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string, int, bool and DateTime overloads exist here, while Xam.Plugins.Settings also
    /// offers other types such as long, double and Guid.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);

        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly ISettings current = new FileSettings();

        public static ISettings Current => current;
    }

    internal sealed class FileSettings : ISettings
    {
        internal const string FileName = "settings.json";
        static readonly object gate = new object();
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        static string FilePath => Path.Combine(AppDataFolder.Path, FileName);

        public string GetValueOrDefault(string key, string defaultValue) =>
            TryGet(key, out var s) ? s : defaultValue;

        public int GetValueOrDefault(string key, int defaultValue) =>
            TryGet(key, out var s) && int.TryParse(s, NumberStyles.Integer, Invariant, out var v) ? v : defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue) =>
            TryGet(key, out var s) && bool.TryParse(s, out var v) ? v : defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            TryGet(key, out var s) && DateTime.TryParse(s, Invariant, DateTimeStyles.RoundtripKind, out var v)
                ? v : defaultValue;

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(Invariant));

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString(Invariant));

        public bool AddOrUpdateValue(string key, DateTime value) =>
            Set(key, value.ToUniversalTime().ToString("o", Invariant));

        static bool TryGet(string key, out string value)
        {
            lock (gate)
                return Read(FilePath).TryGetValue(key, out value);
        }

        static bool Set(string key, string value)
        {
            lock (gate)
            {
                var path = FilePath;
                var values = Read(path);
                values[key] = value;
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        static Dictionary<string, string> Read(string path) => File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();
    }
}
