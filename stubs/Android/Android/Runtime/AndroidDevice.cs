// Stand-in only (the Android OS of the one device this program runs on; no such class exists in Mono.Android):
// the device values the code reads, set here by hosts and tests; the OS's work behind Context (broadcast
// delivery, activities, services) and what the OS received, to be observed (broadcasts sent, activities
// started, foreground notifications, the log); and activity results answered to the activity that asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Java.Interop;

namespace Android.Runtime
{
    public static class AndroidDevice
    {
        static readonly object sync = new();
        static Application application;
        static Activity topActivity;
        static Resources resources;
        static readonly List<(ContextImpl Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new();
        static readonly List<Intent> broadcasts = new();
        static readonly List<Intent> startedActivities = new();
        static readonly List<(Activity Activity, int RequestCode)> waitingForResult = new();
        static readonly List<ServiceRecord> services = new();
        static readonly Dictionary<Service, Notification> foreground = new();
        static readonly List<string> logcat = new();
        const int LogcatSize = 1000;

        // ---- device values ----

        /// <summary>The API level (Build.VERSION.SdkInt).</summary>
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;

        /// <summary>Whether the user gave the app "all files access" (Android.OS.Environment.IsExternalStorageManager).</summary>
        public static bool IsExternalStorageManager { get; set; }

        /// <summary>The app's package name (Context.PackageName).</summary>
        public static string PackageName { get; set; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant() ?? "app";

        // ---- what the OS received ----

        /// <summary>The intents sent with Context.SendBroadcast, oldest first.</summary>
        public static IReadOnlyList<Intent> SentBroadcasts
        {
            get { lock (sync) return broadcasts.ToArray(); }
        }

        /// <summary>The intents of the activities started (StartActivity, StartActivityForResult, PendingIntent.Send), oldest first.</summary>
        public static IReadOnlyList<Intent> StartedActivities
        {
            get { lock (sync) return startedActivities.ToArray(); }
        }

        /// <summary>The services that are running (created and not yet destroyed).</summary>
        public static IReadOnlyList<Service> RunningServices
        {
            get { lock (sync) return services.Select(s => s.Service).ToArray(); }
        }

        /// <summary>The notification a service shows while it is in the foreground; null when it is not.</summary>
        public static Notification GetForegroundNotification(Service service)
        {
            lock (sync)
                return foreground.TryGetValue(service, out var notification) ? notification : null;
        }

        /// <summary>The log ("I/Tag: message"), oldest first; the last 1000 lines, as logcat's ring buffer.</summary>
        public static IReadOnlyList<string> Logcat
        {
            get { lock (sync) return logcat.ToArray(); }
        }

        /// <summary>
        /// The user comes back from an activity started for a result: OnActivityResult is delivered to the
        /// activity that asked with this request code (the oldest such request). False if none is waiting.
        /// </summary>
        public static bool AnswerActivityResult(int requestCode, Result resultCode, Intent data = null)
        {
            Activity activity;
            lock (sync)
            {
                int index = waitingForResult.FindIndex(w => w.RequestCode == requestCode);
                if (index < 0)
                    return false;
                activity = waitingForResult[index].Activity;
                waitingForResult.RemoveAt(index);
            }
            activity.DispatchActivityResult(requestCode, resultCode, data);
            return true;
        }

        // ---- the OS's work ----

        internal static Application Application
        {
            get
            {
                lock (sync)
                    if (application != null)
                        return application;
                return new Application();
            }
        }

        /// <summary>The newest application object is this process's application.</summary>
        internal static void ApplicationCreated(Application created)
        {
            lock (sync)
            {
                application = created;
                resources = new Resources();
            }
        }

        internal static Resources Resources
        {
            get { lock (sync) return resources ??= new Resources(); }
        }

        internal static int WriteLog(char priority, string tag, string message)
        {
            var line = $"{priority}/{tag}: {message}";
            lock (sync)
            {
                logcat.Add(line);
                if (logcat.Count > LogcatSize)
                    logcat.RemoveAt(0);
            }
            return line.Length;
        }

        internal static Intent RegisterReceiver(ContextImpl context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (sync)
                receivers.Add((context, receiver, filter));
            return null; // no sticky intent
        }

        internal static void UnregisterReceiver(ContextImpl context, BroadcastReceiver receiver)
        {
            lock (sync)
                if (receivers.RemoveAll(r => r.Context == context && r.Receiver == receiver) > 0)
                    return;
            throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>
        /// Delivers the intent to every registered receiver whose filter matches its action, synchronously on
        /// the sending thread (Android posts it to the main looper; here it is done before SendBroadcast returns).
        /// </summary>
        internal static void SendBroadcast(Intent intent)
        {
            List<(ContextImpl Context, BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            lock (sync)
            {
                broadcasts.Add(intent);
                targets = receivers.Where(r => r.Filter.MatchAction(intent.Action)).ToList();
            }
            foreach (var target in targets)
                target.Receiver.OnReceive(target.Context.Outer, intent);
        }

        /// <summary>
        /// Starts an activity: one of this app's is made and brought to the front (OnCreate, OnStart, OnResume),
        /// unless SingleTop finds it on top already; others (the OS's screens, the browser) are only recorded.
        /// </summary>
        internal static void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            lock (sync)
            {
                startedActivities.Add(intent);
                if (caller != null && requestCode >= 0)
                    waitingForResult.Add((caller, requestCode));
            }
            var type = ComponentType(intent, typeof(Activity));
            if (type == null)
                return;
            lock (sync)
                if ((intent.Flags & ActivityFlags.SingleTop) != 0 && topActivity?.GetType() == type)
                    return; // already on top: Android hands the intent to that activity instead of making one
            var activity = Create<Activity>(type);
            lock (sync)
                topActivity = activity;
            activity.PerformLaunch();
        }

        sealed class ServiceRecord
        {
            public Service Service;
            public ComponentName Name;
            public bool Started, BinderMade;
            public IBinder Binder;
            public int LastStartId;
            public readonly List<IServiceConnection> Connections = new();
        }

        /// <summary>The running service the intent names; made (and OnCreate called) if <paramref name="create"/>.</summary>
        static ServiceRecord FindService(Intent intent, bool create)
        {
            var type = ComponentType(intent, typeof(Service));
            if (type == null)
                return null;
            lock (sync)
            {
                var running = services.FirstOrDefault(s => s.Service.GetType() == type);
                if (running != null || !create)
                    return running;
            }
            var record = new ServiceRecord { Service = Create<Service>(type), Name = new ComponentName(PackageName, intent.Component.ClassName) };
            lock (sync)
                services.Add(record);
            record.Service.OnCreate();
            return record;
        }

        internal static ComponentName StartService(Intent intent)
        {
            var record = FindService(intent, true);
            if (record == null)
                return null;
            int startId;
            lock (sync)
            {
                record.Started = true;
                startId = ++record.LastStartId;
            }
            record.Service.OnStartCommand(intent, 0, startId);
            return record.Name;
        }

        internal static bool StopService(Intent intent)
        {
            var record = FindService(intent, false);
            if (record == null)
                return false;
            lock (sync)
                record.Started = false;
            DestroyIfUnused(record);
            return true;
        }

        /// <summary>
        /// Binds the service (made if AutoCreate and not running): its OnBind binder (asked once) is handed to
        /// the connection's OnServiceConnected with the service's component name, before BindService returns.
        /// </summary>
        internal static bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            var record = FindService(intent, (flags & Bind.AutoCreate) != 0);
            if (record == null)
                return false;
            bool makeBinder;
            lock (sync)
            {
                makeBinder = !record.BinderMade;
                record.BinderMade = true;
                record.Connections.Add(connection);
            }
            if (makeBinder)
                record.Binder = record.Service.OnBind(intent);
            if (record.Binder != null)
                connection.OnServiceConnected(record.Name, record.Binder);
            return true;
        }

        /// <summary>Unbinds; the service is destroyed when nothing binds it any more and it was not started.</summary>
        internal static void UnbindService(IServiceConnection connection)
        {
            ServiceRecord record;
            lock (sync)
            {
                record = services.FirstOrDefault(s => s.Connections.Contains(connection))
                    ?? throw new Java.Lang.IllegalArgumentException("Service not registered: " + connection);
                record.Connections.Remove(connection);
            }
            DestroyIfUnused(record);
        }

        static void DestroyIfUnused(ServiceRecord record)
        {
            lock (sync)
            {
                if (record.Started || record.Connections.Count > 0 || !services.Remove(record))
                    return;
            }
            record.Service.OnDestroy();
            lock (sync)
                foreground.Remove(record.Service);
        }

        /// <summary>Service.StartForeground (a notification) and StopForeground (null).</summary>
        internal static void SetForeground(Service service, int id, Notification notification)
        {
            lock (sync)
            {
                if (notification != null)
                    foreground[service] = notification;
                else
                    foreground.Remove(service);
            }
        }

        /// <summary>The managed type of the app component an explicit intent names, if it is of the wanted kind.</summary>
        static Type ComponentType(Intent intent, Type kind)
        {
            var className = intent?.Component?.ClassName;
            if (className == null)
                return null;
            try
            {
                var type = Jvm.FindClass(className.Replace('.', '/')).AcwType;
                return type != null && kind.IsAssignableFrom(type) ? type : null;
            }
            catch (Java.Lang.Throwable)
            {
                return null; // not a class of this app
            }
        }

        static T Create<T>(Type type)
        {
            try
            {
                return (T)Activator.CreateInstance(type, nonPublic: true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
