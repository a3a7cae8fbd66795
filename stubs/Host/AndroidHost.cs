// Stand-in for the Android OS's part in starting the app (Android cannot be had on this machine): like the OS
// reading the app's manifest, it makes the [Application] class and calls OnCreate, starts the MainLauncher
// [Activity], and then hands the screen to the console runner (commands on standard input; `help` lists them).
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.Hosting;

namespace Renvetro.Host
{
    public static class AndroidHost
    {
        /// <summary>
        /// Starts the app in the given assembly: its application, then its main activity.
        /// </summary>
        public static void Launch(Assembly app)
        {
            var applicationType = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var application = (Android.App.Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();

            var mainActivity = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            application.StartActivity(new Intent(application, mainActivity));
        }

        public static int Main(string[] args)
        {
            Launch(typeof(MainApplication).Assembly);
            ConsoleScreen.Run(Console.In, Console.Out);
            Environment.Exit(0);
            return 0;
        }
    }
}
