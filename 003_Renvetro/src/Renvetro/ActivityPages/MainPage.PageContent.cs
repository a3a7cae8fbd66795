/*
 * Switches the main page between its screens by setting frame visibility from a PageContent value,
 * and starts push-notification setup. ShowPageContent stores the requested state in the
 * pageContent field, hides the frames that don't belong to it and adjusts the header icons. The
 * MultiLogin state also loads saved users from the local database into a collection bound to the
 * list view. InitializeApplication attaches the push provider's event handlers, awaits its
 * initialization and, on physical iOS devices, starts a timer. PushProvider_PushRegistered sets a
 * flag, stops that timer on the same platform and continues startup through InitPart2.
 */
using Microsoft.Maui.Graphics.Text;
using Renvetro.Helpers;
using Renvetro.ORM;
using ProAppsCore.WPApp.Base;
using PushwooshSDK.DotNet.Core;
using Syncfusion.Maui.ListView;
using System.Collections.ObjectModel;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Every case sets all nine frames explicitly, so a frame added to the layout must be handled
    /// in each case. imgFlightsRefresh, pnTraining and pnFlightDetailsExpanded are set only in some
    /// cases; elsewhere they keep the value the previous state left.
    /// </summary>
    private void ShowPageContent(PageContent pageContent)
    {
        // The requested state is stored before any controls change.
        this.pageContent = pageContent;

        switch (pageContent)
        {

            case PageContent.Loading:

                frameLinks.IsVisible = false;
                frameFilterFlights.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = false;
                // frameLinks was set false just above, so framePasBoxVisible always ends false
                // here.
                framePasBoxVisible = frameLinks.IsVisible;

                frameInitialLoading.IsVisible = true;
                imageFilter.IsVisible = false;

                break;

            case PageContent.Login:

                frameLinks.IsVisible = frameFilterFlights.IsVisible = frameMultiLogin.IsVisible = frameInitialLoading.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = false;
                framePasBoxVisible = false;

                frameLogin.IsVisible = true;
                imageFilter.IsVisible = false;
                // Both entries are cleared each time the login screen appears, so earlier input is
                // not kept.
                enPassword.Text = enUserName.Text = string.Empty;

                // In multi-user mode this screen adds another login: it shows the exit icon and
                // the add-login title, hides the normal title and labels the button Confirm.
                imageExitLogin.IsVisible = App.appSettings.IsMultiUserMode;
                lbAddLoginTitle.IsVisible = App.appSettings.IsMultiUserMode;
                lbLoginTitle.IsVisible = !lbAddLoginTitle.IsVisible;
                btnLogin.Text = App.appSettings.IsMultiUserMode ? Common.Translate("Confirm") : Common.Translate("LoginBtn");

                break;

            case PageContent.MultiLogin:

                frameLinks.IsVisible = frameFilterFlights.IsVisible = frameLogin.IsVisible = frameInitialLoading.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = false;
                framePasBoxVisible = false;

                frameMultiLogin.IsVisible = true;
                imageFilter.IsVisible = false;

                // All saved-user rows are read on every visit. A null or empty result shows the
                // empty-list label instead of the list and its title.
                List<SavedUser> tempSavedUsers = App.dbContext.Query<ORM.SavedUser>($"select * from {ORM.SavedUser.TableName}");
                if (tempSavedUsers == null || tempSavedUsers.Count == 0 )
                {
                    lbEmptySavedUserList.IsVisible = true;
                    lbSavedUserListTitle.IsVisible = lvSavedUsers.IsVisible = false;
                }
                else
                {
                    lbEmptySavedUserList.IsVisible = false;
                    lbSavedUserListTitle.IsVisible = lvSavedUsers.IsVisible = true;
                    // The collection is created on first use and later cleared and refilled, so
                    // the same instance stays bound to lvSavedUsers.
                    if (savedUsers == null)
                        savedUsers = new ObservableCollection<ORM.SavedUser>();
                    else
                        savedUsers.Clear();
                    foreach (ORM.SavedUser savedUser in tempSavedUsers)
                        savedUsers.Add(savedUser);
                    lvSavedUsers.ItemsSource = savedUsers;
                }

                break;



            case PageContent.Flights:

                frameFilterFlights.IsVisible = frameInitialLoading.IsVisible = frameMultiLogin.IsVisible =
                frameLogin.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = frameLinks.IsVisible = false;
                framePasBoxVisible = frameFlights.IsVisible = true;

                // When details is null the comparison is false, so the details frame shows only
                // when there is at least one entry.
                frameDetails.IsVisible = (details?.Count > 0);
                imageFilter.IsVisible = imgFlightsRefresh.IsVisible = true;

                // This undoes the FlightDetailsFullScreen layout. frameDetails goes back to row 3
                // with a row span of 1 and a -10 top margin, and the expanded panel is hidden.
                if (pnFlightDetailsExpanded.IsVisible)
                {
                    Grid.SetRow(frameDetails, 3);
                    Grid.SetRowSpan(frameDetails, 1);
                    frameDetails.Margin = new Microsoft.Maui.Thickness(0, -10, 0, 0);
                    pnFlightDetailsExpanded.IsVisible = false;

                    frameFlights.IsVisible = framePasBoxVisible = true;
                    imageFilter.IsVisible = true;
                }
                
                
                break;


            // Both filter states show the same filter frame and switch between the training and
            // training-race panels inside it. The title comes from translator.
            case PageContent.FilterTraining:

                frameInitialLoading.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameExtraDetails.IsVisible = 
                frameTrainingDetails.IsVisible = frameLinks.IsVisible = false;
                framePasBoxVisible = false;

                frameFilterFlights.IsVisible = imageFilter.IsVisible = pnTraining.IsVisible = true;
                pnTrainingRace.IsVisible = false;

                lbTrainingTitle.Text = translator.GetTranslation("Training");


                break;

            case PageContent.FilterTrainingRace:

                // The start time is reset to a placeholder each time this state is entered.
                lbTrainingRaceStartTime.Text = "--:--:--";

                frameInitialLoading.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible = 
                frameFlights.IsVisible = frameDetails.IsVisible = frameExtraDetails.IsVisible = 
                frameTrainingDetails.IsVisible = frameLinks.IsVisible = false;
                framePasBoxVisible = false;

                frameFilterFlights.IsVisible = imageFilter.IsVisible = true;
                pnTraining.IsVisible = false;
                pnTrainingRace.IsVisible = true;

                lbTrainingTitle.Text = translator.GetTranslation("TrainingRace");


                break;


            case PageContent.TrainingFlightDetails:

                frameInitialLoading.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameFilterFlights.IsVisible = frameExtraDetails.IsVisible = frameLinks.IsVisible = false;

                // Both detail states below show the passbox but hide the filter and refresh icons.
                frameTrainingDetails.IsVisible = framePasBoxVisible = true;
                imageFilter.IsVisible = imgFlightsRefresh.IsVisible = false;


                break;

            case PageContent.ExtraFlightDetails:

                frameInitialLoading.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameFilterFlights.IsVisible = frameTrainingDetails.IsVisible = frameLinks.IsVisible = false;

                frameExtraDetails.IsVisible = framePasBoxVisible = true;
                imageFilter.IsVisible = imgFlightsRefresh.IsVisible = false;

                break;


            case PageContent.LinksNoPassbox:

                frameInitialLoading.IsVisible = frameLogin.IsVisible = frameMultiLogin.IsVisible =
                frameFlights.IsVisible = frameDetails.IsVisible = frameFilterFlights.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = false;
                framePasBoxVisible = false;
                frameLinks.IsVisible = true;
                imageFilter.IsVisible = false;


                break;


            // Full-screen details stretch frameDetails over rows 1 to 3 and hide the flights
            // frame. The Flights case reverses this when pnFlightDetailsExpanded is visible.
            case PageContent.FlightDetailsFullScreen:

                frameFilterFlights.IsVisible = frameInitialLoading.IsVisible = frameMultiLogin.IsVisible =
                frameLogin.IsVisible = frameExtraDetails.IsVisible = frameTrainingDetails.IsVisible = frameLinks.IsVisible = false;

                // The layout changes below apply even when there are no details and the frame
                // stays hidden.
                frameDetails.IsVisible = (details?.Count > 0);
                Grid.SetRow(frameDetails, 1);
                Grid.SetRowSpan(frameDetails, 3);
                frameDetails.Margin = new Microsoft.Maui.Thickness(0, -5, 0, 0);
                pnFlightDetailsExpanded.IsVisible = true;

                framePasBoxVisible = frameFlights.IsVisible = false;

                imageFilter.IsVisible = imgFlightsRefresh.IsVisible = false;

                break;

        }

        // The dummy-mode label is refreshed after every state change, whichever case ran.
        lbRunningMode.IsVisible = App.appSettings.IsRunningInDummyMode;


    }


    /// <summary>
    /// Returns a default StatusResult on success. Any exception becomes status code 1000 with the
    /// exception message instead of being thrown to the caller.
    /// </summary>
    private async Task<StatusResult> InitializeApplication()
    {

        StatusResult result = new StatusResult();

        try
        {
            App.logger.LogInfo("Start PushProvider initialise");

            // The flag is cleared before subscribing, so a registration seen later belongs to this
            // initialization.
            IsPushProvider_PushRegisteredEventTriggered = false;
            // Handlers are attached before Initialize is awaited, so events raised during
            // initialization are not missed.
            App.pushProvider.PushAccepted += PushProvider_PushAccepted;
            App.pushProvider.PushReceived += PushProvider_PushReceived;
            App.pushProvider.PushRegistered += PushProvider_PushRegistered;
            await App.pushProvider.Initialize();

            // Workaround because it seems OnPushRegistered is not firing when Application is running at first run.
            App.logger.LogInfo("End PushProvider initialise");
            // The timer runs only on physical iOS devices. PushProvider_PushRegistered stops it
            // under the same condition.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Current.DeviceType == DeviceType.Physical)
            {
                StartPushRegisteredTimer();
            }

           
        }

        catch (Exception ex)

        {
            // The exception is logged with an empty message. The result carries the failure back
            // to the caller.
            App.logger.LogError("", ex);
            result.statusCode = 1000;
            result.status = ex.Message;
        }

        return result;

    }

    /// <summary>
    /// This is an async void event handler, so nothing awaits it and the raiser does not see what
    /// InitPart2 does.
    /// </summary>
    private async void PushProvider_PushRegistered(object sender, EventArgs e)
    {

        // Records that registration arrived; InitializeApplication cleared this flag before
        // subscribing.
        IsPushProvider_PushRegisteredEventTriggered = true;

        if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Current.DeviceType == DeviceType.Physical)
        {
            // The event has arrived, so the timer started in InitializeApplication is no longer
            // needed.
            StopPushRegisteredTimer();
        }

        App.logger.LogInfo("PushProvider_PushRegistered event is start processing");
        await InitPart2(); // All modes
    }
}
