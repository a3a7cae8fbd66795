using System.Reflection;
using Microsoft.Maui.Hosting;
using PushwooshSDK.DotNet.Core;
using Renvetro.ActivityPages;
using ValnoFen.Logging;
using Xunit;

namespace Renvetro.Tests.App;

/// <summary>
/// The AboutPage, SetupPage and UserSetupPage, opened from the MainPage as a user does.
/// </summary>
public class SettingsPagesTests : AppTest
{
    public SettingsPagesTests(BackendFixture backend) : base(backend)
    {
    }

    static Renvetro.Helpers.ApplicationSettings Settings => Renvetro.App.appSettings;

    static Page Current => ConsoleScreen.CurrentPage;

    static string Html() => ConsoleScreen.OnUi(() => (ConsoleScreen.Find<WebView>("webView").Source as HtmlWebViewSource)?.Html);

    static string LastAlert => ConsoleScreen.Alerts[^1].Message;

    /// <summary>Logged in (licensed, with help), the About page open.</summary>
    void OpenAbout(int roleBits = 0)
    {
        StartApp(s =>
        {
            s.HelpContent = "https://help.example.com/renvetro";
            s.RoleLevel |= roleBits;
        });
        LoggedIn("B1000001");
        ConsoleScreen.Tap("imageTitle");
        Assert.IsType<AboutPage>(Current);
    }

    [Fact]
    public void AboutShowsIdsAndOpensHelpPrivacyLogsSettingsSetupAndLogsOut()
    {
        OpenAbout(8 | 1024);
        string clientId = Settings.ClientID; // given by the app's first start, and stored
        Assert.True(Guid.TryParse(clientId, out _));
        Assert.Contains(clientId, Preferences.Default.Get("ApplicationSettings", ""));
        Assert.Contains("[DEVI][TSET]", Html());
        Assert.Contains($"[{clientId[..4]}][{clientId[^4..]}]", Html());
        Assert.True(Visible("BtnPrivacyPolicy"));
        Assert.Empty(ConsoleScreen.UnhandledExceptions);
        Assert.DoesNotContain("InstallationID", Html());

        ConsoleScreen.Click("BtnHelp");
        Assert.Equal("https://help.example.com/renvetro", ConsoleScreen.OpenedUrls[^1]);
        ConsoleScreen.Click("BtnPrivacyPolicy");
        Assert.Equal(Settings.PrivacyContent, ConsoleScreen.OpenedUrls[^1]);

        ConsoleScreen.Click("BtnLogging");
        Assert.IsType<LogViewerPage>(Current);
        Assert.NotEmpty(ConsoleScreen.Find<Microsoft.Maui.Controls.Internals.IListRows>("lvSessions").Rows);
        ConsoleScreen.Tap("imageTitle");

        ConsoleScreen.Click("BtnSetup");
        Assert.IsType<UserSetupPage>(Current);
        ConsoleScreen.Tap("imageBack");

        ConsoleScreen.Tap("imgLogo", 2);
        Assert.IsType<SetupPage>(Current);
        ConsoleScreen.Back();
        Assert.IsType<AboutPage>(Current);

        // full IDs on the next opening
        ConsoleScreen.Tap("imageTitle");
        ConsoleScreen.OnUi(() => Settings.RoleLevel |= 4);
        ConsoleScreen.Tap("imageTitle");
        Assert.Contains(clientId, Html());
        Assert.Contains("InstallationID", Html());

        ConsoleScreen.Click("BtnLogout");
        Assert.IsType<MainPage>(Current);
        Assert.True(Visible("frameLogin"));
        Assert.False(Renvetro.App.IsUserLoggedIn);
        Assert.Null(Settings.UserID);
    }

    [Fact]
    public void SetupNeedsItsCodeSavesOnLeavingAndTestsTheTypedHost()
    {
        OpenAbout();
        ConsoleScreen.Tap("imgLogo", 2);
        ConsoleScreen.Type("tbEntryCode", "1111");
        ConsoleScreen.Click("BtnCheckEntryCode");
        Assert.Equal("Invalid access code", LastAlert);
        ConsoleScreen.Ok();
        Assert.False(Visible("tblView"));

        ConsoleScreen.Type("tbEntryCode", "150961");
        ConsoleScreen.Click("BtnCheckEntryCode");
        Assert.True(Visible("tblView"));
        Assert.Equal(Settings.MainServiceUrl, ConsoleScreen.Find<EntryCell>("tbMainUrl").Text);

        ConsoleScreen.Type("tbServiceUrl", Server.BaseAddress + "proapps/api/");
        ConsoleScreen.Click("BtnCheckService");
        Assert.EndsWith("at /proapps/api/", LastAlert);
        ConsoleScreen.Ok();
        ConsoleScreen.NetworkAvailable = false;
        ConsoleScreen.Click("BtnCheckService");
        Assert.Equal(("Error", "Geen netwerkverbinding."), ConsoleScreen.Alerts[^1]);
        ConsoleScreen.Ok();

        ConsoleScreen.Type("tbUrlPoolIndex", "3");
        ConsoleScreen.Type("tbButtonFontSize", "big");
        ConsoleScreen.Type("tbTrainingColor", "#FF0000,#00FF00");
        ConsoleScreen.Toggle("swIsLogoutAllowed", true);
        ConsoleScreen.Back();
        Assert.Equal("URLPoolIndex(3) invalid\nInstallationID(big) invalid\n", LastAlert.ReplaceLineEndings("\n"));
        Assert.Equal(0, Settings.URLPoolIndex);
        Assert.Equal(15, Settings.buttonFontSize);
        Assert.Equal("#FF0000,#00FF00", Settings.TrainingColor);
        Assert.True(Settings.IsLogoutAllowed && Settings.IsLicensed);
        Assert.Contains("#FF0000,#00FF00", Preferences.Default.Get("ApplicationSettings", ""));
    }

    [Fact]
    public void UserSettingsBecomeSwitchesAndAreSavedWithTheirTags()
    {
        OpenAbout();
        ConsoleScreen.Click("BtnSetup");
        var section = ConsoleScreen.Find<TableSection>("tblSectionPush");
        Assert.Equal(new[] { "Meldingen aankomsten: on", "Meldingen lossingen: on", "Nieuwsberichten: off" },
            ConsoleScreen.OnUi(() => section.Skip(2).Cast<SwitchCell>().Select(c => $"{c.Text}: {(c.On ? "on" : "off")}").ToArray()));

        Assert.True(ConsoleScreen.Toggle("3", true));
        Assert.True(ConsoleScreen.Toggle("swIsMultiUserMode", true));
        ConsoleScreen.Tap("imageBack");
        Assert.IsType<AboutPage>(Current);
        Assert.True(Settings.IsMultiUserMode);
        Assert.Equal("1", Server.UserSettingsOf("B1000001").Single(s => s.ID == 3).Value);
        Assert.Equal(1, Convert.ToInt32(PushwooshCloud.TagsOf()["PushNews"]));
        var sent = Renvetro.App.dbContext.ExecuteScalar<string>("select Body from LogData where Method='SaveDataAsync' and Body like '%UserSettings%'");
        Assert.Contains("Nieuwsberichten", sent);
        Assert.DoesNotContain("\"ID\":0", sent);

        // a second layout pass while the settings load: the switches are added once
        ConsoleScreen.OnUi(() =>
        {
            var page = new UserSetupPage();
            Current.Navigation.PushAsync(page);
            ((EventHandler)typeof(Page).GetField("LayoutChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page))(page, EventArgs.Empty);
        });
        ConsoleScreen.Settle();
        Assert.Equal(5, ConsoleScreen.OnUi(() => ConsoleScreen.Find<TableSection>("tblSectionPush").Count));
        ConsoleScreen.Tap("imageBack");

        // a server error: its alert, then back
        ConsoleScreen.Click("BtnSetup");
        ConsoleScreen.OnUi(() => Settings.UserID = "B9999999");
        ConsoleScreen.Tap("imageBack");
        Assert.Equal("Unknown user 'B9999999': log in again.", LastAlert);
        ConsoleScreen.Ok();
        Assert.IsType<AboutPage>(Current);
    }
}
