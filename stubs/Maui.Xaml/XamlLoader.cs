// Stand-in for the run-time XAML loader of Microsoft.Maui.Controls.Xaml (MAUI cannot be had on this machine):
// InitializeComponent() (emitted by Maui.Generator) calls XamlLoader.Load, which inflates the page's embedded
// XAML onto the existing instance and returns the page's name scope.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Xaml
{
    public static class XamlLoader
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> ResourcesByClass =
            new ConcurrentDictionary<Assembly, Dictionary<string, string>>();

        /// <summary>Inflates the XAML of <paramref name="callingType"/> (the embedded resource
        /// <paramref name="resourceName"/>, else the one whose x:Class names the type) onto <paramref name="view"/>.</summary>
        /// <returns>The name scope holding the x:Name elements of the page.</returns>
        public static INameScope Load(object view, Type callingType, string resourceName)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (callingType == null)
                throw new ArgumentNullException(nameof(callingType));

            string source = resourceName;
            string xaml = ReadResource(callingType.Assembly, resourceName);
            if (xaml == null && ResourcesByClass.GetOrAdd(callingType.Assembly, IndexResources).TryGetValue(callingType.FullName, out source))
                xaml = ReadResource(callingType.Assembly, source);
            if (xaml == null)
                throw new InvalidOperationException($"No embedded XAML resource for {callingType.FullName} in {callingType.Assembly.GetName().Name}");

            var document = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            var scope = new NameScope();
            if (view is BindableObject bindable)
                NameScope.SetNameScope(bindable, scope);
            var inflater = new XamlInflater(view, callingType.Assembly, source, scope, new List<object>());
            inflater.Populate(view, document.Root, null);
            return scope;
        }

        static string ReadResource(Assembly assembly, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (var stream = assembly.GetManifestResourceStream(name) ?? assembly.GetManifestResourceStream(name.Replace('/', '\\')))
            {
                if (stream == null)
                    return null;
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>x:Class → resource name, for every .xaml resource of the assembly.</summary>
        static Dictionary<string, string> IndexResources(Assembly assembly)
        {
            var index = new Dictionary<string, string>();
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    var root = XDocument.Parse(ReadResource(assembly, name)).Root;
                    string className = (string)root.Attribute(XName.Get("Class", XamlTypes.XNamespace2009));
                    if (className != null && !index.ContainsKey(className))
                        index[className] = name;
                }
                catch (System.Xml.XmlException)
                {
                }
            }
            return index;
        }
    }
}
