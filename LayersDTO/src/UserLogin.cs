namespace LayersDTO
{
    /// <summary>
    /// Login body. DeviceId ties the session to a device.
    /// </summary>
    public class UserLogin
    {
        /// <summary>
        /// User email address
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// User password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Device identifier of the user.
        /// </summary>
        public string DeviceId { get; set; }
    }
}
