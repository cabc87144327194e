/*
 * Interface over modified data items. Items can be saved one at a time or together, have their
 * modifications discarded, or be checked. Saveable state is given overall, per item, for a
 * filtered set, or grouped by Guid. Events report changes to the modified list and to the saveable
 * state, and ask for validation, whose errors are kept per item.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    public interface IDataPresentationDataItems
    {
        void SaveItem(IDataItem itemToSave);
        void SaveItems(IEnumerable<IDataItem> itemsToSave);
        void DiscardItemModifications(IDataItem itemToRevert);
        bool IsModified(IDataItem itemToCheck);

        IEnumerable<IDataItem> AllModifiedDataItems { get; }

        event EventHandler<DataItemListEventArgs> ModifiedDataItemListChanged;

        ISaveableState GetSaveableState(IDataItem itemToCheck);

        ISaveableState GetSaveableState(Func<IDataItem, bool> itemsFilter);

        /// <summary>
        /// The grouper maps each item to a Guid key, and the dictionary holds one saveable state
        /// for each key.
        /// </summary>
        IDictionary<Guid, ISaveableState> GetSaveableStates(Func<IDataItem, Guid> grouper);

        ISaveableState SaveableState { get; }

        event EventHandler<SaveableStateUpdatedEventArgs> SaveableStateUpdated;

        event EventHandler<FrameValidationEventArgs> ValidationRequested;

        IDictionary<IDataItem, IList<FrameValidationError>> ValidationErrors { get; }
    }
}
