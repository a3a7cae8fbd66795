// Stand-in for the XAML source generator of Microsoft.Maui.Controls (MAUI cannot be had on this machine):
// for each .xaml file with x:Class it emits the partial class with a field per x:Name and an
// InitializeComponent() that inflates the embedded XAML at run time (Microsoft.Maui.Controls.Xaml.XamlLoader).
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Maui.Generator
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string MauiNamespace = "http://schemas.microsoft.com/dotnet/2021/maui";
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";

        /// <summary>CLR namespaces that the default XAML namespace stands for.</summary>
        static readonly string[] DefaultClrNamespaces =
        {
            "Microsoft.Maui.Controls",
            "Microsoft.Maui.Controls.Shapes",
            "Microsoft.Maui",
            "Microsoft.Maui.Graphics",
            "Microsoft.Maui.Controls.Compatibility",
        };

        static readonly DiagnosticDescriptor InvalidXaml = new DiagnosticDescriptor(
            "MAUIX001", "Invalid XAML", "{0}: {1}", "Xaml", DiagnosticSeverity.Error, true);

        static readonly DiagnosticDescriptor UnknownType = new DiagnosticDescriptor(
            "MAUIX002", "Unknown XAML element type", "{0}: the type of x:Name '{1}' ({2}) cannot be resolved; the field is typed object",
            "Xaml", DiagnosticSeverity.Warning, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, cancel) =>
                {
                    pair.Right.GetOptions(pair.Left).TryGetValue("build_metadata.AdditionalFiles.MauiXamlResource", out string resource);
                    return new XamlFile(pair.Left.Path, pair.Left.GetText(cancel)?.ToString(), resource);
                });

            context.RegisterSourceOutput(files.Collect().Combine(context.CompilationProvider),
                (spc, pair) => Generate(spc, pair.Left, pair.Right));
        }

        sealed class XamlFile
        {
            public readonly string Path;
            public readonly string Text;
            public readonly string Resource;

            public XamlFile(string path, string text, string resource)
            {
                Path = path;
                Text = text;
                Resource = resource;
            }
        }

        static void Generate(SourceProductionContext spc, ImmutableArray<XamlFile> files, Compilation compilation)
        {
            var seen = new HashSet<string>();
            foreach (var file in files)
            {
                if (file.Text == null)
                    continue;
                XDocument doc;
                try
                {
                    doc = XDocument.Parse(file.Text, LoadOptions.SetLineInfo);
                }
                catch (XmlException ex)
                {
                    spc.ReportDiagnostic(Diagnostic.Create(InvalidXaml, Location.None, file.Path, ex.Message));
                    continue;
                }
                var root = doc.Root;
                string className = (string)root.Attribute(XName.Get("Class", XamlNamespace));
                if (string.IsNullOrEmpty(className))
                    continue;
                if (!seen.Add(className))
                {
                    spc.ReportDiagnostic(Diagnostic.Create(InvalidXaml, Location.None, file.Path, "x:Class " + className + " is used by more than one XAML file"));
                    continue;
                }

                var fields = new List<KeyValuePair<string, string>>();
                CollectNames(root, fields, compilation, spc, file.Path);
                string resource = string.IsNullOrEmpty(file.Resource) ? System.IO.Path.GetFileName(file.Path) : file.Resource.Replace('\\', '/');
                spc.AddSource(className + ".xaml.g.cs", SourceText.From(Emit(className, resource, fields), Encoding.UTF8));
            }
        }

        /// <summary>Collects the x:Name fields of the page's name scope (names inside templates belong to the template).</summary>
        static void CollectNames(XElement element, List<KeyValuePair<string, string>> fields, Compilation compilation, SourceProductionContext spc, string path)
        {
            bool isPropertyElement = element.Name.LocalName.Contains(".");
            if (!isPropertyElement)
            {
                string name = (string)element.Attribute(XName.Get("Name", XamlNamespace));
                if (!string.IsNullOrEmpty(name) && element.Parent != null)
                {
                    var type = ResolveType(element, compilation);
                    if (type == null)
                        spc.ReportDiagnostic(Diagnostic.Create(UnknownType, Location.None, path, name, element.Name.LocalName));
                    string typeName = type == null ? "object" : type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                    if (!fields.Any(f => f.Key == name))
                        fields.Add(new KeyValuePair<string, string>(name, typeName));
                }
                string local = element.Name.LocalName;
                if (local == "DataTemplate" || local == "ControlTemplate")
                    return;
            }
            foreach (var child in element.Elements())
                CollectNames(child, fields, compilation, spc, path);
        }

        static INamedTypeSymbol ResolveType(XElement element, Compilation compilation)
        {
            string ns = element.Name.NamespaceName;
            string name = element.Name.LocalName;
            if (ns == MauiNamespace || ns == FormsNamespace)
            {
                foreach (var clrNamespace in DefaultClrNamespaces)
                {
                    var type = compilation.GetTypeByMetadataName(clrNamespace + "." + name);
                    if (type != null)
                        return type;
                }
                return null;
            }
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal) || ns.StartsWith("using:", StringComparison.Ordinal))
            {
                string clrNamespace = ns.Substring(ns.IndexOf(':') + 1);
                int semicolon = clrNamespace.IndexOf(';');
                if (semicolon >= 0)
                    clrNamespace = clrNamespace.Substring(0, semicolon);
                return compilation.GetTypeByMetadataName(clrNamespace.Trim() + "." + name);
            }
            return null;
        }

        static string Emit(string className, string resource, List<KeyValuePair<string, string>> fields)
        {
            int dot = className.LastIndexOf('.');
            string ns = dot < 0 ? null : className.Substring(0, dot);
            string name = className.Substring(dot + 1);
            string indent = ns == null ? "" : "    ";

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated>Generated from XAML by Maui.Generator.</auto-generated>");
            sb.AppendLine("#nullable disable");
            sb.AppendLine("#pragma warning disable CS0169, CS0414, CS0649");
            if (ns != null)
            {
                sb.Append("namespace ").AppendLine(ns);
                sb.AppendLine("{");
            }
            sb.Append(indent).Append("partial class ").AppendLine(name);
            sb.Append(indent).AppendLine("{");
            foreach (var field in fields)
            {
                sb.Append(indent).AppendLine("    [global::System.CodeDom.Compiler.GeneratedCode(\"Maui.Generator\", \"1.0\")]");
                sb.Append(indent).Append("    private ").Append(field.Value).Append(' ').Append(field.Key).AppendLine(";");
            }
            sb.AppendLine();
            sb.Append(indent).AppendLine("    [global::System.CodeDom.Compiler.GeneratedCode(\"Maui.Generator\", \"1.0\")]");
            sb.Append(indent).AppendLine("    private void InitializeComponent()");
            sb.Append(indent).AppendLine("    {");
            sb.Append(indent).Append("        ");
            if (fields.Count > 0)
                sb.Append("global::Microsoft.Maui.Controls.Internals.INameScope nameScope = ");
            sb.Append("global::Microsoft.Maui.Controls.Xaml.XamlLoader.Load(this, typeof(global::")
                .Append(className).Append("), ").Append(Literal(resource)).AppendLine(");");
            foreach (var field in fields)
            {
                sb.Append(indent).Append("        ").Append(field.Key).Append(" = (").Append(field.Value).Append(")nameScope.FindByName(")
                    .Append(Literal(field.Key)).AppendLine(");");
            }
            sb.Append(indent).AppendLine("    }");
            sb.Append(indent).AppendLine("}");
            if (ns != null)
                sb.AppendLine("}");
            return sb.ToString();
        }

        static string Literal(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
