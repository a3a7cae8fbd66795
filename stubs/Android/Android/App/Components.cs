// Stand-in for Mono.Android's Android.App Application, Activity and Service (Android cannot be had on this
// machine): the app components as the OS makes and drives them (the stand-in OS is Android.Runtime.AndroidDevice),
// with the lifecycle members the app, MAUI's hosting and the Android files override or call.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        /// <summary>Made by the OS (or the host standing in for it): it becomes the process's application.</summary>
        public Application()
        {
            Attach(new ContextImpl(this));
            AndroidDevice.ApplicationCreated(this);
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Attach(new ContextImpl(this));
            AndroidDevice.ApplicationCreated(this);
        }

        /// <summary>The application object of this process (a plain one if the host made none).</summary>
        public static Context Context => AndroidDevice.Application;

        public virtual void OnCreate()
        {
        }
    }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public class Activity : ContextWrapper
    {
        public Activity()
        {
            Attach(new ContextImpl(this));
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Attach(new ContextImpl(this));
        }

        public Application Application => (Application)AndroidDevice.Application;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>Starts an activity (of this app, or the OS's, e.g. a settings screen) whose result comes back to OnActivityResult.</summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidDevice.StartActivity(intent, this, requestCode);

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        // The OS's calls into the activity (Android's performCreate, dispatchActivityResult, ...).
        internal void PerformLaunch()
        {
            OnCreate(null);
            OnStart();
            OnResume();
        }

        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    [Register("android/app/Service", DoNotGenerateAcw = true)]
    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
            Attach(new ContextImpl(this));
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Attach(new ContextImpl(this));
        }

        public Application Application => (Application)AndroidDevice.Application;

        public virtual void OnCreate()
        {
        }

        public abstract IBinder OnBind(Intent intent);

        /// <summary>Service.onStartCommand's default: START_STICKY.</summary>
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }

        /// <summary>Makes this a foreground service showing the notification (see AndroidDevice.GetForegroundNotification).</summary>
        public void StartForeground(int id, Notification notification) => AndroidDevice.SetForeground(this, id, notification ?? throw new Java.Lang.IllegalArgumentException("null notification"));

        public void StopForeground(bool removeNotification) => AndroidDevice.SetForeground(this, 0, null);
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
    }
}
