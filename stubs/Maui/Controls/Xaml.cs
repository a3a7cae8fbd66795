// Stand-in for the XAML-facing types of Microsoft.Maui.Controls (MAUI cannot be had on this machine): the attributes
// and markup-extension interfaces code and XAML use, name scopes, and the row access that list views give the screen.
using System;
using System.Collections.Generic;

namespace Microsoft.Maui.Controls
{
    /// <summary>Names the property that a XAML element's content goes to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Microsoft.Maui.Controls.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1 << 0,
        Compile = 1 << 1,
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    /// <summary>Answers a markup extension which object and property its value is for.</summary>
    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }
}

namespace Microsoft.Maui.Controls.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    /// <summary>The names (x:Name) of a page or of one template instance.</summary>
    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null)
                bindable.SetValue(NameScopeProperty, value);
        }

        object INameScope.FindByName(string name) => names.TryGetValue(name, out var element) ? element : null;

        void INameScope.RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        void INameScope.UnregisterName(string name) => names.Remove(name);

        /// <summary>The registered names (the screen prints them).</summary>
        internal IEnumerable<KeyValuePair<string, object>> Names => names;
    }

    // Stand-in only: lets the console screen and tests show and act on the rows of a list view.
    public interface IListRows
    {
        IReadOnlyList<View> Rows { get; }   // one built view per item: the template's content with BindingContext = item
        void SelectRow(int index);          // selection as the control's SelectionMode says, raising its events
        void TapRow(int index);
        void DoubleTapRow(int index);
        void SwipeRow(int index);           // swipe the row open: its swipe template's content is built for it (BindingContext = item)
        void TapSwipeItem(int index);       // tap the content shown by the swipe of that row (its tap gesture recognizers)
    }
}
