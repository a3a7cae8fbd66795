// Stand-in for Microsoft.Maui.Controls.Element, ResourceDictionary, Style and Setter (MAUI cannot be had on this
// machine): the element tree (parents, logical children, binding context handed down, name scopes) and the
// resources and styles that XAML and code look up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls
{
    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);

        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;

        public string AutomationId
        {
            get => (string)GetValue(AutomationIdProperty);
            set => SetValue(AutomationIdProperty, value);
        }

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
            }
        }

        /// <summary>The children that belong to this element in the tree (content, layout children, cells, rows).</summary>
        public IReadOnlyList<Element> LogicalChildren => logicalChildren.AsReadOnly();

        public void AddLogicalChild(Element element) => InsertLogicalChild(logicalChildren.Count, element);

        public void InsertLogicalChild(int index, Element element)
        {
            if (element == null || logicalChildren.Contains(element))
                return;
            logicalChildren.Insert(index, element);
            element.Parent = this;
        }

        public bool RemoveLogicalChild(Element element)
        {
            if (element == null || !logicalChildren.Remove(element))
                return false;
            if (element.Parent == this)
                element.Parent = null;
            return true;
        }

        public object FindByName(string name)
        {
            var scope = GetNameScope();
            if (scope == null)
                throw new InvalidOperationException("this element is not in a namescope");
            return scope.FindByName(name);
        }

        protected virtual void OnParentSet()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var context = BindingContext;
            foreach (var child in logicalChildren.ToArray())
                SetInheritedBindingContext(child, context);
        }

        internal INameScope GetNameScope()
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                var scope = NameScope.GetNameScope(element);
                if (scope != null)
                    return scope;
            }
            return null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    /// <summary>A dictionary of resources with merged dictionaries (searched last added first); a XAML subclass fills itself in InitializeComponent.</summary>
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> mergedDictionaries = new ObservableCollection<ResourceDictionary>();

        public ICollection<ResourceDictionary> MergedDictionaries => mergedDictionaries;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value))
                    return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set => inner[index] = value;
        }

        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => mergedDictionaries.Add(mergedResourceDictionary);

        public void Clear() => inner.Clear();

        public bool ContainsKey(string key) => inner.ContainsKey(key);

        public bool Remove(string key) => inner.Remove(key);

        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value))
                return true;
            for (int i = mergedDictionaries.Count - 1; i >= 0; i--)
            {
                if (mergedDictionaries[i].TryGetValue(key, out value))
                    return true;
            }
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Remove(item);
    }

    /// <summary>A style: its setters give values to an element's properties where the element has no value of its own.</summary>
    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject bindable)
        {
            BasedOn?.Apply(bindable);
            foreach (var setter in Setters)
            {
                if (setter.Property != null)
                    bindable.SetStyleValue(setter.Property, setter.Value);
            }
        }

        internal void Unapply(BindableObject bindable)
        {
            foreach (var setter in Setters)
            {
                if (setter.Property != null)
                    bindable.ClearStyleValue(setter.Property);
            }
            BasedOn?.Unapply(bindable);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }
}
