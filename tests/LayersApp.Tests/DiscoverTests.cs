/*
 * Drives the layer search and discovery screens through the test phone and reads the results by
 * parsing its text dump. Results turns a screen into layer names in row order by matching each
 * LayerRowControl line against a fixed list of names. Row finds a layer's tap number from the
 * bracketed index on its line. The tests use both after changing search text, quick types, places,
 * filters, sorting and links. Where no page offers an action, the search control of the app's
 * layers view model is driven directly.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Discovering layers: search, place, filters, detail, image viewer and a company's layers (A10-A13, A30, A36).</summary>
    public class DiscoverTests
    {
        /// <summary>A fresh app on the layers tab after the Discover quick start.</summary>
        internal static TestPhone Layers()
        {
            // Each call starts a new phone, so no search text, place or filter carries over from
            // another test.
            var phone = TestPhone.Start();
            phone.Do("tap \"Discover\"");
            return phone;
        }

        /// <summary>
        /// Results can only name the layers in this list. A row containing none of them makes First
        /// throw, so a newly seeded layer must be added here.
        /// </summary>
        static readonly string[] Names = { "Historisch De Bilt", "Fietsroute Bilthoven", "Quiz De Bilt", "AR Schatzoeken De Bilt",
            "Stadswandeling Groningen", "Kerstmarkt De Bilt", "Natuurles Bilthoven" };

        /// <summary>The names of the layers in the result list, in order.</summary>
        internal static string[] Results(string screen) => screen.Split('\n')
            .Where(l => l.Contains("Tap LayerRowControl")).Select(l => Names.First(l.Contains)).ToArray();

        /// <summary>The number of the result row of the named layer.</summary>
        internal static int Row(TestPhone phone, string name) => int.Parse(System.Text.RegularExpressions.Regex.Match(
            phone.Screen.Split('\n').First(l => l.Contains("Tap LayerRowControl") && l.Contains(name)), @"\[(\d+)\]").Groups[1].Value);

        [Fact]
        public void SearchTextQuickTypeAndScrollChangeTheList()
        {
            var phone = Layers();
            // The default list shows five layers in this order. Groningen only appears after a
            // scroll, as the last row.
            Assert.Equal(new[] { "Historisch De Bilt", "Fietsroute Bilthoven", "AR Schatzoeken De Bilt", "Kerstmarkt De Bilt", "Quiz De Bilt" }, Results(phone.Screen));
            Assert.Contains("Stadswandeling Groningen", Results(phone.Do("scroll")).Last());
            // The Routes quick type keeps only the two layers that are routes.
            phone.Do("tap \"Routes\"");
            Assert.Equal(new[] { "Fietsroute Bilthoven", "AR Schatzoeken De Bilt" }, Results(phone.Screen));
            phone.Do("tap \"Discover\"");
            phone.Do("tap \"Search.png\"");
            Assert.Equal(new[] { "Quiz De Bilt" }, Results(phone.Do("type \"What\" quiz")));
            // The Map toggle shows pins instead of rows, so Results is empty. List brings back the
            // same single search result.
            Assert.Empty(Results(phone.Do("tap \"Map |\"")));
            Assert.Contains("Pin", phone.Screen);
            Assert.Equal(new[] { "Quiz De Bilt" }, Results(phone.Do("tap \"List |\"")));
        }

        [Fact]
        public void PickingAPlaceSearchesAroundIt()
        {
            var phone = Layers();
            phone.Do("tap \"Search.png\"");
            phone.Do("tap \"Space |\"");
            Assert.Contains("PlaceSelectPage", phone.Screen);
            phone.Do("type \"Space\" bilt");
            // The picker's places are the Item lines. The text bilt matches two of them, with
            // Bilthoven listed before De Bilt.
            var places = phone.Screen.Split('\n').Where(l => l.Contains("] Item ")).ToList();
            Assert.Equal(2, places.Count);
            Assert.Contains("Bilthoven", places[0]);
            Assert.Contains("De Bilt", places[1]);
            phone.Do("type \"Space\" groningen");
            phone.Do("tap \"Groningen\"");
            // The featured layer stays on top; then the nearest first.
            Assert.Equal(new[] { "Historisch De Bilt", "Stadswandeling Groningen" }, Results(phone.Screen).Take(2));
            phone.Do("tap \"Search.png\"");
            Assert.Contains("Space | Groningen", phone.Screen);
            phone.Do("tap \"Space |\"");
            phone.Do("tap \"Cancel\"");
            Assert.Contains("Space | Groningen", phone.Screen);
            phone.Do("tap \"Space |\"");
            phone.Do("tap \"current location\"");
            // Back on the current location, the bike route is the nearest layer, second after the
            // featured one.
            Assert.Equal("Fietsroute Bilthoven", Results(phone.Screen)[1]);
        }

        [Fact]
        public void FilterRangeCategoriesAndResetNarrowAndWidenTheSearch()
        {
            var phone = Layers();
            phone.Do("tap \"FILTER\"");
            // A range of 10 km counts as one active filter and drops Groningen even from the
            // scrolled list.
            phone.Do("pick \"Slider\" 10");
            Assert.Contains("10 km", phone.Screen);
            phone.Do("tap \"Save\"");
            Assert.Contains("FILTER (1)", phone.Screen);
            Assert.DoesNotContain("Stadswandeling Groningen", phone.Do("scroll"));
            phone.Do("tap \"FILTER\"");
            // Nature on top of the 10 km range leaves only the bike route.
            phone.Do("tap \"Nature\"");
            phone.Do("tap \"Save\"");
            Assert.Equal(new[] { "Fietsroute Bilthoven" }, Results(phone.Screen));
            phone.Do("tap \"FILTER\"");
            // Reset clears the range and the categories, so the counter returns to 0 and Groningen
            // can be scrolled to again.
            phone.Do("tap \"Reset\"");
            phone.Do("tap \"Save\"");
            Assert.Contains("FILTER (0)", phone.Screen);
            Assert.Contains("Stadswandeling Groningen", phone.Do("scroll"));
        }

        [Fact]
        public void DiscardedFiltersAndDateSortFollowTheirRules()
        {
            var phone = Layers();
            phone.Do("tap \"FILTER\"");
            phone.Do("pick \"Slider\" 1");
            // The cross discards the 1 km range: the counter stays at 0 and Groningen is still
            // listed.
            phone.Do("tap 1"); // the close cross: nothing is saved
            Assert.Contains("FILTER (0)", phone.Screen);
            Assert.Contains("Stadswandeling Groningen", phone.Do("scroll"));

            // No page offers the sort; its command sorts by start date, newest first.
            var search = CoreInit.LayersViewModelInstance.SearchListControl;
            search.SelectedSort = "Date";
            // The command runs through phone.Run. The first result shows that the list was sorted
            // again, and not only the property set.
            phone.Run(() => search.SortChangedCommand.Execute(null));
            Assert.Equal("Kerstmarkt De Bilt", Results(phone.Screen)[0]);
        }

        [Fact]
        public void TagsPickedOnTheFilterNarrowTheSearchAndResetClearsThem()
        {
            var phone = Layers();
            phone.Do("tap \"FILTER\"");
            // The tag row's plus is found by the number of its Tap "◆" line on the screen.
            phone.Do("tap " + phone.Number("Tap \"◆\"")); // the "+" of the tag row
            phone.Do("type \"Search for tags\" na");
            phone.Do("tap \"nature\"");
            phone.Do("type \"Search for tags\" walk");
            phone.Do("tap \"walking\"");
            phone.Do("tap \"Done\"");
            // After Done, the picked tags show as chips. Saved, they count as one filter together
            // and leave three layers.
            Assert.Contains("Tap \"walking | ◆\"", phone.Screen);
            phone.Do("tap \"Save\"");
            Assert.Contains("FILTER (1)", phone.Screen);
            Assert.Equal(new[] { "Historisch De Bilt", "Fietsroute Bilthoven", "Stadswandeling Groningen" }, Results(phone.Screen));
            phone.Do("tap \"FILTER\"");
            // Reset removes the tag chips from the filter page before anything is saved.
            Assert.DoesNotContain("walking", phone.Do("tap \"Reset\""));
            phone.Do("tap \"Save\"");
            Assert.Contains("FILTER (0)", phone.Screen);
        }

        [Fact]
        public void LayerDetailShowsItsPlacesAndSharesItsLink()
        {
            var phone = Layers();
            // The detail page is opened by the row number that Row reads from the current screen.
            phone.Do("tap " + Row(phone, "Fietsroute Bilthoven"));
            Assert.Contains("LayerDetailPage", phone.Screen);
            Assert.Contains("Een fietsroute van De Bilt naar de bossen van Bilthoven.", phone.Screen);
            Assert.Contains("Locations preview", phone.Screen);
            Assert.Contains("Station Bilthoven", phone.Screen);
            Assert.Contains("4.07 km", phone.Screen);
            // Tap 4 opens an action sheet. Its Share layer choice records a text share request
            // whose link is built from the layer's id.
            phone.Do("tap 4");
            phone.Do("answer Share layer");
            var shared = (Xamarin.Essentials.ShareTextRequest)Xamarin.Essentials.Share.Requests.Last();
            Assert.Equal("https://share.example/Share/Layer/c1000000-0000-4000-8000-000000000002", shared.Uri);
            // Use on the map switches to the layers page and shows the route's start.
            phone.Do("tap \"Use on the map\"");
            Assert.Contains("LayersPage", phone.Screen);
            Assert.Contains("Start: Het Plein", phone.Screen);
        }

        [Fact]
        public void ImageViewerShowsTheLayerImageAndCloses()
        {
            var phone = Layers();
            // Tapping the first row opens that layer's detail page, whose image the viewer then
            // shows.
            phone.Do("tap \"Tap LayerRowControl\"");
            phone.Do("tap \"CachedImage\"");
            Assert.Contains("ImageShowCasePage", phone.Screen);
            // The shown image is checked on the view model of the last page shown, not in the
            // screen dump.
            var viewer = (ImageShowCaseViewModel)Phone.Screen.Shown.Last().BindingContext;
            Assert.EndsWith("/media/layer-1.png", viewer.Image);
            // Tap 1 closes the viewer and returns to the detail page underneath.
            phone.Do("tap 1");
            Assert.Contains("LayerDetailPage", phone.Screen);
        }

        [Fact]
        public void AccountLinkShowsTheCompanyItsLayersAndWebsite()
        {
            var phone = Layers();
            // An account share link opens that company's layers page directly, with its
            // description and its six layers.
            phone.Do("link https://share.example/share/account/a1000000-0000-4000-8000-000000000002");
            Assert.Contains("AccountLayersPage \"Museum De Bilt\"", phone.Screen);
            Assert.Contains("Het museum over de geschiedenis van De Bilt en Bilthoven.", phone.Screen);
            Assert.Contains("6 Results", phone.Screen);
            // Visit webpage opens the company's site, which Browser.Opened records.
            phone.Do("tap \"Visit webpage\"");
            Assert.Equal("https://museum.example/", Xamarin.Essentials.Browser.Opened.Last());
            // A layer from the company's list opens the same detail page as a search result does.
            phone.Do("tap " + Row(phone, "Kerstmarkt De Bilt"));
            Assert.Contains("LayerDetailPage", phone.Screen);
            Assert.Contains("Elk jaar in december", phone.Screen);
        }
    }
}
