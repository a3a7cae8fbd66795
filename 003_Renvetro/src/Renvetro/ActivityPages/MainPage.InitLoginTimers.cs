/*
 * Runs the main page's start-up and login sequence and drives its refresh timers. InitPart2
 * retries up to three times: it resolves the service URL, fills the shared App.myDevice and
 * settings objects, checks the client version, loads countries, and then shows the login form or
 * calls LoginUserAsync. Login stores the server's answer in App.appSettings and rebuilds
 * restClient. It then loads depots, boxes and flights and starts the box refresh timer for paid
 * accounts, or loads link lists for free accounts. Each server call goes to DummyRestService
 * instead of the REST client when the app runs in dummy mode.
 */
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Renvetro.Data;
using Renvetro.Helpers;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Result;
using ProAppsCore.WPApp.Base;
using Syncfusion.Maui.ListView;
using System.Runtime.CompilerServices;
using static System.Net.Mime.MediaTypeNames;
using Renvetro.ORM;
using System.Globalization;
using Renvetro.RESTService.Objects;

namespace Renvetro.ActivityPages;

public partial class MainPage : ContentPage
{
    //*********************************************************
    // Init
    //*********************************************************
    #region Init


    private async Task InitPart2()
    {
        // Three attempts in total: success sets the counter to 0 and each caught failure takes one
        // off, so the loop ends after a success or after the third failure.
        InitRetryCount = 3;

        do
        {
            string strRetroApiURL2;
            try
            {
                // Marked busy at the start of each attempt; both the success path and the catch
                // clear it again.
                SetCommunicationBusy(true);

                App.logger.LogInfo("Get URL.");
                // A null ActiveServiceURL falls back to the default URL, so a fresh install still
                // gets a usable client.
                strRetroApiURL2 = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
                restClient = new RestHandler(strRetroApiURL2);

                App.logger.LogInfo($"URL for REST API : {strRetroApiURL2}");
                App.logger.LogInfo("Build startscreen");
                var trans = Common.Translate("StartupTitle");
                // A translation starting with "?" is not used, so the label keeps its existing
                // text.
                if (!trans.StartsWith("?"))
                {
                    lbInitialLoading.Text = trans;
                }
                ShowPageContent(PageContent.Loading);


                //*********************************************************
                #region Set Device Object
                App.logger.LogInfo("Set Device input");
                // Fills the shared device object that the auto-login below copies into its
                // PADevice, so these fields must be set before LoginUserAsync runs.
                App.myDevice.ID = App.appSettings.DeviceID;
                App.myDevice.PushAppCode = App.pushProvider.PushAppCode;
                App.myDevice.PushToken = App.pushProvider.PushToken;
                App.myDevice.PushHardwareID = App.pushProvider.PushHardwareID;
                App.myDevice.AppBuildNumber = AppInfo.BuildString;
                App.myDevice.AppVersion = AppInfo.VersionString;
                App.myDevice.Model = DeviceInfo.Model;
                App.myDevice.Name = DeviceInfo.Name;
                App.myDevice.Platform = DeviceInfo.Platform.ToString();
                App.myDevice.Version = DeviceInfo.Version.ToString();
                App.myDevice.Idiom = DeviceInfo.Idiom.ToString();
                #endregion
                //*********************************************************

                //*********************************************************
                #region Set proper values of settings object
                //Store the push codes/ids in the settings
                App.logger.LogInfo("Set Settings input");
                App.appSettings.PushAppCode = App.pushProvider.PushAppCode;
                App.appSettings.PushHardwareID = App.pushProvider.PushHardwareID;
                App.appSettings.PushToken = App.pushProvider.PushToken;
                // Persists the push identifiers straight away, before any server call that might
                // throw.
                App.SaveAllProperties();
                App.logger.LogInfo("PushAppCode:" + App.myDevice.PushAppCode);
                App.logger.LogInfo("PushToken:" + App.myDevice.PushToken);
                App.logger.LogInfo("PushHardwareID:" + App.myDevice.PushHardwareID);
                App.logger.LogInfo("End set Settings and logging Push parameters");


                #region Try Get Culture info
                try
                {
                    App.logger.LogInfo("Start Get CountryCode from device");
                    var regioninfo = RegionInfo.CurrentRegion;
                    if (regioninfo != null)
                    {
                        // The stored country is overwritten from the device region only while it
                        // still holds the "none" value, so a country picked earlier or returned by
                        // login is kept.
                        if (App.appSettings.countryCode == "none")
                        {
                            App.appSettings.country = regioninfo.NativeName;
                            App.appSettings.countryCode = regioninfo.TwoLetterISORegionName;
                        }
                    }
                    App.SaveAllProperties();
                    App.logger.LogInfo("End Get CountryCode from device");
                }
                catch (Exception exp)
                {
                    // If reading the region throws, a fixed Belgian country and code are stored so
                    // that later steps always have a country code.
                    App.logger.LogError($"Get CountryCode from device failed", exp);
                    App.appSettings.country = "Belgie";
                    App.appSettings.countryCode = "BE";
                    App.SaveAllProperties();
                }

                #endregion
                //*********************************************************
                #endregion

                //*********************************************************
                #region Validate app version on server
                App.logger.LogInfo("Validate app version on server");
                var clientVersionInput = new ClientVersionInput
                {
                    AppVersion = AppInfo.VersionString,
                    DeviceID = App.appSettings.DeviceID,
                    LanguageID = App.appSettings.languageID,
                    InstallationID = App.appSettings.installationID,
                    ConnectionName = App.appSettings.ConnectionName
                };

                StatusResult result;
                if (App.appSettings.IsRunningInDummyMode)
                {
                    result = await DummyRestService.IsClientVersionCompliantAsync(clientVersionInput);
                }
                else
                {
                    result = await restClient.IsClientVersionCompliantAsync(clientVersionInput, false);
                }
                // Any non-zero status counts as a failed attempt: the exception goes to the catch
                // below, which alerts and then retries.
                if (result.statusCode != 0)
                {
                    App.logger.LogError(result.status);
                    throw new Exception(result.status);
                }
                App.logger.LogInfo("Validate app version on server done");
                #endregion
                //*********************************************************

                //*********************************************************
                #region Load Countries
                App.logger.LogInfo("Start Load countries.");
                // Stored in the page field loadDataInput, which LoginUserAsync later overwrites
                // with its own requests.
                loadDataInput = new LoadDataInput
                {
                    LanguageID = App.appSettings.languageID,
                    RequestedData = "COUNTRIES"
                };

                countries = new List<Country>(100);
                if (App.appSettings.IsRunningInDummyMode)
                {
                    loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
                }
                else
                {
                    loadDataResult = await restClient.LoadDataAsync(loadDataInput);
                }

                if (loadDataResult.statusCode != 0)
                {
                    throw new Exception(loadDataResult.status);
                }
                // A null country list leaves countries empty rather than null, so the lookups in
                // LoginUserAsync still run.
                if (loadDataResult.Countries != null)
                {
                    foreach (var country in loadDataResult.Countries)
                    {
                        countries.Add(country);
                    }
                }

                pkCountry.ItemsSource = countries.Select(c => c.Name).ToList();
                // Selects the picker entry whose code matches the stored country code; with no
                // match the first entry is selected instead.
                var selectedCountry = countries.Where(c => c.Code == App.appSettings.countryCode).FirstOrDefault();
                if (selectedCountry != null)
                {
                    pkCountry.SelectedItem = selectedCountry.Name;
                }
                else
                {
                    pkCountry.SelectedIndex = 0;
                }


                App.logger.LogInfo("End Load countries.");
                #endregion
                //*********************************************************

                //*********************************************************
                #region Auto login
                if (App.appSettings.IsLoginRequired || App.appSettings.UserID == null)
                {
                    App.logger.LogInfo("Start manual login");
                    ShowPageContentForLogin();
                }
                else
                {
                    var loginInput = new LoginInput()
                    {
                        UserID = App.appSettings.UserID,
                        UserName = App.dbContext.FindWithQuery<SavedUser>($"select * from {SavedUser.TableName} where UserID=?", App.appSettings.UserID)?.UserName,
                        CountryCode = App.appSettings.countryCode,
                        LanguageID = App.appSettings.languageID,
                        DeviceID = App.appSettings.DeviceID,
                        Device = new PADevice(App.myDevice)
                    };
                    App.logger.LogInfo($"Auto login for user:{loginInput.UserName}");
                    // Exceptions from LoginUserAsync land in the catch below as well, so a failed
                    // auto-login also uses up one attempt.
                    await LoginUserAsync(loginInput);
                }
                #endregion
                //*********************************************************

                SetCommunicationBusy(false);
                // Setting zero ends the do-while loop.
                InitRetryCount = 0;
            }
            catch (Exception exc)
            {
                SetCommunicationBusy(false);
                App.logger.LogError("", exc);


                // The alert is awaited, so the next attempt starts only after the user dismisses
                // it.
                await this.DisplayAlert(Common.Translate("Info"), exc.Message +"(MP-PP_PR)", Common.Translate("OK"));
                InitRetryCount -= 1;
                // After the last failure the page falls back to the flights view and sets the bit
                // with value 8 in RoleLevel.
                if (InitRetryCount <= 0)
                {
                    ShowPageContent(PageContent.Flights);
                    App.appSettings.RoleLevel |= 8;
                }
            }
        } while (InitRetryCount > 0);

    }


    #endregion
    //*********************************************************

    //*********************************************************
    // Login
    //*********************************************************
    #region Login
    protected async Task LoginUserAsync(LoginInput loginInput)
    {
        SetCommunicationBusy(true);
        App.logger.LogInfo("Login API call.");
        LoginResult result;
        if (App.appSettings.IsRunningInDummyMode)
        {
            result = await DummyRestService.LoginAsync(loginInput);
        }
        else
        {
            result = await restClient.LoginAsync(loginInput);
        }

        if (result.statusCode != 0)
        {
            throw new Exception(result.status);

        }
        // The country name is refreshed only if the country list from InitPart2 is loaded and
        // contains the returned code; otherwise the stored name stays as it was.
        App.appSettings.countryCode = result.CountryCode;
        if (countries != null)
        {
            var country = countries.Where(c => c.Code == App.appSettings.countryCode).FirstOrDefault();
            if (country != null)
            {
                App.appSettings.country = country.Name;
            }
        }
        App.appSettings.IsLoginRequired = result.IsLoginRequired;
        // The server-assigned device ID is written both to the settings and to the shared device
        // object, so later inputs built from either carry the same ID.
        App.appSettings.DeviceID = result.DeviceID;
        App.appSettings.UserID = result.UserID;
        App.appSettings.UserFriendlyName = result.FriendlyName;
        App.myDevice.ID = result.DeviceID;
        App.appSettings.IsFreeAccount = result.IsFreeAccount;
        App.appSettings.InfoLink = result.InfoLink;
        // Keeps only the low 8 bits of the server's role level before it is saved, e.g. 0x1234
        // becomes 0x34.
        result.AppSettings.RoleLevel = result.AppSettings.RoleLevel & 0x00FF;

        if (App.appSettings.IsMultiUserMode)
        {
            // In multi-user mode the saved-user row is found by the user name typed at login and
            // updated with the server's ID and friendly name; with no such row nothing is stored.
            var savedUser = App.dbContext.Query<SavedUser>($"select * from {SavedUser.TableName} where UserName=?", loginInput.UserName).FirstOrDefault();
            if (savedUser != null)
            {
                savedUser.FriendlyName = result.FriendlyName;
                savedUser.UserID = result.UserID;
                App.dbContext.Update(savedUser);
            }
        }
        // Must run after the masking above so the trimmed role level is the one saved.
        Common.SaveAppSettingsFromServer(result);

        //**************************************************************************
        // Recreate rest API handler
        restClient = null;
        // The client is rebuilt from ActiveServiceURL as it stands after the server settings are
        // saved, so every later call in this method goes to that URL.
        string strRetroApiURL2 = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
        restClient = new RestHandler(strRetroApiURL2);



        App.IsUserLoggedIn = true;
        tags = result.Tags;
        // Failing to process push tags is logged and shown to the user, but login still goes on.
        var res = await App.pushProvider.ProcessTagsAsync(result.Tags);
        if (res.statusCode != 0)
        {
            App.logger.LogError("ProcessTagsAsync", new Exception(res.status));
            await this.DisplayAlert("Info", "Notifications done", "OK");
        }
        if (!App.appSettings.IsFreeAccount)
        {
            App.logger.LogInfo("Payed account, load depots");

            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "DEPOTS"
            };

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput);
            }
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }

            // The local depot table is cleared and then refilled from the response; with a null
            // list it stays empty.
            Common.EmptyTable(Depot.TableName);
            if (loadDataResult.Depots != null)
            {
                App.dbContext.InsertAll(loadDataResult.Depots, true);
            }

            // Get first time Pasboxes to fill in the virtual boxes

            App.logger.LogInfo("Payed account, load box first time");

            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "BOXES"
            };

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput);
            }
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }
            // Only a null list or exactly one box takes the single-box view; any other count, zero
            // included, goes to the list view.
            if (loadDataResult.Boxes == null || loadDataResult.Boxes.Count == 1)
            {
                IsSingleBox = true;

                // The box is null only when the list itself is null, which leads to the
                // placeholder labels and the orange-red frame below.
                var box = loadDataResult.Boxes == null ? null : loadDataResult.Boxes[0];
                if (box != null)
                {
                    lbPasboxSignal.Text = $"{box.GSMSignal}%";
                    lbPasboxSatellite.Text = $"{box.SatelliteCount}";
                    lbPasboxCount.Text = $"{box.Qty}";
                    lbNPONr.Text = box.License;
                    lbSN.Text = box.SN;

                    // The box colour string is parsed with Color.FromArgb, which accepts hex
                    // colour text.
                    framePasbox.BackgroundColor = Color.FromArgb(box.HexColor);
                    App.logger.LogInfo("Loaded single box");
                }
                else
                {
                    lbPasboxSignal.Text = "-%";
                    lbPasboxSatellite.Text = "-";
                    lbPasboxCount.Text = "-";
                    lbSN.Text = "no box";
                    framePasbox.BackgroundColor = Colors.OrangeRed;
                    App.logger.LogError("No PAS-box connected to this account.");

                    await this.DisplayAlert(Common.Translate("Error"), "No PAS-box connected to this account.", Common.Translate(("OK")));
                }

            }
            else
            {
                IsSingleBox = false;
                lvBoxes.ItemsSource = loadDataResult.Boxes;
                App.logger.LogInfo($"Loaded {loadDataResult.Boxes.Count} boxes");
            }

            App.logger.LogInfo("Payed account, load flights");

            // Flights are loaded before the refresh timer starts, and the flights view is shown
            // only after both.
            await LoadFlights(true);
            StartPasboxRefreshTimer();
            StartSpeedRefreshTimer();
            ShowPageContent(PageContent.Flights);

            if (!IsSingleBox)
            {
                // Waits one second after the list received its items before colouring and
                // scrolling to the worst box.
                await Task.Delay(1000);
                SetColorForMultibox(lvBoxes.ItemsSource as List<Box>);
            }
        }
        else
        {
            App.logger.LogInfo("Load and show links for free account.");

            loadDataInput = new LoadDataInput
            {
                UserID = App.appSettings.UserID,
                LanguageID = App.appSettings.languageID,
                DeviceID = App.appSettings.DeviceID,
                RequestedData = "FREELINKS"
            };

            if (App.appSettings.IsRunningInDummyMode)
            {
                loadDataResult = await DummyRestService.LoadDataAsync(loadDataInput);
            }
            else
            {
                loadDataResult = await restClient.LoadDataAsync(loadDataInput);
            }
            if (loadDataResult.statusCode != 0)
            {
                throw new Exception(loadDataResult.status);
            }

            // A null link list is replaced by an empty one and the list view keeps its earlier
            // source; otherwise the title and list come from the response.
            if (loadDataResult.LinkPack.Links == null)
            {
                links = new List<Link>();

                lbTitleLinks.Text = "No info available";
            }
            else
            {
                links = loadDataResult.LinkPack.Links;

                lbTitleLinks.Text = loadDataResult.LinkPack.Title;
                lvLinks.ItemsSource = links;
            }

            ShowPageContent(PageContent.LinksNoPassbox);

        }

        if (App.appSettings.IsRunningInDummyMode)
        {
            // In dummy mode the low byte of the role level is kept and the edit-flights, video and
            // race-start role flags are added.
            App.appSettings.RoleLevel = App.appSettings.RoleLevel & 0x00ff | (int)Roles.EditFlights | (int)Roles.Video | (int)Roles.RaceStart;
            App.SaveAllProperties();
        }
        else
        {
            var localResult = await RESTApi.CheckAsync();
            if (localResult.statusCode == 500)
            {
                while(true)
                {
                    Content.IsVisible = false;
               
                    await this.DisplayAlert("Fatal exception", localResult.status, "OK");
                    await Task.Delay(2000);
                }
            }
        }
        SetCommunicationBusy(false);
    }

    #endregion
    //*********************************************************

    #region Timers


    void InitializeUI()
    {
        // Only on the page's first appearance are the pickers set to a whole day, 00:00:00 to
        // 23:59:59; later appearances keep the user's times.
        if (isFirstTimeAppearing)
        {
            tpEndTime.Time = new TimeSpan(23, 59, 59);
            tpStartTime.Time = new TimeSpan(0, 0, 0);
        }
    }

    void StopPushRegisteredTimer()
    {
        // Clears repeating before stopping, so the timer cannot start again on its own.
        PushRegisteredTimer.IsRepeating = false;
        PushRegisteredTimer.Stop();
    }
    /// <summary>
    /// Starts a one-shot 20-second timer. If the push-registered flag is still false when it fires,
    /// the user is told that push notifications are unavailable.
    /// </summary>
    void StartPushRegisteredTimer()
    {
        App.logger.LogInfo("Start PushRegisted Timer");
        // A new dispatcher timer is created on every call and replaces the field, so Stop acts
        // only on the most recent one.
        PushRegisteredTimer = Dispatcher.CreateTimer();
        PushRegisteredTimer.Interval = TimeSpan.FromMilliseconds(20000);
        PushRegisteredTimer.IsRepeating = false;
        PushRegisteredTimer.Tick += (s, e) =>
        {
            App.logger.LogInfo("End PushRegisted Timer");
            if (!IsPushProvider_PushRegisteredEventTriggered)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Info", "Pushnotifications service not available.", "OK");
                });
            }

        };
        PushRegisteredTimer.Start();

    }

    void StopPasboxRefreshTimer()
    {
        // The flag is cleared first, so a tick that is already queued sees it and does nothing;
        // the timer itself is stopped only if it exists and is running.
        IsPasboxRefreshTimerRunning = false;
        if (PasboxRefreshTimer != null && PasboxRefreshTimer.IsRunning)
        {
            PasboxRefreshTimer.IsRepeating = false;
            PasboxRefreshTimer.Stop();

        }
    }
    /// <summary>
    /// Starts a repeating dispatcher timer whose interval is PasboxRefreshTime in milliseconds. On
    /// each tick while the app is in the foreground it fetches the boxes off the UI thread, then
    /// applies them on the main thread using the same single-box and multi-box rules as login.
    /// </summary>
    void StartPasboxRefreshTimer()
    {
        App.logger.LogInfo($"Start pasbox refreshtimer:{App.appSettings.PasboxRefreshTime}ms");
        IsPasboxRefreshTimerRunning = true;
        PasboxRefreshTimer = Dispatcher.CreateTimer();
        PasboxRefreshTimer.Interval = TimeSpan.FromMilliseconds(App.appSettings.PasboxRefreshTime);
        PasboxRefreshTimer.IsRepeating = true;
        PasboxRefreshTimer.Tick += (s, e) =>
        {
            if (IsPasboxRefreshTimerRunning)
            {
                try
                {
                    // Background ticks are skipped completely, so no requests are made while the
                    // app is not in the foreground.
                    if (App.IsInForeground)
                    {
                        // A fresh client is built on every tick from the current service URL. It
                        // is created only outside dummy mode, which is the only branch below that
                        // uses it.
                        RestHandler? restClientTimer = null;
                        if (!App.appSettings.IsRunningInDummyMode)
                        {
                            string strRetroApiURL = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
                            restClientTimer = new RestHandler(strRetroApiURL);
                        }
                        LoadDataInput loadDataInputTimer = new LoadDataInput
                        {
                            UserID = App.appSettings.UserID,
                            LanguageID = App.appSettings.languageID,
                            RequestedData = "BOXES"
                        };

                        // The request runs on a thread-pool task so the dispatcher tick returns at
                        // once; the result is applied later through BeginInvokeOnMainThread.
                        Task.Run(async () =>
                        {

                            LoadDataResult loadDataResultTimer;
                            if (App.appSettings.IsRunningInDummyMode)
                            {
                                loadDataResultTimer = await DummyRestService.LoadDataAsync(loadDataInputTimer);
                            }
                            else
                            {
                                loadDataResultTimer = await restClientTimer.LoadDataAsync(loadDataInputTimer);
                            }

                            // A failed call or an empty box list changes nothing, so the screen
                            // keeps the last good values.
                            if (loadDataResultTimer.statusCode == 0 && loadDataResultTimer.Boxes != null && loadDataResultTimer.Boxes.Count > 0)
                            {
                                MainThread.BeginInvokeOnMainThread(() =>
                                {

                                    // Captures the frame visibility and the single-box mode before
                                    // the update, so a switch between modes can be detected
                                    // afterwards.
                                    bool IsFramePasBoxVisible = framePasBoxVisible;
                                    bool IsSingleBoxLocal = IsSingleBox;
                                    if (loadDataResultTimer.Boxes == null || loadDataResultTimer.Boxes.Count == 1)
                                    {
                                        IsSingleBox = true;
                                        var box = loadDataResultTimer.Boxes == null ? null : loadDataResultTimer.Boxes[0];
                                        if (box != null)
                                        {
                                            lbPasboxSignal.Text = $"{box.GSMSignal}%";
                                            lbPasboxSatellite.Text = $"{box.SatelliteCount}";
                                            lbPasboxCount.Text = $"{box.Qty}";
                                            lbNPONr.Text = box.License;
                                            lbSN.Text = box.SN;
                                            framePasbox.BackgroundColor = Color.FromArgb(box.HexColor);
                                        }
                                        else
                                        {
                                            lbPasboxSignal.Text = "-%";
                                            lbPasboxSatellite.Text = "-";
                                            lbPasboxCount.Text = "-";
                                            lbSN.Text = $"no box";
                                            framePasbox.BackgroundColor = Colors.OrangeRed;
                                        }

                                    }
                                    else
                                    {
                                        IsSingleBox = false;
                                        lvBoxes.ItemsSource = loadDataResultTimer.Boxes;
                                        SetColorForMultibox(loadDataResultTimer.Boxes);
                                    }

                                    // When the mode flips between single and multi box and the
                                    // frame was shown before, framePasBoxVisible is set to true
                                    // again.
                                    if (IsSingleBoxLocal != IsSingleBox)
                                    {
                                        if (IsFramePasBoxVisible)
                                        {
                                            framePasBoxVisible = true;
                                        }
                                    }

                                });
                            }

                        });
                    }


                }
                catch (Exception)
                {
                }
            }
        };
        PasboxRefreshTimer.Start();

    }

    void StopSpeedRefreshTimer()
    {
    }
    void StartSpeedRefreshTimer()
    {

    }

    void StopRaceStartTimerRefreshTimer()
    {
        // Same pattern as the box timer: the flag stops queued ticks, and the timer is stopped
        // only if it exists and is running.
        IsRaceStartTimerRefreshTimerRunning = false;
        if (RaceStartTimerRefreshTimer != null && RaceStartTimerRefreshTimer.IsRunning)
        {
            RaceStartTimerRefreshTimer.IsRepeating = false;
            RaceStartTimerRefreshTimer.Stop();

        }
    }
    /// <summary>
    /// Starts a repeating one-second dispatcher timer that shows the current local clock time on
    /// the training race label while the app is in the foreground.
    /// </summary>
    void StartRaceStartTimerRefreshTimer()
    {
        App.logger.LogInfo($"Start trainingrace startime refreshtimer: 1000 ms");
        IsRaceStartTimerRefreshTimerRunning = true;
        RaceStartTimerRefreshTimer = Dispatcher.CreateTimer();
        RaceStartTimerRefreshTimer.Interval = TimeSpan.FromMilliseconds(1000);
        RaceStartTimerRefreshTimer.IsRepeating = true;
        RaceStartTimerRefreshTimer.Tick += (s, e) =>
        {
            if (IsRaceStartTimerRefreshTimerRunning)
            {
                try
                {
                    if (App.IsInForeground)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Uses the 24-hour format, so 2:05:09 PM shows as 14:05:09.
                            lbTrainingRaceStartTime.Text = DateTime.Now.ToString("HH:mm:ss");

                        });
                    }
                }
                catch (Exception)
                {
                }
            }

        };
        RaceStartTimerRefreshTimer.Start();

    }

    /// <summary>
    /// Picks the multi-box background from the worst box colour, comparing the hex strings exactly:
    /// red beats orange, and orange beats the green default. It then scrolls the list to the box
    /// that set the colour.
    /// </summary>
    void SetColorForMultibox(List<Box> boxes)
    {
        {
            string hexColor = green;
            Box foundBox = null;
            foreach (Box box in boxes)
            {
                // The first red box ends the search at once, e.g. [green, orange A, red B, red C]
                // gives red and scrolls to B.
                if (box.HexColor == red)
                {
                    hexColor = red;
                    foundBox = box;
                    break;
                }
                // Orange replaces only green, so the first orange box is kept: [orange A, orange
                // B] gives orange and scrolls to A.
                if (box.HexColor == orange && hexColor == green)
                {
                    hexColor = orange;
                    foundBox = box;
                }
            }
            // With no red or orange box there is nothing to scroll to, and the background stays
            // green.
            if (foundBox != null)
            {
                lvBoxes.ScrollTo(foundBox, Microsoft.Maui.Controls.ScrollToPosition.End, true);
            }
            gridPasBoxMulti.BackgroundColor = Color.FromArgb(hexColor);
        }
    }

    #endregion
}
