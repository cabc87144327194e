// Written from the callers in 034 (items of a CustomListBox that are drawn in colours of their own).
using System.Drawing;

namespace Mivotor.Common.Controls
{
    /// <summary>An item of a <see cref="CustomListBox"/> that gives the colours of its text.</summary>
    public interface ISupportListBoxItemColors
    {
        Color TextColor { get; }

        Color HighlightTextColor { get; }
    }
}
