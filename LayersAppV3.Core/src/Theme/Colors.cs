/*
 * Keeps the app's colour values in one place as string constants. Several share a value:
 * ROUTE_STROKE, POI_STROKE, ICON_SMARTCITY and ICON_LAYERTYPE all equal PRIMARYCOLOR. Each is
 * still its own constant, so one can change without the others.
 */
namespace LayersAppV3.Core.Theme
{
    /// <summary>
    /// The app's colours as hex strings, for Color.FromHex and the drawn map items.
    /// </summary>
    public static class Colors
    {
        public const string PRIMARYCOLOR = "#5252FF";
        public const string DARKERPRIMARYCOLOR = "#313175";
        public const string TEXTCOLORWHITE = "#FFFFFF";
        public const string BACKGROUND_LIGHT_THEME = "#FFFFFF";
        public const string BACKGROUND_DARK_THEME = "#1B193D";

        public const string ROUTE_STROKE = "#5252FF";
        public const string ROUTE_STROKE_2 = "#ABAEC3";
        public const string ALTERNATIVEROUTECOLOR = "#F20072";
        public const string POI_STROKE = "#5252FF";
        /// <summary>
        /// Eight digits read as #AARRGGBB: alpha 0x32 (50 of 255, about 20% opacity) over the
        /// primary colour's RGB, so POIs are filled translucently.
        /// </summary>
        public const string POI_FILL = "#325252FF";

        public const string ICON_HISTORIC = "#946A58";
        public const string ICON_FOODDRINKS = "#F57F17";
        public const string ICON_NATURE = "#00AB00";
        public const string ICON_RECREATION = "#F4B200";
        public const string ICON_CULTURE = "#F20072";
        public const string ICON_SERVICES = "#252556";
        public const string ICON_SMARTCITY = "#5252FF";
        public const string ICON_OTHERS = "#ABAEC3";
        public const string ICON_LAYERTYPE = "#5252FF";
    }
}
