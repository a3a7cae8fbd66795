using ProAppsCore.Logging;
using Syncfusion.Maui.ListView;
using ValnoFen.Logging;
using Xunit;

namespace Renvetro.Tests.Support;

public class LogViewerPageTests : SupportTest
{
    SfListView list;

    LogData[] Listed() => ConsoleScreen.OnUi(() => ((IEnumerable<LogData>)list.ItemsSource).ToArray());

    string[] Messages() => Listed().Select(r => r.Message).ToArray();

    /// <summary>Opens the filter panel, sets the filter and closes the panel, which applies it.</summary>
    string[] Filter(Action set)
    {
        ConsoleScreen.Tap("imageFilter");
        set();
        ConsoleScreen.Tap("imageFilter");
        return Messages();
    }

    [Fact]
    public void ListsShowsBodiesFiltersAndEmptiesTheLog()
    {
        db.Insert(new LogData { Date = DateTime.Now.AddDays(-3), Method = "LoadFlights", Message = "old", IsReported = true });
        db.Insert(new LogData { Date = DateTime.Now.AddMinutes(-2), LogType = 1, Method = "Login", Message = "login failed", Exception = "timeout", Body = "plain <text>" });
        db.Insert(new LogData { Date = DateTime.Now.AddMinutes(-1), Method = "LoadData", Message = "labels", Body = "{\"a\":[1,2]}", IsReported = true });
        Show(() => new LogViewerPage(db, 20));
        list = ConsoleScreen.Find<SfListView>("lvSessions");
        Assert.Equal("Logging", ConsoleScreen.Find<Label>("lbTitle").Text);
        Assert.Equal(new[] { "labels", "login failed", "old" }, Messages());

        // A JSON body is shown indented, another body as is, a row without body opens nothing; back closes a body.
        var body = ConsoleScreen.Find<Label>("lbBody");
        ConsoleScreen.TapRow("lvSessions", 0);
        Assert.Equal(("LoadData", "{\n  \"a\": [\n    1,\n    2\n  ]\n}"), (ConsoleScreen.Find<Label>("lbMethod").Text, body.Text.Replace("\r", "")));
        Assert.False(list.IsVisible);
        ConsoleScreen.Back();
        Assert.True(list.IsVisible);
        ConsoleScreen.TapRow("lvSessions", 1);
        Assert.Equal("plain <text>", body.Text);
        ConsoleScreen.Click("btnCloseBody");
        ConsoleScreen.TapRow("lvSessions", 2);
        Assert.True(list.IsVisible);

        // Filters by type, text (method or message), not reported and date; they stay set until changed.
        Assert.Equal(new[] { "login failed" }, Filter(() => ConsoleScreen.Pick("pkLogType", "Error")));
        Assert.Equal(new[] { "labels", "old" }, Filter(() => ConsoleScreen.Pick("pkLogType", "Info")));
        Assert.Equal(new[] { "old" }, Filter(() =>
        {
            ConsoleScreen.Pick("pkLogType", "All");
            ConsoleScreen.Type("enTextFilter", "flights");
        }));
        Assert.Equal(new[] { "login failed" }, Filter(() =>
        {
            ConsoleScreen.Type("enTextFilter", "");
            ConsoleScreen.Toggle("swIsReported", false);
        }));
        Assert.Equal(new[] { "labels", "login failed" }, Filter(() =>
        {
            ConsoleScreen.Toggle("swIsReported", true);
            ConsoleScreen.Toggle("swFilterDate", true);
            ConsoleScreen.SetDate("dpStartDate", DateTime.Today.AddDays(-1));
        }));

        // Mark match lists every row and marks those that match.
        Filter(() =>
        {
            ConsoleScreen.Toggle("swFilterDate", false);
            ConsoleScreen.Type("enTextFilter", "login");
            ConsoleScreen.Toggle("swMarkMatch", true);
        });
        Assert.Equal(new[] { false, true, false }, Listed().Select(r => r.IsMatchingFilter));

        // Empty logs deletes every row.
        ConsoleScreen.Tap("imageFilter");
        ConsoleScreen.Click("BtnEmptyLogs");
        Assert.Empty(Listed());
        Assert.Equal(0, db.Table<LogData>().Count());
    }
}
