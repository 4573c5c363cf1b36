/*
 * Renders a route waypoint pin into an image stream. Its colours come from hex constants in the
 * theme's Colors class rather than from the application's resource dictionary.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LayersAppV3.Core.Theme;
using LayersDTO;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public class WaypointImplementation : Core.Controls.IWaypointPin
    {
        public async Task<Stream> GetWaypoint(string name, bool active, RouteType routeType)
        {

            // Border and foreground both use the primary colour on a white background. The
            // alternative-route colour is supplied alongside RouteType, and size 35 is smaller
            // than the 60 used for the flag and POI markers.
            var waypoint = new WaypointPin()
            {
                Background = Color.FromHex(Core.Theme.Colors.TEXTCOLORWHITE),
                BorderColor = Color.FromHex(Core.Theme.Colors.PRIMARYCOLOR),
                Active = active,
                RouteType = routeType,
                AlternativeColor = Color.FromHex(Core.Theme.Colors.ALTERNATIVEROUTECOLOR),
                Name = name,
                Foreground = Color.FromHex(Core.Theme.Colors.PRIMARYCOLOR),
                Size = 35
            };
            return await waypoint.GetStreamAsync();
        }

    }
}
