// Stand-in for Xamarin.Essentials (its served build only throws): Preferences and SecureStorage,
// each kept as a JSON file in the app data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly JsonStore _store = new JsonStore("preferences.json");

        public static string Get(string key, string defaultValue) => _store.Get(key) ?? defaultValue;

        /// <summary>A null value removes the key.</summary>
        public static void Set(string key, string value) => _store.Set(key, value);

        public static void Remove(string key) => _store.Remove(key);
    }

    public static class SecureStorage
    {
        private static readonly JsonStore _store = new JsonStore("securestorage.json");

        /// <summary>Null when the key is not stored.</summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(_store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            _store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _store.Remove(key);
    }

    /// <summary>
    /// The app's own data folder: LocalApplicationData, which the phone stand-in makes the app's own
    /// folder (as on Android), worked out on every use, so a changed XDG_DATA_HOME is followed.
    /// </summary>
    internal static class FileSystem
    {
        public static string AppDataDirectory =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
    }

    /// <summary>String pairs kept in one JSON file, read and written whole on every call.</summary>
    internal class JsonStore
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        public JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        private string FilePath => Path.Combine(FileSystem.AppDataDirectory, _fileName);

        public string Get(string key)
        {
            lock (_lock)
                return Load().TryGetValue(key, out string value) ? value : null;
        }

        public void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }

        public bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                if (!values.Remove(key))
                    return false;
                Save(values);
                return true;
            }
        }

        private Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        private void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
