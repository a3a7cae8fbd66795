using BarcodeScanning.CameraScsanning;
using BarcodeScanning.Helpers;
using Renvetro.Backend;
using ValnoFen.Licensing;
using ValnoFen.Licensing.Data;
using Xunit;

namespace Renvetro.Tests.Support;

public class LicensePageTests : SupportTest
{
    [Fact]
    public async Task SimulatedKeyIsRefusedByTheLicenceService()
    {
        await using var server = await BackendServer.StartAsync();
        var key = Guid.NewGuid().ToString();
        LicenseResult done = null;
        ValnoFen.Support.barcodeScanner = new CameraBarcodeScanner { Options = new BarcodeScannerOptions() };
        Show(() =>
        {
            var page = new LicensePage(new LicenseData { serviceUrl = server.LicenceUrl, DeviceID = "dev-1", LicenseKey = key, IsUseLicenseKeyAsScannedBarcode = true });
            page.OnLicenseDone += (s, e) => done = e.Result;
            return page;
        });
        var activate = ConsoleScreen.Find<Button>("BtnActivateLicense");
        Assert.False(activate.IsVisible);

        // A key that is not a GUID cannot be activated.
        ConsoleScreen.Type("tbLicenseKey", "1234-abcd");
        Assert.False(activate.IsVisible);

        // The key comes from the scanning page's simulate button; the licence service refuses it.
        ConsoleScreen.Click("BtnStartScanning");
        Assert.IsType<CameraScanningPage>(ConsoleScreen.CurrentPage);
        ConsoleScreen.Click("BtnEnterData");
        Assert.IsType<LicensePage>(ConsoleScreen.CurrentPage);
        Assert.Equal(key, ConsoleScreen.Find<Entry>("tbLicenseKey").Text);
        Assert.True(activate.IsVisible);
        ConsoleScreen.Click("BtnActivateLicense");

        var (title, message) = Assert.Single(ConsoleScreen.Alerts);
        Assert.Equal(("Error", $"Licence refused: key '{key}' is not registered for this application."), (title, message));
        Assert.Equal(new LicenceRequestRecord("Register", key, "dev-1"), Assert.Single(server.LicenceRequests));
        Assert.Null(done);
        ConsoleScreen.Ok();
        Assert.IsType<LicensePage>(ConsoleScreen.CurrentPage);
        Assert.False(ConsoleScreen.Find<ActivityIndicator>("activityIndicator").IsRunning);
    }
}
