/*
 * Loads the user's server-side push settings into switch cells once, shows them next to two
 * locally stored switches, and sends them back to the REST service when the back image is tapped.
 * Initialization runs from OnAppearing on non-Android platforms and from LayoutChanged on Android,
 * and the isFirstTimeAppearing flag keeps it to a single run. InitializeUI creates restClient, and
 * the save handler reuses that same client. SetCommunicationBusy shows the spinner and hides the
 * back image while a request is running.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Result;
using ProAppsCore.WPApp.Base;
using PushwooshSDK;

namespace Renvetro.ActivityPages;

public partial class UserSetupPage : ContentPage
{
    /// <summary>
    /// Built in InitializeUI from the active service URL, or the default URL when that is null, and
    /// reused by the save handler.
    /// </summary>
    RestHandler restClient;

    public UserSetupPage()
    {
        InitializeComponent();

        // Hide the navigation bar
        NavigationPage.SetHasNavigationBar(this, false);
        this.LayoutChanged += Page_LayoutChanged;
    }



    /// <summary>
    /// Lets InitializeUI do its work only once, because LayoutChanged can fire many times on
    /// Android.
    /// </summary>
    bool isFirstTimeAppearing = true;
    protected override async void OnAppearing()
    {
        // If it's not android We do everything in Page_LayoutChanged because the Appearing of HTTPClient call is not awaited on iPhone
        if(DeviceInfo.Platform != DevicePlatform.Android)
        {
            await InitializeUI();
        }
        base.OnAppearing();        
    }


    private async void Page_LayoutChanged(object sender, EventArgs e)
    {
        if(DeviceInfo.Platform == DevicePlatform.Android)        { await InitializeUI();        }
    }

    
    protected override bool OnBackButtonPressed()
    {
        // Disables hardware back button Android functionality 
        return true;   
    }


    /// <summary>
    /// The two local switches are saved before the server call, so they persist even if that call
    /// fails. The page pops after either success or an error alert.
    /// </summary>
    private async void OnTapGestureRecognizerImageBackTapped(object sender, EventArgs args)
    {
        App.appSettings.IsMultiUserMode = swIsMultiUserMode.On;
        App.appSettings.IsShowingPushAlerts = swIsShowingPushAlerts.On;
        App.SaveAllProperties();

        try
        {
            SetCommunicationBusy(true);

            App.logger.LogInfo("Start save usersettings.");

            SaveDataInput saveDataInput = new()
            {
                LanguageID = App.appSettings.languageID,
                UserID = App.appSettings.UserID,
                DeviceID = App.myDevice.ID,
                InstallationID = App.appSettings.installationID,
                ClientID = App.appSettings.ClientID,
            };
            // Capacity is the section's cell count. The push-alerts cell is skipped below, so the
            // list holds at most Count minus one items.
            saveDataInput.UserSettings = new(tblSectionPush.Count); // sturen we maximaal hoeveel we ook hebben!
            foreach (Cell item in tblSectionPush)
            {
                // The section mixes the local push-alerts switch with server-created cells. Only
                // server cells, whose AutomationId is the numeric setting ID, are sent. For
                // example, a cell with AutomationId "12" that is switched on becomes ID 12 with
                // Value "1".
                if (item.AutomationId != swIsShowingPushAlerts.AutomationId)
                {
                    UserSetting _newItem = new()
                    {
                        ID = Convert.ToInt32(item.AutomationId),
                        Name = (item as SwitchCell).Text,
                        Value = (item as SwitchCell).On ? "1" : "0",
                    };
                    saveDataInput.UserSettings.Add(_newItem);
                }
            }

            SaveDataResult result = await restClient.SaveDataAsync(saveDataInput, false, true);
            // A non-zero statusCode becomes an exception, and its status text is shown in the
            // alert below.
            if(result.statusCode != 0) { throw new Exception(result.status); }

            if(result.Tags != null)
            {
                App.logger.LogInfo($"Tags loaded : {result.Tags.Count}");
                // Tags returned by the save are passed to the push provider.
                await App.pushProvider.ProcessTagsAsync(result.Tags);
            }
            else
            {
                App.logger.LogInfo($"Tags loaded : 0");
            }

        }
        catch (Exception ex)
        {
            App.logger.LogError("", ex);
            await DisplayAlert(Common.Translate("Error", "Error"), ex.Message, Common.Translate("OK", "OK"));
        }
        // Runs after both success and a caught error, so the spinner is cleared before navigating
        // back.
        SetCommunicationBusy(false);
        await Navigation.PopAsync();
    }
           

    async Task InitializeUI()
    {
        if (isFirstTimeAppearing)
        {
            // Cleared before the first await, so any call arriving while the load is still running
            // skips the whole block.
            isFirstTimeAppearing = false;
            if (lbTitle.FontSize >= App.appSettings.maxTitleLabelFontSize) { lbTitle.FontSize = App.appSettings.maxTitleLabelFontSize; }
            // Hidden during loading so the table never shows a partly filled section.
            tblView.IsVisible = false;
            try
            {
                SetCommunicationBusy(true);

                // create the restservice
                App.logger.LogInfo("Get URL.");
                string serviceURL = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
                restClient = new(serviceURL);

                App.logger.LogInfo("Start Load usersettings.");

                LoadDataInput loadDataInput = new()
                {
                    LanguageID = App.appSettings.languageID,
                    UserID = App.appSettings.UserID,
                    DeviceID = App.myDevice.ID,
                    RequestedData = "USERSETTINGS",
                };

                LoadDataResult result = await restClient.LoadDataAsync(loadDataInput,true);
                // A non-zero status aborts loading, and the page then shows only the local
                // switches.
                if(result.statusCode != 0) { throw new Exception(result.status); }

                if(result.UserSettings != null)
                {
                    App.logger.LogInfo($"Usersettings loaded : {result.UserSettings.Count}");
                    foreach (var item in result.UserSettings)
                    {
                        // Each setting's ID becomes the cell's AutomationId, which the save
                        // handler converts back with Convert.ToInt32.
                        SwitchCell _switchCell = new()
                        {
                            AutomationId = item.ID.ToString(),
                            IsEnabled = true,
                            On = item.Value == "1",
                            Text = item.Name,
                        };
                        tblSectionPush.Add(_switchCell);
                    }
                }
                else
                {
                    App.logger.LogInfo("Usersettings loaded : 0");
                }
            }
            catch (Exception ex)
            {
                App.logger.LogError("", ex);
                await DisplayAlert(Common.Translate("Error", "Error"), ex.Message, Common.Translate("OK", "OK"));
            }

            // Set after the try so the local switches show the stored settings even when loading
            // failed.
            swIsShowingPushAlerts.On = App.appSettings.IsShowingPushAlerts;
            swIsMultiUserMode.On = App.appSettings.IsMultiUserMode;
            tblView.IsVisible = true;

            SetCommunicationBusy(false);
        }

    }

    void SetCommunicationBusy(bool setBusy)
    {
        // Returns early when the requested state is already shown. While busy, the back image is
        // hidden so the user can't leave in the middle of a request.
        if (aiCommunicationBusy.IsVisible == setBusy) { return; }
        aiCommunicationBusy.IsRunning = aiCommunicationBusy.IsVisible = setBusy;
        imageBack.IsVisible = !setBusy;
    }
}
