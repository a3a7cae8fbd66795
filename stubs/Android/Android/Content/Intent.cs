// Stand-in for Mono.Android's Android.Content Intent, IntentFilter, ComponentName, BroadcastReceiver,
// IServiceConnection and their flags (Android cannot be had on this machine): the members the Android
// files call, with the intent's extras kept as Android keeps them (typed values by name).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Intent", DoNotGenerateAcw = true)]
    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>An explicit intent for a component of this app.</summary>
        public Intent(Context packageContext, Java.Lang.Class cls)
        {
            Component = new ComponentName(packageContext.PackageName, cls.Name);
        }

        public Intent(Context packageContext, Type type) : this(packageContext, Java.Lang.Class.FromType(type))
        {
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public Intent AddFlags([GeneratedEnum] ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, byte[] value) => Put(name, value);

        Intent Put(string name, object value)
        {
            lock (extras)
                extras[name] = value;
            return this;
        }

        /// <summary>The extra of that name if it has that type (Android logs a ClassCastException and gives the default otherwise).</summary>
        T Get<T>(string name, T defaultValue)
        {
            lock (extras)
                return extras.TryGetValue(name, out var value) && value is T typed ? typed : defaultValue;
        }

        public string GetStringExtra(string name) => Get<string>(name, null);

        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);

        public long GetLongExtra(string name, long defaultValue) => Get(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);

        public byte[] GetByteArrayExtra(string name) => Get<byte[]>(name, null);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
                parts.Add("act=" + Action);
            if (Flags != 0)
                parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Data != null)
                parts.Add("dat=" + Data);
            if (Component != null)
                parts.Add("cmp=" + Component.PackageName + "/" + Component.ClassName);
            lock (extras)
                if (extras.Count > 0)
                    parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    [Register("android/content/IntentFilter", DoNotGenerateAcw = true)]
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action)
        {
            lock (actions)
                if (!actions.Contains(action))
                    actions.Add(action);
        }

        /// <summary>IntentFilter.matchAction: the filter lists the intent's action.</summary>
        public bool MatchAction(string action)
        {
            lock (actions)
                return action != null && actions.Contains(action);
        }
    }

    [Register("android/content/ComponentName", DoNotGenerateAcw = true)]
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        /// <summary>The component's Java class name ("crc64….BackgroundService").</summary>
        public string ClassName { get; }

        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    [Register("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }

    [Flags]
    public enum ForegroundService
    {
        Location = 8,
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources (its drawables are the Resource designer's ids).</summary>
    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }
    }
}
