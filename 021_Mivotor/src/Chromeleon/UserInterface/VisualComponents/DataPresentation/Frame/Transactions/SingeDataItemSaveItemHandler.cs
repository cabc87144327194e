using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using System.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// Tracks whether one data item has unsaved changes; the item counts as modified exactly while
    /// its Transaction is not null.
    /// </summary>
    public abstract class SingeDataItemSaveItemHandler : ISaveItemHandler
    {
        public SingeDataItemSaveItemHandler() { }
        public SingeDataItemSaveItemHandler(IDataItem item)
        {
            this.DataItem = item;
        }

        private IDataItem m_DataItem;
        public IDataItem DataItem
        {
            get
            {
                return m_DataItem;
            }
            set
            {
                // Assigning the same instance returns early, so handlers are never subscribed
                // twice to one item.
                if (object.ReferenceEquals(m_DataItem, value))
                    return;

                // Handlers are removed from the old item before switching, so events from an item
                // no longer shown cannot change this handler's state.
                if (m_DataItem != null)
                {
                    m_DataItem.PropertyChanged -= this.DataItem_PropertyChanged;
                    m_DataItem.Committed -= this.DataItem_Committed;
                    m_DataItem.RolledBack -= this.DataItem_RolledBack;
                }

                m_DataItem = value;

                if (m_DataItem != null)
                {
                    m_DataItem.PropertyChanged += this.DataItem_PropertyChanged;
                    m_DataItem.Committed += this.DataItem_Committed;
                    m_DataItem.RolledBack += this.DataItem_RolledBack;
                }

                // The modified state is recomputed for the new item; assigning null makes it
                // unmodified.
                UpdateModifiedState();
            }
        }

        protected virtual void OnIsModifiedChanged(EventArgs e)
        {
            if (m_IsModifiedChanged != null)
                m_IsModifiedChanged(this, e);
        }

        event EventHandler m_IsModifiedChanged;

        /// <summary>
        /// Updates the value of the <see cref="IsModified"/> property and raises the
        /// <see cref="IsModifiedChanged"/> event if necessary.
        /// </summary>
        protected virtual void UpdateModifiedState()
        {
            if (m_DataItem == null)
            {
                IsModified = false;
                return;
            }

            // Commit, rollback and property changes all come back here, so IsModified follows the
            // item's transaction and not the individual edits.
            IsModified = m_DataItem.Transaction != null;
        }

        /// <summary>
        /// For implementers:
        /// This method is called when a property changes on the given data item.
        /// Inheriting classes should override this method to update save item based
        /// on the new state of the data item.
        /// </summary>
        protected virtual void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateModifiedState();
        }

        /// <summary>
        /// For implementers:
        /// This method is called after the value of a given data item has been committed inside
        /// a transaction.
        /// Inheriting classes should override this method to update save item based
        /// on the new state of the data item.
        /// </summary>
        protected virtual void DataItem_Committed(object sender, DataItemCommittedEventArgs e)
        {
            UpdateModifiedState();
        }

        /// <summary>
        /// For implementers:
        /// This method is called after the value of a given data item has been rolled back.
        /// If the item is currently part of a transaction, only modifications on items within
        /// that transaction are rolled back.
        /// Inheriting classes should override this method to update save item based
        /// on the new state of the data item.
        /// </summary>
        protected virtual void DataItem_RolledBack(object sender, DataItemRolledBackEventArgs e)
        {
            UpdateModifiedState();
        }

        public abstract SaveItemsResult SaveItems(SaveItemsMode mode);

        public virtual bool IsModified
        {
            get
            {
                return m_IsModified;
            }
            protected set
            {
                // The event is raised only on a real change, so repeated updates with the same
                // value stay silent.
                if (m_IsModified == value)
                    return;

                m_IsModified = value;
                OnIsModifiedChanged(EventArgs.Empty);
            }
        }
        bool m_IsModified;

        public event EventHandler IsModifiedChanged
        {
            add
            {
                m_IsModifiedChanged += value;
            }

            remove
            {
                m_IsModifiedChanged -= value;
            }
        }
    }
}
