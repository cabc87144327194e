using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Arguments for the ItemDeleted event
    /// </summary>
    /// <typeparam name="T">Type of the data item</typeparam>
    [Serializable]
    public class ItemListItemDeletedArgs<T> : ListChangedEventArgs where T : IDataItem
    {
        /// <summary>
        /// Item that was deleted
        /// </summary>
        private T m_Item;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemListItemDeletedArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="item">Item that was deleted</param>
        /// <param name="index">Index of the deleted item</param>
        internal ItemListItemDeletedArgs(T item, int index)
            : base(System.ComponentModel.ListChangedType.ItemDeleted, index, index)
        {
            // A deleted-item notification is only meaningful with the item, so a null item is
            // rejected before anything is stored.
            if (item == null) { throw new ArgumentNullException("item"); }

            this.m_Item = item;
        }

        /// <summary>
        /// Gets the deleted item
        /// </summary>
        public T Item
        {
            get { return this.m_Item; }
        }
    }
}
