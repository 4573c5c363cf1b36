/*
 * Tests for personal messages. They cover composing one from a layer's map, the required login,
 * spot and photo limit, and reading a received message only once the GPS position lies inside its
 * radius. NewMessage drives the phone to the compose page from the map. Photo writes a small PNG
 * for the camera command to return. Tests start from accounts made by AccountTests. They assert on
 * rendered screen text, so exact labels and their order matter.
 */
using System;
using System.IO;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Personal messages: send one from the map, the inbox and the messages map (A26).</summary>
    public class PersonalPoiTests
    {
        /// <summary>A small PNG on disk, for the camera to return.</summary>
        static string Photo()
        {
            // One path per process. Each call writes the same bytes to it again, so repeated calls
            // reuse the file.
            var path = Path.Combine(Path.GetTempPath(), "personal-photo-" + Environment.ProcessId + ".png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg=="));
            return path;
        }

        /// <summary>The new-message page, opened from the map of a layer that takes messages.</summary>
        static void NewMessage(TestPhone phone)
        {
            // Picks the layer, then taps the numbered control that follows the layer's label on
            // its map.
            phone.Do("tap 1");
            phone.Do("tap \"Use Historisch De Bilt\"");
            phone.Do($"tap {phone.NumberAfter("Label \"Historisch De Bilt\"")}");
        }

        [Fact]
        public void AMessageSentFromTheMapIsInTheInboxWithItsPhoto()
        {
            var phone = AccountTests.NewAccount();
            NewMessage(phone);
            // Chooses the first option of the action sheet the compose button raises.
            phone.Do("answer 1");
            Assert.Contains("== CreatePersonalPoiPage (modal) ==", phone.Screen);
            Assert.Contains("Label \"Historisch De Bilt\"", phone.Screen);
            phone.Do("tap \"Pick spot on map\"");
            phone.Do("map 52.1075 5.1865");
            // The picked spot shows as an unnamed pin at the tapped coordinates.
            Assert.Contains("Pin \"\" (52.1075, 5.1865)", phone.Screen);
            // The numbered control just before the "(Change radius)" label opens the distance
            // picker.
            phone.Do($"tap {phone.Number("(Change radius)") - 1}");
            phone.Do("pick \"Select distance\" 100m");
            phone.Do("tap \"Save spot\"");
            Assert.Contains("Pick a different spot", phone.Screen);
            phone.Do("tap \"Text\"");
            phone.Do("type \"(Title)\" Hallo");
            phone.Do("type \"(Description)\" Een bericht");
            phone.Do("type \"(Text message)\" Kom hier langs");
            phone.Do("tap \"Images\"");
            // Sets the file the camera returns. The add control then asks for a source, answered
            // with option 1.
            phone.Do("photo " + Photo());
            phone.Do("tap \"ImageAddControl\"");
            phone.Do("answer 1");
            phone.Do("tap \"Send\"");
            Assert.Contains("LayersPage", phone.Screen);

            phone.Do("tap 2");
            phone.Do("tap \"Messages\"");
            // The new message must be the first item under the "Sent messages" header.
            Assert.Contains("Label \"Sent messages\"\n- Item MessageRowControl \"Hallo |", phone.Screen);
            phone.Do("tap \"Hallo\"");
            Assert.Contains("Item SentMessagePoiFrame \"SENT | Open | Hallo | Nieuwe Gebruiker\"", phone.Screen);
            phone.Do("tap \"SENT\"");
            Assert.Contains("== PoiCarouselPage > MediaTemplate (modal) ==", phone.Screen);
            Assert.Contains("Label \"Kom hier langs\"", phone.Screen);
            // The photo was uploaded, so it is shown from the service's files path. Its generated
            // name is matched with \S+.
            Assert.Matches(@"Tap image http://127\.0\.0\.1:5080/files/\S+\.png", phone.Screen);
        }

        [Fact]
        public void SendingNeedsALoginASpotAndTakesAtMostFivePhotos()
        {
            var phone = AccountTests.Profile();
            NewMessage(phone);
            // Profile has no login, so the sign-in alert comes before any compose page.
            Assert.Contains("-- Alert \"Sign in\" --\nLog in or Register to send message.", phone.Screen);
            phone.Do("answer ok");

            phone = AccountTests.NewAccount();
            NewMessage(phone);
            phone.Do("answer 1");
            phone.Do("tap \"Text\"");
            phone.Do("type \"(Title)\" Hallo");
            phone.Do("type \"(Description)\" Een bericht");
            phone.Do("type \"(Text message)\" Kom hier langs");
            phone.Do("tap \"Send\"");
            // All text fields are filled, so only the missing spot makes the send fail.
            Assert.Contains("-- Alert \"Please fill all required fields.\" --\nPlease select a correct spot on the map.", phone.Screen);
            phone.Do("answer ok");

            phone.Do("tap \"Images\"");
            // Adds five photos, the limit. After the fifth, the add control is no longer shown.
            for (int i = 0; i < 5; i++)
            {
                phone.Do("photo " + Photo());
                phone.Do("tap \"ImageAddControl\"");
                phone.Do("answer 1");
            }
            // Splitting on the button text gives one part more than there are buttons, so 6 parts
            // means 5 photos.
            Assert.Equal(5, phone.Screen.Split("Button \"◆\"").Length - 1); // a delete button on each photo
            Assert.DoesNotContain("ImageAddControl", phone.Screen);
        }

        [Fact]
        public void AMessageOpensOnlyWithinItsRadiusAndIsThenRead()
        {
            var phone = AccountTests.NewAccount();
            // Sets a position away from the seeded message's spot, so it stays closed.
            phone.Do("gps 52.2 5.3");
            phone.Do("tap \"Messages\"");
            // Messages other tests sent may be listed with it (the service keeps them).
            Assert.Matches(@"Label ""New messages""\n(?:(?!Label ).*\n)*- Item MessageRowControl ""Welkom in De Bilt \|", phone.Screen);
            phone.Do("tap \"Welkom in De Bilt\"");
            Assert.Contains("Tap \"New messages | ◆\"", phone.Screen);
            // The message's radius is drawn as one circle.
            Assert.Contains("1 circles", phone.Screen);
            // While outside the radius, the message offers no Open action.
            Assert.DoesNotContain("| Open |", phone.Screen);
            phone.Do("tap \"UNREAD\"");
            Assert.Contains("== PersonalPoiMapPage (modal) ==", phone.Screen);

            // A position inside the radius turns the row to Open.
            phone.Do("gps 52.1076 5.1866");
            Assert.Contains("UNREAD | Open | Welkom in De Bilt", phone.Screen);
            phone.Do("tap \"Welkom in De Bilt\"");
            Assert.Contains("Label \"Kom langs in het museum, de koffie staat klaar.\"", phone.Screen);
            Assert.Contains("Tap image http://127.0.0.1:5080/media/welkom.png", phone.Screen);

            phone.Do("back");
            phone.Do("tap \"New messages\"");
            // Having been opened, the message is now listed among the read ones.
            phone.Do("pick \"Picker\" Read messages");
            Assert.Contains("READ | Open | Welkom in De Bilt", phone.Screen);
            phone.Do("back");
            Assert.Contains("Label \"Read messages\"\n- Item MessageRowControl \"Welkom in De Bilt |", phone.Screen);
        }
    }
}
