using System;

namespace LayersDTO
{
    /// <summary>
    /// Session class represens the ticket number or quication code for the visitors groups
    /// </summary>
    public class Session
    {
        /// <summary>
        /// QR Code parameter is depricated
        /// </summary>
        public string QRCodeUrl;

        /// <summary>
        /// Ticket identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// tickte expiration time.
        /// </summary>
        public DateTime ExpireTime { get; set; }
    }
}
