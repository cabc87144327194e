using System;
using System.ComponentModel;


namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Special item deleted event arguments that have a reference
    /// to the last deleted item.
    /// </summary>
    /// <typeparam name="T">The type of the last deleted item.</typeparam>
    [Serializable()]
    public class ExtendedItemDeletedArgs<T> : ListChangedEventArgs
    {
        #region ++++ fields ++++
        private T m_AffectedItem;
        #endregion

        #region ++++ constructors ++++
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="item">The affected item of the deletion.</param>
        /// <param name="index">The index of the deleted item in the list.</param>
        internal ExtendedItemDeletedArgs(T item, int index)
            : base(ListChangedType.ItemDeleted, index, index)
        {
            // A null item is accepted, so AffectedItem may be null for a reference type.
            m_AffectedItem = item;
        }
        #endregion

        #region ++++ properties ++++
        /// <summary>
        /// Gets the affected item of the deletion operation.
        /// </summary>
        public T AffectedItem
        {
            get
            {
                return m_AffectedItem;
            }
        }
        #endregion
    }

    /// <summary>
    /// Extended version of BindingList which provides an additional
    /// ListChanged event argument
    /// </summary>
    /// <typeparam name="T">Type of the list.</typeparam>
    public class ExtendedBindingList<T> : BindingList<T>, IExtendedBindingList<T>
    {
        #region ++++ fields ++++
        private ExtendedItemDeletedArgs<T> m_DeletedEventArgs;
        #endregion

        #region ++++ constructors ++++
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public ExtendedBindingList()
        {
        }
        #endregion

        #region ++++ overrides of base class ++++
        /// <summary>
        /// Removes an item from the Collection.
        /// </summary>
        /// <param name="index">index of item to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The item is captured before removal because it is gone once base.RemoveItem runs. A
            // negative index is left for the base class to reject.
            if(index >= 0)
            {
                T t = base[index];
                m_DeletedEventArgs = new ExtendedItemDeletedArgs<T>(t, index);
            }
            
            // remove the item before raising "listchanged" event
            base.RemoveItem(index);
        }

        /// <summary>
        /// Raises the ListChanged event.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // The base raises its own ItemDeleted arguments, and these are swapped for the
            // captured ones so that handlers receive the removed item.
            if(e.ListChangedType == ListChangedType.ItemDeleted && m_DeletedEventArgs != null)
            {
                e = m_DeletedEventArgs;
            }

            base.OnListChanged(e);
            
            // The captured arguments are cleared after every event so they are never reused for a
            // later deletion.
            m_DeletedEventArgs = null;
        }
        #endregion
    }
}
