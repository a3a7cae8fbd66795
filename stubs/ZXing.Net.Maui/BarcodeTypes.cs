// Stand-in for the option and result types of ZXing.Net.MAUI (not to be had on this machine): the members that
// 002's CameraScanningPage and CameraBarcodeScanner use; formats map one to one onto ZXing.Net's formats.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        Aztec = 1,
        CodaBar = 2,
        Code39 = 4,
        Code93 = 8,
        Code128 = 16,
        DataMatrix = 32,
        Ean8 = 64,
        Ean13 = 128,
        Itf = 256,
        MaxiCode = 512,
        Pdf417 = 1024,
        QrCode = 2048,
        Rss14 = 4096,
        RssExpanded = 8192,
        UpcA = 16384,
        UpcE = 32768,
        UpcEanExtension = 65536,
        Msi = 131072,
        Plessey = 262144,
        Imb = 524288,
        PharmaCode = 1048576,
    }

    public static class BarcodeFormats
    {
        public const BarcodeFormat OneDimensional = BarcodeFormat.CodaBar | BarcodeFormat.Code39 | BarcodeFormat.Code93
            | BarcodeFormat.Code128 | BarcodeFormat.Ean8 | BarcodeFormat.Ean13 | BarcodeFormat.Itf | BarcodeFormat.Rss14
            | BarcodeFormat.RssExpanded | BarcodeFormat.UpcA | BarcodeFormat.UpcE | BarcodeFormat.UpcEanExtension
            | BarcodeFormat.Msi | BarcodeFormat.Plessey | BarcodeFormat.Imb | BarcodeFormat.PharmaCode;

        public const BarcodeFormat TwoDimensional = BarcodeFormat.Aztec | BarcodeFormat.DataMatrix | BarcodeFormat.MaxiCode
            | BarcodeFormat.Pdf417 | BarcodeFormat.QrCode;

        public const BarcodeFormat All = OneDimensional | TwoDimensional;

        /// <summary>The ZXing.Net formats of the flags; none set means no restriction (null).</summary>
        internal static List<ZXing.BarcodeFormat> ToZXing(BarcodeFormat formats)
        {
            if (formats == 0)
                return null;
            return Enum.GetValues(typeof(BarcodeFormat)).Cast<BarcodeFormat>()
                .Where(f => formats.HasFlag(f))
                .Select(f => (ZXing.BarcodeFormat)(int)f)
                .ToList();
        }

        internal static BarcodeFormat FromZXing(ZXing.BarcodeFormat format)
        {
            return (BarcodeFormat)(int)format;
        }
    }

    /// <summary>How the camera view decodes; Formats 0 (the default) reads every format.</summary>
    public class BarcodeReaderOptions
    {
        public bool AutoRotate { get; set; }

        public bool TryHarder { get; set; }

        public bool TryInverted { get; set; }

        public BarcodeFormat Formats { get; set; }

        public bool Multiple { get; set; }
    }

    public class BarcodeResult
    {
        public string Value { get; set; }

        public BarcodeFormat Format { get; set; }

        public byte[] Raw { get; set; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results)
        {
            Results = results;
        }

        public BarcodeResult[] Results { get; }
    }

    public enum CameraLocation
    {
        Rear,
        Front,
    }
}
