/*
 * Android plumbing for GPS tracking while the app is in the background. BackgroundService is a
 * bound service: OnBind hands out a LocationServiceBinder that wraps the service itself, and
 * ServiceConnection unwraps it so app code can hold the service. App code then calls
 * StartForeGroundGPSService or StopForegroundGPSService, which move it in and out of location-type
 * foreground mode with a notification. LocationListener receives Android location callbacks, keeps
 * the latest fix, and turns each fix into a LocationData raised through LocationUpdated.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using ValnoFen.Helpers.Location;
using ValnoFen.Resources;
using Application = Android.App.Application;

namespace ValnoFen.Platforms.Android
{
    /// <summary>
    /// Carries a direct reference to the service through binding, which ServiceConnection reads
    /// back after casting the IBinder.
    /// </summary>
    public class LocationServiceBinder : Binder
    {
        public BackgroundService backgroundService { get; set; }

        public LocationServiceBinder(BackgroundService backgroundService)
        {
            this.backgroundService = backgroundService;
        }
    }

    [Service(ForegroundServiceType = global::Android.Content.PM.ForegroundService.Location)]
    public class BackgroundService : Service
    {
        /// <summary>
        /// Channel on which the foreground notification is built; the notification is posted under
        /// this ID.
        /// </summary>
        static public string NotificationChannelID = "channel_tp01";

        LocationServiceBinder? binder;
        private string TAG = "BackgroundService";

        /// <summary>
        /// Makes start and stop idempotent. It is true only between a successful StartForeground
        /// and the matching stop, so repeated calls do nothing.
        /// </summary>
        private bool isForegroundServiceStarted = false;

        public BackgroundService()
        {
            binder = new LocationServiceBinder(this);
        }

        public override IBinder? OnBind(Intent? intent)
        {
            return binder;
        }

        public override StartCommandResult OnStartCommand(Intent? intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);
            // With NotSticky, the system does not recreate the service if it kills it, so the
            // service lives only while it is started or bound.
            return StartCommandResult.NotSticky;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            global::Android.Util.Log.Info(TAG, "OnCreate");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Leaves foreground mode and removes the notification before teardown. The flag makes
            // this a no-op if foreground was never started.
            StopForegroundGPSService();
            global::Android.Util.Log.Info(TAG, "OnDestroy");
        }

        public void StartForeGroundGPSService()
        {
            if (isForegroundServiceStarted == false)
            {
                // Promotes the service to foreground with a fixed notification ID, matching the
                // location ForegroundServiceType declared on the class.
                StartForeground(99992380, this.GetNotification());
                isForegroundServiceStarted = true;
            }
        }

        public void StopForegroundGPSService()
        {
            if (isForegroundServiceStarted == true)
            {
                // Passing true also removes the notification when leaving foreground state.
                StopForeground(true);
                isForegroundServiceStarted = false;
            }
        }

        private Notification GetNotification()
        {
            Context? context = Application.Context;
            Activity? activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            Intent? intent = new Intent(context, activity.Class);
            // Set the back stack behavior of the task.
            intent.AddFlags(ActivityFlags.SingleTop);
            Notification.Builder builder = new Notification.Builder(context, NotificationChannelID).SetAutoCancel(true);
            builder.SetContentTitle(SupportResources.NotificationTitle);
            builder.SetStyle(new Notification.BigTextStyle().BigText(SupportResources.NotificationContent));
            builder.SetSmallIcon(Resource.Drawable.road01wfinv);
            builder.SetLargeIcon(global::Android.Graphics.BitmapFactory.DecodeResource(this.Application.ApplicationContext.Resources, Resource.Drawable.road01wf));
            // Tapping the notification opens the activity that was current when the notification
            // was built. UpdateCurrent replaces the extras of an existing matching pending intent.
            builder.SetContentIntent(PendingIntent.GetActivity (context, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent));
            return builder.Build();
        }
    }

    public class LocationListener : Java.Lang.Object, global::Android.Locations.ILocationListener
    {
        global::Android.Locations.Location? lastLocation;
        private readonly string TAG = "LocationListener";

        public global::Android.Locations.Location? Location => lastLocation;

        public new nint Handle => base.Handle;

        public event EventHandler<LocationEventArgs> LocationUpdated = delegate { };

        /// <summary>
        /// Seeds lastLocation with an empty Location for the provider, so Location is not null
        /// before the first fix arrives.
        /// </summary>
        public LocationListener(string provider)
        {
            lastLocation = new global::Android.Locations.Location(provider);
        }

        public void OnLocationChanged(global::Android.Locations.Location location)
        {
            lastLocation = location;
            if (LocationUpdated != null)
            {
                // IsValid requires both an accuracy and a bearing, so a fix without a heading
                // counts as invalid. TimeStamp is the local time at which the callback runs, not
                // the fix time.
                LocationData locationData = new LocationData
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Course = location.Bearing,
                    IsValid = location.HasAccuracy && location.HasBearing,
                    Speed = Convert.ToDouble(location.Speed),
                    HorizontalAccuracy = location.Accuracy,
                    TimeStamp = DateTime.Now
                };
                // The vertical accuracy is divided by 10. If reading it throws, 0 is stored and
                // the event is still raised.
                try
                {
                    locationData.VerticalAccuracy = location.VerticalAccuracyMeters / 10f;
                }
                catch (Exception)
                {
                    locationData.VerticalAccuracy = 0;
                }
                LocationUpdated(this, new LocationEventArgs(locationData));
            }
            global::Android.Util.Log.Info(TAG, "LocationChanged: " + location);
        }

        /// <summary>
        /// Provider and status changes are only logged and do not affect lastLocation or raise
        /// events.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
            global::Android.Util.Log.Error(TAG, "onProviderDisabled: " + provider);
        }

        public void OnProviderEnabled(string provider)
        {
            global::Android.Util.Log.Error(TAG, "onProviderEnabled: " + provider);
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] global::Android.Locations.Availability status, Bundle extras)
        {
            global::Android.Util.Log.Error(TAG, "onStatusChanged: " + status.ToString());
        }

        public new void Dispose()
        {
            base.Dispose();
        }
    }

    public class ServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public BackgroundService? backgroundService;

        public new nint Handle => base.Handle;

        public ServiceConnection()
        {
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        public void OnServiceConnected(ComponentName? name, IBinder? service)
        {
            // Only a component whose class name ends in BackgroundService is unwrapped, and its
            // binder is then cast to LocationServiceBinder.
            if (name.ClassName.EndsWith("BackgroundService"))
            {
                var serviceBinder = (LocationServiceBinder)service;
                backgroundService = serviceBinder.backgroundService;
            }
        }

        public void OnServiceDisconnected(ComponentName? name)
        {
            if (name.ClassName.EndsWith("BackgroundService"))
            {
                // Clears the reference when the connection drops, so backgroundService is null
                // until the next OnServiceConnected.
                backgroundService = null;
            }
        }
    }
}
