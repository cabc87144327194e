using System;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>An item of a list box: its text, image and tool tip.</summary>
    public interface IListBoxItem
    {
        string Text { get; }

        int ImageIndex { get; }

        string ToolTipText { get; }
    }

    /// <summary>An item of a <see cref="CheckedListBox"/>: an item with a check box.</summary>
    public interface ICheckedListBoxItem
    {
        bool IsChecked { get; set; }
    }

    /// <summary>Tells which item of a <see cref="CheckedListBox"/> was checked or unchecked.</summary>
    public class ListBoxItemCheckedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A list box whose items have check boxes and images.
    /// </summary>
    public class CheckedListBox : ListBox
    {
    }
}
