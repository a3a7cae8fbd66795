// Stand-in for Mono.Android's Android.Content.Context and ContextWrapper (Android cannot be had on this
// machine): the context members the Android files and the hosts call; ContextWrapper hands them to its
// base context, whose work the stand-in OS does (ContextImpl, Android.Runtime.AndroidDevice).
using System;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public abstract class Context : Java.Lang.Object
    {
        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Context ApplicationContext { get; }

        public abstract Resources Resources { get; }

        public abstract string PackageName { get; }

        /// <summary>Delivers the intent to every registered receiver whose filter matches its action.</summary>
        public abstract void SendBroadcast(Intent intent);

        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);

        public abstract void UnregisterReceiver(BroadcastReceiver receiver);

        public abstract void StartActivity(Intent intent);

        public abstract ComponentName StartService(Intent service);

        public abstract ComponentName StartForegroundService(Intent service);

        public abstract bool StopService(Intent name);

        public abstract bool BindService(Intent service, IServiceConnection conn, [GeneratedEnum] Bind flags);

        public abstract void UnbindService(IServiceConnection conn);
    }

    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper(Context @base)
        {
            baseContext = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The app's components (application, activity, service) get their base context from the OS.</summary>
        internal ContextWrapper()
        {
        }

        public Context BaseContext => baseContext;

        /// <summary>Set once, by the OS, when it makes the component.</summary>
        protected virtual void AttachBaseContext(Context @base)
        {
            if (baseContext != null)
                throw new InvalidOperationException("Base context already set");
            baseContext = @base;
        }

        internal void Attach(Context @base) => AttachBaseContext(@base);

        Context Base => baseContext ?? throw new Java.Lang.NullPointerException("Attempt to invoke a Context method on a null base context");

        public override Context ApplicationContext => Base.ApplicationContext;

        public override Resources Resources => Base.Resources;

        public override string PackageName => Base.PackageName;

        public override void SendBroadcast(Intent intent) => Base.SendBroadcast(intent);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Base.RegisterReceiver(receiver, filter);

        public override void UnregisterReceiver(BroadcastReceiver receiver) => Base.UnregisterReceiver(receiver);

        public override void StartActivity(Intent intent) => Base.StartActivity(intent);

        public override ComponentName StartService(Intent service) => Base.StartService(service);

        public override ComponentName StartForegroundService(Intent service) => Base.StartForegroundService(service);

        public override bool StopService(Intent name) => Base.StopService(name);

        public override bool BindService(Intent service, IServiceConnection conn, [GeneratedEnum] Bind flags) => Base.BindService(service, conn, flags);

        public override void UnbindService(IServiceConnection conn) => Base.UnbindService(conn);
    }

    /// <summary>The OS's context of one component; its work is done by the stand-in OS.</summary>
    [Register("android/app/ContextImpl", DoNotGenerateAcw = true)]
    internal sealed class ContextImpl : Context
    {
        public ContextImpl(Context outer)
        {
            Outer = outer;
        }

        /// <summary>The component this is the base context of.</summary>
        public Context Outer { get; }

        public override Context ApplicationContext => Android.App.Application.Context;

        public override Resources Resources => AndroidDevice.Resources;

        public override string PackageName => AndroidDevice.PackageName;

        public override void SendBroadcast(Intent intent) => AndroidDevice.SendBroadcast(intent);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => AndroidDevice.RegisterReceiver(this, receiver, filter);

        public override void UnregisterReceiver(BroadcastReceiver receiver) => AndroidDevice.UnregisterReceiver(this, receiver);

        public override void StartActivity(Intent intent) => AndroidDevice.StartActivity(intent, null, -1);

        public override ComponentName StartService(Intent service) => AndroidDevice.StartService(service);

        public override ComponentName StartForegroundService(Intent service) => AndroidDevice.StartService(service);

        public override bool StopService(Intent name) => AndroidDevice.StopService(name);

        public override bool BindService(Intent service, IServiceConnection conn, [GeneratedEnum] Bind flags) => AndroidDevice.BindService(service, conn, flags);

        public override void UnbindService(IServiceConnection conn) => AndroidDevice.UnbindService(conn);
    }
}
