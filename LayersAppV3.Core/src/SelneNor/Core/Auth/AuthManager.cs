/*
 * Keeps account secrets in SecureStorage through two private helpers that catch any exception,
 * report it to App Center Crashes and continue. The read helper returns null after a failure.
 * StoreCredentials writes Email, Token, Password and UserId, and Logout removes the same four
 * keys. Logout also blanks the matching Preferences entries.
 */
using System;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace SelneNor.Core.Auth
{
    /// <summary>
    /// Stores login credentials in SecureStorage, mirroring email and user name in
    /// Preferences.
    /// </summary>
    public class AuthManager : IAuthManager
    {
        public async Task<string> GetPasswordAsync()
        {
            return await GetAccountPropertyAsync("Password");
        }

        public async Task<string> GetTokenAsync()
        {
            // A missing, empty or unreadable token all give null. A stored "abc" is returned as
            // "Bearer abc".
            var token = await GetAccountPropertyAsync("Token");

            if (!string.IsNullOrEmpty(token))
                return "Bearer " + token;

            return null;
        }

        public async Task<string> GetEmailAsync()
        {
            return await GetAccountPropertyAsync("Email");
        }

        public async Task<string> GetUserIdAsync()
        {
            return await GetAccountPropertyAsync("UserId");
        }

        /// <summary>
        /// This only checks that a non-empty token exists; the token itself is not validated.
        /// </summary>
        public async Task<bool> IsLoggedIn()
        {
            try
            {
                var token = await GetTokenAsync();
                return !string.IsNullOrEmpty(token);
            }
            catch
            {
                return false;
            }
        }

        public async Task Logout()
        {
            try
            {
                SecureStorage.Remove("Token");
                SecureStorage.Remove("UserId");
                SecureStorage.Remove("Password");
                SecureStorage.Remove("Email");

                // These Preferences entries are overwritten with empty strings rather than
                // removed, so the keys still exist afterwards.
                Preferences.Set("Email", string.Empty);
                Preferences.Set("Token", string.Empty);
                Preferences.Set("UserName", string.Empty);
                Preferences.Set("ProfileUrl", string.Empty);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task StoreCredentials(string email, string token, string password, string userId, string userName = null)
        {
            Preferences.Set("Email", email);
            // Any Token left in Preferences is dropped, so the token is kept only in
            // SecureStorage.
            Preferences.Remove("Token");

            // A null userName leaves any earlier UserName preference unchanged.
            if (userName != null)
                Preferences.Set("UserName", userName);

            // Each write swallows its own failure, so the remaining keys are still written. A
            // failure can therefore leave only some of them stored.
            await SetAccountPropertyAsync("Email", email);
            await SetAccountPropertyAsync("Token", token);
            await SetAccountPropertyAsync("Password", password);
            await SetAccountPropertyAsync("UserId", userId);
        }

        private async Task<string> GetAccountPropertyAsync(string key)
        {
            try
            {
                // Xamarin.Essentials returns null for a missing key, so callers get null both when
                // the key is absent and when the read throws.
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        private async Task SetAccountPropertyAsync(string key, string value)
        {
            try
            {
                // Failures are reported but not rethrown, so callers cannot tell that the value
                // was not saved.
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task SetPassword(string password)
        {
            // Only Password is replaced; the token, email and user id stay as stored.
            await SetAccountPropertyAsync("Password", password);
        }
    }
}
