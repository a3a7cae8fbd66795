using Microsoft.Maui.Hosting;
using PushwooshSDK.DotNet.Core;
using Renvetro.ORM;
using Syncfusion.Maui.ListView;
using ValnoFen.MarkupExtention.TranslateDB;
using Xunit;

namespace Renvetro.Tests.App;

/// <summary>
/// Boot, main-page init and login.
/// </summary>
public class BootLoginTests : AppTest
{
    public BootLoginTests(BackendFixture backend) : base(backend)
    {
    }

    [Fact]
    public void BootLoadsLabelsWarnsOnFirstBootAndOpensMainPage()
    {
        StartApp(s => s.IsFirstBoot = true, waitForMainPage: false);

        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));
        Assert.Equal("....Booting....", Text("lbInitialLoading"));
        Assert.StartsWith("Lees zeker het privacybeleid", ConsoleScreen.Alerts[0].Message);
        Assert.True(ConsoleScreen.OnUi(() => Renvetro.App.dbContext.Table<TextLabel>().Count()) > 10);

        ConsoleScreen.Ok();
        Assert.True(ConsoleScreen.WaitUntil(() => Visible("frameLogin")));
        Assert.False(ConsoleScreen.OnUi(() => Renvetro.App.appSettings.IsFirstBoot));
    }

    [Fact]
    public void BootWithoutNetworkAlertsAndRetries()
    {
        StartApp(s => ConsoleScreen.NetworkAvailable = false, waitForMainPage: false);

        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));
        Assert.Contains("Check network(SP-OP)", ConsoleScreen.Alerts[0].Message);
        ConsoleScreen.Ok();
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));

        ConsoleScreen.NetworkAvailable = true;
        ConsoleScreen.Ok();
        Assert.True(ConsoleScreen.WaitUntil(() => Visible("frameLogin")));
    }

    [Fact]
    public void MainPageRegistersPushChecksVersionAndShowsCountries()
    {
        StartApp();

        var settings = Renvetro.App.appSettings;
        Assert.Equal(PushManager.Instance.PushToken, settings.PushToken);
        Assert.Equal(PushManager.Instance.HardwareId, Renvetro.App.myDevice.PushHardwareID);
        Assert.Equal("Android", Renvetro.App.myDevice.Platform);
        Assert.Contains(Server.Requests, r => r.Path.EndsWith("IsClientVersionCompliant") && r.StatusCode == 0);
        Assert.Equal(new[] { "Belgie", "Nederland" }, ConsoleScreen.OnUi(() => ConsoleScreen.Find<Picker>("pkCountry").ItemsSource.Cast<string>().ToArray()));
        Assert.Equal("Aanmelden", ConsoleScreen.OnUi(() => ConsoleScreen.Find<Button>("btnLogin").Text));
    }

    [Fact]
    public void StoredUserLogsInAutomatically()
    {
        StartApp(s => { s.UserID = "B1000001"; s.IsLoginRequired = false; s.countryCode = "BE"; }, waitForMainPage: false);

        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Any(a => a.Title == "Fatal exception")));
        Assert.Contains(Server.Logins, l => l.UserID == "B1000001" && l.IsAutoLogin);
    }

    [Fact]
    public void LoginLoadsSettingsTagsDepotsBoxesAndFlightsThenCheckIsExpired()
    {
        StartApp();
        Login("jan.peeters", "Duif2024", "Belgie");

        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Any(a => a.Title == "Fatal exception")));
        Assert.Equal("Exception 0x301215096140", ConsoleScreen.Alerts[0].Message);
        ConsoleScreen.OnUi(() =>
        {
            Assert.Equal("B1000001", Renvetro.App.appSettings.UserID);
            Assert.True(Renvetro.App.IsUserLoggedIn);
            Assert.False(Renvetro.App.appSettings.IsLicensed);
            Assert.Equal(3, ConsoleScreen.Find<SfListView>("lvFlights").ItemsSource.Cast<object>().Count());
            Assert.True(ConsoleScreen.Find<Frame>("frameFlights").IsVisible);
            Assert.True(ConsoleScreen.Find<Frame>("framePasbox").IsVisible);
            Assert.NotEmpty(Renvetro.App.dbContext.Table<Depot>().ToList());
        });
        Assert.NotEmpty(PushwooshCloud.TagsOf());
    }

    [Fact]
    public void LoginErrorsAreShown()
    {
        StartApp();

        Login("jan.peeters", "wrong", "Belgie");
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));
        Assert.Equal("Error", ConsoleScreen.Alerts[0].Title);
        Assert.Equal("Wrong password for user 'jan.peeters'.(MP-BTLC)", ConsoleScreen.Alerts[0].Message);
        ConsoleScreen.Ok();

        ConsoleScreen.OnUi(() => ConsoleScreen.Find<Picker>("pkCountry").SelectedIndex = -1);
        ConsoleScreen.Click("btnLogin");
        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Count == 1));
        Assert.Equal(" : dit land bestaat niet", ConsoleScreen.Alerts[0].Message);
    }

    [Fact]
    public void FreeAccountShowsLinksInsteadOfFlights()
    {
        StartApp();
        Login("els.gratis", "Gratis1", "Belgie");

        Assert.True(ConsoleScreen.WaitUntil(() => ConsoleScreen.Alerts.Any(a => a.Title == "Fatal exception")));
        ConsoleScreen.OnUi(() =>
        {
            Assert.True(ConsoleScreen.Find<Frame>("frameLinks").IsVisible);
            Assert.False(ConsoleScreen.Find<Frame>("frameFlights").IsVisible);
            Assert.Equal(2, ConsoleScreen.Find<SfListView>("lvLinks").ItemsSource.Cast<object>().Count());
        });
    }
}
