/*
 * Contract for the backend client: get it, change or remove the language header, and dispose it.
 */
namespace LayersAppV3.Core.Service
{
    public interface IServiceDataContext
    {
        void ChangeLanguageHeader(string lang, bool autoTranslate);
        void Dispose();
        ISpacetimeService GetLayersService();

        void RemoveLanguageHeader();
    }
}
