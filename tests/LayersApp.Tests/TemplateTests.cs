/*
 * Each test drives a simulated phone with text commands ("tap", "back", "type", "answer") and
 * reads its screen back as text, checking how a POI's pages open, load and behave. A phone is
 * always started first, through TestPhone.Start, MapTests.OnMap or AccountTests.LoggedIn, and only
 * then are the container's settings or the layers view model read or changed, since both belong to
 * the running app. Some tests also reach past the screen into view models, the media player or the
 * recorded launcher, dialer and crash lists to check what a tap caused.
 */
using System.Linq;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using MediaManager;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>The pages of a POI: the carousel and its loading, every content template, and reporting a page (A16, A17, A33).</summary>
    public class TemplateTests
    {
        /// <summary>
        /// Read again on each use, so it always gives the map model of the phone that the current
        /// test started, letting tests inspect POI bindables directly.
        /// </summary>
        static LayersAppV3.Core.ViewModels.MapSubModels.MapControlModel Map => CoreInit.LayersViewModelInstance.MapControlModel;

        [Fact]
        public void APoiOpensItsPagesAndLoadsThemWhenTheLayerCameWithout()
        {
            var phone = TestPhone.Start();
            var settings = CoreInit.Container.Resolve<IAppSettings>();
            settings.AutoTranslate = true; // the layer comes without templates, each POI's are loaded on opening
            settings.Language = "en";
            phone.Do("tap \"Discover\"");
            phone.Do("tap \"Use Historic De Bilt\""); // the service translated the layer and its POIs
            Assert.Contains("Item PoiFrame \"Village church | The village church | Open\"", phone.Screen);
            // Null templates show the layer arrived without them; the "Open" tap below is what
            // fetches them, after which the carousel lists two pages with the current one starred.
            Assert.Null(Map.PoiBindables.First().Templates);
            phone.Do("tap \"Open\"");
            Assert.Contains("== PoiCarouselPage > TextTemplate (modal) ==\nPages: [1] 1*  [2] 2\nLabel \"The village church\"\n" +
                            "Label \"The village church of De Bilt has stood here since the twelfth century.\"", phone.Screen);
        }

        [Fact]
        public void APoiOutOfItsRadiusOrWithoutTemplatesDoesNotOpen()
        {
            var phone = MapTests.OnMap("Fietsroute Bilthoven");
            // Tapping the distance of a POI that is out of its radius leaves the carousel closed.
            phone.Do("tap \"2.61km\"");
            Assert.DoesNotContain("PoiCarouselPage", phone.Screen);
            var station = Map.PoiBindables.First(p => p.Title == "Station Bilthoven");
            // With no location passed in, the check refuses to open and sets the distance text to
            // the no-gps label.
            station.CanOpenPoi(null, CoreInit.Container.Resolve<ITranslator>());
            Assert.False(station.OpenPossible);
            Assert.Equal("No gps", station.DistanceToSelectedPoi);

            // NumberAfter finds the tap number shown after the layer's label; that control closes
            // the layer so that another one can be chosen.
            phone.Do($"tap {phone.NumberAfter("Label \"Fietsroute Bilthoven\"")}"); // closes the layer
            CoreInit.Container.Resolve<IAppSettings>().AutoTranslate = true;
            phone.Do("tap \"Use Historisch De Bilt\"");
            // The order matters: auto-translate on while the layer is chosen makes it arrive
            // without templates, and off before "Open" means they are never fetched, so nothing
            // opens.
            CoreInit.Container.Resolve<IAppSettings>().AutoTranslate = false; // templates are loaded only with auto-translate on
            phone.Do("tap \"Open\"");
            Assert.DoesNotContain("PoiCarouselPage", phone.Screen);
        }

        [Fact]
        public void EachTemplateShowsWhatTheServiceSent()
        {
            var phone = MapTests.OnMap("Historisch De Bilt");
            phone.Do("tap \"Open\"");
            Assert.Contains("Label \"De Dorpskerk van De Bilt staat hier al sinds de twaalfde eeuw.\"", phone.Screen);
            // "tap 2" chooses the second entry of the carousel's Pages line.
            phone.Do("tap 2");
            Assert.Contains("== PoiCarouselPage > ImageTemplate (modal) ==", phone.Screen);
            Assert.Contains("Label \"Zo zag de kerk er rond 1900 uit.\"", phone.Screen);
            phone.Do("tap \"kerk-1900.png\"");
            Assert.Contains("ImageShowCasePage", phone.Screen);
            phone.Do("back");
            // The first back leaves the image showcase, the second leaves the carousel.
            phone.Do("back");

            phone.Do($"tap {phone.NumberAfter("KNMI")}");
            Assert.Contains("Player \"http://127.0.0.1:5080/media/knmi-verhaal.mp3\" Stopped", phone.Screen);
            Assert.Contains("Tap image http://127.0.0.1:5080/media/knmi-2.png", phone.Screen);
            phone.Do("tap \"Player\"");
            Assert.Contains("Playing (\"Het weer van morgen\", \"http://127.0.0.1:5080/media/layer-1.png\")", phone.Screen);
            // A second tap on the player pauses what the first one started.
            phone.Do("tap \"Player\"");
            Assert.Equal(MediaManager.Player.MediaPlayerState.Paused, CrossMediaManager.Current.State);
            // Moving to the video page must stop the audio, which the check two lines down
            // confirms.
            phone.Do("tap 2");
            Assert.Contains("WebView html http://127.0.0.1:5080/media/knmi-film.mp4\nLabel \"Een dag bij het KNMI\"", phone.Screen);
            Assert.True(CrossMediaManager.Current.IsStopped());
            phone.Do("back");

            phone.Do($"tap {phone.NumberAfter("Museum De Bilt | Museum De Bilt")}");
            Assert.Contains("Label \"Tuesday\"\nLabel \"10:00 - 17:00\"", phone.Screen);
            phone.Do("tap \"Phone |\"");
            Assert.Equal("+31301234567", PhoneDialer.Dialed.Last());
            phone.Do("tap \"Whatsapp |\"");
            Assert.Equal("https://api.whatsapp.com/send?phone=31612345678", Launcher.Opened.Last());
            phone.Do("tap \"Email |\"");
            Assert.Equal("mailto:info@museum.example", Launcher.Opened.Last());
            phone.Do("tap \"Website |\"");
            Assert.Equal("https://museum.example/", Browser.Opened.Last());
            var contact = (ContactTemplateViewModel)Phone.Screen.Shown.Last().BindingContext;
            // The contact data is swapped for one holding only a phone number, to see how the
            // other buttons cope: WhatsApp builds its link with an empty number, and Website
            // raises ArgumentNullException, which is recorded rather than thrown.
            contact.ContactInformation = new ContactInformation { PhoneNumber = "+31301234567" }; // a place without WhatsApp or website
            phone.Do("tap \"Whatsapp |\"");
            Assert.Equal("https://api.whatsapp.com/send?phone=", Launcher.Opened.Last());
            int before;
            // The count is taken under the same lock as the check below, so Skip(before) limits
            // that check to errors raised by this one tap.
            lock (Microsoft.AppCenter.Crashes.Crashes.Errors) before = Microsoft.AppCenter.Crashes.Crashes.Errors.Count;
            phone.Do("tap \"Website |\"");
            lock (Microsoft.AppCenter.Crashes.Crashes.Errors) // tracked, not escaped from the command
                Assert.Contains(Microsoft.AppCenter.Crashes.Crashes.Errors.Skip(before), e => e.Error is System.ArgumentNullException);
            phone.Do("tap 2");
            Assert.Contains("== PoiCarouselPage > WebViewTemplate (modal) ==", phone.Screen);
            Assert.Contains("WebView https://museum.example/", phone.Screen);
        }

        [Fact]
        public void TheContactPageShowsItsPicture()
        {
            var phone = MapTests.OnMap("Historisch De Bilt");
            phone.Do($"tap {phone.NumberAfter("Museum De Bilt | Museum De Bilt")}");
            Assert.Contains("== PoiCarouselPage > ContactTemplate (modal) ==", phone.Screen);
            Assert.Contains("Image http://127.0.0.1:5080/media/museum.png", phone.Screen);
        }

        [Fact]
        public void OnlyWebAddressesLoadAndUnknownKindsShowAsText()
        {
            TestPhone.Start();
            // Builds a one-record page of the given kind whose only field is a Url.
            BaseTemplate Page(TemplateId kind, string url) => new BaseTemplate
            {
                TemplateId = kind,
                Records = new System.Collections.Generic.List<TemplateRecord> { new TemplateRecord { Field = TemplateField.Url, Content = url } }
            };
            Assert.Equal("https://museum.example/", new WebviewTemplateViewModel { Template = Page(TemplateId.WebView, "https://museum.example/") }.WebUrl);
            // An address that is not on the web gives an empty WebUrl, so nothing is loaded.
            Assert.Equal("", new WebviewTemplateViewModel { Template = Page(TemplateId.WebView, "file:///etc/passwd") }.WebUrl);
            var selector = new LayersAppV3.TemplateSelectors.CarouselContentTemplateSelector();
            // A kind with no page of its own falls back to the text page.
            Assert.IsType<LayersAppV3.Pages.Templates.TextTemplate>(selector.SelectTemplate(Page(TemplateId.Gallery, null), null).CreateContent());
        }

        [Fact]
        public void AReportCarriesTheEmailOfTheUserUnlessAnonymous()
        {
            var phone = AccountTests.LoggedIn();
            phone.Do("tap 1");
            phone.Do("tap \"Use Historisch De Bilt\"");
            phone.Do($"tap {phone.NumberAfter("Museum De Bilt | Museum De Bilt")}");
            phone.Do("tap \"ReportButton\"");
            // The sheet offers three numbered report kinds and Cancel; answering by name picks
            // one.
            Assert.Contains("answer: 1 \"Spam\" | 2 \"Inappropiate\" | 3 \"Incorrect\" | \"Cancel\"", phone.Screen);
            phone.Do("answer Spam");
            Assert.Contains("== ReportPage (modal) ==", phone.Screen);
            // The view model is taken from the top modal before Send, so its DTO can still be read
            // once the page has closed.
            var report = (ReportViewModel)Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext;
            phone.Do("type \"Editor\" Dit is reclame");
            phone.Do("tap \"Send\"");
            Assert.Contains("== PoiCarouselPage > ContactTemplate (modal) ==", phone.Screen);
            // Five report fields are compared in one tuple: the signed-in user's email, the kind,
            // the page's template name and the layer's name, along with the typed message.
            Assert.Equal(("tester@layers.test", TypeOfReport.spam, "Contact", "Dit is reclame", "Historisch De Bilt"),
                (report.ReportDto.Email, report.ReportDto.TypeOfReport, report.ReportDto.TemplateTitle, report.ReportDto.Message, report.ReportDto.LayerName));
        }

        [Fact]
        public void AnAnonymousReportHasNoEmailAndCancelSendsNothing()
        {
            var phone = AccountTests.LoggedIn();
            phone.Do("tap 1");
            phone.Do("tap \"Use Historisch De Bilt\"");
            phone.Do("tap \"Open\"");
            phone.Do("tap \"ReportButton\"");
            // Cancel closes the sheet without opening the report page.
            phone.Do("answer Cancel");
            Assert.DoesNotContain("ReportPage", phone.Screen);
            phone.Do("tap \"ReportButton\"");
            phone.Do("answer Incorrect");
            var report = (ReportViewModel)Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext;
            try
            {
                // With the service down, Send fails and its alert is answered; the finally block
                // restarts the service even if a step throws, so the retry below and any later
                // test can reach it.
                TestPhone.StopService();
                phone.Do("tap \"Send\"");
                phone.Do("answer OK");
            }
            finally
            {
                TestPhone.StartService();
            }
            // The switch makes the report anonymous, so the retried send carries no email.
            phone.Do("tap \"Switch\"");
            phone.Do("tap \"Send\"");
            Assert.DoesNotContain("ReportPage", phone.Screen);
            Assert.Null(report.ReportDto.Email);
            // The template title is the first POI's page title, because this report was started
            // from the page that "Open" showed.
            Assert.Equal(("De Dorpskerk", TypeOfReport.incorrect), (report.ReportDto.TemplateTitle, report.ReportDto.TypeOfReport));
        }
    }
}
