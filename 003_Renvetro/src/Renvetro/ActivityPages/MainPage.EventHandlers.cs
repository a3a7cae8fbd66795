/*
 * Event handlers and helpers for the main page: starting a training race, showing training
 * results, managing saved logins, processing the login button and reacting to push notifications.
 * Most UI handlers switch the visible section through ShowPageContent and track it in the shared
 * pageContent field. Network work is bracketed by SetCommunicationBusy(true/false). Requests go to
 * DummyRestService instead of the REST client when dummy mode is on. Swipe handlers record
 * itemIndex, which Delete later reads, so a swipe must end before a delete tap has any effect.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.ORM;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Objects;
using Renvetro.RESTService.Result;
using ProAppsCore.WPApp.Base;
using PushwooshSDK.DotNet.Core;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using System.Diagnostics.CodeAnalysis;
using ZXing.Net.Maui;
using static Renvetro.Data.Flight;

namespace Renvetro.ActivityPages;

       

#pragma warning disable IL2032 // Reflectie-gebruik bevestigen met System.Diagnostics.CodeAnalysis.RequiresUnreferencedCodeAttribute.
public partial class MainPage : ContentPage
{
    /// <summary>
    /// Requests training-race data for the current position and the depots selected in lvDepots,
    /// and stores the request and reply in the loadDataInput and loadDataResult fields. The
    /// returned StatusResult keeps its default status unless something fails. On failure it gets
    /// statusCode 1 and the message with an "(MP-PSTR)" suffix.
    /// </summary>
    private async Task<StatusResult> ProcessStartTrainingRace()
    {
        StatusResult result = new StatusResult();

        try
        {
            DateTime startTime = DateTime.Now;
            SetCommunicationBusy(true);
            GPS gps = new GPS(this);
            // The device position is sent with the request, so the call waits for a GPS fix before
            // anything is loaded.
            Microsoft.Maui.Devices.Sensors.Location location = await gps.GetLocationAsync();

            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "TRAININGRACE",
                StartDate = startTime,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
            };
            // The list is sized to the selection count, and each selected depot contributes its
            // ID. With no depots selected, an empty list is sent.
            loadDataInput.DepotIDs = new List<int>(lvDepots.SelectedItems.Count);
            foreach (Depot depot in lvDepots.SelectedItems)
            {
                loadDataInput.DepotIDs.Add(depot.ID);
            }

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput, true);

            }
            // A non-zero service status is turned into an exception so that the catch below
            // handles it like any other failure.
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }



        }
        catch (Exception ex)
        {
            result.status = ex.Message + "(MP-PSTR)";
            result.statusCode = 1;
            App.logger.LogError("MP - PSTR", ex, "", "ProcessStartTrainingRace");
            await this.DisplayAlert(Common.Translate("Error"), result.status, Common.Translate("OK"));
        }

        // Placed after the try/catch so the busy indicator is cleared on both the success and the
        // error path.
        SetCommunicationBusy(false);
        return result;
    }



    /// <summary>
    /// Loads the training flight details, then titles the section with the number of flights found.
    /// For example, 12 details give "Training results (12)", and a null list gives "(0)".
    /// </summary>
    private async Task ProcessTrainingResults(bool filterDistinct)
    {
        await LoadTrainingFlightDetails(filterDistinct);

        int flightCount = trainingDetails == null ? 0 : trainingDetails.Count;
        lbTitleTrainingResults.Text = $"{Common.Translate("TrainingResults", "Training results")}" + $" ({flightCount})";
        // Switches sections only when needed, so an already visible results section is not shown
        // again.
        if (pageContent != PageContent.TrainingFlightDetails)
        {
            ShowPageContent(PageContent.TrainingFlightDetails);
        }
    }


    /// <summary>
    /// Opens the info page in a browser and then saves data, unless running in dummy mode. An
    /// external browser is used if either of the two external-browser settings is set; otherwise
    /// the system-preferred browser is used.
    /// </summary>
    async void OnTapGestureRecognizerImageInfoTapped(object sender, EventArgs args)
    {
        var options = new BrowserLaunchOptions
        {
            PreferredToolbarColor = Color.FromArgb("#E4F1FF"),
            LaunchMode = (App.appSettings.IsUsingExternalBrowser || App.appSettings.IsAllaysUseExternalBrowserWhenProcessingInfo) ? BrowserLaunchMode.External : BrowserLaunchMode.SystemPreferred
        };
        // Falls back to a default address when no InfoLink is configured or its URL is empty. The
        // user ID is then appended as the "id" query parameter.
        String infoLink = App.appSettings.InfoLink == null || String.IsNullOrEmpty(App.appSettings.InfoLink.URL) ? "https://www.product-info.example" : App.appSettings.InfoLink.URL;
        infoLink = infoLink + "?id=" + App.appSettings.UserID;
        App.logger.LogInfo(infoLink);
        await Browser.OpenAsync(infoLink, options);
        if (!App.appSettings.IsRunningInDummyMode)
        {
            await RESTApi.SaveDataAsync(true);
        }

    }




    /// <summary>
    /// Checks the licence before loading details for the newly selected flight, and shows the busy
    /// indicator only around the load.
    /// </summary>
    async void LvFlights_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        await CheckLicensed();
        SetCommunicationBusy(true);
        await LoadFlightDetails(true);
        SetCommunicationBusy(false);
    }
    void LvDetails_ItemDoubleTapped(object sender, Syncfusion.Maui.ListView.ItemDoubleTappedEventArgs e)
    {
        // Showing the full-screen view also clears flightsLoaded.
        ShowPageContent(PageContent.FlightDetailsFullScreen);
        flightsLoaded = false;
    }

    private void BtnCloseFlightDetailsFullScreen_Clicked(object sender, EventArgs e)
    {
        ShowPageContent(PageContent.Flights);
    }

    /// <summary>
    /// Links use the same tap handling as the extra details list.
    /// </summary>
    private void LvLinks_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        LvExtraDetails_ItemTapped(sender, e);

    }


    private void PkCountry_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void BtnAddLogin_Clicked(object sender, EventArgs e)
    {
        ShowPageContent(PageContent.Login);
    }

    /// <summary>
    /// Records which saved-user row the swipe ended on, so the delete action knows which entry to
    /// remove.
    /// </summary>
    private void LvSavedUsers_SwipeEnded(object sender, Syncfusion.Maui.ListView.SwipeEndedEventArgs e)
    {
      
        itemIndex = e.Index;
    }

    /// <summary>
    /// A left swipe opens the row to a fixed 90-unit offset. The index is reset on every swipe
    /// start, so Delete does nothing until the swipe has ended and set a row.
    /// </summary>
    private void LvSavedUsers_SwipeStarted(object sender, Syncfusion.Maui.ListView.SwipeStartingEventArgs e)
    {
        if (e.Direction == SwipeDirection.Left)
        {
            lvSavedUsers.SwipeOffset = 90;
        }
            itemIndex = -1;
        
    }



    /// <summary>
    /// The tap recognizer is attached only once, to the parent of the first image that reaches this
    /// handler. The deleteImage field guards against adding duplicate recognizers when binding
    /// contexts change again.
    /// </summary>
    private void DeleteImageBindingContextChanged(object sender, EventArgs e)
    {
        if (deleteImage == null)
        {
            deleteImage = sender as Image;
            (deleteImage.Parent as View).GestureRecognizers.Add(
                new TapGestureRecognizer { Command = new Command(Delete) }
            );
        }
    }

    /// <summary>
    /// Removes the swiped saved user from the database table and from the list, then keeps a
    /// neighbouring row in view. Example: with 3 users, deleting index 2 leaves 2, so the index
    /// drops to 1 and that row is scrolled to. Deleting the only user gives index -1, so nothing is
    /// scrolled and the empty-list label is shown.
    /// </summary>
    private void Delete()
    {
        try
        {
            if (itemIndex != -1)
            {
                SavedUser item = savedUsers[itemIndex];
                // The user name is passed as a query parameter. Every row with that name is
                // deleted, matching the duplicate check done when saving.
                App.dbContext.Execute("delete from " + SavedUser.TableName + " where UserName=?", item.UserName);
                savedUsers.RemoveAt(itemIndex);
                if (itemIndex >= savedUsers.Count)
                {
                    itemIndex--;
                }
                if (itemIndex != -1)
                {
                    item = savedUsers[itemIndex];
                    lvSavedUsers.ScrollTo(item, ScrollToPosition.Center, true);
                }
            }
            // Toggles between the empty-list label and the list on every path, including when no
            // row was selected.
            if (savedUsers == null || savedUsers.Count == 0)
            {
                lbEmptySavedUserList.IsVisible = true;
                lvSavedUsers.IsVisible = false;
            }
            else
            {
                lbEmptySavedUserList.IsVisible = false;
                lvSavedUsers.IsVisible = true;

            }
        }
        catch (Exception ex)
        {
            App.logger.LogError("MP - Delete", ex);
            _ = DisplayAlert(Common.Translate("Error"), ex.Message, Common.Translate("OK"));
        }

        //Reset Swipeoffset
        lvSavedUsers.ResetSwipeItem(false);

    }



    private void OnImageExitLoginTapped(object sender, EventArgs args)
    {
        ShowPageContent(PageContent.MultiLogin);
    }

    /// <summary>
    /// Copies the tapped user's stored credentials and country into the login fields, then runs the
    /// normal login-button logic. userCountryName is also set so the country lookup still has a
    /// name if the picker value is empty.
    /// </summary>
    private void LvSavedUsers_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        SavedUser item = e.DataItem as SavedUser;
        enUserName.Text = item.UserName;
        enPassword.Text = item.Password;
        pkCountry.SelectedItem = item.CountryName;
        userCountryName = item.CountryName;
        e.Handled = true;
        BtnLogin_Clicked(sender, new EventArgs());



    }

    /// <summary>
    /// Handles the login button in a fixed order. In multi-user mode on the Login section it saves
    /// new credentials instead of logging in. Next, special user-name/password pairs change
    /// settings or navigate and then return. Anything else is treated as a real login, after the
    /// country has been resolved.
    /// </summary>
    private async void BtnLogin_Clicked(object sender, EventArgs e)
    {
        try
        {
            String countryCode = null;
            // Here the button adds a saved user rather than logging in. Empty fields return
            // silently, and an existing user name is rejected with an alert.
            if (App.appSettings.IsMultiUserMode && pageContent == PageContent.Login)
            {
                if (!String.IsNullOrEmpty(enUserName.Text) && !String.IsNullOrEmpty(enPassword.Text))
                {
                    int nrOfUsers = App.dbContext.ExecuteScalar<int>("select count(*) from " + SavedUser.TableName + " where UserName= ?", this.enUserName.Text);
                    if (nrOfUsers == 0)
                    {
                        countryCode = countries.Where(c => c.Name == pkCountry.SelectedItem as string).FirstOrDefault().Code;
                        SavedUser savedUser = new SavedUser
                        {
                            UserName = this.enUserName.Text,
                            Password = this.enPassword.Text,
                            FriendlyName = "...",
                            CountryCode = countryCode,
                            CountryName = pkCountry.SelectedItem as string,
                            UserID = null
                        };
                        App.dbContext.Insert(savedUser);
                        ShowPageContent(PageContent.MultiLogin);
                        return;
                    }
                    else
                    {
                        await this.DisplayAlert(Common.Translate("Error"), $"{Common.Translate("Username")} ({this.enUserName.Text}) {Common.Translate("Exists")}", Common.Translate("OK"));
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            // These shortcut user names replace both fields with fixed demo credentials and set
            // the country code directly. The country lookup below then matches by code instead of
            // name.
            if (this.enUserName.Text == "1234")
            {
                enPassword.Text = "<DEMO_PASSWORD_1>";
                enUserName.Text = "<DEMO_USER_1>";
                countryCode = "BE";
             }

            if (enUserName.Text == "5678")
            {
                enPassword.Text = "<DEMO_PASSWORD_2>";
                enUserName.Text = "<DEMO_USER_2>";
                countryCode = "NL";

            }



            // Switches the app out of dummy mode and resets the user and device IDs. It then
            // rebuilds the URL pool from the main and two alias URLs set by InfoManager, with
            // index 0 first. Settings are saved before translations are reloaded and
            // initialisation reruns, and the page is then popped.
            if (this.enUserName.Text == "unlock" && this.enPassword.Text == "<SERVICE_CODE>")
            {
                App.appSettings.IsRunningInDummyMode = false;
                App.appSettings.IsLoginRequired = true;
                App.appSettings.UserID = null;
                App.appSettings.DeviceID = "DEVICE_NOTSET";
                InfoManager.SetProAppsURLs();
                App.appSettings.URLPool = new List<String>(3);
                App.appSettings.URLPool.Add(App.appSettings.MainServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias1ServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias2ServiceUrl);
                App.appSettings.URLPoolIndex = 0;
                App.SaveAllProperties();
                App.logger.LogInfo("Login button pressed to unlock app and exit demo mode, connect ProApps API.");
                await Common.LoadTranslations(true);
                await InitPart2();
                await Navigation.PopAsync();
                return;

            }

            // Same reset as above, but with the URL set chosen by InfoManager.SetBrivimexURLs.
            // Either of two credential pairs triggers it.
            if ((this.enUserName.Text == "unlockpas" && this.enPassword.Text == "<UNLOCK_CODE>") || (this.enUserName.Text == "Brivimex1" && this.enPassword.Text == "<PARTNER_PASSWORD>"))
            {
                App.appSettings.IsRunningInDummyMode = false;
                App.appSettings.IsLoginRequired = true;
                App.appSettings.UserID = null;
                App.appSettings.DeviceID = "DEVICE_NOTSET";
                InfoManager.SetBrivimexURLs();
                App.appSettings.URLPool = new List<String>(3);
                App.appSettings.URLPool.Add(App.appSettings.MainServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias1ServiceUrl);
                App.appSettings.URLPool.Add(App.appSettings.Alias2ServiceUrl);
                App.appSettings.URLPoolIndex = 0;
                App.SaveAllProperties();
                App.logger.LogInfo("Login button pressed to unlock app, exit demo mode, connect PAS live API.");
                await Common.LoadTranslations(true);
                await InitPart2();
                await Navigation.PopAsync();
                return;

            }

            if (this.enUserName.Text == "enablelogging" && this.enPassword.Text == "<SERVICE_CODE>")
            {
                // Sets the 1024 bit in RoleLevel and leaves the other bits unchanged.
                App.appSettings.RoleLevel |= 1024;
                App.SaveAllProperties();
                App.logger.LogInfo("Log access enabled using credentials");
                return;
            }
            if (this.enUserName.Text == "enablesimul" && this.enPassword.Text == "<SERVICE_CODE>")
            {
                App.appSettings.IsSimulatingLoggingAPI = true;
                App.SaveAllProperties();
                App.logger.LogInfo("Logging API access simulated");
                return;

            }

            if (this.enUserName.Text == "disablesimul" && this.enPassword.Text == "<SERVICE_CODE>")
            {
                App.appSettings.IsSimulatingLoggingAPI = false;
                App.SaveAllProperties();
                App.logger.LogInfo("Logging API acess activated");
                return;
            }

            // returningFrom is set before the push, so the page can tell afterwards that it came
            // back from setup.
            if (this.enUserName.Text == "gotosetup" && this.enPassword.Text == "<SERVICE_CODE>")
            {
                returningFrom = ReturningFromPage.SetupPage;
                await Navigation.PushAsync(new SetupPage(), true);
                return;

            }

        
            Country country = null;
            String convertedCountryName;
            // The country name is taken from the picker first, then from the last tapped saved
            // user, and finally "?". "?" is not expected to match any loaded country, so the error
            // path below runs.
            if (!String.IsNullOrEmpty(pkCountry.SelectedItem as String))
            {
                convertedCountryName = pkCountry.SelectedItem as String;
            }
            else if (!String.IsNullOrEmpty(userCountryName))
            {
                convertedCountryName = userCountryName;
            }
            else
            {
                convertedCountryName = "?";
            }
           
            // When a demo shortcut has set countryCode, the match is on code; otherwise it is on
            // the resolved name. The first match wins.
            country = countries.Where(c => countryCode != null ? c.Code == countryCode : c.Name == convertedCountryName).FirstOrDefault();
            if (country == null)
            {
                App.logger.LogError($"Manual login for user:{this.enUserName.Text} fails. Reason : {pkCountry.SelectedItem} is not in loaded countries list");
                await this.DisplayAlert(Common.Translate("Error"), userCountryName + " : " + Common.Translate("CountryNotExits"), Common.Translate("OK"));
                SetCommunicationBusy(false);
                return;

            }
            countryCode = country.Code;
        
            // The login request uses the resolved country code, the current language and device
            // ID, and a PADevice built from App.myDevice.
            LoginInput loginInput = new LoginInput
            {
                UserID = string.Empty,
                UserName = this.enUserName.Text,
                Password = this.enPassword.Text,
                CountryCode = countryCode,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                Device = new PADevice(App.myDevice)
            };

            App.logger.LogInfo($"Manual login for user:" + loginInput.UserName);

            // The button stays disabled while the login call runs, which blocks repeated
            // submissions. The catch below re-enables it if anything throws.
            btnLogin.IsEnabled = false;
            await  this.LoginUserAsync(loginInput);
            btnLogin.IsEnabled = true;

        }
        catch (Exception ex)
        {
            SetCommunicationBusy(false);
            App.logger.LogError("",ex);
            await this.DisplayAlert("Error", ex.Message + "(MP-BTLC)", "OK");
            this.btnLogin.IsEnabled = true;
        }
    }

    /// <summary>
    /// Records the received push as an "R" event in a history capped at four entries by dropping
    /// the oldest. It then shows the message and reloads flights. The reload is forced only while
    /// the flights list or full-screen details are visible.
    /// </summary>
    private async void PushProvider_PushReceived(object sender, PushNotificationEventArgs e)
    {
        if (PushHistory.Count >= 4)
        {
         PushHistory.RemoveAt(0);
        }
        PushHistory.Add(new PushMessageEvent(App.pushProvider.ExtractMessageID(e.Notification.Payload), "R"));
        // Clears the provider's stored notification arguments after this handler takes over the
        // notification.
        App.pushProvider.pushNotificationEventArgs = null;
        await  this.ShowPushNotification(e);
        bool forceReload = pageContent == PageContent.FlightDetailsFullScreen || pageContent == PageContent.Flights;
        await LoadFlights(forceReload, 0.0);

    }

    /// <summary>
    /// Records an accepted push as an "A" event. If the previous history entry is a received event
    /// with the same message ID, the received handler has already shown it and reloaded, so this
    /// handler stops there.
    /// </summary>
    private async void PushProvider_PushAccepted(object sender, PushNotificationEventArgs e)
    {
        if (PushHistory.Count >= 4)
        {
            PushHistory.RemoveAt(0);
        }
        // The last entry is read after the trim but before the add, so it is the previous event
        // even when the history was full.
        PushMessageEvent lastMessage = PushHistory.LastOrDefault();
        PushMessageEvent newMessage = new PushMessageEvent(App.pushProvider.ExtractMessageID(e.Notification.Payload), "A");
        PushHistory.Add(newMessage);
        if (lastMessage != null && lastMessage.IsReceivedType && lastMessage.UID == newMessage.UID)
        {
            return;
        }
        await this.ShowPushNotification(e);
        bool forceReload = pageContent == PageContent.FlightDetailsFullScreen || pageContent == PageContent.Flights;
        await LoadFlights(forceReload, 0.0);
        
    }

    /// <summary>
    /// Shows a push notification as an alert only when push alerts are enabled. Null arguments and
    /// notifications with an empty message are only logged.
    /// </summary>
    private async Task ShowPushNotification(PushNotificationEventArgs notificationArgs)
    {

        if (App.appSettings.IsShowingPushAlerts)
        {
            if (notificationArgs == null)
            {
                App.logger.LogInfo("Null notificationArgs");
                return;
            }
            else
            {
                App.logger.LogInfo(
                  $"Notification received - Title:{notificationArgs.Notification.Title}, Message:{notificationArgs.Notification.Message}, " +
                 $"FromBackGround:{notificationArgs.FromBackground}");
            }
            if (String.IsNullOrEmpty(notificationArgs.Notification.Message))
            {
                App.logger.LogInfo(
                $"Empty notification received - Title:{notificationArgs.Notification.Title}, Message:{notificationArgs.Notification.Message}, " +
               $"FromBackGround:{notificationArgs.FromBackground}");
                return;
            }
            await this.DisplayAlert(notificationArgs.Notification.Title, notificationArgs.Notification.Message, "OK");

        }
    }

    /// <summary>
    /// Multi-user mode opens the saved-user list; otherwise the single login form is shown.
    /// </summary>
    private void ShowPageContentForLogin()
    {
        if (App.appSettings.IsMultiUserMode)
        {
            ShowPageContent(PageContent.MultiLogin);
        }
        else
        {
            ShowPageContent(PageContent.Login);
        }
    }
    }
