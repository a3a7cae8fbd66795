using System.Net;
using System.Net.Sockets;
using Microsoft.Maui.Hosting;
using ProAppsCore.Logging;
using ProAppsCore.WPApp.Base;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.RESTService;
using Renvetro.RESTService.Objects;
using ValnoFen.Converters;
using Xunit;

namespace Renvetro.Tests.App;

/// <summary>
/// The app's REST helpers (RESTApi, RestHandler's fail-over, the settings from the server) on a started app.
/// </summary>
public class RestTests : AppTest
{
    public RestTests(BackendFixture backend) : base(backend)
    {
    }

    static ApplicationSettings Settings => Renvetro.App.appSettings;

    /// <summary>Runs the app's call on the UI thread and waits for it.</summary>
    static T Run<T>(Func<Task<T>> call)
    {
        var task = ConsoleScreen.OnUi(call);
        Assert.True(ConsoleScreen.WaitUntil(() => task.IsCompleted, 30000));
        return task.Result;
    }

    static void SaveData(bool ignoreEmptyLog) => Run(async () =>
    {
        await RESTApi.SaveDataAsync(ignoreEmptyLog);
        return 0;
    });

    static int Unreported(long maxId = long.MaxValue) =>
        Renvetro.App.dbContext.ExecuteScalar<int>("select count(*) from LogData where IsReported=0 and ID<=?", maxId);

    static long MaxLogId => Renvetro.App.dbContext.ExecuteScalar<long>("select max(ID) from LogData");

    int Calls(string method) => Server.Requests.Count(r => r.Path.EndsWith("/" + method));

    /// <summary>An address where nothing listens: a port just freed.</summary>
    static string DeadUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}/";
    }

    static void Log(int rows)
    {
        for (int i = 0; i < rows; i++)
            Renvetro.App.logger.LogInfo($"row {i}");
    }

    [Fact]
    public void SaveDataUploadsUnreportedLogsAndCleansUpAfterFailures()
    {
        StartApp(s => s.IsSimulatingLoggingAPI = false);
        int uploaded = Server.UploadedLogCount("DEVICE_NOTSET");
        int unreported = Unreported();
        long maxId = MaxLogId;
        SaveData(false);
        Assert.Equal(uploaded + unreported + 1, Server.UploadedLogCount("DEVICE_NOTSET")); // and its own "Start" row
        Assert.Equal(0, Unreported(maxId));

        // nothing to send: no call unless forced
        Renvetro.App.logger.IsInfoLogged = false;
        Renvetro.App.dbContext.Execute("update LogData set IsReported=1");
        int calls = Calls("SaveData");
        SaveData(false);
        Assert.Equal(calls, Calls("SaveData"));
        SaveData(true);
        Assert.Equal(calls + 1, Calls("SaveData"));

        // the logging server is down: rows kept, but not past 200
        Renvetro.App.logger.IsInfoLogged = true;
        Settings.LoggingServiceURL = DeadUrl() + "logging/api/";
        Log(10);
        SaveData(false);
        Assert.True(Settings.IsRequestFindURL);
        Assert.True(Unreported() >= 10);
        Log(200);
        maxId = MaxLogId;
        SaveData(false);
        Assert.Equal(0, Unreported(maxId));

        // simulated: no call, the log restarts
        Settings.IsSimulatingLoggingAPI = true;
        SaveData(true);
        Assert.Equal(calls + 1, Calls("SaveData"));
        Assert.Equal(0, Renvetro.App.dbContext.ExecuteScalar<int>("select count(*) from LogData"));
    }

    [Fact]
    public void CheckReportsTheExpiryAndControlReachesTheServer()
    {
        StartApp(s => s.IsSimulatingLoggingAPI = false);
        Settings.LoggingServiceURL = Server.BaseAddress + "control/api/";
        int calls = Calls("Control");
        Assert.Equal(0, Run(RESTApi.ControlAsync).statusCode);
        Assert.Equal(calls + 1, Calls("Control"));
        Assert.Contains(Server.Requests, r => r.Path == "/control/api/Control" && r.DeviceID == Settings.DeviceID);

        var check = Run(RESTApi.CheckAsync);
        Assert.Equal((500, "Exception 0x301215096140"), (check.statusCode, check.status));
        Settings.IsSimulatingLoggingAPI = true;
        Assert.Equal(0, Run(RESTApi.ControlAsync).statusCode);
        Assert.Equal(calls + 1, Calls("Control"));

        ConsoleScreen.NetworkAvailable = false;
        Assert.Equal(2, Run(RESTApi.CheckAsync).statusCode);
        Settings.IsSimulatingLoggingAPI = false;
        Assert.Equal(10, Run(RESTApi.ControlAsync).statusCode);
    }

    [Fact]
    public void FailOverMovesThroughThePoolStopsWhenAllAreDeadAndReturnsAfterItsTime()
    {
        StartApp();
        string dead = DeadUrl(), live = Server.BaseAddress;
        ModuleResult Revision(string url) => Run(() => new RestHandler(url).GetRevisionAsync(useClientFailOver: true));

        Settings.URLPool = new List<string> { dead + "main/api/", live + "alias1/api/", live + "alias2/api/" };
        var result = Revision(Settings.ActiveServiceURL);
        Assert.Equal(0, result.statusCode);
        Assert.EndsWith("at /alias1/api/", result.status);
        Assert.Equal(1, Settings.URLPoolIndex);

        // the fail-over time is over: back to the main URL
        Settings.URLPool[0] = live + "main/api/";
        Settings.failOver.Time = DateTime.Now.AddMinutes(-Settings.ClientFailOverMaxMinutes);
        Assert.EndsWith("at /main/api/", Revision(Settings.ActiveServiceURL).status);
        Assert.Equal(0, Settings.URLPoolIndex);
        Assert.False(Settings.failOver.IsActiv);

        Settings.URLPool = new List<string> { dead + "a/", dead + "b/", dead + "c/" };
        result = Revision(Settings.ActiveServiceURL);
        Assert.Equal(1, result.statusCode);
        Assert.Contains("refused", result.status);
        Assert.Equal(0, Settings.URLPoolIndex);
        Assert.False(Settings.failOver.IsActiv);

        // a failed login logs no password
        Run(() => new RestHandler(dead).LoginAsync(new Renvetro.RESTService.Input.LoginInput { UserName = "jan.peeters", Password = "Duif2024" }));
        Assert.Equal(0, Renvetro.App.dbContext.ExecuteScalar<int>("select count(*) from LogData where Body like '%Duif2024%'"));

        ConsoleScreen.NetworkAvailable = false;
        result = Revision(live);
        Assert.Equal((200, "Geen netwerkverbinding."), (result.statusCode, result.status));
    }

    [Fact]
    public void SettingsFromTheServerFollowRootAndInAppSetupRules()
    {
        StartApp();
        void Apply(Settings settings) => ConsoleScreen.OnUi(() => Common.SaveAppSettingsFromServer(new ExtendedStatusResult { AppSettings = settings }));
        string ColorOf(int set, bool first) => new DualColorConverter().Convert(first, typeof(Color), set.ToString(), null).ToString();

        Settings.URLPoolIndex = 2;
        Apply(new Settings { MainServiceUrl = "http://m/", Alias1ServiceUrl = "http://a1/", RoleLevel = 4096 | 5, HelpContent = "http://h/", PrivacyContent = "ftp://p/", TrainingColor = "#FF0000,#00FF00;#0000FF,#FFFFFF" });
        Assert.Equal(new[] { "http://m/", "http://a1/" }, Settings.URLPool);
        Assert.Equal((0, 256 | 512 | 5, "http://h/"), (Settings.URLPoolIndex, Settings.RoleLevel, Settings.HelpContent));
        Assert.Equal(InfoManager.privacyPolicyURL, Settings.PrivacyContent);
        Assert.Equal(Colors.Red.ToString(), ColorOf(0, true));
        Assert.Equal(Colors.White.ToString(), ColorOf(1, false));
        Assert.Equal(3, DualColorConverter.colorSet.Count);

        // the pool not taken from the server: an index past the new pool starts again at its first URL
        Settings.IsURLPoolLoadedFromServer = false;
        Settings.URLPoolIndex = 2;
        Apply(new Settings { MainServiceUrl = "http://m/", Alias1ServiceUrl = "http://a1/", RoleLevel = 5 });
        Assert.Equal("http://m/", Settings.ActiveServiceURL);

        // root settings: high bits and logging only
        Apply(new Settings { MainServiceUrl = "http://root/", Alias1ServiceUrl = "http://log/", RoleLevel = 32768 | 1024 | 2048 | 1, nrDaysToKeepLogging = 3, LogActions = new List<LogAction> { new LogAction("Login", true) }, TrainingColor = null });
        Assert.Equal(("http://m/", 1024 | 2048 | 5, 3, "http://log/"), (Settings.MainServiceUrl, Settings.RoleLevel, Settings.nrDaysToKeepLogging, Settings.LoggingServiceURL));
        Assert.Equal("Login", Settings.LogActions.Single().Method);
        Assert.Equal(InfoManager.trainingColor, Settings.TrainingColor);
        Assert.False(Renvetro.App.logger.IsInfoLogged);

        // bad colours give the defaults
        Apply(new Settings { MainServiceUrl = "http://m/", TrainingColor = "nonsense;#123" });
        Assert.Equal(Color.FromArgb("#E5E4E2").ToString(), ColorOf(0, true));
        Assert.Equal(Color.FromArgb("#50C878").ToString(), ColorOf(1, true));

        // set up in the app: nothing applied; its own colours (none here) fall back to the defaults
        Settings.IsControlSettingsByInAppSetup = true;
        Settings.TrainingColor = null;
        Apply(new Settings { MainServiceUrl = "http://other/", RoleLevel = 2, TrainingColor = "#000000,#000000" });
        Assert.Equal(("http://m/", 1024 | 2048), (Settings.MainServiceUrl, Settings.RoleLevel));
        Assert.Equal(new[] { "#E5E4E2,#C0C0C0", "#50C878,#E4F1FF", "#0036CB,#0036CB" }, DualColorConverter.colorSet);
    }
}
