/*
 * Acts as a null object for an environment's data items: every save and discard call returns at
 * once, every query reports that nothing is modified, and every saveable state is the shared empty
 * one, so callers can use the environment's data items without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// The data items of an environment that has no frame transaction: none of them is modified, so there
    /// is nothing to save or discard and every saveable state is the empty one.
    /// </summary>
    internal class DummyDataPresentationDataItems : IDataPresentationDataItems
    {
        public void SaveItem(IDataItem itemToSave)
        {
        }

        public void SaveItems(IEnumerable<IDataItem> itemsToSave)
        {
        }

        public void DiscardItemModifications(IDataItem itemToRevert)
        {
        }

        public bool IsModified(IDataItem itemToCheck)
        {
            return false;
        }

        public IEnumerable<IDataItem> AllModifiedDataItems
        {
            get { return Enumerable.Empty<IDataItem>(); }
        }

        /// <summary>
        /// The add and remove accessors keep no handler, so this event is never raised, and
        /// removing a handler that was never added does nothing.
        /// </summary>
        public event EventHandler<DataItemListEventArgs> ModifiedDataItemListChanged
        {
            add { }
            remove { }
        }

        public ISaveableState GetSaveableState(IDataItem itemToCheck)
        {
            return Transactions.SaveableState.Empty;
        }

        public ISaveableState GetSaveableState(Func<IDataItem, bool> itemsFilter)
        {
            return Transactions.SaveableState.Empty;
        }

        /// <summary>
        /// The grouper is never called, and each call returns a new empty dictionary, so a caller's
        /// TryGetValue for any group fails and leaves its out value null.
        /// </summary>
        public IDictionary<Guid, ISaveableState> GetSaveableStates(Func<IDataItem, Guid> grouper)
        {
            return new Dictionary<Guid, ISaveableState>();
        }

        public ISaveableState SaveableState
        {
            get { return Transactions.SaveableState.Empty; }
        }

        public event EventHandler<SaveableStateUpdatedEventArgs> SaveableStateUpdated
        {
            add { }
            remove { }
        }

        public event EventHandler<FrameValidationEventArgs> ValidationRequested
        {
            add { }
            remove { }
        }

        public IDictionary<IDataItem, IList<FrameValidationError>> ValidationErrors
        {
            // Each read builds a new empty dictionary, so anything a caller adds to it is lost on
            // the next read.
            get { return new Dictionary<IDataItem, IList<FrameValidationError>>(); }
        }
    }
}
