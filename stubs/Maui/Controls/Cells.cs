// Stand-in for Microsoft.Maui.Controls' TableView and cells (MAUI cannot be had on this machine): sections are
// collections of cells; the cells become children of the table view (binding context, enabled state, names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }
    }

    public class SwitchCell : Cell
    {
        public static readonly BindableProperty OnProperty = BindableProperty.Create(nameof(On), typeof(bool), typeof(SwitchCell), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((SwitchCell)bindable).OnChanged?.Invoke(bindable, new ToggledEventArgs((bool)newValue)));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchCell), null);

        public event EventHandler<ToggledEventArgs> OnChanged;

        public bool On
        {
            get => (bool)GetValue(OnProperty);
            set => SetValue(OnProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public class EntryCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryCell), null, BindingMode.TwoWay);
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(EntryCell), null);
        public static readonly BindableProperty LabelColorProperty = BindableProperty.Create(nameof(LabelColor), typeof(Color), typeof(EntryCell), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                if (view == value)
                    return;
                ContentView.ReplaceChild(this, view, value);
                view = value;
                OnPropertyChanged();
            }
        }
    }

    public abstract class TableSectionBase : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TableSectionBase), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }

    public abstract class TableSectionBase<T> : TableSectionBase, IList<T>, INotifyCollectionChanged where T : BindableObject
    {
        readonly ObservableCollection<T> children = new ObservableCollection<T>();

        protected TableSectionBase()
        {
            children.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public T this[int index]
        {
            get => children[index];
            set => children[index] = value;
        }

        public int Count => children.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => children.Add(item);

        public void Clear() => children.Clear();
        public bool Contains(T item) => children.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => children.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => children.IndexOf(item);
        public void Insert(int index, T item) => children.Insert(index, item);
        public bool Remove(T item) => children.Remove(item);
        public void RemoveAt(int index) => children.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class TableSection : TableSectionBase<Cell>
    {
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
    }

    public enum TableIntent
    {
        Menu,
        Settings,
        Form,
        Data,
    }

    /// <summary>A table of sections of cells; its cells are its logical children.</summary>
    [ContentProperty(nameof(Root))]
    public class TableView : View
    {
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(TableView), false);

        TableRoot root;

        public TableView()
        {
            Root = new TableRoot();
        }

        public TableIntent Intent { get; set; } = TableIntent.Data;

        public bool HasUnevenRows
        {
            get => (bool)GetValue(HasUnevenRowsProperty);
            set => SetValue(HasUnevenRowsProperty, value);
        }

        public TableRoot Root
        {
            get => root;
            set
            {
                if (root != null)
                {
                    root.CollectionChanged -= OnModelChanged;
                    foreach (var section in root)
                        section.CollectionChanged -= OnModelChanged;
                }
                root = value ?? new TableRoot();
                root.CollectionChanged += OnModelChanged;
                foreach (var section in root)
                    section.CollectionChanged += OnModelChanged;
                SyncCells();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var section in root)
                SetInheritedBindingContext(section, BindingContext);
            SetInheritedBindingContext(root, BindingContext);
        }

        void OnModelChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender == root)
            {
                if (e.OldItems != null)
                {
                    foreach (TableSection section in e.OldItems)
                        section.CollectionChanged -= OnModelChanged;
                }
                if (e.NewItems != null)
                {
                    foreach (TableSection section in e.NewItems)
                        section.CollectionChanged += OnModelChanged;
                }
            }
            SyncCells();
        }

        /// <summary>Makes the cells of the sections exactly this table's logical children, in order.</summary>
        void SyncCells()
        {
            var cells = new List<Cell>();
            foreach (var section in root)
            {
                SetInheritedBindingContext(section, BindingContext);
                cells.AddRange(section);
            }
            foreach (var child in new List<Element>(LogicalChildren))
            {
                if (child is Cell cell && !cells.Contains(cell))
                    RemoveLogicalChild(cell);
            }
            for (int i = 0; i < cells.Count; i++)
            {
                if (LogicalChildren.Count <= i || LogicalChildren[i] != cells[i])
                {
                    RemoveLogicalChild(cells[i]);
                    InsertLogicalChild(i, cells[i]);
                }
            }
        }
    }
}
