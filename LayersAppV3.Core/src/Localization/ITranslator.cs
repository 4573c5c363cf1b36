/*
 * Translator contract with one lookup that returns a string for a key.
 */
namespace LayersAppV3.Core.Localization
{
    public interface ITranslator
    {
        string Get(string key);
    }
}
