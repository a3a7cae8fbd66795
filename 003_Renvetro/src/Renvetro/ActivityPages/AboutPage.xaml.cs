/*
 * Shows an about screen that builds an HTML table of identifiers and settings from
 * App.appSettings, puts it in a web view, sets which buttons are visible and animates the revision
 * label and logo. InitializeUI does all of this. It runs from OnAppearing on every platform except
 * Android. On Android it runs from the first LayoutChanged after each appearance instead, because
 * OnAppearing re-subscribes that handler and the handler unsubscribes itself when it fires.
 * MainPage.IsLogoutActivated is static state shared with MainPage: the constructor clears it and
 * the logout button sets it before popping.
 */
using ValnoFen.MarkupExtention.TranslateDB;
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using System.Text;
using ValnoFen.Model;
using Microsoft.Maui.ApplicationModel;

namespace Renvetro.ActivityPages;

public partial class AboutPage : ContentPage
{
    /// <summary>
    /// Cleared after the first InitializeUI, so the font caps and tap count are set only once,
    /// while the label, animations, HTML and button visibility are rebuilt on every call.
    /// </summary>
    bool isFirstTimeAppearing = true;
    TranslateExtension translator;

    public AboutPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        translator = new TranslateExtension();

        LayoutChanged += AboutPage_LayoutChanged;
        BtnHelp.Clicked += BtnHelp_Clicked;
        BtnLogging.Clicked += BtnLogging_Clicked;
        BtnLogout.Clicked += BtnLogout_Clicked;
        BtnSetup.Clicked += BtnSetup_Clicked;
        BtnPrivacyPolicy.Clicked += BtnPrivacyPolicy_Clicked;

        // Cleared on construction so that leaving this page any other way leaves the flag false;
        // only BtnLogout_Clicked sets it true.
        MainPage.IsLogoutActivated = false;
    }

    private async void BtnPrivacyPolicy_Clicked(object sender, EventArgs e)
    {
        // IsUsingExternalBrowser picks between an external browser app and the system's preferred
        // in-app browser; BtnHelp_Clicked follows the same rule for HelpContent.
        await Browser.Default.OpenAsync(App.appSettings.PrivacyContent,
            App.appSettings.IsUsingExternalBrowser ?
            BrowserLaunchMode.External :
            BrowserLaunchMode.SystemPreferred);
    }

    private async void BtnSetup_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new UserSetupPage(), true);
    }

    private void BtnLogout_Clicked(object sender, EventArgs e)
    {
        // Set before the pop starts, so the flag is already true when this page leaves the stack.
        MainPage.IsLogoutActivated = true;
        Navigation.PopAsync(true);
    }

    private void BtnLogging_Clicked(object sender, EventArgs e)
    {
        // The push isn't awaited, so Cleanup runs with the configured day count while navigation
        // is still in progress.
        Navigation.PushAsync(new ValnoFen.Logging.LogViewerPage(App.dbContext, App.appSettings.maxTitleLabelFontSize));
        App.logger.Cleanup(App.appSettings.nrDaysToKeepLogging);
    }

    private async void BtnHelp_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync(App.appSettings.HelpContent,
                 App.appSettings.IsUsingExternalBrowser ?
                 BrowserLaunchMode.External :
                 BrowserLaunchMode.SystemPreferred);
    }

    void SetWaitStatus()
    {
        loadIndicator.IsVisible = true;
    }

    void RestorePreWaitStatus()
    {
        loadIndicator.IsVisible = false;
    }

    string RenderHtml()
    {
        StringBuilder content = new StringBuilder();
        content.Append("<html><body>");

        content.Append("Coming soon.....");

        content.Append("</body></html>");

        return content.ToString();
    }

    private async Task InitializeUI(bool doRegisterCheck)
    {
        pnInfo.IsVisible = true;

        if (isFirstTimeAppearing)
        {
            // Caps the XAML-set size, for example 40 with a maximum of 32 becomes 32, while 24
            // stays 24.
            if (lbTitle.FontSize >= App.appSettings.maxTitleLabelFontSize)
            {
                
                lbTitle.FontSize = App.appSettings.maxTitleLabelFontSize;
            }

            foreach (var item in pnInfo.Children)
            {
                if (item is Button button)
                {
                    button.FontSize = App.appSettings.buttonFontSize;
                }
            }

            // Indexing [0] needs at least one recognizer on the logo, and the "as" cast gives
            // null, which is skipped, if that recognizer isn't a tap recognizer. iOS then needs
            // three taps and other platforms two.
            var gr = imgLogo.GestureRecognizers[0] as TapGestureRecognizer;
            if (gr != null)
            {
                gr.NumberOfTapsRequired = DeviceInfo.Platform == DevicePlatform.iOS ? 3 : 2;
            }
        }

        isFirstTimeAppearing = false;

        var sI = new Systems();
        string appName = sI.ApplicationName;
        string appRevision = sI.AppVersionName;
        lbRevsion.Text = appName + " Rev:" + appRevision;
        // RotateTo animates to an absolute angle, so once Rotation is 360 later appearances
        // produce no visible spin.
        await lbRevsion.RotateTo(360, 500, Easing.CubicInOut);

        // Each await runs in sequence: shrink to half in 50 ms, show, spring back in 500 ms, then
        // a second 250 ms and 500 ms pulse. About 1.8 s of animation, the rotation included, pass
        // before the HTML is built.
        await imgLogo.ScaleTo(0.5, 50,
            Easing.SpringIn);
        imgLogo.IsVisible = true;
        await imgLogo.ScaleTo(1, 500, Easing.SpringOut);

        await imgLogo.ScaleTo(0.5, 250,
            Easing.SpringIn);
        await imgLogo.ScaleTo(1, 500, Easing.SpringOut);


        StringBuilder content = new StringBuilder();
        content.Append("<html>");

        // Only iOS gets an explicit table font size: 30px on tablets and 50px otherwise.
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            content.Append("<head>");
            content.Append("<style>");
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                content.Append("table {font-size:30px;border-spacing: 10px;}");
            }
            else
            {
                content.Append("table {font-size:50px; border-spacing: 10px;}");
            }
            content.Append("</style>");
            content.Append("</head>");
        }

        content.Append("<body>");

        content.Append("<table align=\"center\" style=\"width:auto;\">");
        // The short form shows the first and last four characters, for example "0123456789AB"
        // becomes "[0123][89AB]". Substring needs an ID of at least four characters, or it throws
        // ArgumentOutOfRangeException.
        string str = App.appSettings.IsCompleteAppIDShown ?
            App.appSettings.DeviceID :
            $"[{App.appSettings.DeviceID.Substring(0, 4)}][{App.appSettings.DeviceID.Substring(App.appSettings.DeviceID.Length - 4, 4)}]";

        string sDevice = translator.GetTranslation("AppDeviceID", defaultValue: "App ID");
        if (App.appSettings.IsRunningInDummyMode)
        {
            // Appends "(D)" to the label so the table shows that dummy mode is active.
            sDevice += "(D)";
        }
        content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                sDevice, str);

        str = App.appSettings.IsCompleteAppIDShown ?
            App.appSettings.ClientID :
            $"[{App.appSettings.ClientID.Substring(0, 4)}][{App.appSettings.ClientID.Substring(App.appSettings.ClientID.Length - 4, 4)}]";

        string sClient = translator.GetTranslation("ClientID", defaultValue: "Client ID");

        content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                sClient, str);

        if (App.appSettings.IsCompleteAppIDShown)
        {
            // Fills an empty token from the push provider and writes it back into the settings, so
            // the provider is asked only while the stored value is null or empty.
            if (string.IsNullOrEmpty(App.appSettings.PushToken))
            {
                App.appSettings.PushToken = App.pushProvider.PushTokenDirect;
            }

            // The detailed view gives the web view 120 instead of 100 and the button strip 10
            // instead of 0.
            bvWebbuttons.HeightRequest = 10;
            webView.HeightRequest = 120;

            // A null or empty active URL falls back to the default, and the row is left out
            // entirely in dummy mode.
            string serviceUrl = string.IsNullOrEmpty(App.appSettings.ActiveServiceURL) ?
                App.appSettings.defaultServiceUrl :
                App.appSettings.ActiveServiceURL;

            if (!App.appSettings.IsRunningInDummyMode)
            {
                content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                "URL", serviceUrl);
            }
            

            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                "InstallationID", App.appSettings.installationID);

            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                        "PushAppCode", App.appSettings.PushAppCode);
            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                        "PushHardwareID", App.appSettings.PushHardwareID);
            
            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                        "PushToken", App.appSettings.PushToken);
            
            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                        "Language ID", App.appSettings.languageID);
            content.AppendFormat("<tr><td><b>{0}</b></td><td>{1}</td></tr>",
                        "CountryCode", App.appSettings.countryCode);
        }
        else
        {
            bvWebbuttons.HeightRequest = 0;
            webView.HeightRequest = 100;
        }

        content.Append("</body></html>");

        webView.Source = new HtmlWebViewSource()
        {
            Html = content.ToString()
        };
        // Visibility is recomputed on every initialization, so changed settings show the next time
        // the page appears.
        BtnHelp.IsVisible = !string.IsNullOrEmpty(App.appSettings.HelpContent);
        BtnLogging.IsVisible = App.appSettings.IsLogAccessEnabled;
        BtnLogout.IsVisible = App.appSettings.IsLogoutAllowed || App.appSettings.IsMultiUserMode;
        BtnSetup.IsVisible = App.IsUserLoggedIn && !App.appSettings.IsRunningInDummyMode;
        BtnPrivacyPolicy.IsVisible = true;
    }

    private async void AboutPage_LayoutChanged(object sender, EventArgs e)
    {
        // Unsubscribing first means only the first layout pass after an appearance runs
        // InitializeUI; later passes do nothing until OnAppearing subscribes the handler again.
        LayoutChanged -= AboutPage_LayoutChanged;
        if (DeviceInfo.Current.Platform == DevicePlatform.Android )
        {
            // add fallback for android in case OnAppearing doesn't work
            await InitializeUI(true);
        }
    }

    protected async override void OnAppearing()
    {
        // on android the first layout pass after appearing sets the page up once
        LayoutChanged -= AboutPage_LayoutChanged;
        // Removing before adding keeps exactly one subscription however often the page appears.
        // The handler does work only on Android.
        LayoutChanged += AboutPage_LayoutChanged;
        if (DeviceInfo.Current.Platform != DevicePlatform.Android)
        {
            await InitializeUI(true);
        }
        base.OnAppearing();
    }

    /// <summary>
    /// Returning true consumes the hardware back press, so the page is left only through the title
    /// tap or the logout button.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        // We should not go back from here
        return true;
    }

    async void OnTapGestureRecognizerImageTitleTapped(object sender, EventArgs args)
    {
        // Properties are saved before the pop, with the handler's name passed as the label.
        App.SaveAllProperties(nameof(OnTapGestureRecognizerImageTitleTapped));
        await  Navigation.PopAsync(true);
    }

    async void OnTapGestureRecognizerImageLogoTapped(object sender, EventArgs args)
    {
        // Saves the same way, then opens SetupPage on top of this page.
        App.SaveAllProperties(nameof(OnTapGestureRecognizerImageLogoTapped));
        await Navigation.PushAsync(new SetupPage(), true);
    }
}
