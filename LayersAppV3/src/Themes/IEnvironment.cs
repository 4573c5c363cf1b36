/*
 * Abstracts reading the operating system's current theme as a Theme value.
 */
namespace LayersAppV3.Themes {
    using LayersAppV3.Core.Theme;

    public interface IEnvironment {
        Theme GetOSTheme();
    }
}
