// Stand-in for Microsoft.Maui.Controls' layouts and content views (MAUI cannot be had on this machine): they hold
// their children in the element tree (parent, binding context, resources); there is no measuring or arranging.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    /// <summary>A list whose items become logical children of its owner while they are in it.</summary>
    internal sealed class ChildList<T> : IList<T> where T : class
    {
        readonly Element owner;
        readonly List<T> items = new List<T>();

        public ChildList(Element owner)
        {
            this.owner = owner;
        }

        public T this[int index]
        {
            get => items[index];
            set
            {
                Detach(items[index]);
                items[index] = value;
                Attach(value, index);
            }
        }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(T item) => Insert(items.Count, item);

        public void Insert(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            items.Insert(index, item);
            Attach(item, index);
        }

        public bool Remove(T item)
        {
            if (!items.Remove(item))
                return false;
            Detach(item);
            return true;
        }

        public void RemoveAt(int index) => Remove(items[index]);

        public void Clear()
        {
            foreach (var item in items.ToArray())
                Remove(item);
        }

        public bool Contains(T item) => items.Contains(item);
        public int IndexOf(T item) => items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void Attach(T item, int index)
        {
            if (item is Element element)
                owner.InsertLogicalChild(Math.Min(index, owner.LogicalChildren.Count), element);
        }

        void Detach(T item)
        {
            if (item is Element element)
                owner.RemoveLogicalChild(element);
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

        readonly ChildList<IView> children;

        protected Layout()
        {
            children = new ChildList<IView>(this);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public IList<IView> Children => children;

        public void Add(IView child) => children.Add(child);
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal,
    }

    public abstract class StackBase : Layout
    {
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase), 0d);

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }
    }

    public class StackLayout : StackBase
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
    }

    public class VerticalStackLayout : StackBase
    {
    }

    public class HorizontalStackLayout : StackBase
    {
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

        public RowDefinition()
        {
        }

        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public GridLength Height
        {
            get => (GridLength)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

        public ColumnDefinition()
        {
        }

        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public GridLength Width
        {
            get => (GridLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }
    }

    public class DefinitionCollection<T> : IList<T> where T : BindableObject
    {
        readonly List<T> items = new List<T>();

        internal DefinitionCollection(T[] items)
        {
            this.items.AddRange(items);
        }

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
        public RowDefinitionCollection() : base(Array.Empty<RowDefinition>())
        {
        }
    }

    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
        public ColumnDefinitionCollection() : base(Array.Empty<ColumnDefinition>())
        {
        }
    }

    public class Grid : Layout
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 0d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 0d);

        RowDefinitionCollection rowDefinitions = new RowDefinitionCollection();
        ColumnDefinitionCollection columnDefinitions = new ColumnDefinitionCollection();

        public RowDefinitionCollection RowDefinitions
        {
            get => rowDefinitions;
            set => rowDefinitions = value ?? new RowDefinitionCollection();
        }

        public ColumnDefinitionCollection ColumnDefinitions
        {
            get => columnDefinitions;
            set => columnDefinitions = value ?? new ColumnDefinitionCollection();
        }

        public double RowSpacing
        {
            get => (double)GetValue(RowSpacingProperty);
            set => SetValue(RowSpacingProperty, value);
        }

        public double ColumnSpacing
        {
            get => (double)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
    }

    public static class GridExtensions
    {
        public static void Add(this Grid grid, IView view, int column = 0, int row = 0)
        {
            if (view is BindableObject bindable)
            {
                Grid.SetRow(bindable, row);
                Grid.SetColumn(bindable, column);
            }
            grid.Children.Add(view);
        }

        public static void AddWithSpan(this Grid grid, IView view, int row = 0, int column = 0, int rowSpan = 1, int columnSpan = 1)
        {
            if (view is BindableObject bindable)
            {
                Grid.SetRow(bindable, row);
                Grid.SetColumn(bindable, column);
                Grid.SetRowSpan(bindable, rowSpan);
                Grid.SetColumnSpan(bindable, columnSpan);
            }
            grid.Children.Add(view);
        }
    }

    /// <summary>A view holding one content view.</summary>
    [ContentProperty(nameof(Content))]
    public class ContentView : View
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (bindable, oldValue, newValue) => ReplaceChild((Element)bindable, oldValue as Element, newValue as Element));

        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ContentView), default(Thickness));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        internal static void ReplaceChild(Element owner, Element oldChild, Element newChild)
        {
            if (oldChild != null)
                owner.RemoveLogicalChild(oldChild);
            if (newChild != null)
                owner.AddLogicalChild(newChild);
        }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), null);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1.0f);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : View
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (bindable, oldValue, newValue) => ContentView.ReplaceChild((Element)bindable, oldValue as Element, newValue as Element));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }
}

namespace Microsoft.Maui.Controls.Compatibility
{
    /// <summary>The legacy grid (the parts only name it in a using alias).</summary>
    public class Grid : Microsoft.Maui.Controls.Grid
    {
    }
}

namespace Microsoft.Maui.Controls.Shapes
{
    /// <summary>A rectangle shape; used as a separator line of a given height.</summary>
    public sealed class Rectangle : View
    {
    }
}
