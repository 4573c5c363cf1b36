/*
 * Drives the account screens through TestPhone text commands and checks the rendered screen text
 * or what the app stored. Every test starts with TestPhone.Start and moves to the profile tab with
 * the same two taps. LoggedIn builds on Profile and then LogIn. NewAccount instead creates a
 * unique account through IAccountLogic from CoreInit.Container, so tests that change a name or
 * password leave the shared tester account as it was. Besides the screen, the tests read
 * Preferences, SecureStorage, the OneSignal external user id and the App Center user id.
 */
using System;
using System.Threading.Tasks;
using Com.OneSignal;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.ViewModels;
using Microsoft.AppCenter;
using Unity;
using Xamarin.Essentials;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>The account: register, log in, forgot password, log out, the profile tab, edit profile, change password (A3-A9).</summary>
    public class AccountTests
    {
        /// <summary>A fresh app on the profile tab.</summary>
        internal static TestPhone Profile()
        {
            // The phone has to be started before any command, and the Discover tap has to come
            // before the tab tap that reaches the profile.
            var phone = TestPhone.Start();
            phone.Do("tap \"Discover\"");
            phone.Do("tap 2");
            return phone;
        }

        /// <summary>The profile tab after logging in with the given account.</summary>
        internal static TestPhone LoggedIn(string email = "tester@layers.test", string password = "Layers-Test1!")
        {
            var phone = Profile();
            LogIn(phone, email, password);
            return phone;
        }

        /// <summary>Logs in from the logged-out profile tab.</summary>
        internal static void LogIn(TestPhone phone, string email = "tester@layers.test", string password = "Layers-Test1!")
        {
            // The first PrimaryButton tap opens the login form from the logged-out tab. A type
            // command picks its field by the bracketed placeholder text.
            phone.Do("tap \"PrimaryButton\"");
            phone.Do($"type \"(Email)\" {email}");
            phone.Do($"type \"(Password)\" {password}");
            // This second tap submits the form; the helper checks no result, so each caller
            // asserts what the login should lead to.
            phone.Do("tap \"PrimaryButton\"");
        }

        /// <summary>The profile tab of a fresh app, logged in with a new account of its own (name Nieuwe Gebruiker).</summary>
        internal static TestPhone NewAccount(string password = "Sterk-Wachtwoord1")
        {
            // The app must be started before the container is resolved in the next lines.
            var phone = TestPhone.Start();
            // Off the phone's main thread, which the test thread is and which waits here.
            var logic = CoreInit.Container.Resolve<IAccountLogic>();
            // Wait blocks until the service has created the account, and a refusal surfaces here
            // as an AggregateException, failing the helper.
            Task.Run(() => logic.CreateAccount(NewEmail(), password, "Nieuwe Gebruiker", new DateTime(1990, 5, 17))).Wait();
            phone.Do("tap \"Discover\"");
            phone.Do("tap 2");
            return phone;
        }

        /// <summary>An email address no account has yet.</summary>
        static string NewEmail() => $"nieuw-{Guid.NewGuid():N}@layers.test";

        [Fact]
        public void RegisteringLogsTheNewAccountIn()
        {
            var phone = Profile();
            var email = NewEmail();
            phone.Do("tap \"Register\"");
            phone.Do("type \"(Name)\" Nieuwe Gebruiker");
            phone.Do("type \"(Email)\" " + email);
            phone.Do("type \"(Password)\" Sterk-Wachtwoord1");
            phone.Do("type \"(Confirm password)\" Sterk-Wachtwoord1");
            // The pick command sets the date picker from an ISO date.
            phone.Do("pick \"DatePicker\" 1990-05-17");
            phone.Do("tap \"PrimaryButton\"");
            // A successful registration lands on AccountPage showing "name | email", which means
            // the new account is logged in.
            Assert.Contains("AccountPage", phone.Screen);
            Assert.Contains("Nieuwe Gebruiker | " + email, phone.Screen);
        }

        [Fact]
        public void RegisterShowsTheRulesAndTheServiceRefusal()
        {
            var phone = Profile();
            phone.Do("tap \"Register\"");
            // Submitting the empty form shows each rule as an indented "!" line under the field's
            // placeholder.
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("(Name)\n  ! \"This field is required\"", phone.Screen);
            phone.Do("type \"(Name)\" Nieuwe Gebruiker");
            phone.Do("type \"(Email)\" geen-adres");
            phone.Do("type \"(Password)\" zwak");
            phone.Do("type \"(Confirm password)\" zwak");
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("! \"Invalid email address\"", phone.Screen);
            Assert.Contains("(Password)\n  ! \"Password must be", phone.Screen);
            // Each type command replaces the field's whole text, so the earlier invalid values are
            // gone. The tester address then passes the client checks and is refused by the
            // service.
            phone.Do("type \"(Email)\" tester@layers.test");
            phone.Do("type \"(Password)\" Sterk-Wachtwoord1");
            phone.Do("type \"(Confirm password)\" Sterk-Wachtwoord1");
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("-- Alert \"Registration failed\" --\nAn account with the email address tester@layers.test already exists.", phone.Screen);
        }

        [Fact]
        public void LoggingInShowsTheAccountAndSetsThePushAndAnalyticsUser()
        {
            // The address is typed in mixed case. The push and analytics ids receive it in lower
            // case, while the Email preference keeps it as typed.
            var phone = LoggedIn("Tester@Layers.test");
            Assert.Contains("Profile | Log out | Tess Tester | tester@layers.test | Edit profile", phone.Screen);
            Assert.Equal("tester@layers.test", OneSignal.ExternalUserId);
            Assert.Equal("tester@layers.test", AppCenter.UserId);
            Assert.Equal("Tester@Layers.test", Preferences.Get("Email", null));
        }

        [Fact]
        public void LoginGivesTheMessageOfEachRefusal()
        {
            var phone = Profile();
            // The first tap opens the form and the second submits it empty.
            phone.Do("tap \"PrimaryButton\"");
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("Please use your password and email to log in.", phone.Screen);
            // Answering closes the alert so that the next commands reach the form.
            phone.Do("answer OK");
            phone.Do("type \"(Email)\" tester@layers.test");
            phone.Do("type \"(Password)\" Fout-Wachtwoord1");
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("-- Alert \"Login failed\" --\nThe email address or password is incorrect.", phone.Screen);
            phone.Do("answer OK");
            // Only the email changes and the wrong password stays, so an unknown address must give
            // the same message as a wrong password.
            phone.Do("type \"(Email)\" onbekend@layers.test");
            phone.Do("tap \"PrimaryButton\"");
            Assert.Contains("The email address or password is incorrect.", phone.Screen);
            // No token may be stored after any of the refused logins.
            Assert.Null(SecureStorage.GetAsync("Token").Result);
        }

        [Fact]
        public void ForgotPasswordShowsTheServiceAnswer()
        {
            var phone = Profile();
            phone.Do("tap \"PrimaryButton\"");
            phone.Do("tap \"Did you forget your password?\"");
            // With the email field empty, the reset is stopped by the Email required alert.
            phone.Do("tap \"Reset password\"");
            Assert.Contains("-- Alert \"Email required\" --\nEnter the email address of your account.", phone.Screen);
            phone.Do("answer OK");
            phone.Do("type \"(Email)\" tester@layers.test");
            phone.Do("tap \"Reset password\"");
            Assert.Contains("-- Alert \"Check your email\" --\nIf an account exists for tester@layers.test", phone.Screen);
            phone.Do("answer OK");
            // Closing the service's answer returns to the account page.
            Assert.Contains("AccountPage", phone.Screen);
        }

        [Fact]
        public void LoggingOutForgetsTheAccount()
        {
            var phone = LoggedIn();
            // After logging out, the token is removed, but the Email preference is set to an empty
            // string rather than removed, so Get returns "" and not its null default.
            phone.Do("tap 4"); // Log out
            Assert.Contains("Sign in", phone.Screen);
            Assert.DoesNotContain("Tess Tester", phone.Screen);
            Assert.Null(SecureStorage.GetAsync("Token").Result);
            Assert.Equal("", Preferences.Get("Email", null));
        }

        [Fact]
        public void TheProfileTabLeadsToTheUsersPages()
        {
            var phone = LoggedIn();
            // Do returns the screen text after its command, so each tap's result is checked
            // directly before going back.
            Assert.Contains("InboxPersonalPoiPage", phone.Do("tap \"Messages\""));
            phone.Do("back");
            Assert.Contains("MyRoutesPage", phone.Do("tap \"My routes\""));
            phone.Do("back");
            Assert.Contains("OwnedPoisListPage", phone.Do("tap \"My locations\""));
            phone.Do("back");
            Assert.Contains("SettingsPage", phone.Do("tap \"Settings\""));
            Assert.Contains("Change password", phone.Screen);
        }

        [Fact]
        public void EditingTheProfileUploadsThePictureAndTheName()
        {
            var picture = System.IO.Path.GetTempFileName();
            // The decoded bytes are written to a temporary file that the photo command below then
            // uses.
            System.IO.File.WriteAllBytes(picture, System.Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            // A new account is used so that renaming it and uploading a picture leave the shared
            // tester account as it was.
            var phone = NewAccount();
            phone.Do("tap \"Edit profile\"");
            // The photo command is issued before the Photo tap and the sheet answer, so the file
            // is in place when the app asks for a picture.
            phone.Do("photo " + picture);
            phone.Do("tap \"Photo\"");
            phone.Do("answer Choose a photo");
            phone.Do("type \"(Name)\" Tess Nieuw");
            phone.Do("tap \"Save\"");
            Assert.Contains("Tess Nieuw | nieuw-", phone.Screen);
            var logic = CoreInit.Container.Resolve<IAccountLogic>();
            // The account is read off the phone's main thread, as NewAccount does. The stored
            // picture URL must contain "profile-", which shows the upload reached the service.
            var account = Task.Run(logic.GetAccount).Result;
            Assert.Contains("profile-", account.ProfilePictureUrl);
        }

        [Fact]
        public void AnEmptyNameIsRefusedWithTheCodesMessage()
        {
            var phone = LoggedIn();
            phone.Do("tap \"Edit profile\"");
            // Nothing after the placeholder clears the name field.
            phone.Do("type \"(Name)\" ");
            phone.Do("tap \"Save\"");
            // The refusal keeps the user on the edit page.
            Assert.Contains("ChangeProfilePage", phone.Screen);
            Assert.Contains("-- Alert \"Name can't be empty\" --", phone.Screen);
        }

        [Fact]
        public void ChangingThePasswordChecksTheCurrentOne()
        {
            var phone = NewAccount();
            // NewAccount's address is random, so it is read back from the Email preference for the
            // login at the end.
            var email = Preferences.Get("Email", null);
            phone.Do("tap \"Settings\"");
            phone.Do("tap \"Change password\"");
            // The quoted text is only the start of the current-password field's placeholder.
            phone.Do("type \"(Current\" Fout-Wachtwoord1");
            phone.Do("type \"(New password)\" Nieuw-Wachtwoord1");
            phone.Do("type \"(New password confirmation)\" Nieuw-Wachtwoord2");
            phone.Do("tap \"Save\"");
            // Both the current password and the confirmation are wrong here. The confirmation
            // mismatch is the one reported.
            Assert.Contains("-- Alert \"Password does not match\" --", phone.Screen);
            phone.Do("answer OK");
            phone.Do("type \"(New password confirmation)\" Nieuw-Wachtwoord1");
            phone.Do("tap \"Save\"");
            // Once the confirmation matches, the wrong current password is refused.
            Assert.Contains("-- Alert \"Password not changed\" --\nThe current password is incorrect.", phone.Screen);
            phone.Do("answer OK");
            phone.Do("type \"(Current\" Sterk-Wachtwoord1");
            phone.Do("tap \"Save\"");
            Assert.Contains("SettingsPage", phone.Screen);
            // A successful change stores the new password in SecureStorage.
            Assert.Equal("Nieuw-Wachtwoord1", SecureStorage.GetAsync("Password").Result);

            // Logging out and back in with the new password checks that the service took the
            // change, not just local storage.
            phone.Do("back");
            phone.Do("tap 4"); // Log out
            phone.Do("tap \"PrimaryButton\"");
            phone.Do("type \"(Email)\" " + email);
            phone.Do("type \"(Password)\" Nieuw-Wachtwoord1");
            Assert.Contains("Nieuwe Gebruiker | " + email, phone.Do("tap \"PrimaryButton\""));
        }
    }
}
