// Stand-in for Syncfusion.Maui.ListView.SfListView (Syncfusion cannot be had on this machine): builds one row per
// item from ItemTemplate (BindingContext = item), keeps SelectedItems, raises the selection, tap, double-tap and
// swipe events, and shows the rows to the console screen and tests through IListRows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Syncfusion.Maui.ListView
{
    public class SfListView : View, IListRows
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).RebuildRows());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnSelectedItemChanged(newValue));

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(
            nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(
            nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(
            nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(
            nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

        public static readonly BindableProperty SwipeOffsetProperty = BindableProperty.Create(
            nameof(SwipeOffset), typeof(double), typeof(SfListView), 100.0);

        public static readonly BindableProperty SwipeThresholdProperty = BindableProperty.Create(
            nameof(SwipeThreshold), typeof(double), typeof(SfListView), 0.0);

        public static readonly BindableProperty StartSwipeTemplateProperty = BindableProperty.Create(
            nameof(StartSwipeTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).ResetSwipeContent());

        readonly List<View> rows = new List<View>();
        readonly List<Element> rowElements = new List<Element>();
        readonly List<object> rowItems = new List<object>();
        INotifyCollectionChanged observedSource;
        bool updatingSelection;
        View swipeContent;
        Element swipeElement;
        int swipeIndex = -1;

        public SfListView()
        {
            SelectedItems = new ObservableCollection<object>();
        }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemDoubleTappedEventArgs> ItemDoubleTapped;

        public event EventHandler<SwipeStartingEventArgs> SwipeStarting;

        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>The selected item; setting it selects that item (in Multiple mode it is added to the selection).</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>The selected items, in the order they were selected.</summary>
        public ObservableCollection<object> SelectedItems { get; }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public bool AllowSwiping
        {
            get => (bool)GetValue(AllowSwipingProperty);
            set => SetValue(AllowSwipingProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public double SwipeOffset
        {
            get => (double)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public double SwipeThreshold
        {
            get => (double)GetValue(SwipeThresholdProperty);
            set => SetValue(SwipeThresholdProperty, value);
        }

        /// <summary>The content shown under a row swiped to the right.</summary>
        public DataTemplate StartSwipeTemplate
        {
            get => (DataTemplate)GetValue(StartSwipeTemplateProperty);
            set => SetValue(StartSwipeTemplateProperty, value);
        }

        /// <summary>Closes the row that is swiped open.</summary>
        public void ResetSwipeItem(bool animate = false)
        {
            swipeIndex = -1;
        }

        /// <summary>Brings the item's row into view: the console screen has no viewport (it shows every row),
        /// so there is nothing to move.</summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        // ---- IListRows ----

        IReadOnlyList<View> IListRows.Rows => rows;

        void IListRows.SelectRow(int index)
        {
            ChangeSelection(ItemAt(index));
        }

        /// <summary>A tap raises ItemTapped; unless a handler marks it handled, it also selects the item.</summary>
        void IListRows.TapRow(int index)
        {
            var item = ItemAt(index);
            var args = new ItemTappedEventArgs(item);
            ItemTapped?.Invoke(this, args);
            if (!args.Handled)
                ChangeSelection(item);
        }

        void IListRows.DoubleTapRow(int index)
        {
            ItemDoubleTapped?.Invoke(this, new ItemDoubleTappedEventArgs(ItemAt(index)));
        }

        /// <summary>Swipes a row to the right: SwipeStarting (may cancel), the start swipe template's content bound
        /// to the item (built once and reused, as the control does), then SwipeEnded at SwipeOffset.</summary>
        void IListRows.SwipeRow(int index)
        {
            var item = ItemAt(index);
            if (!AllowSwiping)
                return;
            var starting = new SwipeStartingEventArgs(item, index, SwipeDirection.Right);
            SwipeStarting?.Invoke(this, starting);
            if (starting.Cancel)
                return;
            if (swipeContent == null && StartSwipeTemplate != null)
            {
                var content = StartSwipeTemplate.CreateContent();
                swipeContent = AsView(content);
                swipeElement = (Element)content;
                AddLogicalChild(swipeElement);
            }
            if (swipeContent != null)
            {
                swipeElement.BindingContext = item;
                if (swipeContent.BindingContext != item)
                    swipeContent.BindingContext = item;
            }
            swipeIndex = index;
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs(item, index, SwipeDirection.Right, SwipeOffset));
        }

        /// <summary>Taps the swipe content of the row that is swiped open: its tap gesture recognizers, innermost first.</summary>
        void IListRows.TapSwipeItem(int index)
        {
            ItemAt(index);
            if (swipeIndex != index || swipeContent == null)
                throw new InvalidOperationException($"Row {index} is not swiped open.");
            var views = new List<View>();
            CollectViews(swipeContent, views);
            views.Reverse();
            foreach (var view in views)
            {
                foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    recognizer.SendTapped(view);
            }
        }

        // ---- rows ----

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (observedSource != null)
                observedSource.CollectionChanged -= OnSourceCollectionChanged;
            observedSource = newValue as INotifyCollectionChanged;
            if (observedSource != null)
                observedSource.CollectionChanged += OnSourceCollectionChanged;
            ClearSelection();
            RebuildRows();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = SelectedItems.Where(item => !ItemsSource.Cast<object>().Contains(item)).ToList();
            updatingSelection = true;
            try
            {
                foreach (var item in removed)
                    SelectedItems.Remove(item);
                if (removed.Contains(SelectedItem))
                    SelectedItem = SelectedItems.LastOrDefault();
            }
            finally
            {
                updatingSelection = false;
            }
            RebuildRows();
        }

        void RebuildRows()
        {
            foreach (var row in rowElements)
                RemoveLogicalChild(row);
            rowElements.Clear();
            rows.Clear();
            rowItems.Clear();
            swipeIndex = -1;
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                rowItems.Add(item);
                rows.Add(BuildRow(item));
            }
        }

        /// <summary>The template's content (a ViewCell's View, or the View itself) bound to the item, a logical child of the list.</summary>
        View BuildRow(object item)
        {
            var content = ItemTemplate.CreateContent();
            var view = AsView(content);
            var element = (Element)content;
            rowElements.Add(element);
            AddLogicalChild(element);
            element.BindingContext = item;
            if (view.BindingContext != item)
                view.BindingContext = item;
            return view;
        }

        static View AsView(object content)
        {
            if (content is ViewCell cell)
                return cell.View ?? throw new InvalidOperationException("The template's ViewCell has no View.");
            return content as View ?? throw new InvalidOperationException("A list view template must give a ViewCell or a View.");
        }

        void ResetSwipeContent()
        {
            RemoveLogicalChild(swipeElement);
            swipeElement = null;
            swipeContent = null;
            swipeIndex = -1;
        }

        static void CollectViews(Element element, List<View> views)
        {
            if (element is View view)
                views.Add(view);
            foreach (var child in element.LogicalChildren)
                CollectViews(child, views);
        }

        object ItemAt(int index)
        {
            if (index < 0 || index >= rowItems.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"The list has {rowItems.Count} rows.");
            return rowItems[index];
        }

        // ---- selection ----

        /// <summary>Selection by the user, as SelectionMode says, raising SelectionChanged.</summary>
        void ChangeSelection(object item)
        {
            var added = new List<object>();
            var removed = new List<object>();
            switch (SelectionMode)
            {
                case SelectionMode.None:
                    return;
                case SelectionMode.Single:
                    if (SelectedItems.Count == 1 && Equals(SelectedItems[0], item))
                        return;
                    removed.AddRange(SelectedItems);
                    added.Add(item);
                    break;
                case SelectionMode.SingleDeselect:
                    if (SelectedItems.Contains(item))
                    {
                        removed.Add(item);
                    }
                    else
                    {
                        removed.AddRange(SelectedItems);
                        added.Add(item);
                    }
                    break;
                case SelectionMode.Multiple:
                    if (SelectedItems.Contains(item))
                        removed.Add(item);
                    else
                        added.Add(item);
                    break;
            }
            updatingSelection = true;
            try
            {
                foreach (var old in removed)
                    SelectedItems.Remove(old);
                foreach (var @new in added)
                    SelectedItems.Add(@new);
                SelectedItem = SelectedItems.LastOrDefault();
            }
            finally
            {
                updatingSelection = false;
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }

        /// <summary>Selection set by code: no events, as with the control.</summary>
        void OnSelectedItemChanged(object item)
        {
            if (updatingSelection)
                return;
            updatingSelection = true;
            try
            {
                if (item == null)
                {
                    SelectedItems.Clear();
                }
                else if (SelectionMode == SelectionMode.Multiple)
                {
                    if (!SelectedItems.Contains(item))
                        SelectedItems.Add(item);
                }
                else if (SelectionMode != SelectionMode.None)
                {
                    SelectedItems.Clear();
                    SelectedItems.Add(item);
                }
            }
            finally
            {
                updatingSelection = false;
            }
        }

        void ClearSelection()
        {
            updatingSelection = true;
            try
            {
                SelectedItems.Clear();
                SelectedItem = null;
            }
            finally
            {
                updatingSelection = false;
            }
        }
    }
}
