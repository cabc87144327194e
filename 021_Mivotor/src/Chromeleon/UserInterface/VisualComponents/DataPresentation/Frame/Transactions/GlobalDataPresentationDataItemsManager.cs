using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using System.Windows.Forms;

using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
	/// <summary>
	/// Class for use with DataPresentationFrame which implements <see cref="IDataPresentationDataItems"/> as wrapper
	/// around <see cref="FrameTransactionContext"/>.
    /// There is one global <see cref="FrameTransactionContext"/> to handle all item modifications.
    /// This class is for providing access to this one global context object.
	/// </summary>
    public class GlobalDataPresentationDataItemsManager : IDataPresentationDataItems, IDisposable
    {
        /// <summary>
        /// Set once by Initialize and possibly replaced through the TransactionContext setter;
        /// every wrapper member checks it for null and falls back to an empty result instead of
        /// throwing.
        /// </summary>
        private FrameTransactionContext m_TransactionContext;
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Private backing delegate for the public ModifiedDataItemListChanged event, so
        /// subscribers attach here and not to the context itself, and keep their subscription when
        /// the context is swapped.
        /// </summary>
        private event EventHandler<DataItemListEventArgs> m_ModifiedDataItemListChanged;

        #region IDataPresentationDataItems implementation

        /// <summary>
        /// TransactionContext to wrap.
        /// </summary>
        public FrameTransactionContext TransactionContext
        {
            get { return m_TransactionContext; }
            set 
            {
                // Handlers are detached from the old context before the swap so it can no longer
                // raise events through this wrapper.
                if (m_TransactionContext != null)
                {
                    // The setter moves all four handlers, including ValidationRequested, to the
                    // new context.
                    m_TransactionContext.ValidationRequested -= OnTransactionContextValidationRequested;
                    m_TransactionContext.ModifiedDataItemListChanged -= OnModifiedDataItemListChanged;
                    m_TransactionContext.SavingItem -= OnTransactionContextSavingItem;
                    m_TransactionContext.SaveableStateUpdated -= OnSaveableStateUpdated;
                }

                // Assigning null is allowed and leaves the wrapper in its empty state, where
                // queries return empty results and save or discard calls do nothing.
                m_TransactionContext = value;

                if (m_TransactionContext != null)
                {
                    m_TransactionContext.ModifiedDataItemListChanged += OnModifiedDataItemListChanged;
                    m_TransactionContext.SavingItem += OnTransactionContextSavingItem;
                    m_TransactionContext.SaveableStateUpdated += OnSaveableStateUpdated;
                    m_TransactionContext.ValidationRequested += OnTransactionContextValidationRequested;
                }
            }
        }

        /// <summary>
        /// Frame environment used for notifications and as owner of progress dialogs.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
        }

        /// <summary>
        /// Initialize the DataItem interface to wrap around a given FrameTransactionContext.
        /// </summary>
        /// <param name="transactionContext">Basis context to wrap</param>
        /// <param name="environment">Frame environment</param>
        public void Initialize(FrameTransactionContext transactionContext, IDataPresentationEnvironment environment)
        {
            // Initialize subscribes without detaching from any earlier context, so calling it
            // twice on the same context registers every handler twice.
            m_TransactionContext = transactionContext;
            m_Environment = environment;

            if (m_TransactionContext != null)
            {
                m_TransactionContext.ModifiedDataItemListChanged += OnModifiedDataItemListChanged;
                m_TransactionContext.SavingItem += OnTransactionContextSavingItem;
                m_TransactionContext.SaveableStateUpdated += OnSaveableStateUpdated;
                m_TransactionContext.ValidationRequested += OnTransactionContextValidationRequested;
            }
        }

        /// <summary>
        /// Dispose by removing the event references.
        /// </summary>
        public void Dispose()
        {
            // Dispose only detaches events; the context itself is left running and is not disposed
            // here.
            if (m_TransactionContext != null)
            {
                m_TransactionContext.ModifiedDataItemListChanged -= OnModifiedDataItemListChanged;
                m_TransactionContext.SavingItem -= OnTransactionContextSavingItem;
                m_TransactionContext.SaveableStateUpdated -= OnSaveableStateUpdated;
                m_TransactionContext.ValidationRequested -= OnTransactionContextValidationRequested;
            }
        }

        private void OnModifiedDataItemListChanged(object sender, DataItemListEventArgs e)
        {
            // The handler is checked for null because the event has no subscribers until a view
            // attaches one.
            if (this.m_ModifiedDataItemListChanged != null)
            {
                // The context's original sender is passed on unchanged, so subscribers see the
                // context as the source and not this wrapper.
                this.m_ModifiedDataItemListChanged(sender, e);
            }
        }

        private void OnSaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e)
        {
            if (SaveableStateUpdated != null)
            {
                SaveableStateUpdated(sender, e);
            }
        }

        /// <summary>
        /// Event handler for when the transaction context fires a SavingItem event.
        /// Sends a saving item notification to the environment for each item.
        /// </summary>
        private void OnTransactionContextSavingItem(object sender, SavingItemEventArgs e)
        {
            // One notification is sent per item, so saving n items sends n SavingItem
            // notifications, each naming the environment's active object at that moment.
            foreach (IDataItem item in e.DataItems)
            {
                // Assumes Initialize supplied a non-null environment; with a null environment a
                // save raised by the context would throw here.
                m_Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SavingItem,
                                                                    m_Environment.ActiveObject, item));
            }
        }

        private void OnTransactionContextValidationRequested(object sender, FrameValidationEventArgs e)
        {
            if (ValidationRequested != null)
            {
                ValidationRequested(sender, e);
            }
        }

        #endregion

        #region FrameTransactionContext wrapper functionality

        /// <summary>
        /// Shortcut for only one item.
        /// </summary>
        /// <param name="itemToSave"></param>
        public void SaveItem(IDataItem itemToSave)
        {
            if (m_TransactionContext != null)
            {
                // The main view pane is passed as a Control; if the pane is not a Control, the
                // cast gives null and the context receives no owner window.
                m_TransactionContext.SaveItem(itemToSave, this.Environment.MainViewPane as Control);
            }
        }

        /// <summary>
        /// Saves all modified data items.
        /// </summary>
        /// <param name="itemsToSave">Items to be saved, don't use parameter filterUpToItem in this context.</param>
        public void SaveItems(IEnumerable<IDataItem> itemsToSave)
        {
            if (m_TransactionContext != null)
            {
                // The null string fills the filterUpToItem argument, which the summary says must
                // not be used here, and false is passed positionally to the context's next
                // parameter.
                m_TransactionContext.SaveItems(itemsToSave, (string)null, false, this.Environment.MainViewPane as Control);
            }
        }

        /// <summary>
        /// Discards all modifications made to a specific data item. This form requires a single data item.
        /// </summary>
        /// <param name="itemToRevert"></param>
        public void DiscardItemModifications(IDataItem itemToRevert)
        {
            if (m_TransactionContext != null)
            {
                m_TransactionContext.DiscardItemModifications(itemToRevert);
            }
        }

        /// <summary>
        /// Determines whether a DataItem is modified, i.e. has been modified by GUI or script.
        /// </summary>
        /// <param name="itemToCheck">DataItem to check</param>
        /// <returns>True if DataItem has been modified</returns>
        public bool IsModified(IDataItem itemToCheck)
        {
            // Without a context nothing counts as modified.
            return m_TransactionContext != null && m_TransactionContext.IsModified(itemToCheck);
        }

        /// <summary>
        /// Property to access all modified DataItems.
        /// </summary>
        public IEnumerable<IDataItem> AllModifiedDataItems
        {
            get
            {
                if (m_TransactionContext != null)
                {
                    return m_TransactionContext.AllModifiedDataItems;
                }

                // Returns an empty sequence, never null, so callers can enumerate the result
                // without checking it.
                return Enumerable.Empty<IDataItem>();
            }
        }

        /// <summary>
        /// Event to forward the event of the TransactionStore.
        /// </summary>
        public event EventHandler<DataItemListEventArgs> ModifiedDataItemListChanged
        {
            // Subscriptions are stored on the wrapper, so they survive a swap of the
            // TransactionContext.
            add { this.m_ModifiedDataItemListChanged += value; }
            remove { this.m_ModifiedDataItemListChanged -= value; }
        }

        /// <summary>
        /// Returns a saveable state object holding information of modifications regarding
        /// the given data item passed as parameter.
        /// </summary>
        /// <param name="itemToCheck">Data item to check status for.</param>
        /// <returns>Saveable state object.</returns>
        public ISaveableState GetSaveableState(IDataItem itemToCheck)
        {
            if (m_TransactionContext != null)
            {
                return m_TransactionContext.GetSaveableState(itemToCheck);
            }

            // SaveableState.Empty is used whenever no context is set, so callers always get a
            // state object and never null.
            return Transactions.SaveableState.Empty;
        }

        /// <summary>
        /// Returns a saveable state object holding information of modifications regarding
        /// the given filter criteria method passed as parameter.
        /// </summary>
        /// <param name="itemsFilter">Filter criteria method to check status for.</param>
        /// <returns>Saveable state object.</returns>
        public ISaveableState GetSaveableState(Func<IDataItem, bool> itemsFilter)
        {
            if (m_TransactionContext != null)
            {
                return m_TransactionContext.GetSaveableState(itemsFilter);
            }

            return Transactions.SaveableState.Empty;
        }

        /// <summary>
        /// Returns a dictionary associating the given data items group identifiers passed 
        /// as keys with the corresponding saveable states passed as values.
        /// </summary>
        /// <param name="grouper">Grouping method that associates data items with group identifiers.</param>
        /// <returns>Dictionary of data items group identifiers with associated saveable states.</returns>
        public IDictionary<Guid, ISaveableState> GetSaveableStates(Func<IDataItem, Guid> grouper)
        {
            if (m_TransactionContext != null)
            {
                return m_TransactionContext.GetSaveableStates(grouper);
            }

            // A new empty dictionary is built on each call, so changes a caller makes to it are
            // not seen anywhere else.
            return new Dictionary<Guid, ISaveableState>();
        }

        /// <summary>
        /// Returns a saveable state object holding information of modifications
        /// regarding all data items managed by a data presentation data items 
        /// management object.
        /// </summary>
        public ISaveableState SaveableState
        {
            get 
            {
                if (m_TransactionContext != null)
                {
                    return m_TransactionContext.SaveableState;
                } 
                
                return Transactions.SaveableState.Empty; 
            }
        }

        /// <summary>
        /// Event triggered each time a modification occurs and affects 
        /// the state of saving the associated data presentation.
        /// </summary>
        public event EventHandler<SaveableStateUpdatedEventArgs> SaveableStateUpdated;

        /// <summary>
        /// Event triggered when a validation action is needed, usually before data are saved (if a save action
        /// is allowed).
        /// </summary>
        public event EventHandler<FrameValidationEventArgs> ValidationRequested;

        /// <summary>
        /// Provides a dictionary associating data item objects with collection of validation errors (if any).
        /// </summary>
        public IDictionary<IDataItem, IList<FrameValidationError>> ValidationErrors
        {
            get
            {
                if (m_TransactionContext != null)
                {
                    return m_TransactionContext.ValidationErrors;
                }

                // A new empty dictionary is built on each call; changes to it are discarded.
                return new Dictionary<IDataItem, IList<FrameValidationError>>();
            }
        }
        #endregion

    }
}
