// Stand-in for the XAML object builder of Microsoft.Maui.Controls.Xaml (MAUI cannot be had on this machine):
// creates the elements by reflection and sets their attributes, property elements, attached properties,
// content, resources, markup extensions, OnPlatform values, data templates, names and event handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Xaml
{
    internal sealed class XamlLoadException : Exception
    {
        public XamlLoadException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    internal sealed class XamlInflater
    {
        /// <summary>The platform that OnPlatform chooses.</summary>
        const string Platform = "Android";

        static readonly XName XName_Name = XName.Get("Name", XamlTypes.XNamespace2009);
        static readonly XName XName_Key = XName.Get("Key", XamlTypes.XNamespace2009);
        static readonly XName XName_TypeArguments = XName.Get("TypeArguments", XamlTypes.XNamespace2009);

        readonly object root;
        readonly Assembly assembly;
        readonly string source;
        readonly INameScope scope;

        /// <summary>The objects being built, outermost first (resources are looked up through them).</summary>
        readonly List<object> parents;

        public XamlInflater(object root, Assembly assembly, string source, INameScope scope, List<object> parents)
        {
            this.root = root;
            this.assembly = assembly;
            this.source = source;
            this.scope = scope;
            this.parents = parents;
        }

        // ---- elements ----

        /// <summary>Builds the object (or value) that an element stands for.</summary>
        public object Build(XElement element)
        {
            try
            {
                if (XamlTypes.IsX(element.Name.Namespace))
                    return BuildXValue(element);
                if (XamlTypes.IsMaui(element.Name.Namespace) && element.Name.LocalName == "OnPlatform")
                    return BuildOnPlatform(element);

                var type = ResolveElementType(element);
                if (typeof(DataTemplate).IsAssignableFrom(type))
                    return BuildTemplate(element);

                var obj = Create(type, element, out var consumed);
                Populate(obj, element, consumed);
                return obj;
            }
            catch (XamlLoadException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Fail(element, ex.Message, ex);
            }
        }

        /// <summary>Sets the attributes and children of an element onto an existing object.</summary>
        public void Populate(object obj, XElement element, HashSet<XName> consumed)
        {
            parents.Add(obj);
            try
            {
                string name = (string)element.Attribute(XName_Name);
                if (name != null && element.Parent != null)
                    RegisterName(name, obj);
                if (obj is Setter setter)
                    consumed = ApplySetter(setter, element, consumed);

                foreach (var attribute in element.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration || (consumed != null && consumed.Contains(attribute.Name)))
                        continue;
                    try
                    {
                        ApplyAttribute(obj, attribute, element);
                    }
                    catch (XamlLoadException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw Fail(attribute, $"{attribute.Name.LocalName}=\"{attribute.Value}\": {Inner(ex).Message}", ex);
                    }
                }

                foreach (var node in element.Nodes())
                {
                    if (node is XElement child)
                    {
                        if (IsPropertyElement(child))
                            ApplyPropertyElement(obj, child);
                        else
                            ApplyContent(obj, child);
                    }
                    else if (node is XText text && !string.IsNullOrWhiteSpace(text.Value))
                    {
                        string property = ContentPropertyName(obj.GetType()) ?? throw Fail(element, $"{obj.GetType().Name} takes no text content");
                        SetMember(obj, property, text.Value.Trim(), element);
                    }
                }
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
            }
        }

        /// <summary>Creates the object; a type without a parameterless constructor (Style) gets its
        /// constructor arguments from the attributes of the same name.</summary>
        object Create(Type type, XElement element, out HashSet<XName> consumed)
        {
            consumed = null;
            if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var attributes = parameters
                    .Select(p => element.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None
                        && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase)))
                    .ToArray();
                if (attributes.Any(a => a == null))
                    continue;
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    args[i] = ConvertTo(AttributeValue(attributes[i].Value, element, null, parameters[i].Name), parameters[i].ParameterType, parameters[i].Name, element);
                consumed = new HashSet<XName>(attributes.Select(a => a.Name));
                return ctor.Invoke(args);
            }
            throw Fail(element, $"{type.Name} has no constructor that the attributes can fill");
        }

        Type ResolveElementType(XElement element)
        {
            return XamlTypes.Resolve(element.Name.Namespace, element.Name.LocalName, assembly)
                ?? throw Fail(element, $"unknown element type '{element.Name.LocalName}' in '{element.Name.NamespaceName}'");
        }

        /// <summary>The type named by "prefix:Name" (or "Name" in the default namespace) where the element stands.</summary>
        Type ResolveTypeName(string qualified, XElement scopeElement)
        {
            qualified = qualified.Trim();
            int colon = qualified.IndexOf(':');
            XNamespace ns = colon < 0 ? scopeElement.GetDefaultNamespace() : scopeElement.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            if (ns == null)
                throw Fail(scopeElement, $"unknown prefix in '{qualified}'");
            return XamlTypes.Resolve(ns, colon < 0 ? qualified : qualified.Substring(colon + 1), assembly);
        }

        /// <summary>x:String, x:Int32, ... elements: their text converted.</summary>
        object BuildXValue(XElement element)
        {
            var type = XamlTypes.Resolve(element.Name.Namespace, element.Name.LocalName, assembly)
                ?? throw Fail(element, $"unknown x: element '{element.Name.LocalName}'");
            return XamlValues.FromString(element.Value, type, null, s => ResolveTypeName(s, element));
        }

        /// <summary>OnPlatform with x:TypeArguments: the Value of the On that lists Android, else Default.</summary>
        object BuildOnPlatform(XElement element)
        {
            string typeArgument = (string)element.Attribute(XName_TypeArguments) ?? throw Fail(element, "OnPlatform needs x:TypeArguments");
            var type = ResolveTypeName(typeArgument, element) ?? throw Fail(element, $"unknown type '{typeArgument}'");
            foreach (var on in element.Elements().Where(e => e.Name.LocalName == "On"))
            {
                var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                if (platforms.Any(p => string.Equals(p, Platform, StringComparison.OrdinalIgnoreCase)))
                    return OnPlatformValue(on, type);
            }
            var fallback = element.Attribute("Default");
            if (fallback != null)
                return ConvertTo(AttributeValue(fallback.Value, element, null, null), type, null, element);
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        object OnPlatformValue(XElement on, Type type)
        {
            var value = on.Attribute("Value");
            if (value != null)
                return ConvertTo(AttributeValue(value.Value, on, null, null), type, null, on);
            var child = on.Elements().FirstOrDefault(e => !IsPropertyElement(e))
                ?? on.Elements().FirstOrDefault(e => e.Name.LocalName == "On.Value")?.Elements().FirstOrDefault();
            return child == null ? null : ConvertTo(Build(child), type, null, on);
        }

        /// <summary>A DataTemplate keeps its content element and inflates it anew on each CreateContent,
        /// in a name scope of its own, with the page's resources and event handlers still reachable.</summary>
        object BuildTemplate(XElement element)
        {
            var content = element.Elements().Where(e => !IsPropertyElement(e)).ToList();
            if (content.Count > 1)
                throw Fail(element, "a DataTemplate holds one element");
            var outer = new List<object>(parents);
            Func<object> load = () =>
            {
                if (content.Count == 0)
                    return null;
                var templateScope = new NameScope();
                var inflater = new XamlInflater(root, assembly, source, templateScope, new List<object>(outer));
                var built = inflater.Build(content[0]);
                if (built is BindableObject bindable)
                    NameScope.SetNameScope(bindable, templateScope);
                return built;
            };
            var template = new DataTemplate(load);
            string name = (string)element.Attribute(XName_Name);
            if (name != null)
                RegisterName(name, template);
            return template;
        }

        void RegisterName(string name, object obj)
        {
            scope.RegisterName(name, obj);
            if (obj is Element element && string.IsNullOrEmpty(element.StyleId))
                element.StyleId = name;
        }

        // ---- attributes ----

        void ApplyAttribute(object obj, XAttribute attribute, XElement element)
        {
            var name = attribute.Name;
            if (name.Namespace != XNamespace.None)
            {
                // x:Name, x:Key, x:Class, x:TypeArguments, x:DataType ... and designer (mc:, d:) attributes
                if (XamlTypes.IsX(name.Namespace) || !name.LocalName.Contains("."))
                    return;
            }
            string local = name.LocalName;
            int dot = local.LastIndexOf('.');
            if (dot > 0)
            {
                var ns = name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : name.Namespace;
                var owner = XamlTypes.Resolve(ns, local.Substring(0, dot), assembly)
                    ?? throw Fail(attribute, $"unknown type '{local.Substring(0, dot)}'");
                string property = local.Substring(dot + 1);
                if (owner.IsInstanceOfType(obj))
                    SetMember(obj, property, AttributeValue(attribute.Value, element, obj, property), element);
                else
                    SetAttached(obj, owner, property, AttributeValue(attribute.Value, element, obj, property), element);
                return;
            }

            var eventInfo = FindEvent(obj.GetType(), local);
            if (eventInfo != null)
            {
                BindEvent(obj, eventInfo, attribute.Value.Trim(), attribute);
                return;
            }
            SetMember(obj, local, AttributeValue(attribute.Value, element, obj, local), element);
        }

        /// <summary>The value an attribute's text stands for: a markup extension's value, else the text.</summary>
        object AttributeValue(string text, XElement element, object target, string member)
        {
            if (MarkupParser.IsMarkup(text))
                return Evaluate(MarkupParser.Parse(text), element, target, member);
            return MarkupParser.Unescape(text);
        }

        /// <summary>Setter: Property is resolved against the enclosing Style's TargetType and Value is
        /// converted to that property's type.</summary>
        HashSet<XName> ApplySetter(Setter setter, XElement element, HashSet<XName> consumed)
        {
            consumed = consumed ?? new HashSet<XName>();
            var propertyAttribute = element.Attribute("Property");
            if (propertyAttribute == null)
                return consumed;
            var style = parents.Take(parents.Count - 1).OfType<Style>().LastOrDefault();
            string propertyName = propertyAttribute.Value.Trim();
            BindableProperty property;
            int dot = propertyName.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveTypeName(propertyName.Substring(0, dot), element) ?? throw Fail(propertyAttribute, $"unknown type in '{propertyName}'");
                property = FindBindableProperty(owner, propertyName.Substring(dot + 1));
            }
            else
            {
                var target = style?.TargetType ?? throw Fail(element, "a Setter outside a Style needs Type.Property");
                property = FindBindableProperty(target, propertyName);
            }
            setter.Property = property ?? throw Fail(propertyAttribute, $"no bindable property '{propertyName}' on {style?.TargetType?.Name}");
            consumed.Add(propertyAttribute.Name);

            var valueAttribute = element.Attribute("Value");
            if (valueAttribute != null)
            {
                try
                {
                    var value = AttributeValue(valueAttribute.Value, element, setter, "Value");
                    setter.Value = ConvertTo(value, property.ReturnType, property.PropertyName, element);
                }
                catch (Exception ex) when (!(ex is XamlLoadException))
                {
                    throw Fail(valueAttribute, $"Value=\"{valueAttribute.Value}\" for {property.PropertyName}: {Inner(ex).Message}", ex);
                }
                consumed.Add(valueAttribute.Name);
            }
            return consumed;
        }

        void BindEvent(object obj, EventInfo eventInfo, string handlerName, XObject where)
        {
            var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
            var eventParameters = invoke.GetParameters();
            for (var type = root.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != handlerName || method.ReturnType != invoke.ReturnType)
                        continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length != eventParameters.Length)
                        continue;
                    bool fits = true;
                    for (int i = 0; i < parameters.Length; i++)
                        fits &= parameters[i].ParameterType.IsAssignableFrom(eventParameters[i].ParameterType);
                    if (!fits)
                        continue;
                    var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, root, method, false);
                    if (handler != null)
                    {
                        eventInfo.AddEventHandler(obj, handler);
                        return;
                    }
                }
            }
            throw Fail(where, $"no method {handlerName} on {root.GetType().Name} fits the event {eventInfo.Name}");
        }

        // ---- property elements and content ----

        static bool IsPropertyElement(XElement element)
        {
            return element.Name.LocalName.Contains(".");
        }

        void ApplyPropertyElement(object obj, XElement element)
        {
            string local = element.Name.LocalName;
            int dot = local.LastIndexOf('.');
            var owner = XamlTypes.Resolve(element.Name.Namespace, local.Substring(0, dot), assembly)
                ?? throw Fail(element, $"unknown type '{local.Substring(0, dot)}'");
            string property = local.Substring(dot + 1);
            var children = element.Elements().ToList();
            if (children.Count == 0)
            {
                string text = element.Value.Trim();
                if (text.Length == 0)
                    return;
                if (owner.IsInstanceOfType(obj))
                    SetMember(obj, property, text, element);
                else
                    SetAttached(obj, owner, property, text, element);
                return;
            }
            if (!owner.IsInstanceOfType(obj))
            {
                if (children.Count != 1)
                    throw Fail(element, $"the attached property {local} takes one element");
                SetAttached(obj, owner, property, Build(children[0]), element);
                return;
            }
            if (children.Count == 1 && CanSetWhole(obj, property, children[0]))
            {
                SetMember(obj, property, Build(children[0]), element);
                return;
            }
            var collection = GetMember(obj, property, element);
            foreach (var child in children)
                AddItem(collection, child);
        }

        void ApplyContent(object obj, XElement child)
        {
            if (obj is ResourceDictionary dictionary)
            {
                AddToDictionary(dictionary, child);
                return;
            }
            string property = ContentPropertyName(obj.GetType());
            if (property == null)
            {
                if (FindAdd(obj.GetType(), null) != null)
                {
                    AddToCollection(obj, Build(child), child);
                    return;
                }
                property = new[] { "Content", "View", "Root", "Children" }.FirstOrDefault(p => FindProperty(obj.GetType(), p) != null)
                    ?? throw Fail(child, $"{obj.GetType().Name} takes no content");
            }
            if (CanSetWhole(obj, property, child))
                SetMember(obj, property, Build(child), child);
            else
                AddItem(GetMember(obj, property, child), child);
        }

        /// <summary>True when the member is set to the child's value rather than the child added to the member's collection.</summary>
        bool CanSetWhole(object obj, string property, XElement child)
        {
            var memberType = MemberType(obj, property);
            if (memberType == null)
                return true;
            if (XamlTypes.IsX(child.Name.Namespace) || (XamlTypes.IsMaui(child.Name.Namespace) && child.Name.LocalName == "OnPlatform"))
                return true;
            var childType = XamlTypes.Resolve(child.Name.Namespace, child.Name.LocalName, assembly);
            if (childType == null || !memberType.IsAssignableFrom(childType))
                return false;
            var clr = FindProperty(obj.GetType(), property);
            return (clr != null && clr.GetSetMethod() != null) || FindBindableProperty(obj.GetType(), property) != null;
        }

        void AddItem(object collection, XElement child)
        {
            if (collection is ResourceDictionary dictionary)
                AddToDictionary(dictionary, child);
            else
                AddToCollection(collection, Build(child), child);
        }

        void AddToDictionary(ResourceDictionary dictionary, XElement child)
        {
            string key = (string)child.Attribute(XName_Key);
            var value = Build(child);
            if (key != null)
                dictionary.Add(key, value);
            else if (value is Style style)
                dictionary.Add(style.TargetType.FullName, style);
            else if (value is ResourceDictionary merged)
                dictionary.MergedDictionaries.Add(merged);
            else
                throw Fail(child, "a resource needs an x:Key");
        }

        void AddToCollection(object collection, object item, XObject where)
        {
            if (collection == null)
                throw Fail(where, "the collection to add to is null");
            var add = FindAdd(collection.GetType(), item);
            if (add != null)
                add.Invoke(collection, new[] { item });
            else if (collection is IList list)
                list.Add(item);
            else
                throw Fail(where, $"cannot add a {item?.GetType().Name} to a {collection.GetType().Name}");
        }

        /// <summary>An Add(item) method of the collection (public or through an interface); item null: any one-argument Add.</summary>
        static MethodInfo FindAdd(Type type, object item)
        {
            var candidates = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => m.Name == "Add" && m.GetParameters().Length == 1);
            if (!typeof(IEnumerable).IsAssignableFrom(type))
                return null;
            return candidates.FirstOrDefault(m => item == null ? true : m.GetParameters()[0].ParameterType.IsInstanceOfType(item));
        }

        static string ContentPropertyName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attribute = t.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute");
                if (attribute != null)
                    return (string)attribute.GetType().GetProperty("Name").GetValue(attribute);
            }
            return null;
        }

        // ---- members ----

        /// <summary>Sets a bindable property (value or binding) or, failing that, a CLR property.</summary>
        void SetMember(object obj, string name, object value, XElement scopeElement)
        {
            var bindableProperty = FindBindableProperty(obj.GetType(), name);
            if (bindableProperty != null && obj is BindableObject bindable)
            {
                if (value is BindingBase binding)
                    bindable.SetBinding(bindableProperty, binding);
                else
                    bindable.SetValue(bindableProperty, ConvertTo(value, bindableProperty.ReturnType, name, scopeElement));
                return;
            }
            var property = FindProperty(obj.GetType(), name);
            if (property == null || property.GetSetMethod() == null)
                throw Fail(scopeElement, $"{obj.GetType().Name} has no settable property '{name}'");
            if (value is BindingBase && !typeof(BindingBase).IsAssignableFrom(property.PropertyType))
                throw Fail(scopeElement, $"{obj.GetType().Name}.{name} is not a bindable property");
            property.SetValue(obj, ConvertTo(value, property.PropertyType, name, scopeElement));
        }

        void SetAttached(object obj, Type owner, string name, object value, XElement scopeElement)
        {
            var bindableProperty = FindBindableProperty(owner, name) ?? throw Fail(scopeElement, $"no attached property {owner.Name}.{name}");
            if (!(obj is BindableObject bindable))
                throw Fail(scopeElement, $"{owner.Name}.{name} cannot be set on a {obj.GetType().Name}");
            if (value is BindingBase binding)
                bindable.SetBinding(bindableProperty, binding);
            else
                bindable.SetValue(bindableProperty, ConvertTo(value, bindableProperty.ReturnType, name, scopeElement));
        }

        /// <summary>The current value of a member (a collection or dictionary to add to); a missing dictionary is created.</summary>
        object GetMember(object obj, string name, XElement scopeElement)
        {
            var property = FindProperty(obj.GetType(), name);
            object value = null;
            if (property != null && property.GetGetMethod() != null)
                value = property.GetValue(obj);
            else if (FindBindableProperty(obj.GetType(), name) is BindableProperty bindableProperty && obj is BindableObject bindable)
                value = bindable.GetValue(bindableProperty);
            else
                throw Fail(scopeElement, $"{obj.GetType().Name} has no property '{name}'");
            if (value == null && MemberType(obj, name) == typeof(ResourceDictionary))
            {
                value = new ResourceDictionary();
                SetMember(obj, name, value, scopeElement);
            }
            return value;
        }

        Type MemberType(object obj, string name)
        {
            return FindBindableProperty(obj.GetType(), name)?.ReturnType ?? FindProperty(obj.GetType(), name)?.PropertyType;
        }

        object ConvertTo(object value, Type type, string member, XElement scopeElement)
        {
            return XamlValues.ConvertTo(value, type, member, s => ResolveTypeName(s, scopeElement));
        }

        static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && typeof(BindableProperty).IsAssignableFrom(field.FieldType))
                    return (BindableProperty)field.GetValue(null);
            }
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        static EventInfo FindEvent(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var eventInfo = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (eventInfo != null)
                    return eventInfo;
            }
            return null;
        }

        // ---- markup extensions ----

        object Evaluate(MarkupNode node, XElement element, object target, string member)
        {
            string typeName = node.TypeName;
            int colon = typeName.IndexOf(':');
            XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(typeName.Substring(0, colon));
            if (ns == null)
                throw Fail(element, $"unknown prefix in '{{{typeName}}}'");
            string local = colon < 0 ? typeName : typeName.Substring(colon + 1);

            if (XamlTypes.IsX(ns))
            {
                if (local == "Type")
                {
                    string name = Argument(node, 0, "TypeName", element) as string ?? throw Fail(element, "x:Type needs a type name");
                    return ResolveTypeName(name, element) ?? throw Fail(element, $"unknown type '{name}'");
                }
                throw Fail(element, $"the markup extension x:{local} is not supported");
            }
            if (XamlTypes.IsMaui(ns) && local == "StaticResource")
            {
                string key = Argument(node, 0, "Key", element) as string ?? throw Fail(element, "StaticResource needs a key");
                return FindResource(key, element);
            }
            if (XamlTypes.IsMaui(ns) && local == "Binding")
                return BuildBinding(node, element);

            var type = XamlTypes.Resolve(ns, local + "Extension", assembly) ?? XamlTypes.Resolve(ns, local, assembly)
                ?? throw Fail(element, $"unknown markup extension '{typeName}'");
            var extension = Activator.CreateInstance(type);
            if (node.Positional.Count > 0)
            {
                string content = ContentPropertyName(type) ?? throw Fail(element, $"{type.Name} takes no positional argument");
                SetMember(extension, content, ArgumentValue(node.Positional[0], element), element);
            }
            foreach (var pair in node.Named)
                SetMember(extension, pair.Key, ArgumentValue(pair.Value, element), element);
            if (extension is IMarkupExtension markupExtension)
                return markupExtension.ProvideValue(new XamlServiceProvider(target, member));
            return extension;
        }

        /// <summary>{Binding Path, Mode=..., Converter=..., ConverterParameter=..., StringFormat=..., Source=...}.</summary>
        object BuildBinding(MarkupNode node, XElement element)
        {
            string path = Argument(node, 0, "Path", element) as string ?? ".";
            var mode = BindingMode.Default;
            if (node.Get("Mode") is object modeValue)
                mode = (BindingMode)ConvertTo(ArgumentValue(modeValue, element), typeof(BindingMode), "Mode", element);
            var converter = (IValueConverter)ArgumentValue(node.Get("Converter"), element);
            var parameter = ArgumentValue(node.Get("ConverterParameter"), element);
            var stringFormat = ArgumentValue(node.Get("StringFormat"), element) as string;
            var bindingSource = ArgumentValue(node.Get("Source"), element);
            var binding = new Binding(path, mode, converter, parameter, stringFormat, bindingSource);
            var known = new[] { "Path", "Mode", "Converter", "ConverterParameter", "StringFormat", "Source" };
            foreach (var pair in node.Named.Where(p => !known.Contains(p.Key, StringComparer.OrdinalIgnoreCase)))
                SetMember(binding, pair.Key, ArgumentValue(pair.Value, element), element);
            return binding;
        }

        object Argument(MarkupNode node, int position, string name, XElement element)
        {
            var raw = node.Get(name) ?? (node.Positional.Count > position ? node.Positional[position] : null);
            return ArgumentValue(raw, element);
        }

        object ArgumentValue(object raw, XElement element)
        {
            return raw is MarkupNode nested ? Evaluate(nested, element, null, null) : raw;
        }

        /// <summary>A resource by key: through the objects being built (innermost first) and the parents of the
        /// innermost element, then the application's resources.</summary>
        object FindResource(string key, XElement element)
        {
            for (int i = parents.Count - 1; i >= 0; i--)
            {
                if (TryGetResource(parents[i], key, out var value))
                    return value;
            }
            for (var e = parents.OfType<Element>().LastOrDefault()?.Parent; e != null; e = e.Parent)
            {
                if (TryGetResource(e, key, out var value))
                    return value;
            }
            var application = Application.Current;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                return appValue;
            throw Fail(element, $"StaticResource not found for key {key}");
        }

        static bool TryGetResource(object obj, string key, out object value)
        {
            value = null;
            var dictionary = obj as ResourceDictionary;
            if (dictionary == null)
            {
                var property = FindProperty(obj.GetType(), "Resources");
                if (property != null && property.PropertyType == typeof(ResourceDictionary))
                    dictionary = (ResourceDictionary)property.GetValue(obj);
            }
            return dictionary != null && dictionary.TryGetValue(key, out value);
        }

        // ---- errors ----

        XamlLoadException Fail(XObject where, string message, Exception inner = null)
        {
            var info = (IXmlLineInfo)where;
            string location = info != null && info.HasLineInfo() ? $"({info.LineNumber},{info.LinePosition})" : "";
            return new XamlLoadException($"{source}{location}: {message}", inner);
        }

        static Exception Inner(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            return ex;
        }

        /// <summary>The service provider handed to IMarkupExtension.ProvideValue.</summary>
        sealed class XamlServiceProvider : IServiceProvider, IProvideValueTarget
        {
            public XamlServiceProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
