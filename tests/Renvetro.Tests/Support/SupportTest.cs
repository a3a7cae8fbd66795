using ProAppsCore.Logging;
using SQLite;

namespace Renvetro.Tests.Support;

/// <summary>The Support library initialized as an app does it, over its own data folder, database and logger.</summary>
public abstract class SupportTest : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory("support-").FullName;
    protected readonly SQLiteConnection db;

    protected SupportTest()
    {
        ConsoleScreen.Reset();
        Environment.SetEnvironmentVariable(FileSystem.AppDataDirectoryVariable, folder);
        db = new SQLiteConnection(Path.Combine(folder, "support.db3"));
        var app = ConsoleScreen.OnUi(() => new Application());
        ValnoFen.Support.Initialize(app, "en", "ValnoFen.Resources.SupportResources", new Logger(db), new List<LogAction>(), db);
    }

    /// <summary>Starts the app with the page (made on the UI thread) in a NavigationPage.</summary>
    protected T Show<T>(Func<T> makePage) where T : Page
    {
        var page = ConsoleScreen.OnUi(makePage);
        var app = ValnoFen.Support.application;
        ConsoleScreen.OnUi(() => app.MainPage = new NavigationPage(page));
        ConsoleScreen.Start(app);
        return page;
    }

    public void Dispose()
    {
        ConsoleScreen.Reset();
        Logger.SetInstance(null);
        db.Dispose();
        Directory.Delete(folder, true);
    }
}
