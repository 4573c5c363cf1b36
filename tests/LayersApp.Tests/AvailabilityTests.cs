/*
 * Drives a signed-in business owner's availability page through the test phone and checks what
 * reaches the service as well as what the page shows. CafePage starts the service before signing
 * in, so every test counts from the same seeded seats. The tests then read values back through the
 * container's account logic or the layers view model, to confirm a save lands where a visitor or a
 * concurrent editor sees it.
 */
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersDTO;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>A business owner's locations: availability, check-in QR code, and what the map shows (A24).</summary>
    public class AvailabilityTests
    {
        /// <summary>The owner of Café De Zon on its availability page, the service freshly seeded (12 of 40 seats free).</summary>
        static TestPhone CafePage()
        {
            TestPhone.StartService();
            var phone = AccountTests.LoggedIn("company@layers.test", "Layers-Company1!");
            phone.Do("tap \"My locations\"");
            phone.Do("tap \"Café De Zon\"");
            return phone;
        }

        [Fact]
        public void TheOwnerSavesTheAvailabilityAndMakesACheckInCode()
        {
            var phone = CafePage();
            Assert.Contains("Label \"12 available\"", phone.Screen);
            // Two taps on + raise the seeded 12 to 14. After saving, the list row shows the chosen
            // Full traffic as HighTraffic.
            phone.Do("tap \"+\"");
            phone.Do("tap \"+\"");
            phone.Do("tap \"Full\"");
            Assert.Contains("Label \"14 / 40\"", phone.Screen);
            Assert.Contains("Tap \"Full | ◆\"", phone.Screen);
            phone.Do("tap \"Save\"");
            Assert.Contains("Item \"Café De Zon | 14 / 40 | HighTraffic | ◆\"", phone.Screen);

            phone.Do("tap \"Café De Zon\"");
            phone.Do("tap \"Generate QR Code\"");
            phone.Do("tap \"Generate QR Code\"");
            Assert.Matches(@"Image http://127\.0\.0\.1:5080/files/[0-9a-f]{8}-qr-[0-9a-f-]+\.png", phone.Screen);
            Assert.Matches(@"Label ""Expires on \d\d \w+, \d\d:\d\d""", phone.Screen);

            // A visitor opening the layer gets the saved availability on Café De Zon's pin.
            phone.Do("tap \"Close\"");
            phone.Do("tap 1"); // closes the availability page
            phone.Do("tap 1");
            phone.Do("tap \"Use Historisch De Bilt\"");
            // The pin's availability is read from the map's bindables, which the visitor's layer
            // loaded from the service.
            var cafe = CoreInit.LayersViewModelInstance.MapControlModel.PoiBindables.Single(p => p.Title == "Café De Zon");
            Assert.Equal(TrafficStatus.Full, cafe.PoiAvailability.Traffic);
            Assert.Equal(14, cafe.PoiAvailability.AvailableSeats);
        }

        [Fact]
        public void ASaveOverAChangeMadeElsewhereShowsTheNewerState()
        {
            var phone = CafePage();
            // The direct logic calls act as an edit made elsewhere: the service now holds 20 seats
            // and Busy, while the open page still shows 12.
            var logic = (AccountLogic)CoreInit.Container.Resolve<IAccountLogic>();
            var shown = Task.Run(() => logic.GetOwnedPois()).Result.Single();
            var elsewhere = new OwnedPoiBindable { PoiId = shown.PoiId, Name = shown.Name, AvailableSeats = 20, Capacity = 40, Traffic = TrafficStatus.Busy };
            Task.Run(() => logic.ChangePoiAvailability(shown, elsewhere)).Wait();

            phone.Do("tap \"+\"");
            phone.Do("tap \"Save\"");
            // The save over that change is refused. After the alert, the page stays open and shows
            // the service's 20 / 40 and Busy, not the local 13.
            Assert.Contains("-- Alert \"Connectivity failed\" --\nHas been updated elsewhere", phone.Screen);
            phone.Do("answer ok");
            Assert.Contains("== PoiAvailabilityPage (modal) ==", phone.Screen);
            Assert.Contains("Label \"20 / 40\"", phone.Screen);
            Assert.Contains("Tap \"Busy | ◆\"", phone.Screen);
        }

        [Fact]
        public void TheVisitorCountStaysWithinTheCapacity()
        {
            var phone = CafePage();
            phone.Do("tap \"Max capacity\"");
            phone.Do("answer 10");
            // A capacity of 10 is below the 12 free seats, so the seats drop to 10, and + cannot
            // go past it.
            Assert.Contains("Label \"10 / 10\"", phone.Screen); // a capacity below the free seats lowers them
            phone.Do("tap \"+\"");
            Assert.Contains("Label \"10 / 10\"", phone.Screen);
            phone.Do("tap \"Max capacity\"");
            // A negative capacity leaves 10 in place; the minus tap then gives 9 / 10.
            phone.Do("answer -5");
            phone.Do("tap \"-\"");
            Assert.Contains("Label \"9 / 10\"", phone.Screen);
        }
    }
}
