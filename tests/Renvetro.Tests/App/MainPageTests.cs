using System.Reflection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Hosting;
using Newtonsoft.Json.Linq;
using PushwooshSDK.DotNet.Core;
using Renvetro.ActivityPages;
using Renvetro.Data;
using Renvetro.ORM;
using Syncfusion.Maui.ListView;
using Xunit;

namespace Renvetro.Tests.App;

/// <summary>
/// The main page through the app's real start and the backend stand-in.
/// </summary>
public class MainPageTests : AppTest
{
    public MainPageTests(BackendFixture backend) : base(backend)
    {
    }

    static Renvetro.Helpers.ApplicationSettings Settings => Renvetro.App.appSettings;

    static int Rows(string list) => ConsoleScreen.OnUi(() => ((IListRows)ConsoleScreen.Find<VisualElement>(list)).Rows.Count);

    static List<T> Items<T>(string list) => ConsoleScreen.OnUi(() => ConsoleScreen.Find<SfListView>(list).ItemsSource.Cast<T>().ToList());

    static Color Background(string name) => ConsoleScreen.OnUi(() => ConsoleScreen.Find<VisualElement>(name).BackgroundColor);

    int Requests(string data, string path = null) => Server.Requests.Count(r => r.RequestedData == data && (path == null || r.Path.StartsWith(path)));

    static void AddUser(string user, string password, string country)
    {
        ConsoleScreen.Click("btnAddLogin");
        Login(user, password, country);
    }

    static void Code(string name, string password = "<SERVICE_CODE>") => Login(name, password, "Belgie");

    /// <summary>Logs in for real and waits for the end of every real login: Check's expired answer.</summary>
    static void LoginUntilExpired(string user, string password, string country)
    {
        Login(user, password, country);
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Any(a => a.Title == "Fatal exception")), ConsoleScreen.Render());
    }

    /// <summary>The licensed, logged-in state of jan.peeters with his depots stored, as a login stores them.</summary>
    void LoggedInWithDepots()
    {
        StartApp();
        ConsoleScreen.OnUi(() => Renvetro.App.dbContext.InsertAll(new[] { new Depot { ID = 1, Name = "De Zwaluw Gent" }, new Depot { ID = 2, Name = "Sint-Jan Brugge" } }));
        LoggedIn("B1000001");
    }

    [Fact]
    public void SavedUsersAreAddedListedDeletedAndLogIn()
    {
        StartApp(s => s.IsMultiUserMode = true);
        Assert.True(Visible("lbEmptySavedUserList"));

        AddUser("jan.peeters", "Duif2024", "Belgie");
        AddUser("marie.janssens", "Hok-3", "Nederland");
        Assert.Equal(2, Rows("lvSavedUsers"));
        AddUser("jan.peeters", "other", "Belgie");
        Assert.Equal(("Fout", "Gebruikersnaam (jan.peeters) bestaat al"), ConsoleScreen.Alerts.Single());
        ConsoleScreen.Ok();

        ConsoleScreen.Tap("imageExitLogin");
        ConsoleScreen.SwipeRow("lvSavedUsers", 1);
        ConsoleScreen.TapSwipeItem("lvSavedUsers", 1);
        Assert.Equal("jan.peeters", Items<SavedUser>("lvSavedUsers").Single().UserName);
        ConsoleScreen.SwipeRow("lvSavedUsers", 0);
        ConsoleScreen.TapSwipeItem("lvSavedUsers", 0);
        Assert.True(Visible("lbEmptySavedUserList"));
        Assert.False(Visible("lvSavedUsers"));

        AddUser("jan.peeters", "Duif2024", "Belgie");
        ConsoleScreen.TapRow("lvSavedUsers", 0);
        Assert.Equal("B1000001", Server.Logins.Last().UserID);
        var saved = ConsoleScreen.OnUi(() => Renvetro.App.dbContext.Table<SavedUser>().Single());
        Assert.Equal(("Jan Peeters", "B1000001"), (saved.FriendlyName, saved.UserID));
    }

    [Fact]
    public void ServiceCodesSwitchServersLoggingAndSetup()
    {
        StartApp();
        var server = Server.BaseAddress;
        Code("enablelogging");
        Code("disablesimul");
        Assert.True(Settings.IsLogAccessEnabled);
        Assert.False(Settings.IsSimulatingLoggingAPI);
        Code("enablesimul");
        Assert.True(Settings.IsSimulatingLoggingAPI);

        int labels = Requests("LABELS", "/proapps/api/");
        Code("unlock");
        Assert.True(ConsoleScreen.WaitUntil(() => Visible("frameLogin")), ConsoleScreen.Render());
        Assert.Equal(new[] { server + "proapps/api/", server + "proapps-alias1/api/", server + "proapps-alias2/api/" }, Settings.URLPool);
        Assert.Equal(labels + 1, Requests("LABELS", "/proapps/api/"));

        labels = Requests("LABELS", "/pas/api/");
        Code("unlockpas", "<UNLOCK_CODE>");
        Assert.True(ConsoleScreen.WaitUntil(() => Visible("frameLogin")), ConsoleScreen.Render());
        Assert.Equal(server + "pas-alias2/api/", Settings.URLPool[2]);
        Assert.Equal(labels + 1, Requests("LABELS", "/pas/api/"));

        Code("gotosetup");
        Assert.IsType<SetupPage>(ConsoleScreen.CurrentPage);
    }

    [Fact]
    public void DemoCodesLogInTheDemoUsers()
    {
        StartApp();
        LoginUntilExpired("1234", "", "Belgie");
        Assert.Equal("B9000001", Server.Logins.Last().UserID);
        StartApp();
        LoginUntilExpired("5678", "", "Belgie"); // the demo user's own country, whichever is picked
        Assert.Equal("N9000002", Server.Logins.Last().UserID);
    }

    [Fact]
    public void SelectedFlightsShowTheirDetails()
    {
        StartApp();
        LoggedIn("B1000001");
        ConsoleScreen.Select("lvFlights", 0);
        ConsoleScreen.Select("lvFlights", 1);
        Assert.True(Visible("frameDetails"));
        Assert.Equal(new[] { (101, false), (101, false), (101, false), (102, true), (102, true) },
            Items<FDetail>("lvDetails").Select(d => (d.FlightID, d.IsTraining)));

        ConsoleScreen.DoubleTapRow("lvDetails", 0);
        Assert.True(Visible("pnFlightDetailsExpanded"));
        Assert.False(Visible("frameFlights"));
        ConsoleScreen.Click("btnCloseFlightDetailsFullScreen");
        Assert.True(Visible("frameFlights"));
        Assert.False(Visible("pnFlightDetailsExpanded"));

        int flights = Requests("FLIGHTS");
        ConsoleScreen.Tap("imgFlightsRefresh");
        Assert.Equal(flights + 1, Requests("FLIGHTS"));
        Assert.Equal(5, Rows("lvDetails"));

        ConsoleScreen.OnUi(() => Settings.RoleLevel &= ~16384);
        int fldetails = Requests("FLDETAILS");
        ConsoleScreen.Select("lvFlights", 2);
        Assert.Equal("WARNING", ConsoleScreen.Alerts.Single().Title);
        Assert.Equal(fldetails, Requests("FLDETAILS"));
    }

    [Fact]
    public void BoxesShowAndRefresh()
    {
        StartApp(s => { s.IsControlSettingsByInAppSetup = true; s.PasboxRefreshTime = 300; });
        LoginUntilExpired("jan.peeters", "Duif2024", "Belgie");
        Assert.Equal(new[] { "87%", "11", "42", "NPO-1001", "PAS-0501" },
            new[] { "lbPasboxSignal", "lbPasboxSatellite", "lbPasboxCount", "lbNPONr", "lbSN" }.Select(Text));
        Assert.Equal(Color.FromArgb("#FF00FF00"), Background("framePasbox"));
        ConsoleScreen.OnUi(() => ConsoleScreen.Find<Label>("lbPasboxCount").Text = "");
        Assert.True(ConsoleScreen.WaitUntil(() => Text("lbPasboxCount") == "42"));

        StartApp(s => { s.IsControlSettingsByInAppSetup = true; s.PasboxRefreshTime = 300; });
        LoginUntilExpired("marie.janssens", "Hok-3", "Nederland");
        Assert.Equal(new[] { "PAS-0601", "PAS-0602", "PAS-0603" }, Items<Box>("lvBoxes").Select(b => b.SN));
        Assert.Equal(Color.FromArgb("#FFFF0000"), Background("gridPasBoxMulti"));
        var boxes = ConsoleScreen.OnUi(() => ConsoleScreen.Find<SfListView>("lvBoxes").ItemsSource);
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Find<SfListView>("lvBoxes").ItemsSource != boxes));

        StartApp();
        Login("piet.devos", "Geenbox1", "Belgie");
        Assert.Equal(("Fout", "No PAS-box connected to this account."), ConsoleScreen.Alerts.Single());
        Assert.Equal("no box", Text("lbSN"));
    }

    [Fact]
    public void TrainingResultsOfDepotsAndRange()
    {
        LoggedInWithDepots();
        ConsoleScreen.Tap("imageFilter");
        ConsoleScreen.Select("lvDepots", 0);
        ConsoleScreen.Select("lvDepots", 1);
        ConsoleScreen.Click("btnShowTrainingResults");
        Assert.Equal("Trainingsresultaten (5)", Text("lbTitleTrainingResults"));
        ConsoleScreen.Click("btnCloseTrainingDetails");

        ConsoleScreen.Tap("imageFilter");
        ConsoleScreen.Select("lvDepots", 0);
        ConsoleScreen.Select("lvDepots", 1);
        ConsoleScreen.Click("btnShowDistinct");
        Assert.Equal(new[] { ("BE-24-1234567", 1), ("BE-24-7654321", 2), ("BE-23-1111111", 4) },
            Items<FDetail>("lvTrainingDetails").Select(d => (d.RingNr, d.Pos)));
        ConsoleScreen.Click("btnCloseTrainingDetails");

        ConsoleScreen.Tap("imageFilter");
        ConsoleScreen.Select("lvDepots", 0);
        ConsoleScreen.SetTime("tpStartTime", new TimeSpan(9, 12, 0));
        ConsoleScreen.Click("btnShowTrainingResults");
        Assert.Equal(new[] { 3, 5 }, Items<FDetail>("lvTrainingDetails").Select(d => d.Pos));
    }

    [Fact]
    public async Task TrainingRaceStartsAndTheClockTicks()
    {
        LoggedInWithDepots();
        ConsoleScreen.Tap("imageFilter");
        ConsoleScreen.Click("btnShowTrainingRace");
        ConsoleScreen.Click("btnStartTrainingRace");
        Assert.Equal("Fout", ConsoleScreen.Alerts.Single().Title);
        ConsoleScreen.Ok();
        Assert.Equal("--:--:--", Text("lbTrainingRaceStartTime"));
        var failed = ConsoleScreen.OnUi(() => (Task<ProAppsCore.WPApp.Base.StatusResult>)typeof(MainPage).GetMethod("ProcessStartTrainingRace", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Page, null));
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));
        ConsoleScreen.Ok();
        Assert.True(ConsoleScreen.WaitUntil(() => failed.IsCompleted));
        Assert.NotEqual(0, (await failed).statusCode);

        ConsoleScreen.Select("lvDepots", 1);
        ConsoleScreen.Click("btnStartTrainingRace");
        var race = Server.TrainingRaces.Single();
        Assert.Equal(new[] { 2 }, race.DepotIDs);
        Assert.Equal((50.8503, 4.3517), (race.Latitude, race.Longitude));
        Assert.True(ConsoleScreen.WaitUntil(() => Text("lbTrainingRaceStartTime") != "--:--:--"));
        var first = Text("lbTrainingRaceStartTime");
        Assert.True(ConsoleScreen.WaitUntil(() => Text("lbTrainingRaceStartTime") != first));
    }

    [Fact]
    public void ReleasesOfAFlightOpenInTheBrowser()
    {
        StartApp();
        LoggedIn("B1000001");
        ConsoleScreen.Select("lvFlights", 0);
        ConsoleScreen.TapRow("lvDetails", 0);
        Assert.Equal("Lossing Noyon", Text("lbTitleExtraDetails"));
        Assert.Equal(2, Rows("lvExtraDetails"));
        ConsoleScreen.TapRow("lvExtraDetails", 1);
        Assert.Equal("https://weather.example.com/noyon", ConsoleScreen.OpenedUrls.Last());

        ConsoleScreen.Click("btnCloseExtraDetails");
        ConsoleScreen.Select("lvFlights", 0);
        ConsoleScreen.Select("lvFlights", 2);
        ConsoleScreen.TapRow("lvDetails", 0);
        Assert.Equal("Geen gegevens", Text("lbTitleExtraDetails"));
        Assert.Equal(0, Rows("lvExtraDetails"));
    }

    [Fact]
    public async Task FreeAccountShowsItsLinks()
    {
        StartApp();
        LoginUntilExpired("els.gratis", "Gratis1", "Belgie");
        Assert.Equal("Nuttige links", Text("lbTitleLinks"));
        Assert.Equal(new[] { "Uitslagen van de week", "Renvetro abonnement" }, Items<Link>("lvLinks").Select(l => l.Name));

        // none: the same account on a backend whose data gives it no links
        var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "backend.json")));
        data["Users"].Single(u => (string)u["UserName"] == "els.gratis")["FreeLinks"] = null;
        var file = Path.GetTempFileName();
        File.WriteAllText(file, data.ToString());
        await using var bare = await Renvetro.Backend.BackendServer.StartAsync(dataFile: file);
        StartApp(s => { s.DeviceID = "free-account-device"; s.URLPool = new List<string> { bare.BaseAddress + "pas/api/" }; });
        LoginUntilExpired("els.gratis", "Gratis1", "Belgie");
        Assert.Equal("No info available", Text("lbTitleLinks"));
        Assert.Equal(0, Rows("lvLinks"));
    }

    static async Task Push(PushNotification notification, PushDelivery delivery = PushDelivery.Received)
    {
        Assert.True(await PushwooshCloud.DeliverAsync(notification, delivery));
        ConsoleScreen.Settle();
    }

    [Fact]
    public async Task PushShowsAnAlertOnceAndReloadsFlights()
    {
        // The push manager outlives the apps that earlier tests started in this process: drop their handlers.
        foreach (var field in typeof(PushManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            field.SetValue(PushManager.Instance, null);
        StartApp();
        LoggedIn("B1000001");
        int flights = Requests("FLIGHTS");
        var release = new PushNotification { Title = "Lossing", Message = "Noyon gelost", CustomData = "{\"uid\":\"77\"}" };
        await Push(release);
        Assert.Equal(("Lossing", "Noyon gelost"), ConsoleScreen.Alerts.Single());
        ConsoleScreen.Ok();
        Assert.Equal(flights + 1, Requests("FLIGHTS"));

        await Push(release, PushDelivery.Accepted);
        await Push(new PushNotification { Title = "Leeg", Message = "" });
        ConsoleScreen.OnUi(() => Settings.IsShowingPushAlerts = false);
        await Push(new PushNotification { Title = "Stil", Message = "Niet tonen" });
        Assert.Empty(ConsoleScreen.Alerts);
        Assert.Equal(flights + 3, Requests("FLIGHTS"));
    }

    [Fact]
    public void InfoOpensTheInfoLinkAndUploadsTheLogs()
    {
        StartApp(s => s.IsSimulatingLoggingAPI = false);
        LoggedIn("B1000001");
        ConsoleScreen.Tap("imageInfo");
        Assert.Equal("https://www.product-info.example/?id=B1000001", ConsoleScreen.OpenedUrls.Last());
        Assert.True(ConsoleScreen.WaitUntil(() => Server.UploadedLogCount(Settings.DeviceID) > 0));
    }
}
