/*
 * Lists the six languages the app supports and maps between their display names and two-letter ISO
 * codes in both directions, with English as the fallback. GetDefaultLanguage looks up the device's
 * current culture code in LanguagesByLangCode and returns the matching display name. When the code
 * is not one of the six, it returns English's display name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LayersAppV3.Core.Resources;
using Xamarin.Forms;

namespace LayersAppV3.Core.Localization
{
    /// <summary>
    /// The localization helper.
    /// </summary>
    public static class Translation
    {
        #region All cultures that the app supports
        /// <summary>
        /// Each culture property builds a new CultureInfo on every read instead of caching one.
        /// </summary>
        public static CultureInfo DutchCulture => new CultureInfo("nl-NL");

        public static CultureInfo EnglishCulture => new CultureInfo("en-US");

        public static CultureInfo GermanCulture => new CultureInfo("de-DE");

        public static CultureInfo FrenchCulture => new CultureInfo("fr-FR");

        public static CultureInfo SpanishCulture => new CultureInfo("es-ES");

        public static CultureInfo JapaneseCulture => new CultureInfo("ja-JP");
        
        /// <summary>
        /// English is the fallback that GetDefaultLanguage uses.
        /// </summary>
        public static CultureInfo DefaultCulture => EnglishCulture;

        /// <summary>
        /// Unlike DefaultCulture, this follows the device's current culture, so it can be a
        /// language outside the six listed.
        /// </summary>
        public static string DefaultTwoLetterISOLanguageName => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        #endregion

        /// <summary>
        /// Gets the current language based on the current culture
        /// </summary>
        /// <returns>The current language name</returns>
        public static string GetDefaultLanguage()
        {
            string language;
            // Only the two-letter code is compared, so nl-BE and nl-NL both map to Dutch.
            string currentCultureString = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            
            // TryGetValue leaves language null for an unsupported code such as "it", and the next
            // line then falls back to the English entry.
            var hasLanguageCode = LanguagesByLangCode.TryGetValue(currentCultureString, out language);

            return language ?? LanguagesByLangCode[DefaultCulture.TwoLetterISOLanguageName];
        }
        
        /// <summary>
        /// Gets the supported languages.
        /// </summary>
        /// <value>The names of the languages.</value>
        public static List<string> LanguageNames => Languages.Keys.ToList();
        
        /// <summary>
        /// Gets or sets the languages.
        /// </summary>
        /// <value>The languages.</value>
        public static Dictionary<string, string> Languages = new Dictionary<string, string>
        {
            {Resources.Resources.Dutch, DutchCulture.TwoLetterISOLanguageName},
            {Resources.Resources.English, EnglishCulture.TwoLetterISOLanguageName},
            {Resources.Resources.German, GermanCulture.TwoLetterISOLanguageName},
            {Resources.Resources.French, FrenchCulture.TwoLetterISOLanguageName},
            {Resources.Resources.Spanish, SpanishCulture.TwoLetterISOLanguageName},
            {Resources.Resources.Japanese, JapaneseCulture.TwoLetterISOLanguageName}
        };

        /// <summary>
        /// Gets or sets the languages by culture code.
        /// </summary>
        /// <value>The languages by culture code.</value>
        public static Dictionary<string, string> LanguagesByLangCode = new Dictionary<string, string>
        {
            {DutchCulture.TwoLetterISOLanguageName, Resources.Resources.Dutch},
            {EnglishCulture.TwoLetterISOLanguageName, Resources.Resources.English},
            {GermanCulture.TwoLetterISOLanguageName, Resources.Resources.German},
            {FrenchCulture.TwoLetterISOLanguageName, Resources.Resources.French},
            {SpanishCulture.TwoLetterISOLanguageName, Resources.Resources.Spanish},
            {JapaneseCulture.TwoLetterISOLanguageName, Resources.Resources.Japanese}
        };
    }
}
