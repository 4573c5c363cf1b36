/*
 * Contract to read the current CultureInfo and to set the app locale.
 */
using System.Globalization;

namespace LayersAppV3.Core.Localization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
