// Stand-in for Xam.Plugins.Settings (Plugin.Settings): the app's settings, kept in settings.json in the phone's app-data folder.
using System.Collections.Generic;
using System.IO;
using Android.StandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default);

        string GetValueOrDefault(string key, string defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);

        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    // Every read and write goes to the file, so values outlive a restart of the app.
    public class SettingsImplementation : ISettings
    {
        static string FilePath => Path.Combine(Phone.DataDir, "settings.json");

        public T GetValueOrDefault<T>(string key, T defaultValue = default)
        {
            lock (this)
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
        }

        public string GetValueOrDefault(string key, string defaultValue) => GetValueOrDefault<string>(key, defaultValue);

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (this)
            {
                var values = Load();
                // Any value JSON.NET can serialize is stored, where the plugin accepts only a
                // fixed set of simple types and throws on others.
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Phone.DataDir);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, string value) => AddOrUpdateValue<string>(key, value);

        static Dictionary<string, JToken> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) : new Dictionary<string, JToken>();
    }
}
