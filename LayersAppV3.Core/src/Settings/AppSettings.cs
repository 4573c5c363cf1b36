/*
 * Reads and writes the settings in Xamarin.Essentials Preferences, each stored as a string under
 * the property's name, so a renamed property starts again from its default. Booleans and enums are
 * written with ToString and parsed back by the private helpers, so a missing or unreadable value
 * falls back to a default instead of throwing.
 */
using System;
using LayersAppV3.Core.Models;
using LayersDTO;
using Xamarin.Essentials;

namespace LayersAppV3.Core.Settings
{
    /// <summary>
    /// The user's settings, each kept in the device preferences under its own name, so every
    /// instance reads the same values. A setting never set reads as its default.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        public string GameCode
        {
            get => Preferences.Get(nameof(GameCode), null);
            set => Preferences.Set(nameof(GameCode), value);
        }

        /// <summary>
        /// Empty until the user picks a language.
        /// </summary>
        public string Language
        {
            get => Preferences.Get(nameof(Language), string.Empty);
            set => Preferences.Set(nameof(Language), value);
        }

        public bool AutoTranslate
        {
            get => GetBool(nameof(AutoTranslate));
            set => SetBool(nameof(AutoTranslate), value);
        }

        public bool OnboardingSeen
        {
            get => GetBool(nameof(OnboardingSeen));
            set => SetBool(nameof(OnboardingSeen), value);
        }

        public bool ShowEducationLayers
        {
            get => GetBool(nameof(ShowEducationLayers));
            set => SetBool(nameof(ShowEducationLayers), value);
        }

        public bool DynamicMapColor
        {
            get => GetBool(nameof(DynamicMapColor));
            set => SetBool(nameof(DynamicMapColor), value);
        }

        public QuickLayerType QuickLayerType
        {
            // Stored as the member's name; a stored name that no longer matches any member reads
            // as default, the enum's zero value.
            get => GetEnum<QuickLayerType>(nameof(QuickLayerType));
            set => Preferences.Set(nameof(QuickLayerType), value.ToString());
        }

        /// <summary>
        /// This app shows layers of every kind.
        /// </summary>
        public FilteringLayerType FILTERTYPE => FilteringLayerType.AllLayers;

        public DisplayMode DisplayMode
        {
            get => GetEnum<DisplayMode>(nameof(DisplayMode));
            set => Preferences.Set(nameof(DisplayMode), value.ToString());
        }

        public bool ScreenAlwaysOn
        {
            get => GetBool(nameof(ScreenAlwaysOn));
            set => SetBool(nameof(ScreenAlwaysOn), value);
        }

        public bool ShowArrows
        {
            get => GetBool(nameof(ShowArrows));
            set => SetBool(nameof(ShowArrows), value);
        }

        /// <summary>
        /// Null until the user has answered whether POIs may open by themselves.
        /// </summary>
        public bool? AutomaticPoiOpening
        {
            // Unlike GetBool, this keeps three states: a missing or unparsable value reads as
            // null, "True" as true and "False" as false. Setting null stores no parsable text, so
            // it reads back as null again.
            get => bool.TryParse(Preferences.Get(nameof(AutomaticPoiOpening), null), out var value) ? value : (bool?)null;
            set => Preferences.Set(nameof(AutomaticPoiOpening), value?.ToString());
        }

        public string LastActiveLayerId
        {
            get => Preferences.Get(nameof(LastActiveLayerId), null);
            set => Preferences.Set(nameof(LastActiveLayerId), value);
        }

        public bool DontAskAgainLocationAlways
        {
            get => GetBool(nameof(DontAskAgainLocationAlways));
            set => SetBool(nameof(DontAskAgainLocationAlways), value);
        }

        /// <summary>
        /// A missing key comes back as null, which TryParse rejects, so the result is false; any
        /// text other than a case-insensitive "true" also reads as false.
        /// </summary>
        private static bool GetBool(string key) =>
            bool.TryParse(Preferences.Get(key, null), out var value) && value;

        /// <summary>
        /// Writes "True" or "False", the form bool.TryParse reads back.
        /// </summary>
        private static void SetBool(string key, bool value) => Preferences.Set(key, value.ToString());

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so the text must match the name as the setter
        /// wrote it; a missing key also gives default(T).
        /// </summary>
        private static T GetEnum<T>(string key) where T : struct, Enum =>
            Enum.TryParse(Preferences.Get(key, null), out T value) ? value : default;
    }
}
