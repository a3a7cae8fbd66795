// Stand-in only (the Java side of the stand-in VM; no such class exists in Java.Interop): what Java code
// would do on Android, for examples and tests: create a Java object and call a Java method, virtually, as
// Java does, so that a method overridden by a managed subclass reaches the managed override through its
// [Register] connector (GetXxxHandler returns the native delegate; n_Xxx runs with (jnienv, this, args...)).
using System;

namespace Java.Interop
{
    public static class JavaSide
    {
        /// <summary>
        /// Java's <c>new</c>: <paramref name="jniClass"/> is a Java class name ("androidx/navigation/NavOptions$Builder",
        /// or the name a managed subclass is registered under, whose managed peer is then activated);
        /// <paramref name="constructorSignature"/> its JNI signature. Returns a local reference.
        /// </summary>
        public static IntPtr New(string jniClass, string constructorSignature = "()V", params object[] args)
        {
            var values = JavaValues(constructorSignature, args);
            return Jvm.NewRef(Jvm.New(Jvm.FindClass(jniClass), constructorSignature, values));
        }

        /// <summary>
        /// Java's <c>self.method(args)</c> by JNI id ("createBackStackEntry.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)Landroidx/navigation/NavBackStackEntry;").
        /// Arguments: references (IntPtr), strings, and boxed primitives; an object result comes back as a new
        /// local reference (IntPtr), a primitive one boxed, void as null.
        /// </summary>
        public static object Call(IntPtr self, string encodedMember, params object[] args)
        {
            var result = Jvm.CallVirtual(Jvm.DerefInstance(self), encodedMember, JavaValues(encodedMember, args));
            return Jvm.IsReference(Jvm.ParseSignature(encodedMember).Return) ? Jvm.NewRef(result) : result;
        }

        static object[] JavaValues(string signature, object[] args)
        {
            args ??= new object[] { null };
            var types = Jvm.ParseSignature(signature).Args;
            if (types.Length != args.Length)
                throw new ArgumentException($"{signature} takes {types.Length} arguments, not {args.Length}.");
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                bool reference = Jvm.IsReference(types[i]);
                if (reference != (args[i] == null || args[i] is IntPtr || args[i] is string))
                    throw new ArgumentException($"Argument {i} of {signature} must be {(reference ? "a reference" : types[i])}.");
                values[i] = args[i] is IntPtr handle ? Jvm.Deref(handle) : args[i];
            }
            return values;
        }
    }
}
