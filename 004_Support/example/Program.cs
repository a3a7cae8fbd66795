// Example of the Support library (part 004). The licence page is shown in a NavigationPage with the camera
// scanner as its scanner; the user starts scanning and presses the scanning page's simulate button, which holds
// a new licence key; the key lands in the entry, Activate is pressed and the licence service refuses the key
// (the error alert). Then the log viewer lists the rows logged on the way.
// Argument: the licence service's URL (default http://127.0.0.1:5080/license/, the backend stand-in's).
using System;
using System.Collections.Generic;
using System.IO;
using BarcodeScanning.CameraScsanning;
using BarcodeScanning.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using ProAppsCore.Logging;
using SQLite;
using ValnoFen.Licensing;
using ValnoFen.Licensing.Data;
using ValnoFen.Logging;

void Show(string moment)
{
    Console.WriteLine($"--- screen: {moment} ---");
    Console.WriteLine(ConsoleScreen.Render());
}

var licenceUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/license/";
var folder = Directory.CreateTempSubdirectory("support-example-").FullName;
var db = new SQLiteConnection(Path.Combine(folder, "support.db3"));
var logger = new Logger(db);

var app = ConsoleScreen.OnUi(() => new Application());
ValnoFen.Support.Initialize(app, "en", "ValnoFen.Resources.SupportResources", logger, new List<LogAction>(), db);
ValnoFen.Support.barcodeScanner = new CameraBarcodeScanner { Options = new BarcodeScannerOptions() };

// The licence page; the key comes from the scanning page's simulate button.
var licence = new LicenseData
{
    serviceUrl = licenceUrl,
    DeviceID = "example-device",
    LicenseKey = Guid.NewGuid().ToString(),
    IsUseLicenseKeyAsScannedBarcode = true,
};
var licensePage = ConsoleScreen.OnUi(() => new LicensePage(licence));
ConsoleScreen.OnUi(() => app.MainPage = new NavigationPage(licensePage));
ConsoleScreen.Start(app);
Show("the licence page");
ConsoleScreen.Click("BtnStartScanning");
Show("the camera's scanning page");
ConsoleScreen.Click("BtnEnterData");
Show("the key has arrived");
logger.LogInfo("Activating", $"{{\"ClientID\":\"{licence.LicenseKey}\",\"DeviceID\":\"{licence.DeviceID}\"}}");
Console.WriteLine($"> click BtnActivateLicense (licence service {licenceUrl})");
ConsoleScreen.Click("BtnActivateLicense");
Show("the licence service has answered");
foreach (var alert in ConsoleScreen.Alerts)
    logger.LogError("Licence refused", new Exception(alert.Message));
ConsoleScreen.Ok();

// The log viewer over the rows logged so far.
logger.LogInfo("Log viewer opened");
ConsoleScreen.OnUi(() => { _ = licensePage.Navigation.PushAsync(new LogViewerPage(db, 34)); });
ConsoleScreen.Settle();
Show("the log viewer");

db.Close();
Directory.Delete(folder, true);
Environment.Exit(0);
