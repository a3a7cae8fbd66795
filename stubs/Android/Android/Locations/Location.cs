// Stand-in for Mono.Android's Android.Locations Location, ILocationListener and Availability (Android cannot
// be had on this machine): a location fix with the values the Android files read, each "Has…" true once set.
using System.Globalization;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    [Register("android/location/Location", DoNotGenerateAcw = true)]
    public class Location : Java.Lang.Object
    {
        float accuracy, bearing, speed, verticalAccuracy;

        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool HasAccuracy { get; private set; }

        public float Accuracy
        {
            get => accuracy;
            set { accuracy = value; HasAccuracy = true; }
        }

        public bool HasBearing { get; private set; }

        /// <summary>Degrees, kept in [0, 360) as Android does.</summary>
        public float Bearing
        {
            get => bearing;
            set { bearing = ((value % 360f) + 360f) % 360f; HasBearing = true; }
        }

        public bool HasSpeed { get; private set; }

        public float Speed
        {
            get => speed;
            set { speed = value; HasSpeed = true; }
        }

        public bool HasVerticalAccuracy { get; private set; }

        public float VerticalAccuracyMeters
        {
            get => verticalAccuracy;
            set { verticalAccuracy = value; HasVerticalAccuracy = true; }
        }

        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            return string.Format(c, "Location[{0} {1:F6},{2:F6}", Provider, Latitude, Longitude)
                + (HasAccuracy ? string.Format(c, " hAcc={0}", Accuracy) : "")
                + (HasSpeed ? string.Format(c, " vel={0}", Speed) : "")
                + (HasBearing ? string.Format(c, " bear={0}", Bearing) : "")
                + (HasVerticalAccuracy ? string.Format(c, " vAcc={0}", VerticalAccuracyMeters) : "")
                + "]";
        }
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }
}
