// Stand-in for MAUI's Android platform layer (MAUI cannot be had on this machine): the Android application
// that makes the MAUI app from MauiProgram, the activity that shows it (on the console screen), and
// Platform.CurrentActivity. The Android main thread is the stand-in's UI thread.
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Services = CreateMauiApp().Services;
            Application = ConsoleScreen.OnUi(() => Services.GetRequiredService<IApplication>());
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ApplicationModel.Platform.Init(this, savedInstanceState);
            ConsoleScreen.Start((Microsoft.Maui.Controls.Application)MauiApplication.Current.Application);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
