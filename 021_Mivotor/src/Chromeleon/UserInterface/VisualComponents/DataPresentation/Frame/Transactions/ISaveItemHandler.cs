using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// The save item handler provides the save information of control object(s) / container(s) to the data interface transaction manager.
    /// </summary>
    public interface ISaveItemHandler
    {
        /// <summary>
        /// Save request from the data interface.
        /// </summary>
        /// <param name="mode">Save mode of the request from the data interface.</param>
        /// <returns>Returns save states as respond to save requested from data interface</returns>
        SaveItemsResult SaveItems(SaveItemsMode mode);

        /// <summary>
        /// Returns the modified state of all items of the container.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// The event is fired when the IsModified variable changes.
        /// </summary>
        event EventHandler IsModifiedChanged;
    }
}
