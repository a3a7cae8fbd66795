using System.Text;
using BarcodeScanning.CameraScsanning;
using BarcodeScanning.Helpers;
using Xunit;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Renvetro.Tests.Barcode;

public class CameraScannerTests
{
    readonly List<ScannerResult> results = new();
    ContentPage page;

    /// <summary>An app showing a page whose camera scanner has its scanning page open.</summary>
    CameraBarcodeScanner OpenScanningPage(BarcodeScannerOptions options)
    {
        ConsoleScreen.Reset();
        page = ConsoleScreen.OnUi(() => new ContentPage { Title = "Home" });
        ConsoleScreen.Start(ConsoleScreen.OnUi(() => new Application { MainPage = new NavigationPage(page) }));
        options.ParentPage = page;
        var scanner = new CameraBarcodeScanner();
        Assert.True(scanner.InitDevice(options));
        scanner.OnData += (s, e) => results.AddRange(e.ScannerResults);
        ConsoleScreen.OnUi(() => { _ = scanner.StartScanner(false, true); });
        ConsoleScreen.Settle();
        Assert.IsType<CameraScanningPage>(ConsoleScreen.CurrentPage);
        return scanner;
    }

    static CameraBarcodeReaderView Camera => ConsoleScreen.Find<CameraBarcodeReaderView>("cameraBarcodeReaderView");

    static void ShowQrCode(string text)
    {
        var qr = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 } }.Write(text);
        Camera.ShowFrame(qr.Pixels, qr.Width, qr.Height).Wait(); // BGRA: red and blue are alike in black and white
        ConsoleScreen.Settle();
    }

    [Fact]
    public void CameraFrameWithQrCodeIsReportedAndClosesThePage()
    {
        OpenScanningPage(new BarcodeScannerOptions());
        Assert.False(ConsoleScreen.Find<Button>("BtnEnterData").IsVisible);

        ShowQrCode("BE-2024-1234567");

        var result = Assert.Single(results);
        Assert.Equal(("BE-2024-1234567", "QrCode", "Camera"), (result.Barcode, result.BarcodeType, result.Source));
        Assert.NotEmpty(result.RawData);
        Assert.Same(page, ConsoleScreen.CurrentPage);
    }

    [Fact]
    public void SimulateButtonReportsTheSimulatedContent()
    {
        OpenScanningPage(new BarcodeScannerOptions { ShowSimulateButton = true, SimulationBarcodeContent = "KEY-42" });

        ConsoleScreen.Click("BtnEnterData");

        var result = Assert.Single(results);
        Assert.Equal(("KEY-42", "None", "Keyboard"), (result.Barcode, result.BarcodeType, result.Source));
        Assert.Same(page, ConsoleScreen.CurrentPage);
    }

    [Fact]
    public void ReaderOptionsTorchAndBack()
    {
        // An options object reaches the camera as is.
        var options = new BarcodeReaderOptions { Formats = BarcodeFormat.Code128 };
        var scanner = OpenScanningPage(new BarcodeScannerOptions { Configuration = options });
        Assert.Equal(OptionProcessedStatus.OK, scanner.OptionStatus);
        Assert.Same(options, Camera.Options);
        ShowQrCode("not a Code128");
        Assert.Empty(results);

        // Torch on and off, then back to the page that started the scanner.
        ConsoleScreen.Tap("imageKey");
        Assert.True(Camera.IsTorchOn);
        ConsoleScreen.Tap("imageKey");
        Assert.False(Camera.IsTorchOn);
        ConsoleScreen.Tap("imageTitle");
        Assert.Same(page, ConsoleScreen.CurrentPage);

        // JSON options; JSON that does not parse leaves the camera's default options.
        scanner = OpenScanningPage(new BarcodeScannerOptions { Configuration = "{\"Formats\":2048,\"TryHarder\":true}" });
        Assert.Equal(OptionProcessedStatus.OK, scanner.OptionStatus);
        Assert.Equal((BarcodeFormat.QrCode, true), (Camera.Options.Formats, Camera.Options.TryHarder));
        scanner = OpenScanningPage(new BarcodeScannerOptions { Configuration = "{Formats:" });
        Assert.Equal(OptionProcessedStatus.FailedLoadingJsonConfig, scanner.OptionStatus);
        Assert.Null(Camera.Options);
    }
}
