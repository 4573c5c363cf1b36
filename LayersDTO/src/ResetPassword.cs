/*
 * Password reset request that pairs an email and a new password with a token.
 */
namespace LayersDTO
{
    public class ResetPassword
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string Token { get; set; }

    }
}
