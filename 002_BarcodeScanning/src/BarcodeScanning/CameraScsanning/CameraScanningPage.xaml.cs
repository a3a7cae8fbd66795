/*
 * Shows a camera barcode reader for a CameraBarcodeScanner, sets it up from the scanner's options
 * and returns scans through scanner.HandleData before leaving the page. The reader configuration
 * may be a BarcodeReaderOptions object or a JSON string, and the result of applying it is recorded
 * in scanner.OptionStatus. Camera detections and the simulate button both wrap their data as
 * ScannerResult lists for the same handler.
 */
using BarcodeScanning.Helpers;
using System.Text.Json;
using ZXing.Net.Maui;

namespace BarcodeScanning.CameraScsanning;

public partial class CameraScanningPage : ContentPage
{
    CameraBarcodeScanner scanner;
    bool blockScanning;

    public CameraScanningPage(CameraBarcodeScanner scanner)
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);

        this.scanner = scanner;
        this.BtnEnterData.IsVisible = scanner.Options.ShowSimulateButton;
        this.BtnEnterData.Clicked += BtnEnterData_Clicked;
        this.blockScanning = false;
        try
        {
            if (scanner.Options.Configuration != null)
            {
                // Exact type comparison, so subclasses and any other types are ignored and
                // OptionStatus keeps its prior value.
                if (scanner.Options.Configuration.GetType() == typeof(BarcodeReaderOptions))
                {
                    // The failure status is set first so that, if the assignment throws, the empty
                    // catch leaves it recorded as failed.
                    scanner.OptionStatus = BarcodeScanning.Helpers.OptionProcessedStatus.FailedProcessingOptions;
                    cameraBarcodeReaderView.Options = (BarcodeReaderOptions)scanner.Options.Configuration;
                    scanner.OptionStatus = BarcodeScanning.Helpers.OptionProcessedStatus.OK;
                }
                else if (scanner.Options.Configuration.GetType() == typeof(string))
                {
                    // Same pattern: a bad JSON string throws, OptionStatus stays at the JSON
                    // failure value and the reader keeps its default options.
                    scanner.OptionStatus = BarcodeScanning.Helpers.OptionProcessedStatus.FailedLoadingJsonConfig;
                    var myOptions = JsonSerializer.Deserialize<BarcodeReaderOptions>((string)scanner.Options.Configuration);
                    cameraBarcodeReaderView.Options = myOptions;
                    scanner.OptionStatus = BarcodeScanning.Helpers.OptionProcessedStatus.OK;
                }
            }
        }
        catch (Exception ex)
        {

        }
    }

    async void OnTapGestureRecognizerImageToarchTapped(object sender, EventArgs args)
    {
        cameraBarcodeReaderView.IsTorchOn = !cameraBarcodeReaderView.IsTorchOn;
    }

    async void OnTapGestureRecognizerImageBackTapped(object sender, EventArgs args)
    {
        await Navigation.PopAsync(true);
    }

    protected override bool OnBackButtonPressed()
    {
        // Always execute
        return false;
    }

    private async void BtnEnterData_Clicked(object? sender, EventArgs e)
    {
        List<ScannerResult>? lstBarcodeResults = new List<ScannerResult>();
        // Simulated result: configured content, format "None", source "Keyboard" and no raw bytes.
        var result = new ScannerResult(scanner.Options.SimulationBarcodeContent, "None", "Keyboard", null);
        lstBarcodeResults.Add(result);
        scanner.HandleData(lstBarcodeResults);
        await Navigation.PopAsync();
    }

    private void cameraBarcodeReaderView_BarcodesDetected(object sender, ZXing.Net.Maui.BarcodeDetectionEventArgs e)
    {
        // Detection events can keep arriving after the first one, so only the first is handled;
        // the flag is not cleared again on this page.
        if (blockScanning)
        {
            return;
        }
        blockScanning = true;

        // Worker-Thread
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Main-Thread
            ScannerResult? barcodeResult = null;
            List<ScannerResult>? lstBarcodeResults = new List<ScannerResult>(4);
            foreach (var barcode in e.Results)
            {
                // Null entries are skipped, so HandleData may receive an empty list.
                if (barcode != null)
                {
                    barcodeResult = new ScannerResult(barcode.Value, barcode.Format.ToString(), "Camera", barcode.Raw);
                    lstBarcodeResults.Add(barcodeResult);
                }
            }
            scanner.HandleData(lstBarcodeResults);
            await Navigation.PopAsync();
        });
    }
}
