using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using ValnoFen.Helpers.Location;
using ValnoFen.Platforms.Android;
using Xunit;
using AndroidLocation = Android.Locations.Location;
using PlatformSpecials = Support.PlatformSpecials;

namespace Renvetro.Tests.Support;

public class AndroidTests : SupportTest
{
    static Context Context => global::Android.App.Application.Context;

    [Fact]
    public void BackgroundServiceNotificationStartsAndStopsWithTheForeground()
    {
        Platform.Init(new Renvetro.MainActivity(), null);
        var connection = new ServiceConnection();
        var intent = new Intent(Context, typeof(BackgroundService));
        Assert.True(Context.BindService(intent, connection, Bind.AutoCreate));
        var service = Assert.IsType<BackgroundService>(connection.backgroundService);

        service.StartForeGroundGPSService();
        service.StartForeGroundGPSService();
        var notification = AndroidDevice.GetForegroundNotification(service);
        Assert.Equal(BackgroundService.NotificationChannelID, notification.ChannelId);
        Assert.Equal(("Location tracking", "The app is using your location in the background."),
            (notification.Extras.GetString(Notification.ExtraTitle), notification.Extras.GetString(Notification.ExtraBigText)));
        Assert.Equal(ValnoFen.Resource.Drawable.road01wfinv, notification.Icon);
        Assert.NotNull(notification.ContentIntent);
        service.StopForegroundGPSService();
        Assert.Null(AndroidDevice.GetForegroundNotification(service));

        // Unbound, the service ends; a disconnect of another service leaves the connection as it is.
        Context.UnbindService(connection);
        Assert.DoesNotContain(service, AndroidDevice.RunningServices);
        connection.OnServiceDisconnected(new ComponentName(Context.PackageName, "crc64.OtherService"));
        Assert.Same(service, connection.backgroundService);
        connection.OnServiceDisconnected(intent.Component);
        Assert.Null(connection.backgroundService);
    }

    [Fact]
    public void LocationListenerReportsFixesAsLocationData()
    {
        var listener = new LocationListener("gps");
        var fixes = new List<LocationData>();
        listener.LocationUpdated += (s, e) => fixes.Add(e.Location);
        var fix = new AndroidLocation("gps") { Latitude = 50.85, Longitude = 4.35, Bearing = -90, Speed = 12.5f, Accuracy = 4, VerticalAccuracyMeters = 30 };

        listener.OnLocationChanged(fix);
        listener.OnLocationChanged(new AndroidLocation("gps") { Latitude = 51, Longitude = 5, Accuracy = 8 });

        var first = fixes[0];
        Assert.Equal((50.85, 4.35, 270d, 12.5, 4d, 3d, true),
            (first.Latitude, first.Longitude, first.Course, first.Speed, first.HorizontalAccuracy, first.VerticalAccuracy, first.IsValid));
        Assert.False(fixes[1].IsValid); // no bearing
        Assert.Equal(51, listener.Location.Latitude);
    }

    [Fact]
    public void AllFilesAccessIsAskedFromAndroid11AndItsResultArrives()
    {
        Platform.Init(new Renvetro.MainActivity(), null);
        var specials = new PlatformSpecials();
        int started = AndroidDevice.StartedActivities.Count;
        try
        {
            // Not asked below SDK 30, nor when the access is there: granted.
            AndroidDevice.SdkInt = BuildVersionCodes.Q;
            specials.RequestManageExternalAccessPermission();
            Assert.True(PlatformSpecials.IsExternalAccessPermissionGranted);
            AndroidDevice.SdkInt = BuildVersionCodes.R;
            AndroidDevice.IsExternalStorageManager = true;
            specials.RequestManageExternalAccessPermission();
            Assert.Equal(started, AndroidDevice.StartedActivities.Count);

            AndroidDevice.IsExternalStorageManager = false;
            specials.RequestManageExternalAccessPermission();
            var asked = Assert.Single(AndroidDevice.StartedActivities.Skip(started));
            Assert.Equal((global::Android.Provider.Settings.ActionManageAppAllFilesAccessPermission, "package:" + AppInfo.PackageName), (asked.Action, asked.Data.ToString()));

            // The settings screen's result reaches PlatformSpecials through the activity.
            Assert.False(AndroidDevice.AnswerActivityResult(4, Result.Ok));
            Assert.False(PlatformSpecials.IsExternalAccessPermissionGranted);
            Assert.True(AndroidDevice.AnswerActivityResult(3, Result.Canceled)); // back without granting
            Assert.False(PlatformSpecials.IsExternalAccessPermissionGranted);
            specials.RequestManageExternalAccessPermission();
            AndroidDevice.IsExternalStorageManager = true;
            Assert.True(AndroidDevice.AnswerActivityResult(3, Result.Ok));
            Assert.True(PlatformSpecials.IsExternalAccessPermissionGranted);
        }
        finally
        {
            AndroidDevice.SdkInt = BuildVersionCodes.UpsideDownCake;
            AndroidDevice.IsExternalStorageManager = false;
        }
    }
}
