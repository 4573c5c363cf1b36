/*
 * Checks the start of the app: the home screen and its way into the layers, a search from home,
 * the services and the stored user, the onboarding, and sleep and resume. Each test starts a fresh
 * phone at the default position of TestPhone.Start. Reopen keeps the stored data, so some tests
 * use it to see what survives a restart.
 */
using Com.OneSignal;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Settings;
using Microsoft.AppCenter;
using Plugin.Geolocator;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>The start, the home screen and its tabs, the onboarding and the app's lifecycle (A1, A2).</summary>
    public class StartTests
    {
        [Fact]
        public void QuickStartOpensTheLayersNearby()
        {
            var phone = TestPhone.Start();
            Assert.Contains("== HomePage ==", phone.Screen);
            var screen = phone.Do("tap \"Discover\"");
            Assert.Contains("LayersPage", screen);
            Assert.Contains("Historisch De Bilt", screen);
            // At the default start position, only layers near it are listed, so a layer in
            // Groningen is left out.
            Assert.DoesNotContain("Stadswandeling Groningen", screen);
        }

        [Fact]
        public void SearchingFromHomeOpensTheTabsOnThatSearch()
        {
            var phone = TestPhone.Start();
            var screen = phone.Do("type \"What\" quiz");
            // A search typed on the home page opens the tabbed page with the Layers tab selected,
            // and its list is filtered by that search.
            Assert.Contains("== CustomTabbedPage > LayersPage \"Layers\" ==\nTabs: [1] \"Layers\"*  [2] \"Profile\"", screen);
            Assert.Contains("Quiz De Bilt", screen);
            Assert.DoesNotContain("Historisch De Bilt", screen);
        }

        [Fact]
        public void TheStartSetsUpTheServicesAndTheStoredUser()
        {
            TestPhone.Start();
            Assert.Contains(typeof(Microsoft.AppCenter.Crashes.Crashes), AppCenter.StartedServices);
            Assert.Equal("<ONESIGNAL_APP_ID>", OneSignal.AppId);
            AccountTests.LoggedIn();
            OneSignal.Current.SetExternalUserId(null);
            AppCenter.SetUserId(null);
            // Both user ids are cleared first, so the reopened app can only have set them again
            // from the user it stored at login.
            TestPhone.Reopen();
            Assert.Equal("tester@layers.test", OneSignal.ExternalUserId);
            Assert.Equal("tester@layers.test", AppCenter.UserId);
        }

        [Fact]
        public void TheOnboardingComesOnceAndThenSearchesFromTheCurrentPlace()
        {
            var phone = TestPhone.Start(onboarding: true);
            phone.Do("tap \"Discover\"");
            Assert.Contains("== OnboardingPage (modal) ==", phone.Screen);
            phone.Do("gps 53.2194 6.5665");
            // The position is set before the primary button is pressed, so the layer search uses
            // this new place and lists the Groningen layer.
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("LayersPage", phone.Screen);
            Assert.Contains("Stadswandeling Groningen", phone.Screen);
            Assert.True(new AppSettings().OnboardingSeen);

            // Reopen keeps the stored OnboardingSeen flag, so a second Discover skips the
            // onboarding modal.
            phone = TestPhone.Reopen();
            Assert.DoesNotContain("OnboardingPage", phone.Do("tap \"Discover\""));
        }

        [Fact]
        public void SleepAndResumeReachTheAppAndThePages()
        {
            var phone = TestPhone.Start();
            phone.Do("tap \"Discover\"");
            Assert.True(CrossGeolocator.Current.IsListening);
            phone.Do("sleep");
            Assert.True(SessionManager.IsSleeping);
            // Sleep stops location listening and resume starts it again; the session flag follows
            // both steps.
            Assert.False(CrossGeolocator.Current.IsListening);
            phone.Do("resume");
            Assert.False(SessionManager.IsSleeping);
            Assert.True(CrossGeolocator.Current.IsListening);
        }
    }
}
