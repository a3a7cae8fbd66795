// Stand-in for the Java VM behind Mono.Android (no JVM can run here): a plain VM that holds Java objects
// by reference handle, knows the stand-in Java classes (JavaClasses.cs) and the Android Callable Wrappers
// of managed subclasses, and runs instance calls by their JNI id ("push.(Landroidx/navigation/NavBackStackEntry;)V").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Android.Runtime;

namespace Java.Interop
{
    /// <summary>A Java object of the stand-in VM; its managed peer once one exists.</summary>
    internal class JavaInstance
    {
        public JavaClass Class;
        public Java.Lang.Object Peer;

        /// <summary>Java's toString().</summary>
        public virtual string JavaToString() =>
            Class.Name.Replace('/', '.') + "@" + RuntimeHelpers.GetHashCode(this).ToString("x");
    }

    /// <summary>The body of a Java method: (this, arguments) to result (null for void).</summary>
    internal delegate object JavaMethod(JavaInstance self, object[] args);

    /// <summary>A Java class; itself a java.lang.Class object.</summary>
    internal sealed class JavaClass : JavaInstance
    {
        public readonly string Name;
        public readonly JavaClass Super;
        /// <summary>The managed type of an Android Callable Wrapper class; null for a Java class.</summary>
        public readonly Type AcwType;
        /// <summary>Makes the (unconstructed) object of this class; null to take the superclass's.</summary>
        public Func<JavaInstance> Allocate;
        /// <summary>Instance methods and constructors ("&lt;init&gt;.(sig)V") by JNI id; a null body is abstract.</summary>
        public readonly Dictionary<string, JavaMethod> Methods = new();
        public readonly Dictionary<string, Func<object[], object>> StaticMethods = new();
        /// <summary>The class's global reference.</summary>
        public IntPtr Ref;

        public JavaClass(string name, JavaClass super, Type acwType)
        {
            Name = name;
            Super = super;
            AcwType = acwType;
        }

        /// <summary>Method look-up as JNI's GetMethodID: this class, then its superclasses.</summary>
        public bool TryFind(string id, out JavaMethod method)
        {
            for (var c = this; c != null; c = c.Super)
                if (c.Methods.TryGetValue(id, out method))
                    return true;
            method = null;
            return false;
        }

        public override string JavaToString() => "class " + Name.Replace('/', '.');
    }

    /// <summary>The VM: references, classes, object creation, calls and the managed peers.</summary>
    internal static class Jvm
    {
        static readonly object sync = new();
        static readonly Dictionary<IntPtr, object> refs = new();
        static long lastRef;
        static readonly Dictionary<string, JavaClass> classes = new();
        static readonly Dictionary<Type, JavaClass> classOfType = new();
        static readonly ConcurrentDictionary<string, (string[] Args, string Return)> signatures = new();
        static Dictionary<string, Type> typeMap = new();
        static int scannedAssemblies;

        /// <summary>The JNIEnv* handed to native methods (one environment for every thread).</summary>
        internal static readonly IntPtr Env = new IntPtr(0x7e4e);

        static Jvm()
        {
            JavaClasses.DefineAll();
        }

        // ---- references ----

        /// <summary>A new reference to a Java value (IntPtr.Zero for null); it stays valid until deleted.</summary>
        internal static IntPtr NewRef(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            lock (sync)
            {
                var handle = new IntPtr(++lastRef << 3);
                refs.Add(handle, value);
                return handle;
            }
        }

        internal static object Deref(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (sync)
            {
                if (refs.TryGetValue(handle, out var value))
                    return value;
            }
            throw new InvalidOperationException($"JNI DETECTED ERROR IN APPLICATION: use of invalid jobject 0x{handle:x}");
        }

        internal static void DeleteRef(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return;
            lock (sync)
                refs.Remove(handle);
        }

        internal static JavaInstance DerefInstance(IntPtr handle)
        {
            var value = Deref(handle);
            return value as JavaInstance
                ?? throw new InvalidCastException($"The Java object 0x{handle:x} ({value?.GetType().Name ?? "null"}) has no managed peer type.");
        }

        // ---- classes ----

        /// <summary>Defines a stand-in Java class.</summary>
        internal static JavaClass Define(string name, string super, Func<JavaInstance> allocate = null)
        {
            lock (sync)
                return Add(new JavaClass(name, super == null ? null : classes[super], null) { Allocate = allocate });
        }

        static JavaClass Add(JavaClass cls)
        {
            classes[cls.Name] = cls;
            cls.Class = classes.TryGetValue("java/lang/Class", out var classClass) ? classClass : cls;
            cls.Ref = NewRef(cls);
            return cls;
        }

        /// <summary>JNI FindClass: a stand-in class, or the class of a managed type registered under that name.</summary>
        internal static JavaClass FindClass(string name)
        {
            lock (sync)
            {
                if (classes.TryGetValue(name, out var cls))
                    return cls;
                var type = LookUpType(name);
                if (type != null)
                    return ClassOf(type);
            }
            throw new Java.Lang.Throwable("java.lang.NoClassDefFoundError: " + name);
        }

        /// <summary>
        /// The Java class of a managed type: for a bound type ([Register(DoNotGenerateAcw = true)]) the Java
        /// class of that name (a stand-in class, or a plain one where the binding does its work on the managed
        /// side); for a managed subclass its Android Callable Wrapper.
        /// </summary>
        internal static JavaClass ClassOf(Type type)
        {
            lock (sync)
            {
                if (classOfType.TryGetValue(type, out var cls))
                    return cls;
                var register = type.GetCustomAttribute<RegisterAttribute>(false);
                if (register != null && register.DoNotGenerateAcw)
                {
                    if (!classes.TryGetValue(register.Name, out cls))
                        cls = Add(new JavaClass(register.Name, ClassOf(type.BaseType), null));
                }
                else
                {
                    cls = Add(CreateAcw(type, register?.Name ?? AcwName(type)));
                }
                classOfType[type] = cls;
                return cls;
            }
        }

        /// <summary>
        /// The Android Callable Wrapper of a managed subclass: its Java methods are the overridden methods
        /// whose base carries [Register(name, signature, connector)], bound to the native method that the
        /// connector (the static GetXxxHandler) returns.
        /// </summary>
        static JavaClass CreateAcw(Type type, string name)
        {
            var cls = new JavaClass(name, ClassOf(type.BaseType), type);
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var method in type.GetMethods(declared))
            {
                var definition = method.GetBaseDefinition();
                if (definition == method)
                    continue;
                var register = definition.GetCustomAttribute<RegisterAttribute>(false);
                if (register == null || string.IsNullOrEmpty(register.Connector) || register.Signature == null)
                    continue;
                cls.Methods[register.Name + "." + register.Signature] = NativeMethod(definition.DeclaringType, register);
            }
            return cls;
        }

        /// <summary>Xamarin's default ACW name: "crc64" + a CRC-64 of "namespace:assembly" + "/" + (Outer_)Name.</summary>
        static string AcwName(Type type)
        {
            ulong crc = ulong.MaxValue;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(type.Namespace + ":" + type.Assembly.GetName().Name))
            {
                crc ^= (ulong)b << 56;
                for (int i = 0; i < 8; i++)
                    crc = (crc & (1UL << 63)) != 0 ? (crc << 1) ^ 0x42F0E1EBA9EA3693UL : crc << 1;
            }
            var name = type.Name;
            for (var outer = type.DeclaringType; outer != null; outer = outer.DeclaringType)
                name = outer.Name + "_" + name;
            return "crc64" + (~crc).ToString("x16") + "/" + name;
        }

        static JavaMethod NativeMethod(Type declaringType, RegisterAttribute register)
        {
            var connector = register.Connector.Split(':', 2);
            var holder = connector.Length > 1 ? Type.GetType(connector[1].Trim(), true) : declaringType;
            var getHandler = holder.GetMethod(connector[0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?? throw new MissingMethodException(holder.FullName, connector[0]);
            var signature = ParseSignature(register.Signature);
            Delegate native = null;
            return (self, args) =>
            {
                native ??= (Delegate)getHandler.Invoke(null, null);
                var locals = new List<IntPtr>();
                try
                {
                    var call = new object[args.Length + 2];
                    call[0] = Env;
                    call[1] = Local(locals, self);
                    for (int i = 0; i < args.Length; i++)
                        call[i + 2] = IsReference(signature.Args[i]) ? Local(locals, args[i]) : args[i];
                    var result = native.DynamicInvoke(call);
                    if (!IsReference(signature.Return))
                        return result;
                    var handle = (IntPtr)result;
                    var value = Deref(handle);
                    DeleteRef(handle);
                    return value;
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
                finally
                {
                    locals.ForEach(DeleteRef);
                }
            };
        }

        static IntPtr Local(List<IntPtr> locals, object value)
        {
            var handle = NewRef(value);
            locals.Add(handle);
            return handle;
        }

        /// <summary>The managed type registered under a Java class name ([Register] on the type), or null.</summary>
        static Type LookUpType(string name)
        {
            lock (sync)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (!typeMap.TryGetValue(name, out var type) && assemblies.Length != scannedAssemblies)
                {
                    scannedAssemblies = assemblies.Length;
                    typeMap = ScanTypeMap(assemblies);
                    typeMap.TryGetValue(name, out type);
                }
                return type;
            }
        }

        static Dictionary<string, Type> ScanTypeMap(Assembly[] assemblies)
        {
            var map = new Dictionary<string, Type>();
            var self = typeof(Jvm).Assembly;
            foreach (var assembly in assemblies)
            {
                if (assembly != self && !assembly.GetReferencedAssemblies().Any(a => a.Name == self.GetName().Name))
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    var register = type.IsInterface ? null : type.GetCustomAttribute<RegisterAttribute>(false);
                    // Of a class and its Invoker (both registered under one name) the class is kept.
                    if (register != null && (!map.TryGetValue(register.Name, out var known) || known.IsSubclassOf(type)))
                        map[register.Name] = type;
                }
            }
            return map;
        }

        // ---- objects ----

        internal static JavaInstance Allocate(JavaClass cls)
        {
            var c = cls;
            while (c.Allocate == null && c.Super != null)
                c = c.Super;
            var instance = c.Allocate?.Invoke() ?? new JavaInstance();
            instance.Class = cls;
            return instance;
        }

        /// <summary>Runs a constructor ("&lt;init&gt;.(sig)V", as the ACW constructors chain to the superclass's).</summary>
        internal static void Construct(JavaInstance instance, string signature, object[] args)
        {
            if (!instance.Class.TryFind("<init>." + signature, out var constructor))
                throw new Java.Lang.Throwable($"java.lang.NoSuchMethodError: no constructor {signature} in {instance.Class.Name}");
            constructor(instance, args);
        }

        /// <summary>
        /// Java's "new": allocates, constructs, and, for an Android Callable Wrapper, activates its managed
        /// peer (the managed constructor matching the Java one, or the (IntPtr, JniHandleOwnership) one).
        /// </summary>
        internal static JavaInstance New(JavaClass cls, string signature, object[] args)
        {
            var instance = Allocate(cls);
            Construct(instance, signature, args);
            if (cls.AcwType != null && instance.Peer == null)
                Activate(instance, cls.AcwType, signature);
            return instance;
        }

        static void Activate(JavaInstance instance, Type type, string signature)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var handle = NewRef(instance);
            try
            {
                var defaultConstructor = signature == "()V" ? type.GetConstructor(any, Type.EmptyTypes) : null;
                if (defaultConstructor != null)
                {
                    var peer = (Java.Lang.Object)RuntimeHelpers.GetUninitializedObject(type);
                    peer.SetPeerHandle(handle);
                    defaultConstructor.Invoke(peer, null);
                }
                else
                {
                    CreatePeer(type, handle);
                }
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                DeleteRef(handle);
            }
        }

        /// <summary>The managed peer of a Java object, made with its type's activation constructor if it has none.</summary>
        internal static Java.Lang.Object GetPeer(IntPtr handle, Type wanted)
        {
            var instance = DerefInstance(handle);
            var peer = instance.Peer;
            if (peer != null)
                return peer;
            try
            {
                return CreatePeer(PeerType(instance.Class, wanted), handle);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Java.Lang.Object CreatePeer(Type type, IntPtr handle)
        {
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) })
                ?? throw new MissingMethodException($"No constructor found for {type.FullName}::.ctor(System.IntPtr, Android.Runtime.JniHandleOwnership)");
            return (Java.Lang.Object)constructor.Invoke(new object[] { handle, JniHandleOwnership.DoNotTransfer });
        }

        /// <summary>The most derived managed type of the object's class chain that fits; an Invoker for abstract ones.</summary>
        static Type PeerType(JavaClass cls, Type wanted)
        {
            var type = wanted;
            for (var c = cls; c != null; c = c.Super)
            {
                var mapped = c.AcwType ?? LookUpType(c.Name);
                if (mapped != null && wanted.IsAssignableFrom(mapped))
                {
                    type = mapped;
                    break;
                }
            }
            if (type.IsAbstract || type.IsInterface)
                type = type.Assembly.GetType(type.FullName + "Invoker", true);
            return type;
        }

        // ---- calls ----

        internal static (string[] Args, string Return) ParseSignature(string encoded)
        {
            return signatures.GetOrAdd(encoded, id =>
            {
                var open = id.IndexOf('(');
                var close = id.IndexOf(')');
                var args = new List<string>();
                for (int i = open + 1; i < close;)
                {
                    int start = i;
                    while (id[i] == '[')
                        i++;
                    i = id[i] == 'L' ? id.IndexOf(';', i) + 1 : i + 1;
                    args.Add(id.Substring(start, i - start));
                }
                return (args.ToArray(), id.Substring(close + 1));
            });
        }

        internal static bool IsReference(string descriptor) => descriptor[0] == 'L' || descriptor[0] == '[';

        /// <summary>A call of a Java method on an object: virtual from its class, or nonvirtual from the given class.</summary>
        internal static object Call(JavaInstance self, JavaClass from, string id, object[] args)
        {
            if (!(from ?? self.Class).TryFind(id, out var method))
                throw new Java.Lang.Throwable($"java.lang.NoSuchMethodError: no method {id} in {(from ?? self.Class).Name}");
            if (method == null)
                throw new Java.Lang.Throwable($"java.lang.AbstractMethodError: abstract method {id} of {self.Class.Name}");
            return method(self, args);
        }

        /// <summary>Java code's "this.method(args)".</summary>
        internal static object CallVirtual(JavaInstance self, string id, params object[] args) => Call(self, null, id, args);

        /// <summary>The Java values behind JNI arguments.</summary>
        internal static unsafe object[] Arguments(string id, JniArgumentValue* parameters)
        {
            var types = ParseSignature(id).Args;
            var args = new object[types.Length];
            for (int i = 0; i < types.Length; i++)
                args[i] = types[i][0] switch
                {
                    'Z' => parameters[i].Z,
                    'I' => parameters[i].I,
                    'J' => parameters[i].J,
                    'F' => parameters[i].F,
                    'D' => parameters[i].D,
                    'L' or '[' => Deref(parameters[i].L),
                    _ => throw new NotSupportedException("JNI argument type " + types[i]),
                };
            return args;
        }
    }
}
