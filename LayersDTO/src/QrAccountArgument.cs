using System;

namespace LayersDTO
{

    /// <summary>
    /// Navigation payload that opens an account from a QR code.
    /// </summary>
    public class QrAccountArgument : INavigationArgument
    {
        /// <summary>
        /// indentifies the account
        /// </summary>
        public Guid AccountId { get; set; }

        /// <summary>
        /// Initializes the argument
        /// </summary>
        /// <param name="accountId">account identifier</param>
        public QrAccountArgument(Guid accountId)
        {
            // Guid.Empty is stored unchanged if passed.
            AccountId = accountId;
        }
    }
}
