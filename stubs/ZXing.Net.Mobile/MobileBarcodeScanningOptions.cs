// Stand-in for the ZXing.Net.Mobile package (not served here): the options a scan runs with.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Also tries the image turned by 90 degrees.</summary>
        public bool AutoRotate { get; set; }

        /// <summary>Which camera a phone would use; there is none here.</summary>
        public bool UseFrontCameraIfAvailable { get; set; }

        /// <summary>Spends more time looking for a code.</summary>
        public bool TryHarder { get; set; }

        /// <summary>The formats to look for; empty means all of them.</summary>
        public List<BarcodeFormat> PossibleFormats { get; } = new List<BarcodeFormat>();
    }
}
