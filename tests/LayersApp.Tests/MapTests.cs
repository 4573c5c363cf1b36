/*
 * Opens layers on the map through the discover list and checks the map model of the shared layers
 * view model next to the phone's screen dump. Pins, lines, circles and the camera are read from
 * the dump. Simulated GPS fixes drive follow me and automatic opening. The private availability
 * timer is read and shortened by reflection. A personal route is loaded directly to check the line
 * it draws.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LayersAppV3.Core.Logic;
using Unity;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels.MapSubModels;
using LayersDTO;
using Xamarin.Essentials;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>A layer on the map: its pins, route and POI cards, pin taps, follow me and automatic opening (A15).</summary>
    public class MapTests
    {
        /// <summary>A fresh app with the named layer opened on the map through its "Use" button.</summary>
        internal static TestPhone OnMap(string layer)
        {
            var phone = DiscoverTests.Layers();
            phone.Do($"tap \"Use {layer}\"");
            return phone;
        }

        static MapControlModel Map => CoreInit.LayersViewModelInstance.MapControlModel;

        [Fact]
        public void ALayerOnTheMapShowsItsPoisAndRouteAndFollowsTheUser()
        {
            var phone = OnMap("Fietsroute Bilthoven");
            // Four POIs and the finish flag; the route comes from the layer's RouteJsonUrl.
            Assert.Contains("Map (5 pins, 1 lines)", phone.Screen);
            Assert.Contains("Item PoiFrame \"Station Bilthoven | Station Bilthoven | 2.61km\"", phone.Screen);
            // Tapping the pin at the station's position puts its card in view and draws one
            // circle.
            phone.Do($"tap {phone.Number("(52.129, 5.201)")}");
            Assert.Contains("Station Bilthoven | 2.61km\" (in view)", phone.Screen);
            Assert.Contains("1 circles", phone.Screen);
            phone.Do("tap \"Navigate\"");
            // Navigate hands the launcher a navigation URI with the POI's coordinates.
            Assert.Equal("google.navigation:q=52.1073,5.1863", Launcher.Opened.Last());

            phone.Do("tap \"CustomShadowFrame\"");
            Assert.Contains("== AutomaticOpenRequestPage (popup) ==", phone.Screen);
            phone.Do("tap \"Yes\"");
            // With automatic opening accepted, a GPS fix moves the camera. A fix at the station
            // then opens its text template as a modal page.
            phone.Do("gps 52.118 5.193");
            Assert.Contains("camera (52.118, 5.193)", phone.Screen);
            phone.Do("gps 52.1289 5.2009");
            Assert.Contains("== PoiCarouselPage > TextTemplate (modal) ==", phone.Screen);
            Assert.Contains("Het station uit 1863 gaf het dorp zijn naam.", phone.Screen);
        }

        [Fact]
        public void AvailabilityIsRefreshedEveryMinuteOnlyForLayersThatHaveIt()
        {
            var phone = OnMap("Fietsroute Bilthoven");
            // A layer without availability leaves the timer stopped. Opening a layer that has
            // availability starts it with a one-minute interval.
            var timer = (System.Timers.Timer)typeof(MapControlModel).GetField("_refreshPoiAvailabilityTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Map);
            Assert.False(timer.Enabled);

            phone.Do($"tap {phone.NumberAfter("Label \"Fietsroute Bilthoven\"")}"); // closes the layer
            phone.Do("tap \"Use Historisch De Bilt\"");
            Assert.True(timer.Enabled);
            Assert.Equal(60000, timer.Interval);
            var cafe = Map.PoiBindables.First(p => p.Title == "Café De Zon");
            // Setting the seats to -1 marks the pin, so a value equal to the logic's answer after
            // the wait shows that a timer tick reloaded it.
            cafe.PoiAvailability = new PoiAvailability { PoiId = cafe.Id, AvailableSeats = -1, Capacity = 40 };
            var seats = Task.Run(() => CoreInit.Container.Resolve<IPoiAvailabilityLogic>().GetPoiAvailability(Map.Layer.Id)).Result.Single().AvailableSeats;
            timer.Interval = 100; // the minute passes sooner
            // One second at 100 ms allows several ticks. The minute is restored before asserting,
            // so the timer keeps its normal interval afterwards.
            Thread.Sleep(1000);
            timer.Interval = 60000;
            Phone.Screen.Do(null);
            Assert.Equal(seats, cafe.PoiAvailability.AvailableSeats);
        }

        [Fact]
        public void NoAutomaticOpeningWhenTheUserSaysNoAndAPersonalRouteDrawsItsEncodedLine()
        {
            var phone = OnMap("Fietsroute Bilthoven");
            phone.Do("tap \"CustomShadowFrame\"");
            phone.Do("tap \"No\"");
            phone.Do("gps 52.1289 5.2009");
            // After a refusal, reaching the station only marks its card Open, and no carousel
            // opens.
            Assert.Contains("Item PoiFrame \"Station Bilthoven | Station Bilthoven | Open\"", phone.Screen);
            Assert.DoesNotContain("PoiCarouselPage", phone.Screen);

            // A personal route has no POIs, so its only line comes from EncodedRouteData, plus the
            // finish flag.
            var route = new Layer { Id = "f1000000-0000-4000-8000-000000000001", Name = "Mijn route", IsPersonalRoute = true, Pois = new Poi[0], EncodedRouteData = "_p~iF~ps|U_ulLnnqC_mqNvxq`@" };
            var opening = CoreInit.LayersViewModelInstance.LoadFromDetail(route);
            Assert.Contains("Map (1 pins, 1 lines)", Phone.Screen.Do(null)); // the line and its finish flag
            // The opening task has finished by the time the screen is read.
            Assert.True(opening.IsCompleted);
            // The points of the drawn line are compared by their latitudes, rounded to three
            // places.
            Assert.Equal(new[] { 38.5, 40.7, 43.252 }, Map.Polylines.Single().Positions.Select(p => System.Math.Round(p.Latitude, 3)));
        }
    }
}
