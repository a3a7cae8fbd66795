// Stand-in for the Android OS's part in starting the app (Android cannot be had on this machine): like the OS
// reading the app's manifest, it makes the [Application] class and calls OnCreate, starts the MainLauncher
// [Activity], and then hands the screen to the console runner (commands on standard input; `help` lists them;
// `push` is the push service delivering a notification).
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.Hosting;
using PushwooshSDK.DotNet.Core;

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
            ConsoleScreen.AddCommand("push", "<received|accepted|background> <id> <title> | <message>: a push notification arrives", Push);
            Launch(typeof(MainApplication).Assembly);
            ConsoleScreen.Run(Console.In, Console.Out);
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// The push service delivers a notification to the device (its message id in the custom data, as Pushwoosh sends it).
        /// </summary>
        static void Push(string[] args)
        {
            var delivery = (args.Length > 1 ? args[0].ToLowerInvariant() : "") switch
            {
                "received" => PushDelivery.Received,
                "accepted" => PushDelivery.Accepted,
                "background" => PushDelivery.AcceptedFromBackground,
                _ => throw new InvalidOperationException("push: say received, accepted or background, then the message id"),
            };
            var text = string.Join(" ", args.Skip(2)).Split('|', 2);
            var notification = new PushNotification
            {
                CustomData = $"{{\"uid\":\"{args[1]}\"}}",
                Title = text[0].Trim(),
                Message = text.Length > 1 ? text[1].Trim() : string.Empty
            };
            var delivered = PushwooshCloud.DeliverAsync(notification, delivery);
            if (delivered.IsCompleted && !delivered.Result)
                ConsoleScreen.WriteLine("[push] not delivered: the device has not registered for push notifications");
        }
    }
}
