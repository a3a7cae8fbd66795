/*
 * Code-behind for the app's main page. It moves between panes (loading, login, flight list,
 * training filters, flight details) by calling ShowPageContent and reads pageContent to decide
 * which pane a toggle goes to next. Before pushing AboutPage, a handler sets returningFrom, and
 * OnAppearing reads and clears it on return. That is how the page tells a first showing (building
 * templates and starting the app) apart from a logout on AboutPage or a return from SetupPage. The
 * refresh timers are stopped on logout and on filter toggles and restarted after a training race
 * starts.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.ORM;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Result;
using Syncfusion.Maui.Core;
using ValnoFen.MarkupExtention.TranslateDB;
using ZXing.Net.Maui;
using Font = Microsoft.Maui.Font;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    private readonly object _config;
    private readonly string? _iOsBuild;
    private readonly string? _androidBuild;

    /// <summary>
    /// The parts of the page that ShowPageContent shows one at a time.
    /// </summary>
    public enum PageContent
    {
        Loading,
        Login,
        MultiLogin,
        Flights,
        FilterTraining,
        FilterTrainingRace,
        TrainingFlightDetails,
        ExtraFlightDetails,
        LinksNoPassbox,
        FlightDetailsFullScreen
    }

    /// <summary>
    /// The page that was pushed from here, so OnAppearing knows what to do on return.
    /// </summary>
    public enum ReturningFromPage
    {
        None,
        AboutPage,
        SetupPage
    }

    /// <summary>
    /// Set by the AboutPage when the user logs out there.
    /// </summary>
    public static bool IsLogoutActivated { get; set; }

    // colours of the PAS boxes as the server sends them
    const string green = "#FF00FF00";
    const string orange = "#FFFFA500";
    const string red = "#FFFF0000";

    /// <summary>
    /// The pane now shown; the toggle handlers read it to pick the next pane.
    /// </summary>
    PageContent pageContent = PageContent.Loading;
    /// <summary>
    /// Set just before another page is pushed, so OnAppearing knows where the user came back from.
    /// </summary>
    ReturningFromPage returningFrom = ReturningFromPage.None;
    /// <summary>
    /// OnAppearing also runs when the user navigates back to this page, so this flag keeps template
    /// setup and app start to the first showing.
    /// </summary>
    bool isFirstTimeAppearing = true;
    int InitRetryCount;

    RestHandler restClient;
    LoadDataInput loadDataInput;
    LoadDataResult loadDataResult;

    List<Country> countries;
    ObservableCollection<Flight> flights;
    ObservableCollection<FDetail> details;
    ObservableCollection<FDetail> trainingDetails;
    ObservableCollection<Link> extraDetails;
    List<Link> links;
    ObservableCollection<SavedUser> savedUsers;
    List<Tag> tags;
    readonly List<PushMessageEvent> PushHistory = new List<PushMessageEvent>(4);

    bool flightsLoaded;
    bool isUpdatingSpeed;
    int itemIndex = -1;
    Image deleteImage;
    string userCountryName;
    bool IsPushProvider_PushRegisteredEventTriggered;
    bool IsSingleBox = true;
    bool isFramePasBoxVisible;

    IDispatcherTimer PushRegisteredTimer;
    IDispatcherTimer PasboxRefreshTimer;
    IDispatcherTimer RaceStartTimerRefreshTimer;
    bool IsPasboxRefreshTimerRunning;
    bool IsRaceStartTimerRefreshTimerRunning;

    readonly TranslateExtension translator = new TranslateExtension();

    /// <summary>
    /// Shows the PAS box part: the single-box panel or the list of boxes.
    /// </summary>
    bool framePasBoxVisible
    {
        get { return isFramePasBoxVisible; }
        set
        {
            isFramePasBoxVisible = value;
            framePasbox.IsVisible = value && IsSingleBox;
            gridPasBoxMulti.IsVisible = value && !IsSingleBox;
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // The value is copied and reset before any await, so a later appearance never acts on a
        // stale return reason.
        var returnedFrom = returningFrom;
        returningFrom = ReturningFromPage.None;
        if (isFirstTimeAppearing)
        {
            lvFlights.ItemTemplate = new DataTemplate(LoadDataTemplate);
            lvDetails.ItemTemplate = LoadDetailDataTemplate();
            lvTrainingDetails.ItemTemplate = CreateClockingItemTemplate();
            InitializeUI();
            // The flag is cleared before the await, so if the page appears again while startup is
            // still running, startup is not begun twice.
            isFirstTimeAppearing = false;
            await InitializeApplication();
        }
        else if (returnedFrom == ReturningFromPage.AboutPage && IsLogoutActivated)
        {
            IsLogoutActivated = false;
            StopPasboxRefreshTimer();
            StopRaceStartTimerRefreshTimer();
            App.appSettings.UserID = null;
            App.appSettings.IsLoginRequired = true;
            App.IsUserLoggedIn = false;
            App.SaveAllProperties(nameof(OnAppearing));
            App.logger.LogInfo("User logged out");
            ShowPageContentForLogin();
        }
        else if (returnedFrom == ReturningFromPage.SetupPage)
        {
            await InitPart2();
        }
    }

    async void OnTapGestureRecognizerImageTitleTapped(object sender, EventArgs args)
    {
        // Must be set before PushAsync, because OnAppearing reads it when the user comes back.
        returningFrom = ReturningFromPage.AboutPage;
        await Navigation.PushAsync(new AboutPage(), true);
    }

    void OnTapGestureRecognizerImageFilterTapped(object sender, EventArgs args)
    {
        StopRaceStartTimerRefreshTimer();
        if (pageContent == PageContent.Flights)
        {
            // the depots that the login stored
            lvDepots.ItemsSource = App.dbContext.Table<Depot>().ToList();
        }
        // From Flights this opens the training filter; from any other pane, including the race
        // filter, it goes back to Flights.
        ShowPageContent(pageContent == PageContent.Flights ? PageContent.FilterTraining : PageContent.Flights);
    }

    void BtnSwitchTrainingFilter_Clicked(object sender, EventArgs e)
    {
        // Switches between the two filter panes; from any other pane it opens FilterTraining.
        ShowPageContent(pageContent == PageContent.FilterTraining ? PageContent.FilterTrainingRace : PageContent.FilterTraining);
    }

    async void BtnShowTrainingResults_Clicked(object sender, EventArgs e)
    {
        // The distinct-results button passes true; any other sender passes false.
        await ProcessTrainingResults(sender == btnShowDistinct);
    }

    async void BtnStartTrainingRace_Clicked(object sender, EventArgs e)
    {
        var result = await ProcessStartTrainingRace();
        // An empty or null status means the race started, and only then is the countdown refresh
        // timer started.
        if (string.IsNullOrEmpty(result.status))
        {
            StartRaceStartTimerRefreshTimer();
        }
    }

    async void OnTapGestureRecognizerImageFlightsRefreshTapped(object sender, EventArgs args)
    {
        await LoadFlights(true);
    }

    async void LvDetails_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        if (e.DataItem is FDetail detail)
        {
            // Releases are loaded before the pane switch, so the extra-details pane opens with its
            // data.
            await LoadReleases(detail.FlightID);
            ShowPageContent(PageContent.ExtraFlightDetails);
        }
    }

    async void LvExtraDetails_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        // Links with a null or empty URL are ignored; the user setting chooses an external browser
        // or the system's preferred mode.
        if (e.DataItem is Link link && !string.IsNullOrEmpty(link.URL))
        {
            await Browser.OpenAsync(link.URL, App.appSettings.IsUsingExternalBrowser ? BrowserLaunchMode.External : BrowserLaunchMode.SystemPreferred);
        }
    }

    void BtnCloseFrame_Clicked(object sender, EventArgs e)
    {
        ShowPageContent(PageContent.Flights);
    }
}
