/*
 * Contract for the settings the app reads and writes: game code, language and auto-translation,
 * onboarding, layer filtering and display choices, and the last active layer. FILTERTYPE is
 * get-only, so it cannot be changed through this contract.
 */
using LayersAppV3.Core.Models;
using LayersDTO;

namespace LayersAppV3.Core.Settings
{
    public interface IAppSettings
    {
        string GameCode { get; set; }
        string Language { get; set; }
        bool AutoTranslate { get; set; }
        bool OnboardingSeen { get; set; }
        bool ShowEducationLayers { get; set; }
        bool DynamicMapColor { get; set; }
        QuickLayerType QuickLayerType { get; set; }
        FilteringLayerType FILTERTYPE { get; }
        DisplayMode DisplayMode { get; set; }
        bool ScreenAlwaysOn { get; set; }
        bool ShowArrows { get; set; }
        /// <summary>
        /// Nullable, so it holds a third state besides true and false.
        /// </summary>
        bool? AutomaticPoiOpening { get; set; }
        string LastActiveLayerId { get; set; }
        bool DontAskAgainLocationAlways { get; set; }
    }
}
