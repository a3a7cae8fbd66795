// Stand-in for the Pushwoosh SDK (PushwooshSDK.DotNet.Core; the package cannot be had on this machine):
// PushManager and its event and tag types, the members that Renvetro's PushProvider and MainPage use.
// Registration, tags and notifications go through PushwooshCloud, the push service's side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PushwooshSDK.DotNet.Core
{
    /// <summary>A failed push call (e.g. registration).</summary>
    public class PushwooshError : EventArgs
    {
        public int Code { get; set; }
        public string Message { get; set; }

        public PushwooshError()
        {
        }

        public PushwooshError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public override string ToString() => $"Pushwoosh error {Code}: {Message}";
    }

    /// <summary>A push notification as it reaches the app.</summary>
    public class PushNotification
    {
        /// <summary>The custom data sent with the push (a JSON text), or null.</summary>
        public string CustomData { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        /// <summary>The whole payload as JSON; on Android e.g. {"p":"hash","md":"{\"uid\":\"123\"}"}.</summary>
        public string Payload { get; set; }
    }

    public class PushNotificationEventArgs : EventArgs
    {
        /// <summary>True when the app was in the background when the notification came.</summary>
        public bool FromBackground { get; set; }
        public PushNotification Notification { get; set; }
    }

    /// <summary>
    /// A device's tags: names with a string, list or integer value.
    /// </summary>
    public class TagsBundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public TagsBundle()
        {
        }

        internal TagsBundle(IDictionary<string, object> tags)
        {
            foreach (var pair in tags)
            {
                values[pair.Key] = pair.Value;
            }
        }

        public IReadOnlyDictionary<string, object> Values => values;

        public TagsBundle PutString(string key, string value)
        {
            values[key] = value;
            return this;
        }

        public TagsBundle PutList(string key, List<string> value)
        {
            values[key] = value == null ? null : (IReadOnlyList<string>)value.ToList();
            return this;
        }

        public TagsBundle PutInteger(string key, int value)
        {
            values[key] = value;
            return this;
        }
    }

    /// <summary>The outcome of an asynchronous call: Result, or Error when it failed.</summary>
    public class PushwooshResult<T>
    {
        public T Result { get; set; }
        public PushwooshError Error { get; set; }
        public bool IsSuccess => Error == null;
    }

    /// <summary>
    /// The app's entry to the push service. Push events are raised on the thread whose
    /// SynchronizationContext was current when Register() was called (the app's main thread, as
    /// Pushwoosh does on Android); when there was none, on the thread that delivers the push.
    /// </summary>
    public class PushManager
    {
        private SynchronizationContext eventContext;

        private PushManager()
        {
        }

        public static PushManager Instance { get; } = new PushManager();

        public string PushToken { get; private set; }
        public string AppCode { get; private set; }
        public string HardwareId { get; private set; }
        public bool ShowPushNotificationAlerts { get; set; }

        public event EventHandler<PushNotificationEventArgs> PushAccepted;
        public event EventHandler<PushNotificationEventArgs> PushReceived;
        public event EventHandler Registered;
        public event EventHandler<PushwooshError> RegisterError;

        internal bool IsRegistered => !string.IsNullOrEmpty(PushToken);

        /// <summary>
        /// Registers this device with the push service: sets PushToken, AppCode and HardwareId
        /// (stable for this device and app) and raises Registered.
        /// </summary>
        public void Register()
        {
            eventContext = SynchronizationContext.Current;
            try
            {
                AppCode = PushwooshCloud.AppCode;
                HardwareId = PushwooshCloud.DeviceHardwareId;
                PushToken = PushwooshCloud.Register(HardwareId);
            }
            catch (Exception ex)
            {
                RegisterError?.Invoke(this, new PushwooshError(1, ex.Message));
                return;
            }
            Registered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Loads this device's tags from the push service.</summary>
        public Task<PushwooshResult<TagsBundle>> LoadTagsAsync()
        {
            var result = new PushwooshResult<TagsBundle>();
            if (!IsRegistered)
            {
                result.Error = new PushwooshError(2, "The device is not registered for push notifications.");
            }
            else
            {
                result.Result = new TagsBundle(PushwooshCloud.TagsOf(HardwareId).ToDictionary(p => p.Key, p => p.Value));
            }
            return Task.FromResult(result);
        }

        /// <summary>Sends tags to the push service: they are set on this device (other tags stay).</summary>
        public Task SendTagsAsync(TagsBundle tags)
        {
            if (!IsRegistered)
            {
                return Task.FromException(new InvalidOperationException("The device is not registered for push notifications."));
            }
            PushwooshCloud.SetTags(HardwareId, tags.Values);
            return Task.CompletedTask;
        }

        /// <summary>Raises PushReceived or PushAccepted on the event thread; completes when the handlers have run.</summary>
        internal Task RaiseAsync(bool accepted, PushNotificationEventArgs args)
        {
            void Raise()
            {
                var handler = accepted ? PushAccepted : PushReceived;
                handler?.Invoke(this, args);
            }

            var context = eventContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                Raise();
                return Task.CompletedTask;
            }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            context.Post(_ =>
            {
                try
                {
                    Raise();
                    done.SetResult();
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task;
        }
    }
}
