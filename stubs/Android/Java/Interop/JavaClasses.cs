// Stand-in for the Java classes behind the bindings (no JVM, AndroidX or kotlinx jars can run here): the
// Java side of java.lang.Object/Class, java.util.ArrayList/HashSet, android.os.Bundle, kotlinx StateFlow and
// androidx.navigation NavOptions(.Builder), NavDestination, NavBackStackEntry and NavigatorState, written in
// C# after their Java/Kotlin sources, with the methods the bindings call by JNI id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Java.Interop
{
    internal static class JavaClasses
    {
        const string Entry = "Landroidx/navigation/NavBackStackEntry;";

        internal static void DefineAll()
        {
            var javaObject = Jvm.Define("java/lang/Object", null);
            var javaClass = Jvm.Define("java/lang/Class", "java/lang/Object");
            javaObject.Class = javaClass;
            javaClass.Class = javaClass;
            javaObject.Methods["<init>.()V"] = (self, args) => null;
            javaObject.Methods["toString.()Ljava/lang/String;"] = (self, args) => self.JavaToString();
            javaClass.Methods["getName.()Ljava/lang/String;"] = (self, args) => ((JavaClass)self).Name.Replace('/', '.');

            var list = Jvm.Define("java/util/ArrayList", "java/lang/Object", () => new JavaArrayList());
            Method<JavaArrayList>(list, "size.()I", (self, args) => self.Items.Count);
            Method<JavaArrayList>(list, "get.(I)Ljava/lang/Object;", (self, args) => self.Get((int)args[0]));
            var set = Jvm.Define("java/util/HashSet", "java/lang/Object", () => new JavaHashSet());
            Jvm.Define("java/util/LinkedHashSet", "java/util/HashSet");
            Method<JavaHashSet>(set, "size.()I", (self, args) => self.Items.Count);
            Method<JavaHashSet>(set, "contains.(Ljava/lang/Object;)Z", (self, args) => self.Contains(args[0]));

            var flow = Jvm.Define("kotlinx/coroutines/flow/StateFlowImpl", "java/lang/Object", () => new StateFlowImpl());
            Method<StateFlowImpl>(flow, "getValue.()Ljava/lang/Object;", (self, args) => self.Value);

            var bundle = Jvm.Define("android/os/Bundle", "java/lang/Object", () => new JavaBundle());
            Method<JavaBundle>(bundle, "<init>.()V", (self, args) => null);
            Method<JavaBundle>(bundle, "putString.(Ljava/lang/String;Ljava/lang/String;)V", (self, args) => self.Put((string)args[0], args[1]));
            Method<JavaBundle>(bundle, "getString.(Ljava/lang/String;)Ljava/lang/String;", (self, args) => self.Get((string)args[0]) as string);

            DefineNavOptions();
            DefineNavDestination();
            DefineNavBackStackEntry();
            DefineNavigatorState();
        }

        static void Method<T>(JavaClass javaClass, string id, Func<T, object[], object> body) where T : JavaInstance =>
            javaClass.Methods[id] = (self, args) => body((T)self, args);

        /// <summary>Kotlin's check of a non-null parameter.</summary>
        static T NotNull<T>(object value, string method, string parameter) where T : class =>
            (T)value ?? throw new Java.Lang.NullPointerException($"Parameter specified as non-null is null: method {method}, parameter {parameter}");

        /// <summary>java.lang.String.hashCode().</summary>
        static int JavaHashCode(string text)
        {
            int hash = 0;
            foreach (char c in text)
                hash = unchecked(31 * hash + c);
            return hash;
        }

        /// <summary>NavDestination.createRoute(route).</summary>
        static string CreateRoute(string route) => route != null ? "android-app://androidx.navigation/" + route : "";

        static string SimpleName(JavaClass javaClass) => javaClass.Name.Substring(javaClass.Name.LastIndexOfAny(new[] { '/', '$' }) + 1);

        static void DefineNavOptions()
        {
            var options = Jvm.Define("androidx/navigation/NavOptions", "java/lang/Object", () => new NavOptions());
            Method<NavOptions>(options, "getEnterAnim.()I", (self, args) => self.EnterAnim);
            Method<NavOptions>(options, "getExitAnim.()I", (self, args) => self.ExitAnim);
            Method<NavOptions>(options, "getPopEnterAnim.()I", (self, args) => self.PopEnterAnim);
            Method<NavOptions>(options, "getPopExitAnim.()I", (self, args) => self.PopExitAnim);
            Method<NavOptions>(options, "getPopUpTo.()I", (self, args) => self.PopUpToId);
            Method<NavOptions>(options, "getPopUpToId.()I", (self, args) => self.PopUpToId);
            Method<NavOptions>(options, "getPopUpToRoute.()Ljava/lang/String;", (self, args) => self.PopUpToRoute);
            Method<NavOptions>(options, "isPopUpToInclusive.()Z", (self, args) => self.PopUpToInclusive);
            Method<NavOptions>(options, "shouldLaunchSingleTop.()Z", (self, args) => self.SingleTop);
            Method<NavOptions>(options, "shouldPopUpToSaveState.()Z", (self, args) => self.PopUpToSaveState);
            Method<NavOptions>(options, "shouldRestoreState.()Z", (self, args) => self.RestoreState);

            // NavOptions.Builder: the Java-side way of making NavOptions.
            const string builderName = "androidx/navigation/NavOptions$Builder";
            const string returnsBuilder = ")L" + builderName + ";";
            var builder = Jvm.Define(builderName, "java/lang/Object", () => new NavOptions { PopUpToId = -1, EnterAnim = -1, ExitAnim = -1, PopEnterAnim = -1, PopExitAnim = -1 });
            Method<NavOptions>(builder, "<init>.()V", (self, args) => null);
            Method<NavOptions>(builder, "setLaunchSingleTop.(Z" + returnsBuilder, (self, args) => self.With(b => b.SingleTop = (bool)args[0]));
            Method<NavOptions>(builder, "setRestoreState.(Z" + returnsBuilder, (self, args) => self.With(b => b.RestoreState = (bool)args[0]));
            Method<NavOptions>(builder, "setPopUpTo.(IZZ" + returnsBuilder, (self, args) => self.With(b =>
            {
                b.PopUpToId = (int)args[0];
                b.PopUpToRoute = null;
                b.PopUpToInclusive = (bool)args[1];
                b.PopUpToSaveState = (bool)args[2];
            }));
            Method<NavOptions>(builder, "setPopUpTo.(Ljava/lang/String;ZZ" + returnsBuilder, (self, args) => self.With(b =>
            {
                b.PopUpToRoute = (string)args[0];
                b.PopUpToId = -1;
                b.PopUpToInclusive = (bool)args[1];
                b.PopUpToSaveState = (bool)args[2];
            }));
            Method<NavOptions>(builder, "setEnterAnim.(I" + returnsBuilder, (self, args) => self.With(b => b.EnterAnim = (int)args[0]));
            Method<NavOptions>(builder, "setExitAnim.(I" + returnsBuilder, (self, args) => self.With(b => b.ExitAnim = (int)args[0]));
            Method<NavOptions>(builder, "setPopEnterAnim.(I" + returnsBuilder, (self, args) => self.With(b => b.PopEnterAnim = (int)args[0]));
            Method<NavOptions>(builder, "setPopExitAnim.(I" + returnsBuilder, (self, args) => self.With(b => b.PopExitAnim = (int)args[0]));
            Method<NavOptions>(builder, "build.()Landroidx/navigation/NavOptions;", (self, args) =>
            {
                var built = (NavOptions)self.MemberwiseCopy();
                built.Class = options;
                built.Peer = null;
                // A route's popUpToId is its internal route's hash, as NavOptions' route constructor sets it.
                if (built.PopUpToRoute != null)
                    built.PopUpToId = JavaHashCode(CreateRoute(built.PopUpToRoute));
                return built;
            });
        }

        static void DefineNavDestination()
        {
            var destination = Jvm.Define("androidx/navigation/NavDestination", "java/lang/Object", () => new NavDestination());
            Method<NavDestination>(destination, "<init>.(Ljava/lang/String;)V", (self, args) =>
                self.NavigatorName = NotNull<string>(args[0], "androidx.navigation.NavDestination.<init>", "navigatorName"));
            Method<NavDestination>(destination, "getNavigatorName.()Ljava/lang/String;", (self, args) => self.NavigatorName);
            Method<NavDestination>(destination, "getId.()I", (self, args) => self.Id);
            Method<NavDestination>(destination, "setId.(I)V", (self, args) => self.Id = (int)args[0]);
            Method<NavDestination>(destination, "getRoute.()Ljava/lang/String;", (self, args) => self.Route);
            Method<NavDestination>(destination, "setRoute.(Ljava/lang/String;)V", (self, args) =>
            {
                var route = (string)args[0];
                if (route != null && string.IsNullOrWhiteSpace(route))
                    throw new Java.Lang.IllegalArgumentException("Cannot have an empty route");
                self.Id = route == null ? 0 : JavaHashCode(CreateRoute(route));
                return self.Route = route;
            });
        }

        static void DefineNavBackStackEntry()
        {
            var entry = Jvm.Define("androidx/navigation/NavBackStackEntry", "java/lang/Object", () => new NavBackStackEntry());
            Method<NavBackStackEntry>(entry, "getDestination.()Landroidx/navigation/NavDestination;", (self, args) => self.Destination);
            // The arguments are handed out as a copy, as NavBackStackEntry.getArguments() does.
            Method<NavBackStackEntry>(entry, "getArguments.()Landroid/os/Bundle;", (self, args) =>
                self.Arguments == null ? null : new JavaBundle { Class = self.Arguments.Class }.CopyFrom(self.Arguments));
            Method<NavBackStackEntry>(entry, "getId.()Ljava/lang/String;", (self, args) => self.Id);
            // NavBackStackEntry.Companion.create(context, destination, arguments, ...) with the host's
            // parameters (context, lifecycle state, view-model store, saved state) left at their defaults.
            entry.StaticMethods["create.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)" + Entry] = args => new NavBackStackEntry
            {
                Class = entry,
                Destination = NotNull<NavDestination>(args[0], "androidx.navigation.NavBackStackEntry$Companion.create", "destination"),
                Arguments = (JavaBundle)args[1],
                Id = Guid.NewGuid().ToString(),
            };
        }

        /// <summary>NavigatorState after its Kotlin source; entries compare by identity (NavBackStackEntry.equals compares each entry's own lifecycle objects).</summary>
        static void DefineNavigatorState()
        {
            const string name = "androidx.navigation.NavigatorState";
            var state = Jvm.Define("androidx/navigation/NavigatorState", "java/lang/Object", () => new NavigatorState());
            Method<NavigatorState>(state, "<init>.()V", (self, args) => null);
            Method<NavigatorState>(state, "getBackStack.()Lkotlinx/coroutines/flow/StateFlow;", (self, args) => self.BackStack);
            Method<NavigatorState>(state, "getTransitionsInProgress.()Lkotlinx/coroutines/flow/StateFlow;", (self, args) => self.Transitions);
            Method<NavigatorState>(state, "isNavigating.()Z", (self, args) => self.IsNavigating);
            Method<NavigatorState>(state, "setNavigating.(Z)V", (self, args) => self.IsNavigating = (bool)args[0]);
            state.Methods["createBackStackEntry.(Landroidx/navigation/NavDestination;Landroid/os/Bundle;)" + Entry] = null;

            Method<NavigatorState>(state, "push.(" + Entry + ")V", (self, args) =>
            {
                var entry = NotNull<JavaInstance>(args[0], name + ".push", "backStackEntry");
                lock (self)
                    self.BackStack.Value = self.Stack.Append(entry).ToList().ToJavaList();
                return null;
            });
            Method<NavigatorState>(state, "pushWithTransition.(" + Entry + ")V", (self, args) =>
            {
                var entry = NotNull<JavaInstance>(args[0], name + ".pushWithTransition", "backStackEntry");
                // An entry already on its way in (pushed and still transitioning) is left as it is.
                if (self.InTransition.Any(e => e == entry) && self.Stack.Any(e => e == entry))
                    return null;
                var previous = self.Stack.LastOrNull();
                if (previous != null)
                    self.AddTransition(previous);
                self.AddTransition(entry);
                return Jvm.CallVirtual(self, "push.(" + Entry + ")V", entry);
            });
            Method<NavigatorState>(state, "pop.(" + Entry + "Z)V", (self, args) =>
            {
                var popUpTo = NotNull<JavaInstance>(args[0], name + ".pop", "popUpTo");
                lock (self)
                    self.BackStack.Value = self.Stack.TakeWhile(e => e != popUpTo).ToList().ToJavaList();
                return null;
            });
            Method<NavigatorState>(state, "popWithTransition.(" + Entry + "Z)V", (self, args) =>
            {
                var popUpTo = NotNull<JavaInstance>(args[0], name + ".popWithTransition", "popUpTo");
                // An entry already on its way out (popped and still transitioning) is left as it is.
                if (self.InTransition.Any(e => e == popUpTo) && self.Stack.All(e => e != popUpTo))
                    return null;
                self.AddTransition(popUpTo);
                var stack = self.Stack;
                var incoming = stack.LastOrDefault(e => e != popUpTo && stack.LastIndexOf(e) < stack.LastIndexOf(popUpTo));
                if (incoming != null)
                    self.AddTransition(incoming);
                return Jvm.CallVirtual(self, "pop.(" + Entry + "Z)V", popUpTo, args[1]);
            });
            Method<NavigatorState>(state, "onLaunchSingleTop.(" + Entry + ")V", (self, args) =>
            {
                var entry = (NavBackStackEntry)NotNull<JavaInstance>(args[0], name + ".onLaunchSingleTop", "backStackEntry");
                lock (self)
                {
                    var stack = self.Stack;
                    int index = stack.FindLastIndex(e => ((NavBackStackEntry)e).Id == entry.Id);
                    if (index < 0)
                        throw new Java.Lang.Throwable($"java.lang.IndexOutOfBoundsException: Index -1 out of bounds for length {stack.Count}");
                    stack[index] = entry;
                    self.BackStack.Value = stack.ToJavaList();
                }
                return null;
            });
            Method<NavigatorState>(state, "markTransitionComplete.(" + Entry + ")V", (self, args) =>
            {
                var entry = NotNull<JavaInstance>(args[0], name + ".markTransitionComplete", "entry");
                self.Transitions.Value = new JavaHashSet { Items = self.InTransition.Where(e => e != entry).Cast<object>().ToList() }.As("java/util/LinkedHashSet");
                return null;
            });
        }

        static JavaInstance LastOrNull(this List<JavaInstance> list) => list.Count == 0 ? null : list[^1];

        static JavaArrayList ToJavaList(this List<JavaInstance> items) =>
            new JavaArrayList { Class = Jvm.FindClass("java/util/ArrayList"), Items = items.Cast<object>().ToList() };

        static T As<T>(this T instance, string javaClass) where T : JavaInstance
        {
            instance.Class = Jvm.FindClass(javaClass);
            return instance;
        }

        // ---- the Java objects ----

        sealed class JavaArrayList : JavaInstance
        {
            public List<object> Items = new();

            public object Get(int index) => index >= 0 && index < Items.Count ? Items[index]
                : throw new Java.Lang.Throwable($"java.lang.IndexOutOfBoundsException: Index {index} out of bounds for length {Items.Count}");

            public override string JavaToString() => "[" + string.Join(", ", Items.Select(ToJavaString)) + "]";
        }

        sealed class JavaHashSet : JavaInstance
        {
            public List<object> Items = new();

            /// <summary>By identity: Java's equals of the objects kept here (back stack entries) is identity too.</summary>
            public bool Contains(object item) => Items.Any(e => ReferenceEquals(e, item));

            public override string JavaToString() => "[" + string.Join(", ", Items.Select(ToJavaString)) + "]";
        }

        static string ToJavaString(object value) => value switch
        {
            null => "null",
            JavaInstance instance => (string)Jvm.CallVirtual(instance, "toString.()Ljava/lang/String;"),
            _ => value.ToString(),
        };

        sealed class StateFlowImpl : JavaInstance
        {
            volatile JavaInstance value;

            public JavaInstance Value { get => value; set => this.value = value; }
        }

        sealed class JavaBundle : JavaInstance
        {
            readonly List<KeyValuePair<string, object>> map = new();

            public object Put(string key, object value)
            {
                lock (map)
                {
                    map.RemoveAll(p => p.Key == key);
                    map.Add(new KeyValuePair<string, object>(key, value));
                }
                return null;
            }

            public object Get(string key)
            {
                lock (map)
                    return map.FirstOrDefault(p => p.Key == key).Value;
            }

            public JavaBundle CopyFrom(JavaBundle other)
            {
                lock (other.map)
                    map.AddRange(other.map);
                return this;
            }

            public override string JavaToString()
            {
                lock (map)
                    return "Bundle[{" + string.Join(", ", map.Select(p => p.Key + "=" + ToJavaString(p.Value))) + "}]";
            }
        }

        sealed class NavOptions : JavaInstance
        {
            public bool SingleTop, RestoreState, PopUpToInclusive, PopUpToSaveState;
            public int PopUpToId, EnterAnim, ExitAnim, PopEnterAnim, PopExitAnim;
            public string PopUpToRoute;

            /// <summary>A builder setter: changes the builder and returns it.</summary>
            public NavOptions With(Action<NavOptions> change)
            {
                change(this);
                return this;
            }

            public JavaInstance MemberwiseCopy() => (JavaInstance)MemberwiseClone();
        }

        sealed class NavDestination : JavaInstance
        {
            public string NavigatorName, Route;
            public int Id;

            public override string JavaToString() =>
                SimpleName(Class) + "(0x" + Id.ToString("x") + ")" + (string.IsNullOrWhiteSpace(Route) ? "" : " route=" + Route);
        }

        sealed class NavBackStackEntry : JavaInstance
        {
            public NavDestination Destination;
            public JavaBundle Arguments;
            public string Id;

            public override string JavaToString() => SimpleName(Class) + "(" + Id + ") destination=" + ToJavaString(Destination);
        }

        sealed class NavigatorState : JavaInstance
        {
            public readonly StateFlowImpl BackStack = new() { Value = new List<JavaInstance>().ToJavaList() };
            public readonly StateFlowImpl Transitions = new() { Value = new JavaHashSet().As("java/util/LinkedHashSet") };
            public volatile bool IsNavigating;

            public NavigatorState()
            {
                BackStack.Class = Transitions.Class = Jvm.FindClass("kotlinx/coroutines/flow/StateFlowImpl");
            }

            /// <summary>A copy of the back stack's current list.</summary>
            public List<JavaInstance> Stack => ((JavaArrayList)BackStack.Value).Items.Cast<JavaInstance>().ToList();

            public List<JavaInstance> InTransition => ((JavaHashSet)Transitions.Value).Items.Cast<JavaInstance>().ToList();

            /// <summary>transitionsInProgress.value = transitionsInProgress.value + entry (a new set).</summary>
            public void AddTransition(JavaInstance entry)
            {
                var items = InTransition;
                if (!items.Any(e => e == entry))
                    items.Add(entry);
                Transitions.Value = new JavaHashSet { Items = items.Cast<object>().ToList() }.As("java/util/LinkedHashSet");
            }
        }
    }
}
