// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions (ZXing.Mobile); the formats come from the served ZXing.Net.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool TryHarder { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
