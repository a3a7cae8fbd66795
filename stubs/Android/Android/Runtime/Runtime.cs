// Stand-in for Mono.Android's Android.Runtime interop members (Android cannot be had on this machine):
// the attributes, handle helpers and peer-member type that generated bindings and the Android files use,
// working on the stand-in VM (Java/Interop/Jvm.cs).
using System;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>The Java name (and, on members, JNI signature and connector) a managed type or member binds.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; set; }

        public string Connector { get; set; }

        /// <summary>True on bound types: their Java class exists already, no Android Callable Wrapper is made.</summary>
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    public static class JNIEnv
    {
        /// <summary>The string behind a java.lang.String reference (null for IntPtr.Zero).</summary>
        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var text = (string)Jvm.Deref(value);
            if ((transfer & (JniHandleOwnership.TransferLocalRef | JniHandleOwnership.TransferGlobalRef)) != 0)
                Jvm.DeleteRef(value);
            return text;
        }

        public static IntPtr NewString(string text) => Jvm.NewRef(text);

        /// <summary>A new local reference to a peer's Java object.</summary>
        public static IntPtr ToLocalJniHandle(IJavaObject value) =>
            value == null || value.Handle == IntPtr.Zero ? IntPtr.Zero : Jvm.NewRef(Jvm.Deref(value.Handle));

        public static void DeleteLocalRef(IntPtr handle) => Jvm.DeleteRef(handle);
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// The delegate registered as a Java native method. Mono.Android wraps it to carry managed exceptions
        /// over to Java; in the stand-in VM both sides are managed, so exceptions pass as they are.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg ?? throw new ArgumentNullException(nameof(dlg));
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this rebases library resource ids onto the app's at first use. Here the ids are the
        /// Resource designer's constants as compiled, so there is nothing to rebase.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
