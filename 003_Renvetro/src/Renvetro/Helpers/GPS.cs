using Microsoft.Maui.Devices.Sensors;

namespace Renvetro.Helpers
{
    /// <summary>
    /// Location permission and position of the device for a page.
    /// </summary>
    public class GPS
    {
        readonly Page page;

        public GPS(Page page)
        {
            this.page = page;
        }

        public async Task<PermissionStatus> RequestPermissions()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            App.logger.LogInfo($"Location permission: {status}");
            return status;
        }

        public async Task<Location> GetLocationAsync()
        {
            try
            {
                if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                {
                    await page.DisplayAlert(Common.Translate("Error", "Error"), Common.Translate("NoLocationPermission", "No permission to use the location."), Common.Translate("OK", "OK"));
                    return null;
                }
                return await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)))
                    ?? await Geolocation.GetLastKnownLocationAsync();
            }
            catch (Exception ex)
            {
                App.logger.LogError("GetLocationAsync failed", ex);
                return null;
            }
        }
    }
}
