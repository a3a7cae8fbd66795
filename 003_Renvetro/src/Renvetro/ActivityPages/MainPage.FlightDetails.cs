/*
 * Loads flight details, training details and release links for the main page from the REST client,
 * or from DummyRestService in dummy mode, and binds them to list views. Each loader builds a
 * LoadDataInput from the app settings with a RequestedData key plus flight or depot IDs, and keeps
 * it and the response in the shared fields loadDataInput and loadDataResult. A nonzero response
 * statusCode is thrown so the catch turns it into a StatusResult whose message carries a short
 * tag. SetCommunicationBusy switches the busy indicator and info image around requests.
 */
using System.Collections.ObjectModel;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Syncfusion.Maui.ListView;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// On failure this returns statusCode 1 and a message ending in "(MP-LFD)", without logging or
    /// alerting. An empty selection still reaches the ItemsSource assignment below.
    /// </summary>
    private async Task<ProAppsCore.WPApp.Base.StatusResult> LoadFlightDetails(bool updateDetailsUI)
    {
        var result = new ProAppsCore.WPApp.Base.StatusResult();

        try
        {
            if (lvFlights.SelectedItems == null || lvFlights.SelectedItems.Count == 0)
            {
                // details may still be null before any load, hence the null-conditional clear.
                details?.Clear();
            }
            else
            {
                SetCommunicationBusy(true);
                loadDataInput = new LoadDataInput
                {
                    UserID = App.appSettings.UserID,
                    LanguageID = App.appSettings.languageID,
                    DeviceID = App.appSettings.DeviceID,
                    RequestedData = "FLDETAILS"
                };
                loadDataInput.FlightIDs = new List<int>(lvFlights.SelectedItems.Count);
                foreach (var selItem in lvFlights.SelectedItems)
                {
                    // Each selected item is read as a Flight, and only its ID is sent.
                    var flight = selItem as Renvetro.Data.Flight;
                    loadDataInput.FlightIDs.Add(flight.ID);
                }
                if (App.appSettings.IsRunningInDummyMode)
                {
                    loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
                }
                else
                {
                    loadDataResult = await restClient.LoadDataAsync(loadDataInput, true);
                }
                // Throwing here routes the service status text into the catch below.
                if (loadDataResult.statusCode != 0)
                {
                    throw new Exception(loadDataResult.status);
                }
                if (loadDataResult.Details == null)
                {
                    details = new ObservableCollection<FDetail>();
                }
                else
                {
                    // Copies IsTraining from each selected flight onto every returned detail with
                    // the same FlightID. For example, if flight 5 is training and flight 7 is not,
                    // details for 5 get true and details for 7 get false.
                    foreach (var selItem in lvFlights.SelectedItems)
                    {
                        var flight = selItem as Renvetro.Data.Flight;
                        foreach (var detail in loadDataResult.Details)
                        {
                            if (detail.FlightID == flight.ID)
                            {
                                detail.IsTraining = flight.IsTraining;
                            }
                        }

                    }
                    details = new ObservableCollection<FDetail>(loadDataResult.Details);
                }
            }
            lvDetails.ItemsSource = details;
            // Frame visibility is changed only outside the full-screen details view and when the
            // caller asks for it. A null details gives a null comparison, which is treated as
            // false.
            if (pageContent != PageContent.FlightDetailsFullScreen & updateDetailsUI)
            {
                frameDetails.IsVisible = (details?.Count > 0);
            }
        }
        catch (Exception ex)
        {
            result.statusCode = 1;
            result.status = ex.Message + "(MP-LFD)";
        }
        return result;
    }

    /// <summary>
    /// filterDistinct keeps one record per ring number; otherwise all returned details are shown.
    /// </summary>
    private async Task<ProAppsCore.WPApp.Base.StatusResult> LoadTrainingFlightDetails(bool filterDistinct)
    {
        var result = new ProAppsCore.WPApp.Base.StatusResult();

        try
        {
            SetCommunicationBusy(true);
            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "TRAINING"
            };
            loadDataInput.DepotIDs = new List<int>(lvDepots.SelectedItems.Count);
            foreach (Renvetro.ORM.Depot selItem in lvDepots.SelectedItems)
            {
                loadDataInput.DepotIDs.Add(selItem.ID);
            }
            // Date picker values start at midnight, so adding the time picker's hours and minutes
            // gives the full timestamp. For example, 14 h and 30 min gives 14:30 that day.
            loadDataInput.StartDate = this.dpStartDate.Date;
            loadDataInput.StartDate = loadDataInput.StartDate.AddHours(this.tpStartTime.Time.Hours);
            loadDataInput.StartDate = loadDataInput.StartDate.AddMinutes(this.tpStartTime.Time.Minutes);
            loadDataInput.EndDate = this.dpEndDate.Date;
            loadDataInput.EndDate = loadDataInput.EndDate.AddHours(this.tpEndTime.Time.Hours);
            loadDataInput.EndDate = loadDataInput.EndDate.AddMinutes(this.tpEndTime.Time.Minutes);

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput, true);
            }
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }

            // Wait until updatespeed task has finished
            int retryCount = 0;
            // The post-increment allows at most 20 delays of 200 ms, about 4 seconds, before
            // continuing even if the update is still running.
            while (isUpdatingSpeed && retryCount++ < 20)
            {
                await Task.Delay(200);
            }

            if (loadDataResult.Details == null)
            {
                trainingDetails = new ObservableCollection<FDetail>();
            }
            else if (filterDistinct)
            {
                // Sorting by ClockTime first makes First() pick each ring's earliest record,
                // because GroupBy keeps source order within groups. For example, ring A at 10:05
                // and 10:02 keeps the 10:02 record. The result is then ordered by Pos.
                trainingDetails = new ObservableCollection<FDetail>(
                    loadDataResult.Details.OrderBy(d => d.ClockTime)
                    .GroupBy(e => e.RingNr)
                    .Select(f => f.First())
                    .OrderBy(p => p.Pos)
                );
            }
            else
            {
                trainingDetails = new ObservableCollection<FDetail>(loadDataResult.Details);
            }
            lvTrainingDetails.ItemsSource = trainingDetails;
        }
        catch (Exception ex)
        {
            // Unlike LoadFlightDetails, this method logs the error and shows an alert itself.
            result.status = ex.Message + "(MP-LFDT)";
            result.statusCode = 1;
            trainingDetails?.Clear();
            App.logger.LogError("MP - LFDT", ex);
            await DisplayAlert(Common.Translate("Error", "Error"), result.status, Common.Translate("OK", "OK"));
        }
        // Placed after the try/catch, so the busy state is cleared on both success and failure.
        SetCommunicationBusy(false);
        return result;
    }

    /// <summary>
    /// Requests releases for a single flight and shows its links with the pack title.
    /// </summary>
    private async Task<ProAppsCore.WPApp.Base.StatusResult> LoadReleases(int flightID)
    {
        var result = new ProAppsCore.WPApp.Base.StatusResult();

        try
        {
            SetCommunicationBusy(true);
            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "RELEASES"
            };
            loadDataInput.FlightIDs = new List<int>(1);
            loadDataInput.FlightIDs.Add(flightID);

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput, true);
            }
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }

            // A missing LinkPack becomes a placeholder with a translated "NoData" title, so the
            // title label below always gets text.
            if (loadDataResult.LinkPack == null)
            {
                loadDataResult.LinkPack = new Data.LinkPack { Title = Common.Translate("NoData", "???"), Links = null };
            }

            // Null links become an empty list, so the list view gets an empty source rather than
            // null.
            if (loadDataResult.LinkPack.Links == null)
            {
                links = new List<Link>();
            }
            else
            {
                links = new List<Link>(loadDataResult.LinkPack.Links);
            }
            lvExtraDetails.ItemsSource = links;
            lbTitleExtraDetails.Text = loadDataResult.LinkPack.Title;
        }
        catch (Exception ex)
        {
            result.status = ex.Message + "(MP-LR)";
            result.statusCode = 1;
            extraDetails?.Clear();
            App.logger.LogError("MP - MP-LR", ex);
        }
        SetCommunicationBusy(false);
        return result;
    }

    /// <summary>
    /// Hide the connection image on the logo which is only used on LoginPage
    /// </summary>
    private void SetCommunicationBusy(bool setBusy)
    {
        // On pages other than Login and for non-free accounts, the info image follows the busy
        // flag on every call.
        if ((pageContent != PageContent.Login) && !App.appSettings.IsFreeAccount)
        {
            imageInfo.IsVisible = !setBusy;
        }
        // If the indicator already shows the requested state, nothing else changes.
        if (aiCommunicationBusy.IsVisible == setBusy)
        {
            return;
        }
        // Running and visibility of the indicator are set together. The info image is then toggled
        // regardless of page or account type.
        aiCommunicationBusy.IsRunning = aiCommunicationBusy.IsVisible = setBusy;
        imageInfo.IsVisible = !setBusy;
    }

    private async Task CheckLicensed()
    { 
        // Does nothing when the settings report a license; otherwise it shows the warning alert
        // and awaits each dismissal before showing it again.
        if (!App.appSettings.IsLicensed )
        {
            var doLoop = true;
            while(doLoop)
            { 
                await DisplayAlert("WARNING", "License expired. Contact your provider and restart application.", "OK");
            }
        }
    }
}
