// Stand-in for Mono.Android's Android.OS members (Android cannot be had on this machine): Bundle (bound to
// the stand-in VM's android.os.Bundle), Binder/IBinder, the device's Build.VERSION and Environment values
// (set through Android.Runtime.AndroidDevice) and the service start values.
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.OS
{
    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("android/os/Bundle", typeof(Bundle));

        internal Bundle(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public unsafe Bundle() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            var peer = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(peer.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe void PutString(string key, string value)
        {
            IntPtr nativeKey = JNIEnv.NewString(key);
            IntPtr nativeValue = JNIEnv.NewString(value);
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[2];
                args[0] = new JniArgumentValue(nativeKey);
                args[1] = new JniArgumentValue(nativeValue);
                _members.InstanceMethods.InvokeNonvirtualVoidMethod("putString.(Ljava/lang/String;Ljava/lang/String;)V", this, args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(nativeKey);
                JNIEnv.DeleteLocalRef(nativeValue);
            }
        }

        public unsafe string GetString(string key)
        {
            IntPtr nativeKey = JNIEnv.NewString(key);
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(nativeKey);
                return JNIEnv.GetString(_members.InstanceMethods.InvokeNonvirtualObjectMethod("getString.(Ljava/lang/String;)Ljava/lang/String;", this, args).Handle,
                    JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(nativeKey);
            }
        }
    }

    public interface IBinder : IJavaObject
    {
    }

    /// <summary>A local binder: a bound client in this process gets this very object.</summary>
    [Register("android/os/Binder", DoNotGenerateAcw = true)]
    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level (AndroidDevice.SdkInt).</summary>
            public static BuildVersionCodes SdkInt => AndroidDevice.SdkInt;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
    }

    public static class Environment
    {
        /// <summary>Whether the user gave this app "all files access" (AndroidDevice.IsExternalStorageManager).</summary>
        public static bool IsExternalStorageManager => AndroidDevice.IsExternalStorageManager;
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }
}
