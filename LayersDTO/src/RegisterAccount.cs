/*
 * Sign-up payloads. RegisterAccount holds email, name, profile type and language code.
 * RegisterActiveAccount adds a password to these same fields.
 */
namespace LayersDTO
{
    public class RegisterAccount
    {
        /// <summary>
        /// email address for registering
        /// </summary>
        public string Email { get; set; }

        public string Name { get; set; }

        public ProfileType ProfileType { get; set; }

        public string LangCode { get; set; }
    }

    public class RegisterActiveAccount : RegisterAccount
    {
        public string Password { get; set; }
    }

}
