using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.Diagnostics.Debug;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// This class is responsible for saving and gettinf appliaction settings in the application data folder.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// Derived from the data folder when the class is first used.
        /// </summary>
        private static readonly string SettingsPath;
        private static readonly JObject Settings;

        static ApplicationSettings()
        {
            SettingsPath = $"{ApplicationDirectory.GetDataDirectory()}\\settings.json";
            // A missing file means empty settings, and every getter then returns its default. A
            // file whose root is not a JSON object makes the cast throw and fails the type
            // initializer.
            if (File.Exists(SettingsPath))
            {
                using StreamReader file = File.OpenText(SettingsPath);
                using JsonTextReader reader = new(file) { Culture = CultureInfo.InvariantCulture };
                Settings = (JObject)JToken.ReadFrom(reader);
            }
            else
            {
                Settings = new JObject();
            }
        }
        /// <summary>
        /// Sets up the passed setting in the settings container and saves settings to settings file.
        /// </summary>
        /// <remarks>This operation is blocked if an instance of the application has been launched for the second time.</remarks>
        /// <typeparam name="T">Primitives allowed in JObject.</typeparam>
        /// <param name="key">New settings name.</param>
        /// <param name="value">New setting value.</param>
        public static async void SetSettingByKey<T>(string key, T value) where T : IConvertible
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Setting key cannot be empty!", nameof(key));
            }
            // The in-memory value is updated even when the file is not written, so this process
            // still sees the change.
            if (Settings.ContainsKey(key))
            {
                Settings[key] = new JValue(value);
            }
            else
            {
                Settings.Add(key, new JValue(value));
            }
            // A second running copy keeps changes in memory only and never overwrites the file
            // used by the first copy.
            if (ApplicationPreparer.AnotherProcessFound)
            {
                return;
            }
            using StreamWriter file = File.CreateText(SettingsPath);
            using JsonTextWriter writer = new(file) { Culture = CultureInfo.InvariantCulture, Formatting = Formatting.Indented, IndentChar = ' ', Indentation = 2 };
            // The whole file is recreated with all settings on every call. Being async void, the
            // caller cannot await this write or catch its failures.
            await Settings.WriteToAsync(writer);
        }
        /// <summary>
        /// Retrieves the setting from the settings container by key.
        /// </summary>
        /// <typeparam name="T">Primitives allowed in JObject.</typeparam>
        /// <param name="key">New settings name.</param>
        /// <returns>Retrieved setting value or <code>default</code> value if setting was not found.</returns>
        /// <remarks>Code assumes that it will faulted to return the default setting instead of raising exception.</remarks>
        public static T GetSettingByKey<T>(string key) where T : IConvertible
        {
            T value;
            try
            {
                // A missing key and a value that cannot be converted to T both give default(T),
                // e.g. false for bool and null for string.
                value = Settings.ContainsKey(key) ? Settings[key].Value<T>() : default;
            }
            catch (Exception)
            {
                value = default;
            }

            return value;
        }
        /// <summary>
        /// Retrieves the setting from the settings container by key.
        /// </summary>
        /// <typeparam name="T">Primitives allowed in JObject.</typeparam>
        /// <param name="key">New settings name.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>Retrieved setting value or <code>defaultValue</code> value if setting was not found.</returns>
        public static T GetSettingByKey<T>(string key, T defaultValue) where T : IConvertible
        {
            try
            {
                // A missing key and an unconvertible value both return defaultValue.
                return Settings.ContainsKey(key)
                    ? Settings[key].Value<T>()
                    : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
