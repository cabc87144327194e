using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Provides data presentation framework features related to visible Windows Forms controls.
    /// </summary>
    public interface IDataPresentationFrameControls
    {
        /// <summary>
        /// Gets a value indicating whether the main window has a visible ribbon.
        /// </summary>
        /// <seealso cref="GetRibbonPresence"/>
        /// <seealso cref="SetRibbonPresence"/>
        bool HasRibbon { get; }

        /// <summary>
        /// Gets an item which represents the ribbon item with the specified identifer.
        /// </summary>
        /// <param name="id">The identifier of the ribbon item.</param>
        /// <returns>Returns an item which represents the ribbon item.</returns>
        /// <seealso cref="SetRibbonPresence"/>
        IRibbonPresence GetRibbonPresence(string id);

        /// <summary>
        /// Sets an item which represents a ribbon item.
        /// </summary>
        /// <param name="presence">An item which represents the ribbon item.</param>
        /// <seealso cref="GetRibbonPresence"/>
        void SetRibbonPresence(IRibbonPresence presence);

        /// <summary>
        /// Requests the activation of a ribbon item.
        /// </summary>
        /// <param name="id">The identifier of the ribbon item to activate.</param>
        /// <seealso cref="DeactivateRibbonPresence"/>
        /// <seealso cref="ActivateRibbonTabItem"/>
        void ActivateRibbonPresence(string id);

        /// <summary>
        /// Requests the deactivation of a ribbon item.
        /// </summary>
        /// <param name="id">The identifier of the ribbon item to deactivate.</param>
        /// <seealso cref="ActivateRibbonPresence"/>
        void DeactivateRibbonPresence(string id);

        /// <summary>
        /// Activates a tab item of a ribbon presence.
        /// </summary>
        /// <param name="presenceId">The identifer of the ribbon presence.</param>
        /// <param name="indexOfRibbonItem">The zero-based index of the ribbon item.</param>
        /// <param name="indexOfTabItem">The zero-based index of the tab item.</param>
        /// <seealso cref="ActivateRibbonPresence"/>
        void ActivateRibbonTabItem(string presenceId, int indexOfRibbonItem, int indexOfTabItem);

        /// <summary>
        /// Gets a value indicating whether the main window has a visible navigation pane.
        /// </summary>
        /// <seealso cref="PlaceNavigationControl"/>
        bool HasNavigationPane { get; }

        /// <summary>
        /// Places a control in the navigation pane of the main window.
        /// </summary>
        /// <param name="navigationControl">Specifies the control.</param>
        /// <seealso cref="HasNavigationPane"/>
        void PlaceNavigationControl(Control navigationControl);

        /// <summary>
        /// Gets the key accelerator for the specified category.
        /// </summary>
        /// <param name="categoryID">Specifies the category identifier.</param>
        /// <returns>Returns the key accelerator of the main window frame.</returns>
        /// <remarks>
        /// <p>
        /// If the key accelerator is not available, e.g., if the main window has no ribbon, then <c>null</c> is returned.
        /// </p>
        /// <p>
        /// For guest clients, if you already have a reference of the key accelerator object, make sure to recall
        /// this method before using this reference, because the main window uses a weak reference to this object.
        /// In other words, don't store the result of this method, but only use it temporarily.
        /// </p>
        /// </remarks>
        SuperAccelerator GetKeyAccelerator(string categoryID);

        /// <summary>
        /// Gets the status bar objekt of the data presentation frame.
        /// </summary>
        IDataPresentationStatusBar StatusBar { get; }

        /// <summary>
        /// Gets the message bar controller of the data presentation frame.
        /// </summary>
        IMultiMessageBarController MessageBarController { get; }

    }
}
