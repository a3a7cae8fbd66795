// Stand-in for Java.Interop's JniPeerMembers and the JNI value types that generated bindings use (Android
// cannot be had on this machine): a binding's calls by JNI id, run on the stand-in VM (Jvm.cs).
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }

        JniPeerMembers JniPeerMembers { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    /// <summary>A JNI argument (a jvalue union).</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] byte z;
        [FieldOffset(0)] int i;
        [FieldOffset(0)] long j;
        [FieldOffset(0)] float f;
        [FieldOffset(0)] double d;
        [FieldOffset(0)] IntPtr l;

        public JniArgumentValue(bool value) : this() { z = value ? (byte)1 : (byte)0; }

        public JniArgumentValue(int value) : this() { i = value; }

        public JniArgumentValue(IntPtr value) : this() { l = value; }

        internal bool Z => z != 0;
        internal int I => i;
        internal long J => j;
        internal float F => f;
        internal double D => d;
        internal IntPtr L => l;
    }

    public sealed class JniType
    {
        internal JniType(JavaClass javaClass)
        {
            JavaClass = javaClass;
        }

        internal JavaClass JavaClass { get; }

        public string Name => JavaClass.Name;

        public JniObjectReference PeerReference => new JniObjectReference(JavaClass.Ref);
    }

    /// <summary>The Java members of one bound type: its class, and its instance and static methods by JNI id.</summary>
    public class JniPeerMembers
    {
        JniType jniPeerType;

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }

        public Type ManagedPeerType { get; }

        /// <summary>The Java class, found on first use.</summary>
        public JniType JniPeerType => jniPeerType ??= new JniType(Jvm.FindClass(JniPeerTypeName));

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        public sealed class JniInstanceMethods
        {
            readonly JniPeerMembers members;

            internal JniInstanceMethods(JniPeerMembers members)
            {
                this.members = members;
            }

            /// <summary>
            /// First half of a bound constructor: the bound type's own Java object is made at once (NewObject);
            /// a managed subclass's ACW object is only allocated, and constructed by FinishCreateInstance once
            /// its peer is set, so that the Java constructor's calls reach the managed overrides.
            /// </summary>
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                if (declaringType == members.ManagedPeerType)
                {
                    var args = Jvm.Arguments(constructorSignature, parameters);
                    return new JniObjectReference(Jvm.NewRef(Jvm.New(members.JniPeerType.JavaClass, constructorSignature, args)));
                }
                return new JniObjectReference(Jvm.NewRef(Jvm.Allocate(Jvm.ClassOf(declaringType))));
            }

            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
                if (self.GetType() == members.ManagedPeerType)
                    return;
                Jvm.Construct(Target(self), constructorSignature, Jvm.Arguments(constructorSignature, parameters));
            }

            public unsafe int InvokeNonvirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                (int)Invoke(encodedMember, self, parameters, members.JniPeerType.JavaClass);

            public unsafe bool InvokeNonvirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                (bool)Invoke(encodedMember, self, parameters, members.JniPeerType.JavaClass);

            public unsafe JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                new JniObjectReference(Jvm.NewRef(Invoke(encodedMember, self, parameters, members.JniPeerType.JavaClass)));

            public unsafe void InvokeNonvirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                Invoke(encodedMember, self, parameters, members.JniPeerType.JavaClass);

            /// <summary>
            /// A virtual call on the bound type itself; on a managed subclass (whose override called the base
            /// method) the Java method of the peer's bound class, as Java.Interop does.
            /// </summary>
            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                Invoke(encodedMember, self, parameters, self.GetType() == members.ManagedPeerType ? null : self.JniPeerMembers.JniPeerType.JavaClass);

            public unsafe JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                new JniObjectReference(Jvm.NewRef(Invoke(encodedMember, self, parameters, null)));

            static unsafe object Invoke(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters, JavaClass nonvirtualClass)
            {
                return Jvm.Call(Target(self), nonvirtualClass, encodedMember, Jvm.Arguments(encodedMember, parameters));
            }

            static JavaInstance Target(IJavaPeerable self)
            {
                var handle = self.PeerReference.Handle;
                if (handle == IntPtr.Zero)
                    throw new ArgumentException("The peer " + self.GetType().FullName + " has no Java object (it was disposed or never made).", nameof(self));
                return Jvm.DerefInstance(handle);
            }
        }

        public sealed class JniStaticMethods
        {
            readonly JniPeerMembers members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                this.members = members;
            }

            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
            {
                var javaClass = members.JniPeerType.JavaClass;
                if (!javaClass.StaticMethods.TryGetValue(encodedMember, out var method))
                    throw new Java.Lang.Throwable($"java.lang.NoSuchMethodError: no static method {encodedMember} in {javaClass.Name}");
                return new JniObjectReference(Jvm.NewRef(method(Jvm.Arguments(encodedMember, parameters))));
            }
        }
    }
}
