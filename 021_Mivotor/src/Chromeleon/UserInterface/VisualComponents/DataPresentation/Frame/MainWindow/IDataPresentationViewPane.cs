using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Defines a pane of a data presentation view with an applicable layout.
    /// </summary>
    public interface IDataPresentationViewPane
    {
        /// <summary>
        /// Applies the specified layout to the pane.
        /// </summary>
        /// <param name="layout">The layout to apply.</param>
        void ApplyLayout(PaneLayoutItem layout);

        /// <summary>
        /// Gets the current layout of the pane.
        /// </summary>
        PaneLayoutItem GetCurrentLayout();

        /// <summary>
        /// This event is fired whenever the layout of the pane changes.
        /// </summary>
        event EventHandler LayoutChanged;

        /// <summary>
        /// Focuses the object with the specified identifier.
        /// </summary>
        /// <param name="id">The identifier of the object.</param>
        void FocusObject(string id);
    }
}
