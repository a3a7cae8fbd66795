// Stand-in for the type resolution of Microsoft.Maui.Controls.Xaml (MAUI cannot be had on this machine):
// maps XAML element names (default MAUI namespace, x: namespace, clr-namespace:) to CLR types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml
{
    internal static class XamlTypes
    {
        public const string MauiNamespace = "http://schemas.microsoft.com/dotnet/2021/maui";
        public const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        public const string XNamespace2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        public const string XNamespace2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>CLR namespaces that the default XAML namespace stands for, in lookup order.</summary>
        static readonly string[] DefaultClrNamespaces =
        {
            "Microsoft.Maui.Controls",
            "Microsoft.Maui.Controls.Shapes",
            "Microsoft.Maui",
            "Microsoft.Maui.Graphics",
            "Microsoft.Maui.Controls.Compatibility",
        };

        static readonly Dictionary<string, Type> XPrimitives = new Dictionary<string, Type>
        {
            ["String"] = typeof(string),
            ["Object"] = typeof(object),
            ["Boolean"] = typeof(bool),
            ["Char"] = typeof(char),
            ["Byte"] = typeof(byte),
            ["Int16"] = typeof(short),
            ["Int32"] = typeof(int),
            ["Int64"] = typeof(long),
            ["Single"] = typeof(float),
            ["Double"] = typeof(double),
            ["Decimal"] = typeof(decimal),
            ["TimeSpan"] = typeof(TimeSpan),
            ["DateTime"] = typeof(DateTime),
            ["Uri"] = typeof(Uri),
            ["Type"] = typeof(Type),
        };

        static readonly ConcurrentDictionary<string, Type> Cache = new ConcurrentDictionary<string, Type>();

        public static bool IsX(XNamespace ns)
        {
            return ns.NamespaceName == XNamespace2009 || ns.NamespaceName == XNamespace2006;
        }

        public static bool IsMaui(XNamespace ns)
        {
            return ns.NamespaceName == MauiNamespace || ns.NamespaceName == FormsNamespace;
        }

        /// <summary>The CLR type of a XAML name, or null.</summary>
        public static Type Resolve(XNamespace ns, string name, Assembly hint)
        {
            string key = ns.NamespaceName + "|" + name + "|" + hint?.FullName;
            if (Cache.TryGetValue(key, out var cached))
                return cached;
            var type = ResolveUncached(ns.NamespaceName, name, hint);
            if (type != null)
                Cache[key] = type;
            return type;
        }

        static Type ResolveUncached(string ns, string name, Assembly hint)
        {
            if (ns == XNamespace2009 || ns == XNamespace2006)
                return XPrimitives.TryGetValue(name, out var primitive) ? primitive : null;

            if (ns == MauiNamespace || ns == FormsNamespace)
            {
                foreach (var clrNamespace in DefaultClrNamespaces)
                {
                    var type = FindType(clrNamespace + "." + name, null, hint);
                    if (type != null)
                        return type;
                }
                return null;
            }

            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal) || ns.StartsWith("using:", StringComparison.Ordinal))
            {
                string clrNamespace = ns.Substring(ns.IndexOf(':') + 1);
                string assemblyName = null;
                int semicolon = clrNamespace.IndexOf(';');
                if (semicolon >= 0)
                {
                    string rest = clrNamespace.Substring(semicolon + 1).Trim();
                    clrNamespace = clrNamespace.Substring(0, semicolon);
                    if (rest.StartsWith("assembly=", StringComparison.Ordinal))
                        assemblyName = rest.Substring("assembly=".Length).Trim();
                }
                return FindType(clrNamespace.Trim() + "." + name, assemblyName, hint);
            }
            return null;
        }

        /// <summary>Finds a type by full name: in the named assembly if it loads, else in the caller's
        /// assembly and those it references, else in every loaded assembly.</summary>
        static Type FindType(string fullName, string assemblyName, Assembly hint)
        {
            if (!string.IsNullOrEmpty(assemblyName))
            {
                var named = TryLoad(new AssemblyName(assemblyName));
                var type = named?.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            foreach (var assembly in CandidateAssemblies(hint))
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        static IEnumerable<Assembly> CandidateAssemblies(Assembly hint)
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>();
            if (hint != null)
                queue.Enqueue(hint);
            queue.Enqueue(typeof(BindableObject).Assembly);
            queue.Enqueue(typeof(XamlTypes).Assembly);
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (!seen.Add(assembly.FullName))
                    continue;
                yield return assembly;
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (seen.Contains(reference.FullName) || IsFrameworkName(reference.Name))
                        continue;
                    var loaded = TryLoad(reference);
                    if (loaded != null)
                        queue.Enqueue(loaded);
                }
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                if (seen.Add(assembly.FullName))
                    yield return assembly;
            }
        }

        static bool IsFrameworkName(string name)
        {
            return name == "netstandard" || name == "mscorlib" || name.StartsWith("System", StringComparison.Ordinal);
        }

        static Assembly TryLoad(AssemblyName name)
        {
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
