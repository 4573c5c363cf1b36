/*
 * Looks up localized strings by key from the embedded Resources resource set. On iOS and Android
 * it uses the device culture from the platform ILocalize service; on other platforms it leaves the
 * culture null.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace LayersAppV3.Core.Localization
{
    public class Translator : ITranslator
    {
        protected readonly CultureInfo ci = null;

        protected const string ResourceId = "LayersAppV3.Core.Resources.Resources";

        public Translator()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
        }
        public string Get(string key)
        {
            var temp = new ResourceManager(ResourceId,
                typeof(TranslateExtension).GetTypeInfo().Assembly);

            // A null culture makes ResourceManager use the current UI culture, and a missing key
            // returns null.
            return temp.GetString(key, ci);
        }
    }
}
