/*
 * Two app themes. DarkTheme shares Dark's value, so the two compare equal.
 */
namespace LayersAppV3.Core.Theme
{
    public enum Theme
    {
        Light,
        Dark,
        DarkTheme = Dark
    }
}
