// Stand-in of OpenExtensions.Core's services: JSON over Newtonsoft.Json, and the theme and
// language, kept in a small settings file in the Personal folder, beside the app's database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace OpenExtensions.Core.Services
{
    public static class JsonService
    {
        public static string Serialize(object value) => JsonConvert.SerializeObject(value);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public static bool TryDeserialize<T>(string json, out T result)
        {
            try
            {
                result = Deserialize<T>(json);
                return true;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }
    }

    public enum ThemeType { Light, Dark }

    public static class ThemeService
    {
        public static ThemeType GetCurrentTheme() => SettingsFile.Get("theme") == nameof(ThemeType.Dark) ? ThemeType.Dark : ThemeType.Light;

        public static void SetTheme(ThemeType theme) => SettingsFile.Set("theme", theme.ToString());

        /// <summary>
        /// Gives the activity the style of the current theme; called before its views are made.
        /// </summary>
        public static void Initialize(Android.App.Activity activity, int lightStyle, int darkStyle) =>
            activity.SetTheme(GetCurrentTheme() == ThemeType.Dark ? darkStyle : lightStyle);
    }

    public static class LocalizationService
    {
        /// <summary>
        /// The two-letter language of the current UI culture, e.g. "en" for en-GB.
        /// </summary>
        public static string CultureName => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public static void SetCulture(string name)
        {
            SettingsFile.Set("language", name);
            Apply(name);
        }

        /// <summary>
        /// Applies the saved language, if any; an activity does this when it starts.
        /// </summary>
        internal static void ApplySaved()
        {
            var name = SettingsFile.Get("language");
            if (name != null)
                Apply(name);
        }

        static void Apply(string name) => CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(name);
    }

    static class SettingsFile
    {
        static string Path => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json");

        static Dictionary<string, string> Read() => File.Exists(Path) ? JsonService.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path)) : new Dictionary<string, string>();

        public static string Get(string key) => Read().TryGetValue(key, out var value) ? value : null;

        public static void Set(string key, string value)
        {
            var settings = Read();
            settings[key] = value;
            File.WriteAllText(Path, JsonService.Serialize(settings));
        }
    }
}
