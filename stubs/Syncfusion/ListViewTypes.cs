// Stand-in for the enums and event arguments of Syncfusion.Maui.ListView (Syncfusion cannot be had on this
// machine): the members that the parts' code and XAML use.
using System;
using System.Collections.Generic;

namespace Syncfusion.Maui.ListView
{
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple,
    }

    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight,
    }

    public enum SwipeDirection
    {
        Left,
        Right,
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }

        public bool Handled { get; set; }
    }

    public class ItemDoubleTappedEventArgs : EventArgs
    {
        public ItemDoubleTappedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }

        public bool Handled { get; set; }
    }

    public class SwipeStartingEventArgs : EventArgs
    {
        public SwipeStartingEventArgs(object dataItem, int index, SwipeDirection direction)
        {
            DataItem = dataItem;
            Index = index;
            Direction = direction;
        }

        public object DataItem { get; }

        public int Index { get; }

        public SwipeDirection Direction { get; }

        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public SwipeEndedEventArgs(object dataItem, int index, SwipeDirection direction, double offset)
        {
            DataItem = dataItem;
            Index = index;
            Direction = direction;
            Offset = offset;
        }

        public object DataItem { get; }

        public int Index { get; }

        public SwipeDirection Direction { get; }

        public double Offset { get; }
    }
}
