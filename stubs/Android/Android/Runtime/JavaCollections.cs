// Stand-in for Mono.Android's Android.Runtime.JavaList and JavaSet (Android cannot be had on this machine):
// the peers of java.util.ArrayList and java.util.HashSet objects (a StateFlow's list or set value),
// reading them through the stand-in VM.
using System;
using System.Collections;
using Java.Interop;

namespace Android.Runtime
{
    [Register("java/util/ArrayList", DoNotGenerateAcw = true)]
    public class JavaList : Java.Lang.Object, IEnumerable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/util/ArrayList", typeof(JavaList));

        public JavaList(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe int Count => _members.InstanceMethods.InvokeNonvirtualInt32Method("size.()I", this, null);

        /// <summary>The element: the peer of a Java object, or a string.</summary>
        public unsafe object this[int index]
        {
            get
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(index);
                return JavaValue(_members.InstanceMethods.InvokeNonvirtualObjectMethod("get.(I)Ljava/lang/Object;", this, args).Handle);
            }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0, count = Count; i < count; i++)
                yield return this[i];
        }

        internal static object JavaValue(IntPtr handle) =>
            Jvm.Deref(handle) is string text ? JNIEnv.GetString(handle, JniHandleOwnership.TransferLocalRef)
                : GetObject<Java.Lang.Object>(handle, JniHandleOwnership.TransferLocalRef);
    }

    [Register("java/util/HashSet", DoNotGenerateAcw = true)]
    public class JavaSet : Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/util/HashSet", typeof(JavaSet));

        public JavaSet(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe int Count => _members.InstanceMethods.InvokeNonvirtualInt32Method("size.()I", this, null);

        public unsafe bool Contains(Java.Lang.Object item)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(item == null ? IntPtr.Zero : item.Handle);
            return _members.InstanceMethods.InvokeNonvirtualBooleanMethod("contains.(Ljava/lang/Object;)Z", this, args);
        }
    }
}
