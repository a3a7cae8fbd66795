// Stand-in for Microsoft.Maui.Storage (MAUI cannot be had on this machine): the app's data folder on this machine and
// preferences kept as one JSON file in it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Storage
{
    /// <summary>
    /// The app's private data folder: the environment variable MAUI_APP_DATA_DIRECTORY when set, else a folder named
    /// after AppInfo.PackageName in the user's local application data. It is created when first asked for.
    /// </summary>
    public static class FileSystem
    {
        public const string AppDataDirectoryVariable = "MAUI_APP_DATA_DIRECTORY";

        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(AppDataDirectoryVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), AppInfo.PackageName);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public interface IPreferences
    {
        bool ContainsKey(string key, string sharedName = null);
        void Remove(string key, string sharedName = null);
        void Clear(string sharedName = null);
        void Set<T>(string key, T value, string sharedName = null);
        T Get<T>(string key, T defaultValue, string sharedName = null);
    }

    /// <summary>Preferences: string, bool, numbers and dates per key (and per shared name), saved in preferences.json in the app data folder.</summary>
    public static class Preferences
    {
        public static IPreferences Default { get; } = new FilePreferences();


        sealed class FilePreferences : IPreferences
        {
            readonly object gate = new object();

            static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

            public bool ContainsKey(string key, string sharedName = null)
            {
                lock (gate)
                    return Load().TryGetValue(sharedName ?? string.Empty, out var values) && values.ContainsKey(key);
            }

            public void Remove(string key, string sharedName = null)
            {
                lock (gate)
                {
                    var all = Load();
                    if (all.TryGetValue(sharedName ?? string.Empty, out var values) && values.Remove(key))
                        Save(all);
                }
            }

            public void Clear(string sharedName = null)
            {
                lock (gate)
                {
                    var all = Load();
                    if (all.Remove(sharedName ?? string.Empty))
                        Save(all);
                }
            }

            public void Set<T>(string key, T value, string sharedName = null)
            {
                lock (gate)
                {
                    var all = Load();
                    if (!all.TryGetValue(sharedName ?? string.Empty, out var values))
                        all[sharedName ?? string.Empty] = values = new Dictionary<string, string>();
                    if (value == null)
                        values.Remove(key);
                    else
                        values[key] = value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    Save(all);
                }
            }

            public T Get<T>(string key, T defaultValue, string sharedName = null)
            {
                string text;
                lock (gate)
                {
                    if (!Load().TryGetValue(sharedName ?? string.Empty, out var values) || !values.TryGetValue(key, out text))
                        return defaultValue;
                }
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                try
                {
                    if (type == typeof(DateTime))
                        return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }

            static Dictionary<string, Dictionary<string, string>> Load()
            {
                var path = FilePath;
                if (!File.Exists(path))
                    return new Dictionary<string, Dictionary<string, string>>();
                return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                    ?? new Dictionary<string, Dictionary<string, string>>();
            }

            static void Save(Dictionary<string, Dictionary<string, string>> all)
            {
                var path = FilePath;
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }
        }
    }
}
