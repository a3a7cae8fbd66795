// Stand-in for the Pushwoosh push service (the cloud side; it cannot be reached from this machine):
// registers devices, keeps their tags, and delivers a notification to this device. Stand-in only:
// the real SDK has no such class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PushwooshSDK.DotNet.Core
{
    /// <summary>How a notification reaches the app.</summary>
    public enum PushDelivery
    {
        /// <summary>The app is in the foreground: PushReceived.</summary>
        Received,
        /// <summary>The user taps the notification while the app is in the foreground: PushAccepted.</summary>
        Accepted,
        /// <summary>The user taps the notification while the app is in the background: PushAccepted, FromBackground.</summary>
        AcceptedFromBackground
    }

    public static class PushwooshCloud
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static readonly Dictionary<string, Dictionary<string, object>> tags = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>The app's Pushwoosh application code (derived from the app's name).</summary>
        public static string AppCode
        {
            get
            {
                var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
                var hex = Hash(name).Substring(0, 10).ToUpperInvariant();
                return hex.Substring(0, 5) + "-" + hex.Substring(5);
            }
        }

        /// <summary>This device's hardware id: the same for this machine and app folder.</summary>
        public static string DeviceHardwareId => Hash(Environment.MachineName + "|" + AppContext.BaseDirectory).Substring(0, 16);

        internal static string Register(string hardwareId)
        {
            lock (sync)
            {
                if (!tokens.TryGetValue(hardwareId, out var token))
                {
                    token = Hash(hardwareId + "|" + AppCode);
                    tokens[hardwareId] = token;
                    tags[hardwareId] = new Dictionary<string, object>();
                }
                return token;
            }
        }

        /// <summary>The tags set on a device (default: this device), as the push service keeps them.</summary>
        public static IReadOnlyDictionary<string, object> TagsOf(string hardwareId = null)
        {
            lock (sync)
            {
                return tags.TryGetValue(hardwareId ?? DeviceHardwareId, out var deviceTags)
                    ? new Dictionary<string, object>(deviceTags)
                    : new Dictionary<string, object>();
            }
        }

        internal static void SetTags(string hardwareId, IReadOnlyDictionary<string, object> values)
        {
            lock (sync)
            {
                foreach (var pair in values)
                {
                    tags[hardwareId][pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// Delivers a notification to this device. When the notification has no Payload, the service
        /// writes one as on Android: {"p":"&lt;push hash&gt;"} plus "md" = CustomData when there is custom data.
        /// Returns false (nothing delivered) when the device has not registered.
        /// </summary>
        public static async Task<bool> DeliverAsync(PushNotification notification, PushDelivery delivery = PushDelivery.Received)
        {
            var device = PushManager.Instance;
            if (!device.IsRegistered)
            {
                return false;
            }
            if (notification.Payload == null)
            {
                var payload = new Dictionary<string, string> { ["p"] = Guid.NewGuid().ToString("N").Substring(0, 12) };
                if (!string.IsNullOrEmpty(notification.CustomData))
                {
                    payload["md"] = notification.CustomData;
                }
                notification.Payload = JsonConvert.SerializeObject(payload);
            }
            var args = new PushNotificationEventArgs
            {
                FromBackground = delivery == PushDelivery.AcceptedFromBackground,
                Notification = notification
            };
            await device.RaiseAsync(delivery != PushDelivery.Received, args);
            return true;
        }

        private static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
