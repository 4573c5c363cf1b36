using System.Threading.Tasks;

namespace SelneNor.Core.Auth
{
    /// <summary>
    /// The signed-in account's credentials as kept on the device.
    /// </summary>
    public interface IAuthManager
    {
        Task<string> GetPasswordAsync();

        /// <summary>
        /// The token with its "Bearer " prefix, ready for an Authorization header; null when none
        /// is stored.
        /// </summary>
        Task<string> GetTokenAsync();

        Task<string> GetEmailAsync();

        Task<string> GetUserIdAsync();

        Task<bool> IsLoggedIn();

        Task Logout();

        /// <summary>
        /// A null user name keeps the one stored before.
        /// </summary>
        Task StoreCredentials(string email, string token, string password, string userId, string userName = null);

        Task SetPassword(string password);
    }
}
