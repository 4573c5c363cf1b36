using System.IO;
using System.Linq;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>The AR game "AR Schatzoeken De Bilt" (ARBILT): its map, scenes, inventory, coins and logbook; the AR screenshot.</summary>
    public class ArTests
    {
        const string Key = "52.1095 5.184", Chest = "52.1085 5.188";

        internal static string Text(string key) => CoreInit.Container.Resolve<ITranslator>().Get(key);

        /// <summary>A fresh phone (and web service) on the AR game's map, opened from the games list; signed in first if asked.</summary>
        internal static TestPhone OpenArGame(bool signIn = false)
        {
            TestPhone.StartService();
            var phone = TestPhone.Start();
            phone.Do("tap \"Games\"");
            if (signIn)
                SignIn(phone);
            phone.Do("tap \"Use AR Schatzoeken\"");
            return phone;
        }

        /// <summary>Signs in as tester from the layers page and comes back to its Layers tab.</summary>
        internal static void SignIn(TestPhone phone)
        {
            phone.Do("tap 2");
            AccountTests.LogIn(phone);
            Assert.Contains("Tess Tester", phone.Screen);
            phone.Do("tap 1");
        }

        /// <summary>Opens the POI of the AR map's list that shows the text, standing at the given place.</summary>
        internal static string OpenPoi(TestPhone phone, string title, string place)
        {
            phone.Do("gps " + place);
            return phone.Do("tap " + phone.NumberAfter(title));
        }

        /// <summary>Picks up the key, then opens the chest with it and picks up its gold coin: the end of the game.</summary>
        internal static void PlayTreasureHunt(TestPhone phone)
        {
            OpenPoi(phone, "De sleutel", Key);
            phone.Do("tap \"key.glb\"");
            OpenPoi(phone, "De schatkist", Chest);
            phone.Do("tap \"chest.glb\"");
            phone.Do("tap \"coin.glb\"");
        }

        [Fact]
        public void TreasureHuntIsPlayedToTheEnd()
        {
            var phone = OpenArGame();
            Assert.Contains("== ArMapPage", phone.Screen);
            Assert.Contains("Map (5 pins, 0 lines)", phone.Screen);

            var screen = OpenPoi(phone, "De sleutel", Key);
            Assert.Contains("ArObject \"key.glb\" (pick up)", screen);
            Assert.Contains("Item \"10\"", screen); // the coins of the scene's item controller
            Assert.Contains("== ArMapPage", phone.Do("tap \"key.glb\"")); // picked up; its trigger ends the POI

            screen = OpenPoi(phone, "De schatkist", Chest);
            Assert.Contains("De schatkist zit op slot.", screen);
            screen = phone.Do("tap \"chest.glb\"");
            Assert.Contains("De kist is open! Pak de gouden munt.", screen);
            Assert.Contains("ArObject \"coin.glb\" (pick up)", screen);
            screen = phone.Do("tap \"coin.glb\"");
            Assert.Contains("+35 points", screen); // the game is finished: its coins, kept on the phone

            screen = phone.Do("tap \"points\"");
            Assert.Contains("Map (1 pins, 1 lines)", screen); // the next story step and the route
            Assert.Contains("Bakkerij Van de Bilt", screen);
            Assert.Contains("Je vond de schatkist bij de oude pomp.", phone.Do("tap \"image logbook\""));
            phone.Do("back");
            screen = phone.Do("tap \"image inventory\"");
            Assert.Contains("1X | Sleutel", screen);
            Assert.Contains("1X | Gouden munt", screen);
            Assert.Contains("Label \"35\"", screen);
        }

        [Fact]
        public void RequiredItemsAndPickupsAreCheckedOnThePhone()
        {
            var phone = OpenArGame();
            OpenPoi(phone, "De schatkist", Chest);
            var screen = phone.Do("tap \"chest.glb\""); // without the key the chest stays shut
            Assert.Contains("'Sleutel' x1", screen);
            Assert.Contains(Text("ArRequiredItemItsNotHere"), screen);
            Assert.Contains("ArObject \"chest.glb\"", screen);
            Assert.Contains("== ArMapPage", phone.Do("tap \"" + Text("ArRequiredItemBackToMap") + "\""));

            OpenPoi(phone, "De sleutel", Key);
            phone.Do("tap \"key.glb\"");
            OpenPoi(phone, "De sleutel", Key);
            screen = phone.Do("tap \"key.glb\""); // a pickup is collected once
            Assert.Contains("-- Alert \"" + Text("ArItemFound") + "\"", screen);
            phone.Do("answer ok");
            phone.Do("back");
            Assert.Contains("Item InventoryItemRow \"1X | Sleutel\"", phone.Do("tap \"image inventory\""));
        }

        [Fact]
        public void NewItemsAreMarkedUntilSeen()
        {
            var phone = OpenArGame();
            var map = (LayersAppV3.Core.ViewModels.AugmentedReality.ArMapViewModel)Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext;
            PlayTreasureHunt(phone);
            phone.Do("tap \"points\"");
            Assert.True(map.NewInventoryItem);
            Assert.True(map.NewLogBookItem);
            phone.Do("tap \"image inventory\"");
            phone.Do("back");
            Assert.False(map.NewInventoryItem);
            Assert.True(map.NewLogBookItem);
            phone.Do("tap \"image logbook\"");
            phone.Do("back");
            Assert.False(map.NewLogBookItem);
        }

        [Fact]
        public void OpenQuestionLeadsToTheSceneOfItsAnswer()
        {
            var phone = OpenArGame();
            var screen = OpenPoi(phone, "Informatiebord", "52.107338 5.186354");
            Assert.Contains("In welk jaar kwam het KNMI naar De Bilt?", screen);
            phone.Do("type \"Entry\" 1900");
            phone.Do("tap \"Versturen\"");
            screen = phone.Look(3000); // the answer is shown a moment before the scene changes
            Assert.Contains("Dat is het niet.", screen);
            Assert.DoesNotContain("In welk jaar", screen);

            phone.Do("tap \"sign.glb\""); // the wrong answer's scene leads back to the question
            phone.Do("type \"Entry\" 1897");
            phone.Do("tap \"Versturen\"");
            Assert.Contains("Goed! Munten ruil je in bij Bakkerij Van de Bilt.", phone.Look(3000));
            Assert.Contains("== ArMapPage", phone.Do("tap \"sign.glb\"")); // the right answer's scene ends the POI
        }

        [Fact]
        public void CoinsCollectedOfflineAreSentOnceSignedIn()
        {
            var phone = OpenArGame();
            OpenPoi(phone, "De sleutel", Key);
            phone.Do("tap \"key.glb\"");
            var layerId = "c1000000-0000-4000-8000-000000000004";
            var coins = CoreInit.Container.Resolve<ITransactionLogic>();
            Assert.Equal(10, System.Threading.Tasks.Task.Run(() => coins.GetCoins(layerId)).Result); // not signed in: kept and queued on the phone

            phone.Do("tap \"CloseButton\"");
            SignIn(phone);
            phone.Do("tap \"Use AR Schatzoeken\"");
            Assert.Contains("Label \"10\"", phone.Do("tap \"image inventory\"")); // the service's balance, the queue sent
            Assert.Equal(10, System.Threading.Tasks.Task.Run(() => coins.SyncCoins(layerId)).Result); // sent once
        }

        [Fact]
        public void WithoutArTheGameDoesNotOpen()
        {
            TestPhone.StartService();
            var phone = TestPhone.Start();
            phone.Do("tap \"Games\"");
            try
            {
                Phone.SystemInfo.Support = ARSupport.NotInstalled;
                phone.Do("resume"); // the app asks the phone again
                var screen = phone.Do("tap \"Use AR Schatzoeken\"");
                Assert.Contains(Text("ARNotInstalledAndroid"), screen);
                Assert.DoesNotContain("ArMapPage", phone.Do("answer ok"));
            }
            finally
            {
                Phone.SystemInfo.Support = ARSupport.Ok;
            }
        }

        [Fact]
        public void ScreenshotIsSavedAndShared()
        {
            var phone = OpenArGame();
            OpenPoi(phone, "Informatiebord", "52.107338 5.186354");
            var screen = phone.Do("tap \"◆\""); // the camera button
            Assert.Contains("== ScreenshotPreviewPage", screen);

            Xamarin.Essentials.Share.Requests.Clear();
            phone.Do("tap \"" + Text("SharePicture") + "\"");
            var shared = Assert.IsType<Xamarin.Essentials.ShareFileRequest>(Xamarin.Essentials.Share.Requests.Single());
            Assert.True(File.Exists(shared.File.FullPath));

            screen = phone.Do("tap \"" + Text("SavePicture") + "\"");
            var gallery = Path.Combine(Phone.PlatformServices.DataFolder, "Gallery", "Screenshots");
            var saved = Assert.Single(Directory.GetFiles(gallery));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(saved).Take(4));
            Assert.Contains("In welk jaar kwam het KNMI naar De Bilt?", screen); // back in the same scene
        }
    }
}
