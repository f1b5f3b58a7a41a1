// Stand-in for Plugin.Settings (CrossSettings.Current, ISettings): values kept in a file in the user's folder
// (~/.local/share/GARVIRIO/settings, or the path in GARVIRIO_SETTINGS_FILE), so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string, bool and DateTime values are covered here; the plugin's ISettings also has
    /// overloads for numbers and Guid, and members such as Remove, Clear and Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);

        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);

        bool AddOrUpdateValue(string key, bool value, string fileName = null);

        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> s_current = new Lazy<ISettings>(() => new FileSettings());

        public static ISettings Current => s_current.Value;
    }

    /// <summary>
    /// Settings in a text file, one "key&lt;TAB&gt;value" a line (backslash, tab and line breaks escaped). The file is
    /// named by GARVIRIO_SETTINGS_FILE, else ~/.local/share/GARVIRIO/settings; a fileName given by the caller is a
    /// separate file "&lt;fileName&gt;.settings" beside it. Read once per file, written on every change.
    /// </summary>
    public class FileSettings : ISettings
    {
        readonly object _lock = new object();
        readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();

        static string PathFor(string fileName)
        {
            var path = Environment.GetEnvironmentVariable("GARVIRIO_SETTINGS_FILE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GARVIRIO", "settings");
            return fileName == null ? Path.GetFullPath(path) : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), fileName + ".settings");
        }

        Dictionary<string, string> Values(string path)
        {
            if (_files.TryGetValue(path, out var values))
                return values;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    var tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            }
            _files[path] = values;
            return values;
        }

        string Get(string key, string fileName)
        {
            lock (_lock)
                return Values(PathFor(fileName)).TryGetValue(key, out var value) ? value : null;
        }

        bool Set(string key, string value, string fileName)
        {
            lock (_lock)
            {
                var path = PathFor(fileName);
                var values = Values(path);
                // A null string is stored as its absence.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var lines = new List<string>();
                foreach (var pair in values)
                    lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
                var temp = path + ".tmp";
                File.WriteAllLines(temp, lines, new UTF8Encoding(false));
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(temp, path);
                return true;
            }
        }

        static string Escape(string value) =>
            value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");

        static string Unescape(string value)
        {
            var result = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    var next = value[++i];
                    result.Append(next == 't' ? '\t' : next == 'r' ? '\r' : next == 'n' ? '\n' : next);
                }
                else
                    result.Append(value[i]);
            }
            return result.ToString();
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) =>
            Get(key, fileName) ?? defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) =>
            bool.TryParse(Get(key, fileName), out var value) ? value : defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) =>
            DateTime.TryParse(Get(key, fileName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, string value, string fileName = null) =>
            Set(key, value, fileName);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) =>
            Set(key, value.ToString(), fileName);

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) =>
            Set(key, value.ToString("o", CultureInfo.InvariantCulture), fileName);
    }
}
