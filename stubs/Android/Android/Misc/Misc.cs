// Stand-in for the smaller Mono.Android namespaces the Android files use (Android cannot be had on this
// machine): Android.Net.Uri, Android.Provider.Settings, Android.Util.Log (writing to the stand-in OS's log),
// Android.Views.ActionMode and the Android.Widget namespace.
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>A URI from its encoded string, "package:com.example.app".</summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new Java.Lang.NullPointerException("uriString"));

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>Writes an info line to the log (AndroidDevice.Logcat); returns the bytes written.</summary>
        public static int Info(string tag, string msg) => AndroidDevice.WriteLog('I', tag, msg);

        public static int Error(string tag, string msg) => AndroidDevice.WriteLog('E', tag, msg);
    }
}

namespace Android.Views
{
    [Register("android/view/ActionMode", DoNotGenerateAcw = true)]
    public abstract class ActionMode : Java.Lang.Object
    {
    }
}

namespace Android.Widget
{
    /// <summary>The Android files import Android.Widget but use none of its types; this keeps the namespace.</summary>
    internal static class NamespaceHolder
    {
    }
}
