using System.Collections.Generic;
using LayersAppV3.Core.Controls;
using LayersDTO;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace LayersAppV3.Core.Helpers
{
    public static class RouteArrowHelper
    {
        /// <summary>
        /// One arrow pin per direction point of a route, turned to the direction's angle. The
        /// pins come one by one, as each arrow image is drawn.
        /// </summary>
        public static async IAsyncEnumerable<Pin> GetDirectionPoisAsync(List<DirectionPoi> directions)
        {
            if (directions == null)
                yield break;

            foreach (var direction in directions)
            {
                yield return new Pin
                {
                    Position = new Position(direction.Latitude, direction.Longitude),
                    Label = string.Empty,
                    Tag = direction.Id,
                    ZIndex = -1,
                    Rotation = direction.Angle,
                    Icon = BitmapDescriptorFactory.FromStream(await DependencyService.Get<ISkiaArrow>().GetArrow())
                };
            }
        }
    }
}
