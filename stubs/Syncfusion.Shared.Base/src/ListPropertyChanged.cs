// Stand-in for the list change notification of Syncfusion.Shared.Base (Syncfusion.Collections:
// ListPropertyChangedEventArgs): what is about to change, or changed, in a list of descriptors.
using System;
using System.ComponentModel;

namespace Syncfusion.Collections
{
    public enum ListPropertyChangedType
    {
        Add,
        Remove,
        Insert,
        Move,
        Refresh,
        ItemChanged,
    }

    public class ListPropertyChangedEventArgs : CancelEventArgs
    {
        public ListPropertyChangedEventArgs(ListPropertyChangedType action, int index, object item, string property)
        {
            Action = action;
            Index = index;
            Item = item;
            Property = property;
        }

        public ListPropertyChangedType Action { get; private set; }

        public int Index { get; private set; }

        public object Item { get; private set; }

        public string Property { get; private set; }
    }

    public delegate void ListPropertyChangedEventHandler(object sender, ListPropertyChangedEventArgs e);
}
