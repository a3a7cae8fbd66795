using System.Reflection;
using Microsoft.Maui.Hosting;
using Newtonsoft.Json;
using Renvetro.ActivityPages;
using Renvetro.Backend;
using Renvetro.Helpers;
using Renvetro.Host;
using Xunit;

namespace Renvetro.Tests.App;

/// <summary>
/// The backend stand-in, started once on 127.0.0.1 for all app tests.
/// </summary>
public sealed class BackendFixture : IDisposable
{
    /// <summary>
    /// Here the backend shares the app's thread pool, and each RestHandler call blocks a pool thread until the
    /// backend answers (RestSharp's synchronous Execute): threads from the start keep the two from starving each other.
    /// </summary>
    static BackendFixture() => ThreadPool.SetMinThreads(32, 32);

    public BackendServer Server { get; } = BackendServer.StartAsync().GetAwaiter().GetResult();

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<BackendFixture>
{
}

/// <summary>
/// Starts the app through its real start (the Android host: MainApplication, MauiProgram, App) with a new
/// data folder and the URL pool pointing at the test's backend, and drives it through the console screen.
/// </summary>
[Collection("app")]
public abstract class AppTest
{
    protected BackendServer Server { get; }

    protected AppTest(BackendFixture backend)
    {
        Server = backend.Server;
    }

    /// <summary>
    /// Starts the app; <paramref name="settings"/> changes the settings stored before the start
    /// (the first-boot warning is off unless a test turns it on).
    /// </summary>
    protected void StartApp(Action<ApplicationSettings> settings = null, bool waitForMainPage = true)
    {
        ConsoleScreen.Reset();
        Environment.SetEnvironmentVariable("RENVETRO_SERVER", Server.BaseAddress);
        Environment.SetEnvironmentVariable("MAUI_APP_DATA_DIRECTORY", Directory.CreateTempSubdirectory("renvetro-").FullName);
        var stored = new ApplicationSettings { IsFirstBoot = false };
        settings?.Invoke(stored);
        Preferences.Default.Set("ApplicationSettings", JsonConvert.SerializeObject(stored));

        AndroidHost.Launch(typeof(MainApplication).Assembly);
        if (waitForMainPage)
        {
            Assert.True(ConsoleScreen.WaitUntil(() => Visible("frameLogin") || Visible("frameMultiLogin")), ConsoleScreen.Render());
        }
    }

    protected static bool Visible(string name) => ConsoleScreen.OnUi(() =>
    {
        var element = ConsoleScreen.Find<VisualElement>(name);
        for (Element e = element; e != null; e = e.Parent)
        {
            if (e is VisualElement v && !v.IsVisible)
                return false;
        }
        return element != null;
    });

    protected static string Text(string name) => ConsoleScreen.OnUi(() => ConsoleScreen.Find<Label>(name)?.Text);

    protected static MainPage Page => ConsoleScreen.OnUi(() => (MainPage)ConsoleScreen.CurrentPage);

    /// <summary>
    /// Logs in through the login screen, as a user does.
    /// </summary>
    protected static void Login(string user, string password, string country)
    {
        ConsoleScreen.Type("enUserName", user);
        ConsoleScreen.Type("enPassword", password);
        ConsoleScreen.Pick("pkCountry", country);
        ConsoleScreen.Click("btnLogin");
    }

    /// <summary>
    /// The test's own calls put the app in the licensed, logged-in state of the user (behind the licence checks):
    /// settings written, flights loaded and shown.
    /// </summary>
    protected void LoggedIn(string userId)
    {
        ConsoleScreen.OnUi(() =>
        {
            Renvetro.App.appSettings.UserID = userId;
            Renvetro.App.appSettings.RoleLevel |= 16384;
            Renvetro.App.IsUserLoggedIn = true;
        });
        Call("LoadFlights", true, 0.0);
        Call("ShowPageContent", MainPage.PageContent.Flights);
    }

    /// <summary>
    /// Calls a method of the MainPage on the UI thread and waits for its task.
    /// </summary>
    protected static object Call(string method, params object[] args)
    {
        var page = Page;
        var result = ConsoleScreen.OnUi(() => typeof(MainPage).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(page, args));
        if (result is Task task)
        {
            Assert.True(ConsoleScreen.WaitUntil(() => task.IsCompleted), ConsoleScreen.Render());
            return task.GetType().GetProperty("Result")?.GetValue(task);
        }
        ConsoleScreen.Settle();
        return result;
    }
}
