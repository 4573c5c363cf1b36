/*
 * Checks that settings reach the rest of the app (display mode on the map, education layers in the
 * list, the language in the service's texts) and that push and local notifications open the right
 * page. Each test drives a TestPhone with typed commands and reads the screen text it returns.
 * Where the screen cannot show a result, the test reads shared app state instead: the map model,
 * the crash report list or the notification service. Settings() builds on AccountTests.Profile, so
 * every settings test starts on the profile tab of a fresh app.
 */
using System.Linq;
using LayersAppV3.Core;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Settings, language and notifications (A31, A32).</summary>
    public class SettingsTests
    {
        /// <summary>The settings page of a fresh app, reached from the profile tab.</summary>
        static TestPhone Settings()
        {
            var phone = AccountTests.Profile();
            phone.Do("tap \"Settings\"");
            return phone;
        }

        /// <summary>
        /// The payload's inner notification object carries the Title that the inbox later shows, so
        /// TappingAPushNotificationOpensTheInbox can find its message by that text.
        /// </summary>
        const string Notification = "notify {\"title\":\"Nieuw bericht\",\"additionalData\":{\"notification\":" +
            "{\"Title\":\"Welkom in De Bilt\",\"UserFrom\":\"company@layers.test\",\"PersonalPoiId\":\"e1000000-0000-4000-8000-000000000001\"}}}";

        [Fact]
        public void DisplayModeAndDynamicColourReachTheMap()
        {
            var phone = Settings();
            phone.Do("tap \"Default display mode\"");
            phone.Do("pick \"Picker\" Satellite");
            Assert.Contains("Default display mode | Satellite", phone.Screen);
            phone.Do("tap 1");
            var map = CoreInit.LayersViewModelInstance.MapControlModel;
            // Choosing Satellite in settings gives the map the Hybrid type, not a plain satellite
            // type.
            Assert.Equal(MapType.Hybrid, map.CurrentMapType);

            phone.Do("tap 2");
            phone.Do("tap \"Default display mode\"");
            phone.Do("pick \"Picker\" Dark mode");
            phone.Do("tap 1");
            // Dark mode keeps the Street type and sets a dark style instead, loaded from the
            // embedded MapStyleDark.json of the core assembly.
            Assert.Equal(MapType.Street, map.CurrentMapType);
            Assert.Equal(ResourceLoader.GetEmbeddedResourceString(typeof(CoreInit).Assembly, "MapStyleDark.json"), map.CurrentMapStyle.JsonStyle);

            phone.Do("tap 2");
            phone.Do("tap \"Default display mode\"");
            phone.Do("pick \"Picker\" Satellite");
            // After picking Satellite, target 3 closes the screen without the choice being kept,
            // so the map below stays on Street from the dark mode step.
            phone.Do("tap 3");
            Assert.DoesNotContain("Default display mode", phone.Screen);
            phone.Do("tap 1");
            Assert.Equal(MapType.Street, map.CurrentMapType);
        }

        [Fact]
        public void EducationLayersSearchAgain()
        {
            var phone = Settings();
            phone.Do("tap 1");
            Assert.DoesNotContain("Natuurles Bilthoven", phone.Do("scroll"));
            phone.Do("tap 2");
            phone.Do("tap 5");
            // The switch shows on the line after its label, so the expected text spans the closing
            // quote, a line break and the switch's own number.
            Assert.Contains("Show education layers\"\n[5] Switch on", phone.Screen);
            phone.Do("tap 1");
            // Switching education layers on makes the layer list search again, so a layer that was
            // hidden before now appears.
            Assert.Contains("Natuurles Bilthoven", phone.Do("scroll"));
        }

        [Fact]
        public void TheChosenLanguageReachesTheService()
        {
            var phone = Settings();
            phone.Do("tap \"Language\"");
            phone.Do("pick \"Picker\" English");
            phone.Do("tap \"Save\"");
            Assert.Contains("Language | English", phone.Screen);
            phone.Do("tap 1");
            phone.Do("tap \"Routes\"");
            phone.Do("tap \"Discover\"");
            // The layer's name comes back translated from the service, which shows that the chosen
            // language is sent with each request.
            Assert.Contains("Historic De Bilt", phone.Screen);
            // The texts of the app itself come from its one set of resources.
            Assert.Contains("\"Discover\"", phone.Screen);
        }

        [Fact]
        public void TappingAPushNotificationOpensTheInbox()
        {
            var phone = AccountTests.LoggedIn();
            phone.Do("tap 1");
            phone.Do(Notification);
            Assert.Contains("NotificationPage (popup)", phone.Screen);
            phone.Do("tap \"PancakeView\"");
            Assert.Contains("== CustomTabbedPage > InboxPersonalPoiPage \"Messages\" ==", phone.Screen);
            Assert.Contains("[2] \"Profile\"*", phone.Screen);
            Assert.Contains("Welkom in De Bilt", phone.Screen);
        }

        [Fact]
        public void APushWithoutTheNotificationJsonIsReportedOnly()
        {
            var phone = TestPhone.Start();
            int before;
            // Crashes.Errors is shared across tests and may be written from other threads. The
            // count taken here lets the check below skip every earlier error.
            lock (Crashes.Errors) before = Crashes.Errors.Count;
            phone.Do("notify {\"title\":\"x\",\"additionalData\":{}}");
            phone.Do("notify {\"title\":\"x\",\"additionalData\":{\"other\":\"no json\"}}");
            Assert.Contains("== HomePage ==", phone.Screen);
            lock (Crashes.Errors)
                Assert.Equal(new[] { "NullReferenceException", "JsonReaderException" },
                    Crashes.Errors.Skip(before).Select(e => e.Error.GetType().Name).ToArray());
        }

        [Fact]
        public void ALocalNotificationOpensItsPoiInTheLastActiveLayer()
        {
            var phone = TestPhone.Start();
            phone.Do("tap \"Discover\"");
            phone.Do("tap \"Use Historisch De Bilt\"");
            var notifications = (Phone.NotificationService)DependencyService.Get<INotificationService>();
            // Run posts the call to the phone's main queue, as the platform does when a local
            // notification is tapped, and then reads the screen.
            phone.Run(() => notifications.ReceiveNotification("b1000000-0000-4000-8000-000000000001"));
            Assert.Contains("PoiCarouselPage", phone.Screen);
            Assert.Contains("De Dorpskerk", phone.Screen);
        }
    }
}
