/*
 * Tests for personal routes built from junction nodes. WalkingRoute opens a new account's empty
 * route list and starts a walking route whose map shows the four nearby nodes as pins. Tapping
 * numbered pins adds waypoints. The tests then check the distance and duration labels, the line
 * count and the saved list. A saved route is also opened, loaded as a map layer and deleted.
 */
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Personal routes: make one over the junction nodes, save, open on the map, delete (A27).</summary>
    public class RouteTests
    {
        /// <summary>A new account's route editor in walking mode, with the nodes around De Bilt as pins.</summary>
        static TestPhone WalkingRoute()
        {
            var phone = AccountTests.NewAccount();
            phone.Do("tap \"My routes\"");
            Assert.Contains("Label \"No Routes\"", phone.Screen);
            phone.Do("tap \"add_route\"");
            phone.Do("tap \"Walking route\"");
            return phone;
        }

        [Fact]
        public void ARouteIsMadeSavedShownOnTheMapAndDeleted()
        {
            var phone = WalkingRoute();
            // Four node pins and no line until two waypoints are chosen.
            Assert.Contains("Map (4 pins, 0 lines)", phone.Screen);
            Assert.Contains("Button \"4 loaded, press on a waypoint to expand information\"", phone.Screen);
            phone.Do("tap 1");
            phone.Do("tap 2");
            // Two waypoints give one line between them.
            Assert.Contains("Map (4 pins, 1 lines)", phone.Screen);
            // The 0.41 km walk is shown as 00:04.
            Assert.Contains("Label \"0.41 km | 00:04 (hour)\"", phone.Screen);
            Assert.Contains("Label \"Starting point\"", phone.Screen);
            phone.Do("tap \"Save route\"");
            phone.Do("type \"(Title)\" Mijn rondje");
            phone.Do("tap \"Save route\"");
            // The saved list shows the title, distance, duration and waypoint count.
            Assert.Contains("Item \"Mijn rondje | 0.41 km | 00:04 (hour) | 2 Waypoints\"", phone.Screen);

            phone.Do("tap \"Mijn rondje\"");
            Assert.Contains("== RouteDetailPage (modal) ==", phone.Screen);
            Assert.Contains("Map (2 pins, 1 lines)", phone.Screen);
            phone.Do("tap \"Load layer\"");
            Assert.Contains("CarouselLayersOnMap \"Mijn rondje\"", phone.Screen);
            // Loading the route as a layer lists the POIs near it.
            Assert.Contains("Item PoiFrame \"Café De Zon | Café De Zon | Open\"", phone.Screen); // a POI near the route

            phone.Do("tap 2");
            // Swiping the list row deletes the route, leaving the list empty.
            phone.Do("tap \"SwipeItem\"");
            Assert.Contains("Label \"No Routes\"", phone.Screen);
        }

        [Fact]
        public void ARouteOpenedFromTheMapShowsItsDuration()
        {
            var phone = WalkingRoute();
            phone.Do("tap 1");
            phone.Do("tap 2");
            phone.Do("tap \"Save route\"");
            phone.Do("type \"(Title)\" Mijn rondje");
            phone.Do("tap \"Save route\"");
            phone.Do("tap \"Mijn rondje\"");
            phone.Do("tap \"Load layer\"");
            phone.Do("tap \"CarouselLayersOnMap\"");
            // Info on the route's card opens its detail page.
            phone.Do("tap \"Info\""); // the route's card
            Assert.Contains("== RouteDetailPage (modal) ==", phone.Screen);
            Assert.Contains("00:04 (hour)", phone.Screen);
        }

        [Fact]
        public void WaypointsCanBeTakenOffAndANameIsRequired()
        {
            var phone = AccountTests.Profile();
            phone.Do("tap \"My routes\"");
            // Without a login, the route list is refused.
            Assert.Contains("-- Alert \"Not logged in\" --\nLog in to your account first.", phone.Screen);
            phone.Do("answer ok");

            phone = WalkingRoute();
            phone.Do("tap 1");
            phone.Do("tap 2");
            phone.Do("tap 3");
            // Three waypoints: 1.11 km, 00:13.
            Assert.Contains("Label \"1.11 km | 00:13 (hour)\"", phone.Screen);
            // Removing the middle node leaves the direct first-to-third leg: 0.47 km, 00:05.
            phone.Do($"tap {phone.NumberAfter("Label \"0.4 km\"")}"); // the middle node
            Assert.Contains("Label \"0.47 km | 00:05 (hour)\"", phone.Screen);
            phone.Do("tap \"Save route\"");
            // The second Save, with no title typed, raises the missing-title alert.
            phone.Do("tap \"Save route\"");
            Assert.Contains("-- Alert \"Please enter route title and add waypoints.\" --\nRequired title field is missing.", phone.Screen);
            phone.Do("answer ok");
            phone.Do("back");
            // Delete route clears all waypoints. Distance and time fall to zero and the line goes,
            // while the four node pins stay.
            phone.Do("tap \"Delete route\"");
            Assert.Contains("Label \"0.00 km | 00:00 (hour)\"", phone.Screen);
            Assert.Contains("Map (4 pins, 0 lines)", phone.Screen);
            Assert.DoesNotContain("Starting point", phone.Screen);
        }
    }
}
