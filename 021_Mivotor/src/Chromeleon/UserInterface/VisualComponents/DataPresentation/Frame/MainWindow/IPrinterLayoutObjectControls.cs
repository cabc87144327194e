using System.Collections.Generic;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Provides the controls of a printer layout object.
    /// </summary>
    public interface IPrinterLayoutObjectControls
    {
        /// <summary>
        /// Gets the ribbon tab items of the object.
        /// </summary>
        IList<ToolStripTabItem> RibbonTabItems { get; }

        /// <summary>
        /// Gets or sets the change command target of the object.
        /// </summary>
        IChangeCommandTarget ChangeCommandTarget { get; set; }

        /// <summary>
        /// Gets the property window content of the object.
        /// </summary>
        IPropertyWindowContent PropertyWindowContent { get; }

        /// <summary>
        /// Gets the context menu items of the object.
        /// </summary>
        BarItems ContextMenuItems { get; }
    }
}
