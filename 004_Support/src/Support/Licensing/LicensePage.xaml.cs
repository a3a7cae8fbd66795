/*
 * Lets the user enter or scan a license key and activate it against a license service. The
 * constructor saves the shared Support.resourceAssembly, swaps in this page's assembly and
 * optionally prefills the key. The first OnAppearing wires the shared scanner so that scans fill
 * the key box, and a key that parses as a GUID reveals the activate button. Activation sends a
 * Register request, raises OnLicenseDone with the result and pops the page. On that exit the
 * scanner is released and the saved assembly is restored.
 */
using ValnoFen;
using ValnoFen.Licensing.Data;
using BarcodeScanning;
using static ProAppsCore.AppConstants;
using static ProAppsCore.AppUtils;
using ValnoFen.Helpers;
using System.Reflection;
using BarcodeScanning.Helpers;

 namespace ValnoFen.Licensing;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LicensePage : ContentPage
{
    private bool isExitingPage;
    private IBarcodeScanner scannerInterface;
    private LicenseData _licenseData;
    public event OnLicenseDoneHandler OnLicenseDone;
    /// <summary>
    /// The setter is empty, so assignments are silently dropped; the page only ever reads the data
    /// passed to the constructor.
    /// </summary>
    public LicenseData licenseData{ get => _licenseData; set { } }
    private bool isFirstTimeAppearing = true;
    private Assembly resourceAssembly;

    public LicensePage(LicenseData licenseDateInput)
    {
        if (Support.barcodeScanner == null) 
                               throw new Exception("No scanner availabel");

        // The previous value is kept so OnDisappearing can put it back once the page is left after
        // activation.
        resourceAssembly = Support.resourceAssembly;
        Support.resourceAssembly = this.GetType().Assembly;

        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);

        scannerInterface = Support.barcodeScanner;

        BtnStartScanning.IsVisible = scannerInterface.ShowSoftScannerTrigger;
        BtnActivateLicense.IsVisible = false;

        //Assignment of event handlers to events
        BtnActivateLicense.Clicked += BtnActivateLicense_Clicked;
        BtnStartScanning.Clicked   += BtnStartScanning_Clicked;

        _licenseData = licenseDateInput;
        if (_licenseData.IsLicenseKeyPrefilled)
            tbLicenseKey.Text = _licenseData.LicenseKey;
    }

    private void OnTapGestureRecognizerImageKeyTapped(object? sender, EventArgs args)
    {

    }

    //On clicking the button "Start scanning"
    void BtnStartScanning_Clicked(object? sender, EventArgs e)
    {
        scannerInterface.StartScanner(true,true);
    }

    //On clicking the button Activate the license
    async void BtnActivateLicense_Clicked(object? sender, EventArgs e)
    {
        // Hidden while the request runs to block repeated clicks; after a failure it stays hidden
        // until the key text changes again.
        BtnActivateLicense.IsVisible = false;
        var service = new LicenseService(_licenseData.serviceUrl);

        try
        {
            LicenseRequest request = new LicenseRequest()
            {
                ClientID = tbLicenseKey.Text,
                Method = "Register",
                languageID = "nl-BE",
                DeviceID = _licenseData.DeviceID
            };

            activityIndicator.IsVisible = activityIndicator.IsRunning = true;
            var result = await service.ExecuteAsync(request);

            // In testing mode the result fields are overwritten and the status check is skipped,
            // so any response is treated as a demo activation.
            if (licenseData.IsTestingLicensing)
            {
                result.Comment = "IsTestingLicensing";
                result.ExpirationDate = DateTime.Now;
                result.InstallationID = 0;
                result.ServerID = Guid.NewGuid().ToString();
                result.IsDemo = true;
                result.URLs = new List<string> { licenseData.serviceUrl };
            }
            else if (result.statusCode != 0)
                throw new Exception(result.status);

            OnLicenseDone?.Invoke(this, new LicenseResultEventArgs(result));
            activityIndicator.IsVisible = activityIndicator.IsRunning = false;

            await DisplayAlert("Info", $"License is activated", "Confirm");

            // Set before popping so OnDisappearing tears down the scanner only on this exit.
            isExitingPage = true;
            await Navigation.PopAsync(true);

        }
        catch (Exception ez)
        {
            activityIndicator.IsVisible = activityIndicator.IsRunning = false;
            await DisplayAlert("Error", ez.Message, "Confirm");
        }
    }

    #region OverridenMethods -------------------
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // OnAppearing fires each time the page becomes visible again, so the scanner is configured
        // and subscribed only once.
        if (isFirstTimeAppearing)
        {
            isFirstTimeAppearing = false;

            scannerInterface.Options.ParentPage = this;

            scannerInterface.Options.ShowSimulateButton = licenseData.IsUseLicenseKeyAsScannedBarcode;
            scannerInterface.Options.SimulationBarcodeContent = licenseData.LicenseKey;

            // If the device cannot be initialised, no handlers are attached, but the key panel is
            // still shown for manual entry.
            if (scannerInterface.InitDevice())
            {
                scannerInterface.OnData += Scanner_OnData;
                scannerInterface.OnStatus += Scanner_OnStatus;
                await scannerInterface.StartScanner(false, false);
            }

            panelLicenseKey.IsVisible = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // When the page disappears for any other reason, the scanner and its handlers are kept.
        if (isExitingPage)
        {
            scannerInterface.StopScanner();
            scannerInterface.OnData -= Scanner_OnData;
            scannerInterface.OnStatus -= Scanner_OnStatus;
            scannerInterface.ReleaseDevice();

            Support.resourceAssembly = resourceAssembly;
        }

    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the hardware back button, so leaving the page requires a
        // successful activation.
        return true;
    }
    #endregion OverridenMethods --------------

    #region Scanning -------------------------

    private void Scanner_OnData(object? source, ScanDataEventArgs e)
    {
        // Only the first result is used; an empty result list leaves the key box unchanged.
        ScannerResult? decodedValue = e.ScannerResults.FirstOrDefault(); 
        if(decodedValue != null)
        tbLicenseKey.Text = decodedValue.Barcode;
    }

    private void Scanner_OnStatus(object? source, ScanStatusEventArgs e)
    {
        // Status events may arrive off the UI thread, so the alert is marshalled to the main
        // thread.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await DisplayAlert("Status scanner", $"{e.statusText}", "Confirm");
        });
    }

    #endregion Scanning ------------------------

    private void tbLicenseKey_TextChanged(object sender, TextChangedEventArgs e)
    {
        BtnActivateLicense.IsVisible = false;
        // The button appears only for GUID text, for example
        // "3F2504E0-4F89-11D3-9A0C-0305E82C3301" shows it and "abc" keeps it hidden.
        if (tbLicenseKey.Text.Length > 0  && System.Guid.TryParse(tbLicenseKey.Text, out Guid tempValue) )
        {
            BtnActivateLicense.IsVisible = true;
        }
    }
}
