/*
 * Settings screen that hides its editable fields behind an access code, checks the service
 * connection on demand, and writes the edited values back to App.appSettings when the page is
 * left. OnAppearing fills every field from the settings and shows the code panel again.
 * OnDisappearing validates the numeric fields, packs several switches into bit flags of RoleLevel,
 * saves everything and then reports any invalid input. The two parse helpers write the target
 * value only when the input is in range.
 */
using System;
using System.Text;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Dispatching;

using Renvetro.Helpers;
using ValnoFen.MarkupExtention;
using TranslateDB = ValnoFen.MarkupExtention.TranslateDB;

namespace Renvetro.ActivityPages;

public partial class SetupPage : ContentPage
{
    public SetupPage()
	{
		InitializeComponent();
        Title = "Settings";

        BtnCheckService.Clicked += async (sender, e) =>
        {
            try
            {
                activityIndicator.IsVisible = true;
                activityIndicator.IsRunning = true;
                BtnCheckService.IsVisible = false;

                // The handler is built from whatever URL is currently typed, so an unsaved edit
                // can be tested before leaving the page.
                RESTService.RestHandler restHandler = new(tbServiceUrl.Text);

                ProAppsCore.WPApp.Base.ModuleResult br = await restHandler.GetRevisionAsync(useClientFailOver: true);
                // A statusCode of 0 means success, and status then carries the server text shown
                // to the user; any other code shows status as the error.
                if (br.statusCode != 0)
                {
                    await DisplayAlert("Error", br.status, "Confirm");
                }
                else
                {
                    await DisplayAlert("Info", $"Communication OK, server : {br.status}", "Confirm");
                }


                // The URL fields are reloaded from settings after the check, so values the check
                // may have stored in App.appSettings show up. Any text typed into these fields is
                // overwritten.
                tbServiceUrl.Text = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
                tbMainUrl.Text = App.appSettings.MainServiceUrl;
                tbAlias1Url.Text = App.appSettings.Alias1ServiceUrl;
                tbAlias2Url.Text = App.appSettings.Alias2ServiceUrl;
                tbUrlPoolIndex.Text = App.appSettings.URLPoolIndex.ToString();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Confirm");
            }
            // These lines run after both success and an exception, so the button always comes back
            // and the spinner always stops.
            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            BtnCheckService.IsVisible = true;
        };

        BtnCheckEntryCode.Clicked += async (sender, e) =>
        {
            // The input must match either the fixed code or today's date formatted as yyddMM
            // followed by "unlock".
            if (tbEntryCode.Text == "150961" || tbEntryCode.Text == $"{DateTime.Now.ToString("yyddMM")}unlock")
            {
                pnEntry.IsVisible = false;
                tblView.IsVisible = true;
            }
            else
            {
                await DisplayAlert("Error", "Invalid access code", "CONFIRM");
            }
        };
    }


	protected override void OnAppearing()
	{
		base.OnAppearing();

        // The settings table is hidden each time the page appears, so the code must be entered
        // again after leaving.
        pnEntry.IsVisible = true;
        tblView.IsVisible = false;

        tbServiceUrl.Text = App.appSettings.ActiveServiceURL ?? InfoManager.defaultServiceURL;
		tbMainUrl.Text = App.appSettings.MainServiceUrl;
		tbAlias1Url.Text = App.appSettings.Alias1ServiceUrl;
		tbAlias2Url.Text = App.appSettings.Alias2ServiceUrl;
		tbUrlPoolIndex.Text = App.appSettings.URLPoolIndex.ToString();
        tbLoggingServiceURL.Text = App.appSettings.LoggingServiceURL;
        tbButtonFontSize.Text = App.appSettings.buttonFontSize.ToString();
        tbCountryCode.Text = App.appSettings.countryCode;
        tbMaxTitleLabelFontSize.Text = App.appSettings.maxTitleLabelFontSize.ToString();
        tbDeviceID.Text = App.appSettings.DeviceID;
		tbClientID.Text = App.appSettings.ClientID;
		tbUserID.Text = App.appSettings.UserID;
		tbPasboxRefreshTime.Text = App.appSettings.PasboxRefreshTime.ToString();
		tbSpeedRefreshTime.Text = App.appSettings.SpeedRefreshTime.ToString();
        tbTrainingColor.Text = App.appSettings.TrainingColor;

        swIsControlSettingsByInAppSetup.On = App.appSettings.IsControlSettingsByInAppSetup;
        swIsFirstBoot.On = App.appSettings.IsFirstBoot;
        swIsUsingExternalBrowser.On = App.appSettings.IsUsingExternalBrowser;
        swIsUsingURLPool.On = App.appSettings.IsUsingURLPool;
        swIsCompleteAppIDShown.On = App.appSettings.IsCompleteAppIDShown;
        swIsLogoutAllowed.On = App.appSettings.IsLogoutAllowed;
        swIsLoginRequired.On = App.appSettings.IsLoginRequired;
        swIsInfoLogged.On = App.appSettings.IsInfoLogged;
        swIsErrorLogged.On = App.appSettings.IsErrorLogged;
        swIsLogAccessEnabled.On = App.appSettings.IsLogAccessEnabled;
        swIsSimulatingLoggingAPI.On = App.appSettings.IsSimulatingLoggingAPI;
        swIsPushMultiNoficationsModeEnabled.On = App.appSettings.IsPushMultiNoficationsModeEnabled;
        swIsLicensed.On = App.appSettings.IsLicensed;
        swIsInfoExternalBrowser.On = App.appSettings.IsAllaysUseExternalBrowserWhenProcessingInfo;
        // tbEntryCode is never cleared, so the text from an earlier visit decides whether this
        // switch is enabled. Only the fixed code enables it.
        if(tbEntryCode.Text == "150961")
        {
            swIsInfoExternalBrowser.IsEnabled = true;
        }

    }

    protected override async void OnDisappearing()
	{
		base.OnDisappearing();

        TranslateDB.TranslateExtension te = new();
        int iresult = 0;
        StringBuilder reKwaliteit = new StringBuilder();

        // iresult is reused for each field, and ParseIntSetting writes it only on success. After a
        // failure it still holds an older value, which is why it is assigned only in the success
        // branch. Bounds are inclusive, so "3" is rejected here and "2" is accepted.
        if (!ParseIntSetting(ref iresult, tbUrlPoolIndex.Text, 0, 2))
        {
            reKwaliteit.AppendLine($"URLPoolIndex({tbUrlPoolIndex.Text}) invalid");
        }
        else
        {
            App.appSettings.URLPoolIndex = iresult;
        }

        App.appSettings.LoggingServiceURL = tbLoggingServiceURL.Text;
        App.appSettings.countryCode = tbCountryCode.Text;

        if (!ParseIntSetting(ref iresult, tbButtonFontSize.Text, 0))
        {
            reKwaliteit.AppendLine($"InstallationID({tbButtonFontSize.Text}) invalid");
        }
        else
        {
            App.appSettings.buttonFontSize = iresult;
        }

        App.appSettings.TrainingColor = tbTrainingColor.Text;
        App.appSettings.IsControlSettingsByInAppSetup = swIsControlSettingsByInAppSetup.On;
        App.appSettings.IsFirstBoot = swIsFirstBoot.On;

        // Non-numbers and values below -1 are reported, and there is no upper limit.
        if (!ParseIntSetting(ref iresult, tbMaxTitleLabelFontSize.Text, -1))
        {
            reKwaliteit.AppendLine($"MaxTitelLabelFontSize({tbMaxTitleLabelFontSize.Text}) invalid");
        }

        App.appSettings.IsLoginRequired = swIsLoginRequired.On;

        int newrolelevel = 0;

        if(swIsUsingExternalBrowser.On)
        {
            newrolelevel |= 1;
        }
        if(swIsCompleteAppIDShown.On)
        {
            newrolelevel |= 4;
        }
        if(swIsLogoutAllowed.On)
        {
            newrolelevel |= 8;
        }

        // This first pass keeps only bits 0xff00 and replaces the low byte with the switch bits 1,
        // 4 and 8. For example, RoleLevel 0x0305 with the last two switches on becomes 0x0300 | 12
        // = 0x030C.
        App.appSettings.RoleLevel = (App.appSettings.RoleLevel & 0xff00) | newrolelevel;

        newrolelevel = 0;

        if (swIsInfoLogged.On)
        {
            newrolelevel |= 256;
        }
        if (swIsErrorLogged.On)
        {
            newrolelevel |= 512;
        }
        if (swIsLogAccessEnabled.On)
        {
            newrolelevel |= 1024;
        }
        if (swIsPushMultiNoficationsModeEnabled.On)
        {
            newrolelevel |= 2048;
        }
        if(swIsLicensed.On)
        {
            newrolelevel |= 16384;
        }

        // This second pass keeps the low byte from the first pass and replaces everything above
        // it. Continuing the example with only info logging on gives 0x0C | 256 = 0x010C. Because
        // of the two masks, bits 2, 4096, 8192 and anything above 0xffff always end up cleared.
        App.appSettings.RoleLevel = (App.appSettings.RoleLevel & 0xff) | newrolelevel;

        // The live logger reads its flags back from App.appSettings after RoleLevel has been
        // rewritten. This is skipped when no logger exists.
        if (App.logger != null)
        {
            App.logger.IsInfoLogged = App.appSettings.IsInfoLogged;
            App.logger.IsErrorLogged = App.appSettings.IsErrorLogged;
        }

        App.appSettings.IsSimulatingLoggingAPI = swIsSimulatingLoggingAPI.On;
        App.appSettings.IsAllaysUseExternalBrowserWhenProcessingInfo = swIsInfoExternalBrowser.On;

        // Saving happens before the error alert, so valid fields are kept even when others are
        // rejected.
        App.SaveAllProperties();
        Common.SetSupportSettings();

        // All validation messages are collected into one alert rather than shown one at a time.
        if (reKwaliteit.Length != 0)
        {
            await DisplayAlert(te.GetTranslation("Error", "Error"), reKwaliteit.ToString(), te.GetTranslation("Confirm", "Confirm"));
        }

    }

    /// <summary>
    /// Returns true only if the input parses as an integer within the inclusive bounds, where a
    /// null bound means no limit on that side. Null, empty or non-numeric input returns false, and
    /// on any false the setting is left untouched.
    /// </summary>
    protected bool ParseIntSetting(ref int setting, string input, int? min = null, int? max = null)
    {
        if (Int32.TryParse(input, out int value))
        {
            if ((min == null || value >= min) && (max == null || value <= max))
            {
                setting = value;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Works the same way as ParseIntSetting for doubles. double.TryParse without a format provider
    /// uses the current culture's decimal separator.
    /// </summary>
    protected bool ParseDoubleSetting(ref double setting, string input, double? min = null, double? max = null)
    {
        if (double.TryParse(input, out double value))
        {
            if ((min == null || value >= min) && (max == null || value <= max))
            {
                setting = value;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }
}
