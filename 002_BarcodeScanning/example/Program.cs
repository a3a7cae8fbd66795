// Example of the barcode scanners (part 002). A NavigationPage app shows a page that starts the camera scanner
// with its scanning page; the camera is handed a frame holding a QR code (drawn with ZXing.Net's writer) and the
// scanner reports what it read. Then a Zebra (DataWedge) and a Newland scanner app send their broadcasts, as they
// do on a device, and each scanner reports its barcodes.
using System;
using Android.Content;
using BarcodeScanning;
using BarcodeScanning.CameraScsanning;
using BarcodeScanning.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using ZXing.Common;
using ZXing.Net.Maui.Controls;
using ZXing.Rendering;

void Report(string scanner, ScanDataEventArgs e)
{
    Console.WriteLine($"{scanner} OnData: {e.ScannerResults.Count} barcode(s)");
    foreach (var result in e.ScannerResults)
        Console.WriteLine($"  {result.Barcode} (type {result.BarcodeType}, source {result.Source}, {result.RawData?.Length ?? 0} raw bytes)");
}

void Show(string moment)
{
    ConsoleScreen.Settle();
    Console.WriteLine($"--- screen: {moment} ---");
    Console.WriteLine(ConsoleScreen.Render());
}

// The app: a page in a NavigationPage.
var page = ConsoleScreen.OnUi(() => new ContentPage { Title = "Barcode example", Content = new Label { Text = "Scan a barcode" } });
ConsoleScreen.Start(ConsoleScreen.OnUi(() => new ExampleApp(page)));
Show("the app's page");

// The camera scanner with its scanning page; the camera sees a QR code.
var camera = new CameraBarcodeScanner { Options = new BarcodeScannerOptions { ParentPage = page } };
camera.InitDevice();
camera.OnData += (s, e) => Report("Camera", e);
ConsoleScreen.OnUi(() => { _ = camera.StartScanner(false, true); });
Show("the camera's scanning page");

var writer = new ZXing.BarcodeWriterPixelData
{
    Format = ZXing.BarcodeFormat.QR_CODE,
    Options = new EncodingOptions { Width = 240, Height = 240, Margin = 2 },
};
PixelData qr = writer.Write("RENVETRO-RING-BE-2024-1234567");
for (int i = 0; i < qr.Pixels.Length; i += 4)
    (qr.Pixels[i], qr.Pixels[i + 2]) = (qr.Pixels[i + 2], qr.Pixels[i]); // BGRA to RGBA
Console.WriteLine($"camera frame: {qr.Width}x{qr.Height} QR code");
ConsoleScreen.Find<CameraBarcodeReaderView>("cameraBarcodeReaderView").ShowFrame(qr.Pixels, qr.Width, qr.Height).Wait();
Show("after the scan (the scanning page has closed)");

// A Zebra DataWedge broadcast.
var zebra = new ZebraScanner();
zebra.InitDevice(new BarcodeScannerOptions());
zebra.OnData += (s, e) => Report("Zebra", e);
var dataWedge = new Intent(ZebraScanner.IntentAction);
dataWedge.PutExtra(ZebraScanner.IntentBarcodeData, "5410013108009");
dataWedge.PutExtra(ZebraScanner.IntentBarcodeType, "LABEL-TYPE-EAN13");
dataWedge.PutExtra(ZebraScanner.IntentBarcodeSource, "scanner");
Console.WriteLine("DataWedge sends: " + dataWedge);
Android.App.Application.Context.SendBroadcast(dataWedge);
ConsoleScreen.Settle();

// A Newland broadcast with two barcodes.
var newland = new NewlandScanner();
newland.InitDevice(new BarcodeScannerOptions());
newland.OnData += (s, e) => Report("Newland", e);
newland.StartScanner(false).Wait();
var nlscan = new Intent(NewlandScanner.IntentAction);
nlscan.PutExtra(NewlandScanner.IntentBarcodeData, "BE-2024-1234567");
nlscan.PutExtra(NewlandScanner.IntentBarcodeType, 3);
nlscan.PutExtra(NewlandScanner.IntentBarcodeSource, "Code128");
nlscan.PutExtra(NewlandScanner.IntentBarcodeRawData, System.Text.Encoding.ASCII.GetBytes("BE-2024-1234567"));
nlscan.PutExtra(NewlandScanner.IntentBarcodeData2, "NL-2023-7654321");
nlscan.PutExtra(NewlandScanner.IntentBarcodeType2, 3);
nlscan.PutExtra(NewlandScanner.IntentBarcodeRawData2, System.Text.Encoding.ASCII.GetBytes("NL-2023-7654321"));
Console.WriteLine("Newland sends: " + nlscan);
Android.App.Application.Context.SendBroadcast(nlscan);
newland.StopScanner();
ConsoleScreen.Settle();

Environment.Exit(0);

class ExampleApp : Application
{
    public ExampleApp(Page page)
    {
        MainPage = new NavigationPage(page);
    }
}
