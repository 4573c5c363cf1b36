/*
 * Tests for codes that reach the app by QR scan, typed code or incoming link. Qr renders text to a
 * PNG the phone's scan command reads. Off runs app logic on a pool thread and blocks for its
 * result. Errors gathers tracked errors for failure messages. The layers-tab scanner opens
 * discount and account codes and refuses layer codes. The search list's own handler, started
 * directly, also opens games. Link tests check both the page opened and the errors recorded by the
 * crash tracker.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Settings;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>QR codes, typed codes and links (A21-A23, A25, A35).</summary>
    public class QrTests
    {
        const string Share = "https://share.example/share/";

        /// <summary>A PNG of the text as QR code (drawn with ZXing.Net), for the phone's scan command.</summary>
        internal static string Qr(string text)
        {
            // A new Guid per call gives each code its own file, since one test scans several.
            var path = Path.Combine(Path.GetTempPath(), "discover-qr-" + Environment.ProcessId + "-" + Guid.NewGuid() + ".png");
            // The image comes from the test service's media helper.
            File.WriteAllBytes(path, LayersApi.Media.QrPng(text));
            return path;
        }

        /// <summary>Runs app logic off the phone's main thread and waits for it.</summary>
        static T Off<T>(Func<Task<T>> work) => Task.Run(work).Result;

        /// <summary>
        /// Joins all tracked errors into text. A failing assertion can show them in its message.
        /// </summary>
        static string Errors() => string.Join("\n", Microsoft.AppCenter.Crashes.Crashes.Errors.Select(e => e.Error.ToString()));

        /// <summary>Taps the QR icon beside the search text.</summary>
        static string TapQrIcon(TestPhone phone) => phone.Do("tap " + (phone.Number("(What)") + 1));

        [Fact]
        public void QrScanOnTheLayersTabOpensDiscountAndAccountCodesOnly()
        {
            var phone = DiscoverTests.Layers();
            phone.Do("tap \"Search.png\"");
            // Do returns the screen after its command, so the scanner page is checked directly.
            Assert.Contains("ZXingScannerPage", TapQrIcon(phone));
            Assert.DoesNotContain("Type code", phone.Screen);
            phone.Do("scan " + Qr(Share + "layer/c1000000-0000-4000-8000-000000000001"));
            Assert.Contains("LayersPage", phone.Screen);
            // A layer code is refused on this scanner and the layers page stays.
            Assert.Contains("Invalid QR Code.", phone.Screen);
            phone.Do("answer ok"); // a wrong code leaves the search panel open
            TapQrIcon(phone);
            phone.Do("scan " + Qr(Share + "discount/e1000000-0000-4000-8000-000000000001"));
            Assert.Contains("DiscountDetailPage", phone.Screen);
            phone.Do("answer ok");
            phone.Do("back");
            phone.Do("tap \"Search.png\"");
            TapQrIcon(phone);
            phone.Do("scan " + Qr(Share + "account/a1000000-0000-4000-8000-000000000002"));
            // An account code opens that account's layer list.
            Assert.Contains("AccountLayersPage \"Museum De Bilt\"", phone.Screen);
        }

        [Fact]
        public void FullQrHandlerOpensAGameOnTheMapAndACompanysLayers()
        {
            // Only the search list's QrCodeScanCommand starts this handler; no page binds it.
            var phone = DiscoverTests.Layers();
            var layers = CoreInit.LayersViewModelInstance;
            // Started without awaiting. It waits on the scanner page that the next scan command
            // answers.
            layers.SearchListControl.QrCodeScanCommand.ExecuteAsync();
            phone.Do("scan " + Qr("https://share.example/Share/Game/BILTQUIZ"));
            Assert.Contains("You need to log in to play a game.", phone.Screen);
            // Next gets past the login notice and opens the first question.
            phone.Do("answer Next");
            Assert.Contains("Vraag 1: het weerinstituut", phone.Screen);
            Assert.Equal("Quiz De Bilt", layers.MapControlModel.Layer.Name);
            // The game's layer is already listed, so scanning it does not add it a second time.
            Assert.Single(layers.SearchListControl.Layers, l => l.Name == "Quiz De Bilt"); // already listed: not added again
            layers.SearchListControl.QrCodeScanCommand.ExecuteAsync();
            phone.Do("scan " + Qr(Share + "account/a1000000-0000-4000-8000-000000000002"));
            Assert.Contains("ProfileQrScannedPage", phone.Screen);
            Assert.Contains("Museum De Bilt", phone.Screen);
            // Six layers are listed after the account's layers are added.
            Assert.Equal(6, layers.SearchListControl.Layers.Count);
        }

        [Fact]
        public void TypedCodeOpensItsLayerOrSaysItIsNotFound()
        {
            var phone = TestPhone.Start();
            TapQrIcon(phone);
            phone.Do("tap \"Type code\"");
            Assert.Contains("QrManualInputPage", phone.Screen);
            // An unknown code first raises the "not found" alert. A known code then opens its
            // layer's detail page.
            phone.Do("type \"QR Code\" nocode");
            phone.Do("tap \"Search Layer\"");
            Assert.Contains("Could not find layer.", phone.Screen);
            phone.Do("answer ok");
            phone.Do("type \"QR Code\" historie");
            phone.Do("tap \"Search Layer\"");
            Assert.Contains("LayerDetailPage", phone.Screen);
            Assert.Contains("Historisch De Bilt", phone.Screen);
        }

        [Fact]
        public void LocationLinkChecksTheVisitorIn()
        {
            var phone = DiscoverTests.Layers();
            var accounts = CoreInit.Container.Resolve<IAccountLogic>();
            // Logs in as the company to start a session for a POI. It then switches back to the
            // visitor, who opens the link built from the session id.
            Off(() => accounts.Login("company@layers.test", "Layers-Company1!"));
            var session = Off(() => CoreInit.Container.Resolve<IPoiAvailabilityLogic>().StartSession("b1000000-0000-4000-8000-000000000004"));
            Off(() => accounts.Login("tester@layers.test", "Layers-Test1!"));
            phone.Do("link " + Share + "mylocation/" + session.Id);
            Assert.Contains("-- Alert \"Championship has started!\" --", phone.Screen);
        }

        [Fact]
        public void LinksOpenTheirPageAndAWrongLinkSaysSo()
        {
            var phone = TestPhone.Start();
            // Counts errors before the links, so later checks look only at errors from this test.
            var before = Microsoft.AppCenter.Crashes.Crashes.Errors.Count;
            phone.Do("link " + Share + "layer/c1000000-0000-4000-8000-000000000002");
            Assert.Contains("LayerDetailPage", phone.Screen);
            Assert.Contains("Fietsroute Bilthoven", phone.Screen);
            phone.Do("link " + Share + "discount/e1000000-0000-4000-8000-000000000001");
            // Passes the screen and the tracked errors as the failure message.
            Assert.True(phone.Screen.Contains("DiscountDetailPage"), phone.Screen + Errors());
            phone.Do("answer ok");
            phone.Do("link " + Share + "game/BILTQUIZ");
            // A game link with a code instead of an id gives an alert and no exception text.
            Assert.Contains("-- Alert \"invalid id\" --", phone.Screen);
            Assert.DoesNotContain("Exception", phone.Screen);
            phone.Do("answer ok");
            var errors = Microsoft.AppCenter.Crashes.Crashes.Errors.Count;
            // An unknown link type shows no alert but records an error carrying the link as its
            // Url property.
            phone.Do("link " + Share + "unknown/123");
            Assert.DoesNotContain("-- Alert", phone.Screen);
            Assert.Contains(Microsoft.AppCenter.Crashes.Crashes.Errors.Skip(errors), e => e.Properties != null && e.Properties.TryGetValue("Url", out var url) && url == Share + "unknown/123");
            // Looks at every error since the test began, not only since the unknown link.
            Assert.DoesNotContain(Microsoft.AppCenter.Crashes.Crashes.Errors.Skip(before), e => e.Error is InvalidOperationException); // "Page must not already have a parent."
        }
    }
}
