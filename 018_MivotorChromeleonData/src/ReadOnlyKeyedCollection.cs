using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides the Read-Only base class for a generic collection whose keys are embedded in the values.
    /// </summary>
    /// <typeparam name="TKey">The type of keys in the collection.</typeparam>
    /// <typeparam name="TItem">The type of items in the collection.</typeparam>
    public abstract class ReadOnlyKeyedCollection<TKey, TItem> : IReadOnlyKeyedCollection<TKey, TItem>, IList<TItem>, ICollection<TItem>, IEnumerable<TItem>, IEnumerable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;"/> class.
        /// </summary>
        /// <param name="items">the collection of items that the read only keyed collection is to represent</param>
        protected ReadOnlyKeyedCollection(IEnumerable<TItem> items)
        {
            // The inner collection asks this class for keys through a delegate, so a derived class
            // supplies only GetKeyForItem. The override is called from this constructor, before
            // the derived constructor has run, so it must not depend on the derived class's own
            // fields.
            m_Collection = new InnerKeyedCollection<TKey, TItem>(GetKeyForItem);

            // Items are copied once here. Later changes to the source sequence never show up in
            // this collection, and a null sequence throws.
            foreach (TItem item in items)
            {
                // KeyedCollection rejects a duplicate key or a null key with an exception, so
                // every item must yield a distinct, non-null key.
                Collection.Add(item);
            }
        }

        /// <summary>
        /// When implemented in a derived class, extracts the key from the specified element.
        /// </summary>
        protected abstract TKey GetKeyForItem(TItem item);

        #region IReadOnlyKeyedCollection<TKey,TItem> Members
        /// <summary>
        /// Gets the element with the specified key.
        /// </summary>
        public TItem this[TKey key]
        {
            // A missing key throws KeyNotFoundException rather than returning a default; call
            // Contains(TKey) first when the key may be absent.
            get { return Collection[key]; }
        }

        /// <summary>
        /// Determines whether the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt; contains an element with the specified key.
        /// </summary>
        public bool Contains(TKey key)
        {
            // This overload checks keys only. Contains(TItem) is a separate overload that compares
            // whole items.
            return Collection.Contains(key);
        }
        #endregion

        #region IList<TItem> Members

        /// <summary>
        /// Determines the index of a specific item in the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;.
        /// </summary>
        /// <param name="item">The object to locate in the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;.</param>
        /// <returns>
        /// The index of item if found in the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;; otherwise, -1.
        /// </returns>
        public int IndexOf(TItem item)
        {
            return Collection.IndexOf(item);
        }

        /// <summary>
        /// This method will throw an invalid operation exception as this collection is read only and cannot
        /// be changed.
        /// </summary>
        public void Insert(int index, TItem item)
        {
            // Every mutating member throws, so the contents are fixed after construction even when
            // the collection is reached through IList or ICollection.
            throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly);
        }

        /// <summary>
        /// This method will throw an invalid operation exception as this collection is read only and cannot
        /// be changed.
        /// </summary>
        public void RemoveAt(int index)
        {
            throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly);
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        public TItem this[int index]
        {
            get { return Collection[index]; }
            // The setter exists only to satisfy IList; any assignment throws.
            set { throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly); }
        }
        #endregion

        #region ICollection<TItem> Members

        /// <summary>
        /// This method will throw an invalid operation exception as this collection is read only and cannot
        /// be changed.
        /// </summary>
        public void Add(TItem item)
        {
            throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly);
        }

        /// <summary>
        /// This method will throw an invalid operation exception as this collection is read only and cannot
        /// be changed.
        /// </summary>
        public void Clear()
        {
            throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly);
        }

        /// <summary>
        /// Determines whether the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt; contains a specific value.
        /// </summary>
        public bool Contains(TItem item)
        {
            // This compares whole items using the item type's equality, not the key.
            return Collection.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt; to an Array,
        /// starting at a particular Array index.
        /// </summary>
        public void CopyTo(TItem[] array, int arrayIndex)
        {
            Collection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;.
        /// </summary>
        public int Count
        {
            get { return Collection.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt; is read-only.
        /// </summary>
        /// <returns>true</returns>
        public bool IsReadOnly
        {
            // Always true, so callers can check for read-only access before trying to change the
            // collection.
            get { return true; }
        }

        /// <summary>
        /// This method will throw an invalid operation exception as this collection is read only and cannot
        /// be changed.
        /// </summary>
        public bool Remove(TItem item)
        {
            throw new InvalidOperationException(ErrorMessages.CollectionIsReadOnly);
        }
        #endregion

        #region IEnumerable<TItem> Members

        /// <summary>
        /// Returns an enumerator that iterates through the Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the
        /// Mivotor.Chromeleon.Data.ReadOnlyKeyedCollection&lt;TKey, TItem&gt;</returns>
        public IEnumerator<TItem> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Collection.GetEnumerator();
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the inner keyed collection
        /// </summary>
        private KeyedCollection<TKey, TItem> Collection
        {
            get { return m_Collection; }
        }

        #endregion

        /// <summary>
        /// Declared as the base KeyedCollection so the outer class only uses its public lookup and
        /// enumeration members.
        /// </summary>
        private KeyedCollection<TKey, TItem> m_Collection;

        #region Private Classes

        /// <summary>
        /// Provides internal implementation for the outer class.
        /// </summary>
        /// <typeparam name="TInnerKey">The type of keys in the collection.</typeparam>
        /// <typeparam name="TInnerItem">The type of items in the collection.</typeparam>
        private class InnerKeyedCollection<TInnerKey, TInnerItem> : KeyedCollection<TInnerKey, TInnerItem>
        {
            #region Private Fields

            /// <summary>
            /// Holds the outer class's key extractor. Without it the nested type could not reach
            /// the abstract method of the outer instance.
            /// </summary>
            private GetKeyForItemCallback m_OuterGetKeyForItem;

            #endregion

            #region Public Delegates

            /// <summary>
            /// The delegate for the call back function to populate the keys in the collection.
            /// </summary>
            public delegate TInnerKey GetKeyForItemCallback(TInnerItem item);

            #endregion

            #region Constructors

            public InnerKeyedCollection(GetKeyForItemCallback outerKeyForItem)
            {
                m_OuterGetKeyForItem = outerKeyForItem;
            }

            #endregion
            #region Protected Method Overrides

            /// <summary>
            /// Gets the key for item.
            /// </summary>
            protected override TInnerKey GetKeyForItem(TInnerItem item)
            {
                // Every key lookup, add and index build inside KeyedCollection goes through this
                // call.
                return OuterGetKeyForItem(item);
            }

            #endregion
            #region Private Properties
            /// <summary>
            /// Populates the outer get key for item.
            /// </summary>
            private GetKeyForItemCallback OuterGetKeyForItem
            {
                get { return m_OuterGetKeyForItem; }
            } 
            #endregion
        }
        #endregion
    }
}
