using System.Collections.Generic;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
    /// <summary>
    /// Represents an item of the ribbon.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface IRibbonItem
    {
        /// <summary>
        /// Gets the group of the corresponding ribbon item.
        /// </summary>
        ToolStripTabGroup Group { get; }

        /// <summary>
        /// Gets those tabs which should be displayed in the group of the corresponding ribbon item.
        /// </summary>
        IList<ToolStripTabItem> TabItems { get; }

        /// <summary>
        /// Gets the type of the ribbon item.
        /// </summary>
        RibbonItemType RibbonItemType { get; }
    }
}
