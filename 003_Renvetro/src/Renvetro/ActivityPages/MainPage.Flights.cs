/*
 * Loads the flight list for the main page and ends the app on unsupported devices. LoadFlights
 * fetches flights from the dummy service or the REST client, depending on app settings. It waits
 * briefly for a running speed update, then swaps in a fresh collection while restoring earlier
 * selections by ID. Finally it loads flight details and shows either the list or the empty-list
 * label. Errors become a status result instead of propagating, while TerminateOnUnsupportedDevice
 * deliberately throws after alerting the user.
 */
using Renvetro.Helpers;
using Renvetro.Data;
using Renvetro.RESTService.Input;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Renvetro.RESTService.Result;
using System.Linq;
using System.Threading.Tasks;
using ProAppsCore.WPApp.Base;
using System.Timers;

namespace Renvetro.ActivityPages
{
    using System;

    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        async void TerminateOnUnsupportedDevice () {
            string message = $"Devicemodel ({DeviceInfo.Model}) with iOS version {DeviceInfo.Current.VersionString} not supported, to continue upgrade your OS version. Application will be terminated.";
            await DisplayAlert ("Info", message, "OK");
            StopPushRegisteredTimer ();
            // Because this method is async void, the exception cannot be awaited by a caller and
            // surfaces on the synchronization context once the alert is dismissed.
            throw new Exception (message);
        }


        #region other methods

        async Task<StatusResult> LoadFlights (bool updateDetailsUI = true, double secondsToDelay = 0) {
            StatusResult result = new StatusResult ();
            List<Flight> selectedFlights;
            try {
                SetCommunicationBusy(true);
                // Seconds are truncated to hundredths and converted to milliseconds, e.g. 1.5
                // gives 150 then 1500 ms, and 0.256 gives 25 then 250 ms.
                if (secondsToDelay != 0) await Task.Delay(10 * (int)(secondsToDelay * 100));
                LoadDataInput ldi = new LoadDataInput {
                    UserID = App.appSettings.UserID,
                    LanguageID = App.appSettings.languageID,
                    DeviceID = App.appSettings.DeviceID,
                    RequestedData = "FLIGHTS"
                };
                LoadDataResult ldr;
                if (App.appSettings.IsRunningInDummyMode) {
                    ldr = await Renvetro.Helpers.DummyRestService.LoadDataAsync(ldi);
                }
                else {
                    ldr = await restClient.LoadDataAsync(ldi, true); // ServiceAccess is long running, so we start a new asynchronous task
                }
                // Any nonzero status code is turned into an exception carrying the service's
                // status text, which the catch below tags and returns.
                if (ldr.statusCode != 0) {
                    throw new Exception(ldr.status);
                }

                // Wait until a running update has been processed
                int retryCount = 0;
                // Polls at most 20 times at 200 ms, about 4 seconds, then continues even if the
                // update is still running.
                while (isUpdatingSpeed && retryCount++ < 20) {
                    await Task.Delay(200);
                }
                if (lvFlights.SelectedItems == null) {
                    selectedFlights = new List<Flight>();
                }
                else {
                    // The selection is copied before ItemsSource is replaced, since the old Flight
                    // objects are matched against the new ones by ID.
                    selectedFlights = new List<Flight>(lvFlights.SelectedItems.Count);
                    foreach (Flight f in lvFlights.SelectedItems) {
                        selectedFlights.Add(f);
                    }
                }
                if (ldr.Flights == null) {
                    flights = new System.Collections.ObjectModel.ObservableCollection<Flight>();
                }
                else {
                    flights = new System.Collections.ObjectModel.ObservableCollection<Flight>(ldr.Flights);
                }
                lvFlights.ItemsSource = flights;
                flightsLoaded = true;

                // Re-select selected flights (if still available)
                if (selectedFlights != null && selectedFlights.Count > 0) {
                    foreach (var selectedFlight in selectedFlights) {
                        // New objects come from the service, so matching uses ID; each hit is
                        // assigned to SelectedItem in turn.
                        Flight f = flights.Where(f => f.ID == selectedFlight.ID).FirstOrDefault();
                        if (f != null) {
                            lvFlights.SelectedItem = f;
                        }
                    }
                }

                // The details result replaces the default result, so its status is what callers
                // see on success.
                result = await LoadFlightDetails(updateDetailsUI); // ServiceAccess is long running, so we start a new asynchronous task
                lbNoFlights.IsVisible = flights.Count == 0;
                lvFlights.IsVisible = !lbNoFlights.IsVisible;
                ldr = null;
            }
            catch (Exception e){
                // Failures are reported with status code 10 and the "(MP-LF)" suffix.
                result.status = e.Message + "(MP-LF)";
                result.statusCode = 10;
                flights?.Clear();
            }
            // Runs after both the success and the catch path, so the busy state is always cleared
            // before returning.
            SetCommunicationBusy(false);
            return result;
        }

        #endregion
    }
}
