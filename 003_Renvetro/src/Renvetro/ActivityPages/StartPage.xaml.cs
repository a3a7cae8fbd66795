using ProAppsCore;
using ProAppsCore.WPApp.Base;
using static ProAppsCore.WPApp.Base.Enums;

namespace Renvetro.ActivityPages;

public partial class StartPage : ContentPage
{
	bool HasAppeared { get; set; } = false;
	public StartPage()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);	// hide navigation title bar
		ValnoFen.MarkupExtention.TranslateDB.TranslateExtension t = new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension();
		lbInitialLoading.Text = t.GetTranslation("Booting") ?? "...Booting...";
	}

	protected async override void OnAppearing()
	{
		if (HasAppeared == false)
		{
			// Set before any await so that an OnAppearing fired while alerts are open or after
			// returning to this page skips the startup sequence.
			HasAppeared = true;
			var translator = new ValnoFen.MarkupExtention.TranslateDB.TranslateExtension();
			// Ensure that the code is executed at least once after the OnAppearing event, if the network is not available give the user the option to try again
			while (true)
			{
				try
				{
					ProAppsCore.WPApp.Base.StatusResult translateResult = null;
					// Make sure there is a network connection
					if (Connectivity.NetworkAccess != NetworkAccess.Internet) throw new Exception(translator.GetTranslation("NoNetwork", "No network connection."));
					// Load the translations
					translateResult = await Helpers.Common.LoadTranslations(true);
					if (translateResult.statusCode != StatusCode.Success)
					{
						throw new Exception(translateResult.status);
					}
					// Adds one dot on each side, so "...Booting..." becomes "....Booting....".
					lbInitialLoading.Text = "." + lbInitialLoading.Text + ".";
					// The loop exits only when translations load successfully; each failure shows
					// an alert and then retries, with no limit.
					break;
				}
				catch (Exception ex)
				{
					App.logger.LogError("Check network(SP-OP)", ex);
					await DisplayAlert(translator.GetTranslation("Error", "Error"), "Check network(SP-OP), network must be available to use App", translator.GetTranslation("OK", "OK"));
				}
			}
			// Set the running mode
			App.appSettings.IsRunningInDummyMode = false;
			var runMode = App.appSettings.IsRunningInDummyMode ? "demo" : "production";
			App.logger.LogInfo("Running mode : " + runMode);

			if (DeviceInfo.Current.Platform == DevicePlatform.Android)
			{
				if (App.appSettings.IsFirstBoot)
				{
					// On Android show a warning to go the into the Privacy Policy
					await DisplayAlert(translator.GetTranslation("Info", "Info"), translator.GetTranslation("PrivacyWarning", "Be sure to read the privacy policy! Click the trajecpro icon on the right of the title bar to go to the info screen and then press the Privacy Policy button"), translator.GetTranslation("Confirm", "Confirm"));
					// Cleared and saved only after the user dismisses the warning, so it is not
					// shown again on later boots.
					App.appSettings.IsFirstBoot = false;
					App.SaveAllProperties();
				}
			}
			// Request the permissions to get the location
			var gps = new Helpers.GPS(this);
			await gps.RequestPermissions();
			// Test the permissions to get the location
			await gps.GetLocationAsync();
		}
		base.OnAppearing();
		// Runs on every appearance, not only the first.
		await Navigation.PushAsync(new ActivityPages.MainPage());
	}
}
