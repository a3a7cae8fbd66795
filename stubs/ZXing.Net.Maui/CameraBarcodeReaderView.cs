// Stand-in for ZXing.Net.Maui.Controls.CameraBarcodeReaderView (ZXing.Net.MAUI is not to be had on this machine):
// the camera is a device, so its frames reach the view through ShowFrame (stand-in only); each frame is decoded
// with the real ZXing.Net reader honouring Options, and codes found raise BarcodesDetected on a worker thread.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using ZXing.Common;

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(
            nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), null);

        public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(
            nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(
            nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

        public static readonly BindableProperty CameraLocationProperty = BindableProperty.Create(
            nameof(CameraLocation), typeof(CameraLocation), typeof(CameraBarcodeReaderView), CameraLocation.Rear);

        /// <summary>Raised on a worker thread when a frame holds one or more codes while IsDetecting is on.</summary>
        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        /// <summary>How frames are decoded; null reads with the default options.</summary>
        public BarcodeReaderOptions Options
        {
            get => (BarcodeReaderOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsDetecting
        {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        public CameraLocation CameraLocation
        {
            get => (CameraLocation)GetValue(CameraLocationProperty);
            set => SetValue(CameraLocationProperty, value);
        }

        /// <summary>Stand-in only: a camera frame reaching the view (RGBA, 4 bytes a pixel, rows top to bottom).
        /// It is decoded on a worker thread; the task ends after BarcodesDetected has been raised (or nothing was found).</summary>
        public Task ShowFrame(byte[] rgba32, int width, int height)
        {
            if (rgba32 == null)
                throw new ArgumentNullException(nameof(rgba32));
            if (width <= 0 || height <= 0 || rgba32.Length < width * height * 4)
                throw new ArgumentException("The frame does not hold width x height RGBA pixels.", nameof(rgba32));
            var options = Options ?? new BarcodeReaderOptions();
            return Task.Run(() =>
            {
                var results = Decode(rgba32, width, height, options);
                if (results.Length > 0 && IsDetecting)
                    BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
            });
        }

        static BarcodeResult[] Decode(byte[] rgba32, int width, int height, BarcodeReaderOptions options)
        {
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = options.AutoRotate,
                Options = new DecodingOptions
                {
                    TryHarder = options.TryHarder,
                    TryInverted = options.TryInverted,
                    PossibleFormats = BarcodeFormats.ToZXing(options.Formats),
                },
            };
            var source = new RGBLuminanceSource(rgba32, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var found = options.Multiple ? reader.DecodeMultiple(source) : new[] { reader.Decode(source) };
            return (found ?? Array.Empty<Result>())
                .Where(r => r != null)
                .Select(r => new BarcodeResult { Value = r.Text, Format = BarcodeFormats.FromZXing(r.BarcodeFormat), Raw = r.RawBytes })
                .ToArray();
        }
    }
}
