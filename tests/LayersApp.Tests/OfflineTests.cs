/*
 * Tests for layers kept on the device: downloading a layer from its detail page, deleting it,
 * refreshing it from an edited service seed, and using it while the service is stopped. Most tests
 * start from WithHistoricDownloaded, which drives the simulated phone through the layers list and
 * the detail page's action sheet. They then check the local database through Stored and the
 * layer's media folder on disk. Every test that stops or reseeds the service starts it again with
 * the default seed in a finally block, so later tests find it running. Assertions read both the
 * screen text and the view models bound to the topmost shown page.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.Templates;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>Layers kept on the phone: download and delete, background sync, use without the service (A14, A19, A20).</summary>
    public class OfflineTests
    {
        /// <summary>
        /// Id of the layer most tests download. It is also the name of that layer's media folder
        /// under the data folder.
        /// </summary>
        const string Historic = "c1000000-0000-4000-8000-000000000001";

        /// <summary>
        /// Folder where the downloaded layer's media is expected. Delete must remove the folder
        /// itself, not only its files.
        /// </summary>
        static string LayerFolder => Path.Combine(Phone.PlatformServices.DataFolder, Historic);

        /// <summary>
        /// Reads every stored row of one entity type from the local database. Task.Run runs the
        /// query on a pool thread, and Result blocks until it ends. QuizTests reads its answers
        /// through this too.
        /// </summary>
        internal static T[] Stored<T>() where T : class, new() =>
            System.Threading.Tasks.Task.Run(() => CoreInit.Container.Resolve<ILocalDataContext>().GetAll<T>()).Result.ToArray();

        /// <summary>The layers tab with "Historisch De Bilt" downloaded from its detail page, back on the list.</summary>
        static TestPhone WithHistoricDownloaded()
        {
            // Opens the layer's detail page from the list row found by its title.
            var phone = DiscoverTests.Layers();
            phone.Do("tap " + DiscoverTests.Row(phone, "Historisch De Bilt"));
            // The numbered control 4 on the detail page opens the action sheet, answered with the
            // download option.
            phone.Do("tap 4");
            phone.Do("answer Download Layer");
            return phone;
        }

        [Fact]
        public void DownloadKeepsALayerOnThePhoneAndDeleteRemovesIt()
        {
            var phone = WithHistoricDownloaded();
            // One layer with its 4 POIs and 7 templates is stored. The counts come from the seed
            // data for this layer.
            Assert.Single(Stored<LayerEntity>());
            Assert.Equal(4, Stored<PoiEntity>().Length);
            Assert.Equal(7, Stored<TemplateEntity>().Length);
            // Media of the layer and of one POI are copied into the layer's own folder under their
            // stored file names.
            Assert.True(File.Exists(Path.Combine(LayerFolder, "127.0.0.1_5080_media_layer-1.png")));
            Assert.True(File.Exists(Path.Combine(LayerFolder, "127.0.0.1_5080_media_kerk-1900.png")));
            // Delete goes through the same action sheet, then a confirmation.
            phone.Do("tap 4");
            phone.Do("answer Delete layer");
            phone.Do("answer Delete");
            Assert.Empty(Stored<LayerEntity>());
            Assert.Empty(Stored<PoiEntity>());
            Assert.Empty(Stored<TemplateEntity>());
            Assert.False(Directory.Exists(LayerFolder));
            // After deletion, the action sheet offers the download again.
            phone.Do("tap 4");
            Assert.Contains("Download Layer", phone.Screen);
        }

        [Fact]
        public void SyncBringsTheServiceChangesToADownloadedLayer()
        {
            WithHistoricDownloaded();
            // Copies the service seed and edits this layer. The stamp is set to now and the first
            // POI gets a new title, so the service has something newer than the stored copy.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            var layer = seed["Layers"].First(l => (string)l["Id"] == Historic);
            layer["Updated"] = DateTime.UtcNow;
            layer["Pois"][0]["Title"] = "Dorpskerk (gerestaureerd)";
            // The process id keeps concurrent test runs from writing the same file.
            var edited = Path.Combine(Path.GetTempPath(), "discover-seed-" + Environment.ProcessId + ".json");
            File.WriteAllText(edited, seed.ToString());
            try
            {
                // Restarts the service on the edited seed and reopens the app on its existing
                // local data. Opening Discover is what brings the change into the stored POI.
                TestPhone.StartService(edited);
                var phone = TestPhone.Reopen();
                phone.Do("tap \"Discover\"");
                Assert.Contains(Stored<PoiEntity>(), p => p.Title == "Dorpskerk (gerestaureerd)");
            }
            finally
            {
                // Restores the default seed even when the assertion fails.
                TestPhone.StartService();
            }
        }

        [Fact]
        public void DownloadedLayerIsFoundAndOpensWithTheServiceDown()
        {
            var phone = WithHistoricDownloaded();
            phone.Do("back");
            try
            {
                TestPhone.StopService();
                // Stopping the service also makes the app's connectivity check report no network.
                Assert.Equal(Xamarin.Essentials.NetworkAccess.None, Xamarin.Essentials.Connectivity.NetworkAccess);
                phone.Do("tap \"Games\"");
                // With the service down, only the downloaded layer is found.
                Assert.Equal(new[] { "Historisch De Bilt" }, DiscoverTests.Results(phone.Screen));
                phone.Do("tap " + DiscoverTests.Row(phone, "Historisch De Bilt"));
                Assert.Contains("Locations preview", phone.Screen);
                phone.Do("tap \"Use on the map\"");
                phone.Do("tap \"Open\"");
                // Taps the numbered control just after the "Pages:" label to move to the next
                // page.
                phone.Do("tap " + (phone.Number("Pages:") + 1));
                var image = (LayersAppV3.Core.ViewModels.Templates.ImageTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
                // The image template points at the file in the layer folder, not at a remote
                // address.
                Assert.Equal(Path.Combine(LayerFolder, "127.0.0.1_5080_media_kerk-1900.png"), image.Image);
                phone.Do("back");
                // A location link needs the service, so it reports no internet instead.
                phone.Do("link https://share.example/share/mylocation/f1000000-0000-4000-8000-000000000001");
                Assert.Contains("No Internet", phone.Screen);
            }
            finally
            {
                TestPhone.StartService();
            }
        }

        [Fact]
        public void DownloadedLayerPagesFindTheirMediaOnThePhone()
        {
            var phone = WithHistoricDownloaded();
            phone.Do("back");
            try
            {
                TestPhone.StopService();
                phone.Do("tap \"Use Historisch De Bilt\"");
                // Opens the POI whose marker follows the KNMI text on the map.
                phone.Do($"tap {phone.NumberAfter("KNMI")}");
                var audio = (AudioTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
                phone.Do("tap 2");
                var video = (VideoTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
                phone.Do("back");
                phone.Do($"tap {phone.NumberAfter("Museum De Bilt | Museum De Bilt")}");
                var contact = (ContactTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
                // Expected order: the audio, the two images, the video, then the contact image.
                // Prepend and Append build the actual list in that same order.
                Assert.Equal(new[] { "knmi-verhaal.mp3", "knmi-1.png", "knmi-2.png", "knmi-film.mp4", "museum.png" }.Select(f => Path.Combine(LayerFolder, "127.0.0.1_5080_media_" + f)),
                    audio.Images.Select(i => i.Url.UrlString).Prepend(audio.Audio).Append(video.Video).Append(contact.Image));
                phone.Do("back");
                // Opening the same POI again still gives the local audio path.
                phone.Do($"tap {phone.NumberAfter("KNMI")}");
                Assert.Equal(Path.Combine(LayerFolder, "127.0.0.1_5080_media_knmi-verhaal.mp3"), ((AudioTemplateViewModel)Phone.Screen.Shown.Last().BindingContext).Audio);
            }
            finally
            {
                TestPhone.StartService();
            }
        }

        [Fact]
        public void DownloadedQuizQuestionShowsItsPictureFromThePhone()
        {
            var phone = DiscoverTests.Layers();
            phone.Do("tap " + DiscoverTests.Row(phone, "Quiz De Bilt"));
            // Declines the login prompt, so the quiz can be downloaded without an account.
            phone.Do("answer no");
            phone.Do("tap 4");
            phone.Do("answer Download Layer");
            phone.Do("tap \"Use on the map\"");
            phone.Do("answer no");
            phone.Do("tap \"Open\"");
            var question = (MutipleChoiceTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
            // The quiz layer's media lie in a folder named by that layer's id.
            var picture = Path.Combine(Phone.PlatformServices.DataFolder, "c1000000-0000-4000-8000-000000000003", "127.0.0.1_5080_media_knmi-1.png");
            Assert.Equal(picture, question.Images.Single().UrlString);
            Assert.True(File.Exists(picture));
        }

        [Fact]
        public void DownloadWithoutInternetSaysSoAndKeepsTheLayer()
        {
            var phone = DiscoverTests.Layers();
            phone.Do("tap " + DiscoverTests.Row(phone, "Fietsroute Bilthoven"));
            // Keeps the detail view model and its layer object, to check that a failed download
            // leaves them untouched.
            var detail = (LayerDetailViewModel)Phone.Screen.Shown.Last().BindingContext;
            var layer = detail.Layer;
            try
            {
                TestPhone.StopService();
                phone.Do("tap 4");
                phone.Do("answer Download Layer");
                Assert.Contains(ArTests.Text("CantDownloadWhileOffline"), phone.Screen);
                // Assert.Same requires the very same instance, not just an equal one.
                Assert.Same(layer, detail.Layer);
            }
            finally
            {
                TestPhone.StartService();
            }
        }
    }
}
