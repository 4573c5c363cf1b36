/*
 * Applies a light or dark resource set to the whole app according to the theme the platform's
 * IEnvironment service reports, then stores that theme in CurrentTheme and CoreInit.MapTheme.
 */
using Xamarin.Forms;

namespace LayersAppV3.Themes {
  public static class ThemeHelper {
    public static void ChangeTheme() {
      var appResources = Application.Current.Resources;
      ResourceDictionary theme = null;
      var environment = DependencyService.Get<IEnvironment>();
      // With no IEnvironment registered, the enum's default value is used.
      CurrentTheme = environment?.GetOSTheme() ?? default(LayersAppV3.Core.Theme.Theme);
      switch (CurrentTheme) {
        case LayersAppV3.Core.Theme.Theme.Light:
          theme = new LightTheme();
          break;
        case LayersAppV3.Core.Theme.Theme.Dark:
          theme = new DarkTheme();
          break;
      }
      foreach (ResourceDictionary dictionary in theme.MergedDictionaries) {
        appResources.MergedDictionaries.Add(dictionary);
      }
      ManuallyCopyThemes(theme, appResources);
      LayersAppV3.Core.Init.CoreInit.MapTheme = CurrentTheme;
    }
    static void ManuallyCopyThemes(ResourceDictionary fromResource, ResourceDictionary toResource) {
      // The indexer is used rather than Add, so keys already in the app resources are overwritten
      // instead of throwing. Only top-level keys are copied; merged dictionaries are added
      // separately.
      foreach (string key in fromResource.Keys) {
        toResource[key] = fromResource[key];
      }
    }
    public static LayersAppV3.Core.Theme.Theme CurrentTheme = default(LayersAppV3.Core.Theme.Theme);
  }
}
