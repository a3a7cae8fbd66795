// Stand-in for Mono.Android's Android.App Notification, Notification.Builder/BigTextStyle and PendingIntent
// (Android cannot be had on this machine): the builder calls the Android files make, building a notification
// whose values can be read back as on Android (Extras, ChannelId, Flags, icons, ContentIntent).
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [Register("android/app/Notification", DoNotGenerateAcw = true)]
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraBigText = "android.bigText";

        internal Notification(string channelId)
        {
            ChannelId = channelId;
        }

        public string ChannelId { get; }

        /// <summary>The title and style texts (ExtraTitle, ExtraBigText).</summary>
        public Bundle Extras { get; set; } = new Bundle();

        public NotificationFlags Flags { get; set; }

        /// <summary>The small icon's resource id.</summary>
        public int Icon { get; set; }

        public Bitmap LargeIcon { get; set; }

        public PendingIntent ContentIntent { get; set; }

        [Register("android/app/Notification$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification;
            Style style;

            public Builder(Context context, string channelId)
            {
                notification = new Notification(channelId);
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.Flags = autoCancel ? notification.Flags | NotificationFlags.AutoCancel : notification.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Extras.PutString(ExtraTitle, title);
                return this;
            }

            public Builder SetStyle(Style style)
            {
                this.style = style;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.Icon = icon;
                return this;
            }

            public Builder SetLargeIcon(Bitmap b)
            {
                notification.LargeIcon = b;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            /// <summary>The notification, with the style's texts added to its extras.</summary>
            public Notification Build()
            {
                style?.AddExtras(notification.Extras);
                return notification;
            }
        }

        [Register("android/app/Notification$Style", DoNotGenerateAcw = true)]
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void AddExtras(Bundle extras);
        }

        [Register("android/app/Notification$BigTextStyle", DoNotGenerateAcw = true)]
        public class BigTextStyle : Style
        {
            string bigText;

            public BigTextStyle BigText(string cs)
            {
                bigText = cs;
                return this;
            }

            internal override void AddExtras(Bundle extras) => extras.PutString(ExtraBigText, bigText);
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16,
    }

    /// <summary>A token the OS keeps to start the intent for the app later (e.g. when the notification is tapped).</summary>
    [Register("android/app/PendingIntent", DoNotGenerateAcw = true)]
    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent intent;

        PendingIntent(Intent intent)
        {
            this.intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent);

        /// <summary>Starts the intent, as tapping the notification does.</summary>
        public void Send() => AndroidDevice.StartActivity(intent, null, -1);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
    }
}
