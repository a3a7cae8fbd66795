// Stand-in for Mono.Android's Java.Lang.Object, Java.Lang.Class and Java.Lang.Throwable (Android cannot be had
// on this machine): managed peers of Java objects in the stand-in VM, made and found by reference handle.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr handle;

        /// <summary>Creates the Java object of this type's class (its Android Callable Wrapper for a managed subclass).</summary>
        public unsafe Object()
        {
            if (handle != IntPtr.Zero)
                return; // preset by the Java side's activation
            var peer = JniPeerMembers.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(peer.Handle, JniHandleOwnership.TransferLocalRef);
            JniPeerMembers.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        /// <summary>The peer of an existing Java object (none for IntPtr.Zero).</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (this.handle != IntPtr.Zero)
                return; // preset by the Java side's activation
            SetHandle(handle, transfer);
        }

        public IntPtr Handle => handle;

        public JniObjectReference PeerReference => new JniObjectReference(handle);

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => _members.ManagedPeerType;

        /// <summary>getClass().</summary>
        public Class Class => GetObject<Class>(Jvm.NewRef(Jvm.DerefInstance(handle).Class), JniHandleOwnership.TransferLocalRef);

        /// <summary>Makes this the peer of the Java object behind <paramref name="value"/>, keeping a global reference.</summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
            {
                handle = IntPtr.Zero;
                return;
            }
            SetPeerHandle(value);
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                Jvm.DeleteRef(value);
        }

        /// <summary>Takes a global reference of its own to the Java object behind <paramref name="reference"/>.</summary>
        internal void SetPeerHandle(IntPtr reference)
        {
            var instance = Jvm.DerefInstance(reference);
            handle = Jvm.NewRef(instance);
            lock (instance)
                instance.Peer ??= this;
        }

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            try
            {
                return (T)(object)Jvm.GetPeer(handle, typeof(T));
            }
            finally
            {
                if ((transfer & (JniHandleOwnership.TransferLocalRef | JniHandleOwnership.TransferGlobalRef)) != 0)
                    Jvm.DeleteRef(handle);
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>Parts the peer from its Java object and releases the global reference.</summary>
        public void Dispose()
        {
            if (handle == IntPtr.Zero)
                return;
            var instance = Jvm.DerefInstance(handle);
            lock (instance)
                if (instance.Peer == this)
                    instance.Peer = null;
            Jvm.DeleteRef(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        /// <summary>The Java object's toString().</summary>
        public override string ToString()
        {
            if (handle == IntPtr.Zero)
                return base.ToString();
            return (string)Jvm.CallVirtual(Jvm.DerefInstance(handle), "toString.()Ljava/lang/String;");
        }
    }

    [Register("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed class Class : Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Class", typeof(Class));

        internal Class(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        /// <summary>The Java class of a managed type.</summary>
        public static Class FromType(Type type) =>
            GetObject<Class>(Jvm.NewRef(Jvm.ClassOf(type)), JniHandleOwnership.TransferLocalRef);

        /// <summary>getName(): the binary name, "androidx.navigation.NavOptions".</summary>
        public unsafe string Name =>
            JNIEnv.GetString(_members.InstanceMethods.InvokeNonvirtualObjectMethod("getName.()Ljava/lang/String;", this, null).Handle,
                JniHandleOwnership.TransferLocalRef);
    }

    /// <summary>A Java exception thrown by the Java side (others than those below name their Java class in the message).</summary>
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class NullPointerException : Throwable
    {
        public NullPointerException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : Throwable
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}
