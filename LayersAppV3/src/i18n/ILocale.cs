/*
 * Abstracts reading and setting the current culture through .NET CultureInfo objects.
 */
namespace LayersAppV3.i18n {
    public interface ILocale {
        System.Globalization.CultureInfo GetCurrentCultureInfo();
        void SetLocale(         System.Globalization.CultureInfo ci);
    }
}
