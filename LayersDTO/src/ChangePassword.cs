/*
 * The current password, a new password and its confirmation, all as plain strings.
 */
namespace LayersDTO
{
    public class ChangePassword
    {
        public string CurrentPassword { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
