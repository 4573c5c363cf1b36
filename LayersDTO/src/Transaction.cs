using System;

namespace LayersDTO
{
    /// <summary>
    /// One purchase. LayerId is set only when a layer was bought.
    /// </summary>
    public class Transaction
    {
        // logged in user is assigned to transaction
        public string UserId { get; set; }

        // Gets or sets the user operating system.
        public string OS { get; set; }

        // how many credits was purchased.
        public int AmountOfCredits { get; set; }

        // when was this purchased.
        public DateTime TimeStamp { get; set; }

        // if a layer is purchased, then the layer is added with a ID here
        public string LayerId { get; set; }

        // the iap response data.
        public string VerifyData { get; set; }

        // the iap token.
        public string Token { get; set; }

        // the iap signature
        public string Signature { get; set; }
    }

}
