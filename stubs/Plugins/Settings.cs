// Stand-in for the Xam.Plugins.Settings package, which no registry here serves: app settings kept
// as key=value lines in a file in the app's data folder (CrossSettings.Folder, set by the
// platform start), read afresh on every call so a later run, or a changed folder, sees the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Values live in one text file rather than the platform's preferences, so any read or write
    /// before CrossSettings.Folder is set throws from Path.Combine; the interface keeps only the
    /// bool, int and DateTime overloads of the plugin's wider set of types.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public class SettingsImplementation : ISettings
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly object gate = new object();

        static string FilePath => Path.Combine(CrossSettings.Folder, "settings.txt");

        Dictionary<string, string> Load()
        {
            string path = FilePath;
            var values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
            return values;
        }

        string Get(string key)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out string value) ? value : null;
            }
        }

        bool Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(CrossSettings.Folder);
                var lines = new List<string>();
                foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
                File.WriteAllLines(FilePath, lines);
                return true;
            }
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            string v = Get(key);
            return v == null ? defaultValue : bool.Parse(v);
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            string v = Get(key);
            return v == null ? defaultValue : int.Parse(v, Inv);
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            string v = Get(key);
            return v == null ? defaultValue : DateTime.Parse(v, Inv, DateTimeStyles.RoundtripKind);
        }

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString(Inv));
        public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(Inv));
        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", Inv));
    }

    public static class CrossSettings
    {
        // The app's data folder; the settings file lives in it.
        public static string Folder { get; set; }

        public static bool IsSupported => true;

        public static ISettings Current { get; } = new SettingsImplementation();
    }
}
