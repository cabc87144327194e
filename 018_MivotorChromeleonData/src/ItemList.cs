/*
 * Keeps an ordered collection of data items that can also be looked up by key and bound to UI
 * through the list, binding-list, dictionary and typed-list interfaces. Storage is a list for
 * order plus a dictionary keyed by each item's dictionary key, and only the internal
 * Add/Remove/Insert/Move/ChangeItemKey methods write to them. The public mutators never touch that
 * storage: Add, Insert, Remove and the setters call SetParent on the item with an index, a parent
 * and this list's relation type. Membership is judged by the item's ContainingList, positions come
 * from a per-item IndexCache that IndexOf rechecks, and lookups by key upper-case the argument
 * before searching the dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data.Common;
using System.Collections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Subclasses supply the item Type, item creation, sorting and the list name; the constructor
    /// is internal, so only this assembly can derive from it.
    /// </summary>
    abstract public class ItemList
        : IItemList,
          IList<IDataItem>,
          IBindingList,
          IList, IDictionary<string, IDataItem>, ITypeKeyed, ITypedList
    {
        #region Private data members

        /// <summary>
        /// Owner that supplies Parent, which every attaching SetParent call passes on to the item.
        /// </summary>
        private ChildCollection m_MasterCollection;
        /// <summary>
        /// Ordered storage; the indexers, IndexOf and every IndexCache value refer to positions in
        /// this list.
        /// </summary>
        private List<IDataItem> m_List = new List<IDataItem>();
        /// <summary>
        /// Storage keyed by DictionaryKey, used by every lookup by key; the internal methods keep
        /// it holding the same items as m_List.
        /// </summary>
        private IDictionary<string, IDataItem> m_Dictionary = new Dictionary<string, IDataItem>();
        /// <summary>
        /// Bounds reported through MinCount and MaxCount; the initializers here are always replaced
        /// by the constructor's arguments.
        /// </summary>
        private int m_MinCount;
        private int m_MaxCount = int.MaxValue;
        /// <summary>
        /// Passed to every SetParent call, both attaching and detaching; the initializer is always
        /// replaced by the constructor's value.
        /// </summary>
        private ParentChildRelationType m_RelationType = ParentChildRelationType.Invalid;

        #endregion Private data members

        #region Construction

        /// <summary>
        /// Only stores its arguments: no items are added and nothing is checked, so the bounds
        /// arrive exactly as given.
        /// </summary>
        internal ItemList(
            ChildCollection masterCollection,
            int minCount,
            int maxCount,
            ParentChildRelationType relationType)
        {
            m_MasterCollection = masterCollection;
            m_MinCount = minCount;
            m_MaxCount = maxCount;
            m_RelationType = relationType;
        }

        #endregion Construction

        #region IParentCollectionBase properties

        /// <summary>
        /// Get the parent item
        /// </summary>
        public IParentItem Parent
        {
            // Taken from the master collection at each call, so every item attached through this
            // list gets that collection's parent.
            get { return m_MasterCollection.Parent; }
        }

        /// <summary>
        /// Get the minimum count of elements that must be in this collection.
        /// </summary>
        public int MinCount
        {
            get { return m_MinCount; }
        }

        /// <summary>
        ///  Get the maximum count of elements that can be in this collection.
        /// </summary>
        public int MaxCount
        {
            get { return m_MaxCount; }
        }

        /// <summary>
        ///  Get the relation type of elements that can be added to this collection.
        /// </summary>
        public ParentChildRelationType RelationType
        {
            get { return m_RelationType; }
        }

        #endregion IParentCollectionBase properties

        #region ICollection<T> implementation (via IList)

        public IEnumerator<IDataItem> GetEnumerator()
        {
            // Enumerates in list order; changing m_List during enumeration makes List<T>'s
            // enumerator throw, which is why Clear copies the items first.
            return this.List.GetEnumerator();
        }

        /// <summary>
        /// Pointless, but IList force implementations
        /// </summary>
        /// <returns></returns>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Get Count of items stored.
        /// </summary>
        public int Count
        {
            get
            {
                return this.List.Count;
            }
        }

        /// <summary>
        /// Copy items into a array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            // Writes through the array's IList indexer, putting item i at index + i, so the array
            // needs Count free slots from index onward.
            for (int i = 0; i < this.Count; ++i)
            {
                ((IList)array)[i + index] = this[i];
            }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return false; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            // Locks on the backing list; since IsSynchronized is false, callers must take this
            // lock themselves.
            get { return this.List; }
        }

        /// <summary>
        /// Get item is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Add an item, already assigned to this or another collection, to this collection.
        /// This item will be maintained in either collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(IDataItem item)
        {
            // The item is not stored here; SetParent(-1, Parent, RelationType) on the item
            // attaches it, so the item must be a DataItem or the cast yields null and the call
            // throws.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            (item as DataItem).SetParent(-1, this.Parent, this.RelationType);
        }

        /// <summary>
        /// Remove all items from this collection that are also maintained in another collection.
        /// </summary>
        public virtual void Clear()
        {
            // we want to iterate over the whole list and remove every item.
            // but we cannot remove from a list that we are just iterating over.
            // So first, create a temporary list with those items.
            Stack<IDataItem> tempCollection = new Stack<IDataItem>();
            // Pushing onto a stack makes the removes below run from the last item back to the
            // first.
            foreach (IDataItem item in this)
            {
                tempCollection.Push(item);
            }
            // Then iterate over that and do the individual removes.
            foreach (IDataItem item in tempCollection)
            {
                // Remove detaches only items whose ContainingList is still this list.
                Remove(item);
            }

            // Include a general notification to accommodate indexes.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Determine if this collection contains this item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>True if <param name="item"></param> is contained in this collection.</returns>
        public bool Contains(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Membership comes from the item's own back-reference rather than a search of m_List,
            // so the check takes constant time.
            return this == item.ContainingList;
        }

        /// <summary>
        /// Copy items from this collection into an array, starting at the specified index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public virtual void CopyTo(IDataItem[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Reads through GetItem, so an override of GetItem decides what is copied; the array
            // needs Count slots from arrayIndex.
            for (int i = 0; i < this.Count; ++i)
            {
                array[i + arrayIndex] = this.GetItem(i);
            }
        }

        /// <summary>
        /// Remove an item from this collection.
        /// This only succeeds if the item is also contained by another collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>True if item was removed, false if item was not found.</returns>
        public bool Remove(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Detaching is SetParent with a null parent; an item held by another list gives false
            // and is left untouched.
            if (this.Contains(item))
            {
                (item as DataItem).SetParent(-1, null, this.RelationType);
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion ICollection<T> implementation (via IList)

        #region ICollection<KeyValuePair<string,T>> implementation (via IDictionary)

        void ICollection<KeyValuePair<string, IDataItem>>.Add(KeyValuePair<string, IDataItem> pair)
        {
            (this as IDictionary<string, IDataItem>).Add(pair.Key, pair.Value);
        }

        bool ICollection<KeyValuePair<string, IDataItem>>.Contains(KeyValuePair<string, IDataItem> pair)
        {
            // The key is compared exactly as given, without upper-casing as IDictionary.Add does,
            // so a key differing only in case throws.
            if (pair.Key != (pair.Value as DataItem).DictionaryKey)
            {
                throw new ArgumentException(ErrorMessages.ItemKeyMismatch);
            }
            return this.Contains(pair.Value);
        }

        void ICollection<KeyValuePair<string, IDataItem>>.CopyTo(KeyValuePair<string, IDataItem>[] array, int arrayIndex)
        {
            foreach (IDataItem item in this)
            {
                // Pairs are built from each item's DictionaryKey in list order, with arrayIndex
                // advancing once per item.
                array[arrayIndex++] = new KeyValuePair<string, IDataItem>((item as DataItem).DictionaryKey, item);
            }
        }

        bool ICollection<KeyValuePair<string, IDataItem>>.Remove(KeyValuePair<string, IDataItem> pair)
        {
            if (pair.Key != (pair.Value as DataItem).DictionaryKey)
            {
                throw new ArgumentException(ErrorMessages.ItemKeyMismatch);
            }
            return this.Remove(pair.Value);
        }

        IEnumerator<KeyValuePair<string, IDataItem>> IEnumerable<KeyValuePair<string, IDataItem>>.GetEnumerator()
        {
            // Unlike the item enumerator, this one follows the dictionary, so pair order need not
            // match list order.
            return this.Dictionary.GetEnumerator();
        }

        #endregion ICollection<KeyValuePair<string,T>> implementation (via IDictionary)

        #region IList<T> Implementation (via IList)

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get
            {
                return this.GetItem(index);
            }
            set
            {
                (this as IList<IDataItem>)[index] = (IDataItem)value;
            }
        }

        int IList.Add(object value)
        {
            (this as ICollection<IDataItem>).Add((IDataItem)value);
            // Reports Count - 1 as the new item's position, since Add itself returns no index.
            return this.Count - 1;
        }

        bool IList.Contains(object value)
        {
            // The cast means a value of another type throws InvalidCastException, while null
            // reaches Contains and throws ArgumentNullException.
            return (this as ICollection<IDataItem>).Contains((IDataItem)value);
        }

        int IList.IndexOf(object value)
        {
            return (this as IList<IDataItem>).IndexOf((IDataItem)value);
        }

        void IList.Insert(int index, object value)
        {
            (this as IList<IDataItem>).Insert(index, (IDataItem)value);
        }

        void IList.Remove(object value)
        {
            (this as ICollection<IDataItem>).Remove((IDataItem)value);
        }

        /// <summary>
        /// Fetches the item first, so a bad index throws from GetItem, then removes it through the
        /// normal Remove path.
        /// </summary>
        public void RemoveAt(int index)
        {
            (this as IList<IDataItem>).Remove(this.GetItem(index));
        }

        public IDataItem this[int index]
        {
            get
            {
                return this.GetItem(index);
            }
            set
            {
                this.SetItem(index, value);
            }
        }

        /// <summary>
        /// Anything that is not a DataItem, null included, gives -1, because the index cache lives
        /// on DataItem.
        /// </summary>
        public int IndexOf(IDataItem item)
        {
            DataItem dxItem = item as DataItem;
            if (dxItem == null)
            {
                return -1;
            }

            // The cache is trusted only while in range and still pointing at this item; e.g.
            // cached 3 after an insert at 0 moved the item to 4: List[3] is another item, so the
            // search runs and 4 is cached.
            int index = dxItem.IndexCache;
            if (index == -1 || index >= this.List.Count || this.List[index] != item)
            {
                index = this.List.IndexOf(item);
                // A failed search caches -1, so the next call searches again.
                dxItem.IndexCache = index;
            }

            return index;
        }

        public virtual void Insert(int index, IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            int maxCount;
            // An item already in this list does not add to its length: with Count 5 a member may
            // go to 0..4, a newcomer to 0..5, where 5 is one past the last item.
            if (item.ContainingList == this)
            {
                maxCount = this.Count - 1;
            }
            else
            {
                maxCount = this.Count;
            }

            if (index < 0 || index > maxCount)
            {
                throw new IndexOutOfRangeException();
            }

            (item as DataItem).SetParent(index, this.Parent, this.RelationType);
        }

        #endregion IList<T> Implementation (via IList)

        #region IDictionary<string, T> Implementation

        public IDataItem this[string key]
        {
            get
            {
                // Upper-cases the key before lookup; a missing key throws KeyNotFoundException
                // from the dictionary and a null key throws on ToUpperInvariant.
                return this.Dictionary[key.ToUpperInvariant()];
            }
            set
            {
                // Keys come from the items themselves, so assignment by key is refused.
                throw new NotSupportedException(ErrorMessages.CannotAssignItemKey);
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                // Live view of the dictionary's keys, in dictionary order rather than list order.
                return this.Dictionary.Keys;
            }
        }

        public ICollection<IDataItem> Values
        {
            get
            {
                return this.Dictionary.Values;
            }
        }

        void IDictionary<string, IDataItem>.Add(string key, IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Only the key argument is upper-cased, so the item's DictionaryKey must already be
            // upper case to pass; the key is then dropped and the item added like any other.
            if (key.ToUpperInvariant() != (item as DataItem).DictionaryKey)
            {
                throw new ArgumentException(ErrorMessages.ItemKeyMismatch);
            }

            (this as IList<IDataItem>).Add(item);
        }

        public bool ContainsKey(string key)
        {
            return this.Dictionary.ContainsKey(key.ToUpperInvariant());
        }

        public bool Remove(string key)
        {
            // ContainsKey and the indexer each upper-case the key, so any casing of a stored key
            // finds the item.
            if (this.ContainsKey(key))
            {
                (this as IList<IDataItem>).Remove(this[key]);
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool TryGetValue(string key, out IDataItem item)
        {
            return this.Dictionary.TryGetValue(key.ToUpperInvariant(), out item);
        }

        #endregion IDictionary<string, T> Implementation

        #region IBindingList support

        public bool AllowEdit
        {
            get { return true; }
        }

        public bool AllowNew
        {
            get { return true; }
        }

        public bool AllowRemove
        {
            get { return true; }
        }

        public abstract bool IsSorted { get; }

        public abstract ListSortDirection SortDirection { get; }

        public abstract PropertyDescriptor SortProperty { get; }

        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        public bool SupportsSearching
        {
            get { return false; }
        }

        public abstract bool SupportsSorting { get; }

        public event ListChangedEventHandler ListChanged;

        public void AddIndex(PropertyDescriptor property)
        {
            // We index by collection key. 
        }

        public object AddNew()
        {
            // CreateNewItem comes from the subclass; the new item is attached through Add like any
            // other and returned to the binding caller.
            IDataItem item = this.CreateNewItem();
            Add(item);
            return item;
        }

        /// <summary>
        /// SupportsSearching reports false, and Find matches that by always throwing.
        /// </summary>
        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
            // We index by collection key. 
        }

        public abstract void ApplySort(PropertyDescriptor property, ListSortDirection direction);

        public abstract void RemoveSort();

        public virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            // Type must be an interface or enumeration throws ArgumentException; properties of
            // Type itself come first, then those of each interface it inherits, with non-browsable
            // ones dropped.
            foreach (PropertyDescriptor property in ItemList.GetAllBrowsableInterfaceProperties(this.Type))
            {
                descriptors.Add(property);
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        #endregion IBindingList support

        #region Internal methods and properties

        /// <summary>
        /// Raw storage for code in this assembly; writing to it directly skips the dictionary and
        /// the index caches.
        /// </summary>
        internal List<IDataItem> List
        {
            get { return this.m_List; }
        }

        internal IDictionary<string, IDataItem> Dictionary
        {
            get { return this.m_Dictionary; }
        }

        #region IItemList methods

        /// <summary>
        /// Called by AddNew; each subclass decides the concrete item type.
        /// </summary>
        internal abstract IDataItem CreateNewItem();

        /// <summary>
        /// Adds to the dictionary first, so a duplicate key throws before the list changes; the
        /// item's cache then gets its end position, e.g. 4 when it becomes the fifth item.
        /// </summary>
        internal virtual void AddInternal(IDataItem item)
        {
            (this.Dictionary as IDictionary<string, IDataItem>).Add((item as DataItem).DictionaryKey, item);
            this.List.Add(item);
            (item as DataItem).IndexCache = this.List.Count - 1;
        }

        /// <summary>
        /// Returns the list result, but drops the dictionary entry under DictionaryKey either way;
        /// caches of items after it go stale until IndexOf rechecks them.
        /// </summary>
        internal virtual bool RemoveInternal(IDataItem item)
        {
            bool result = this.List.Remove(item);
            this.Dictionary.Remove((item as DataItem).DictionaryKey);
            return result;
        }

        internal bool RemoveInternal(string key)
        {
            // Upper-cases the argument before lookup, as the public key methods do.
            string upperKey = key.ToUpperInvariant();
            IDataItem item;
            if (this.Dictionary.TryGetValue(upperKey, out item))
            {
                bool result = this.List.Remove(item);
                this.Dictionary.Remove(upperKey);
                return result;
            }
            else
            {
                return false;
            }
        }

        internal virtual void ChangeItemKey(IDataItem item, string newKey)
        {
            // Finds the entry under the item's current DictionaryKey, so this must run before the
            // item's key changes; only the dictionary changes, and the list position is kept.
            string key = (item as DataItem).DictionaryKey;
            if (!this.Dictionary.ContainsKey(key))
            {
                throw new InvalidOperationException(ErrorMessages.ItemNotFoundInCollection);
            }
            this.Dictionary.Remove(key);
            this.Dictionary.Add(newKey.ToUpperInvariant(), item);
        }

        /// <summary>
        /// Same order as AddInternal; items after index shift up by one and their caches go stale
        /// until IndexOf rechecks them.
        /// </summary>
        internal virtual void InsertInternal(int index, IDataItem item)
        {
            (this.Dictionary as IDictionary<string, IDataItem>).Add((item as DataItem).DictionaryKey, item);
            this.List.Insert(index, item);
            (item as DataItem).IndexCache = index;
        }

        internal void MoveInternal(int index, IDataItem item)
        {
            this.IndexOf(item);
            // The index applies after removal: moving A in [A,B,C] to 2 gives [B,C], then [B,C,A].
            this.List.Remove(item);
            this.List.Insert(index, item);
            (item as DataItem).IndexCache = index;
        }

        internal virtual void OnListChanged(ListChangedEventArgs args)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot lead to invoking null.
            ListChangedEventHandler handler = this.ListChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion IItemList methods

        internal static Type GetGenericInterfaceType()
        {
            // Gives the open generic definition of IItemList<>, not the IDataItem-constructed
            // type.
            return typeof(IItemList<IDataItem>).GetGenericTypeDefinition();
        }

        #region ITypeDefinitionProvider Members

        /// <summary>
        /// Item type whose browsable properties become the binding columns in GetItemProperties,
        /// which requires an interface.
        /// </summary>
        public abstract Type Type { get; }

        #endregion ITypeDefinitionProvider Members

        #region ITypedList Members

        public abstract string GetListName(PropertyDescriptor[] listAccessors);

        #endregion ITypedList Members

        internal ChildCollection MasterCollection
        {
            get { return m_MasterCollection; }
        }

        #endregion Internal methods and properties

        #region Protected methods and properties

        /// <summary>
        /// Every positional read goes through here, so an override changes the indexers, CopyTo and
        /// RemoveAt together.
        /// </summary>
        protected virtual IDataItem GetItem(int index)
        {
            return this.List[index];
        }

        protected virtual void SetItem(int index, IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            int maxCount;
            // Accepted indexes are those below maxCount: with Count 5 a newcomer may replace 0..4,
            // and an item already in this list 0..3.
            if (item.ContainingList == this)
            {
                maxCount = this.Count - 1;
            }
            else
            {
                maxCount = this.Count;
            }

            if (index < 0 || index >= maxCount)
            {
                throw new IndexOutOfRangeException();
            }

            // Storing an item where it already sits does nothing; otherwise the old occupant is
            // detached first and the new item attached at the same index.
            if (this.IndexOf(item) != index)
            {
                IDataItem oldItem = this.List[index];
                (oldItem as DataItem).SetParent(-1, null, this.RelationType);
                (item as DataItem).SetParent(index, this.Parent, this.RelationType);
            }
        }

        #endregion Protected methods and properties

        #region Private static methods

        static private IEnumerable<Type> GetAllInterfaces(Type type)
        {
            // Being an iterator, this check runs when enumeration starts, not when the method is
            // called.
            if (!type.IsInterface)
            {
                throw new ArgumentException("The passed type must be an interface.", "type");
            }

            yield return type;

            // GetInterfaces on an interface returns every interface it inherits, directly or not,
            // but not the type itself, hence the separate yield above.
            foreach (Type interfaceType in type.GetInterfaces())
            {
                yield return interfaceType;
            }
        }

        static private IEnumerable<PropertyDescriptor> GetAllInterfaceProperties(Type type)
        {
            foreach (Type intfaceType in ItemList.GetAllInterfaces(type))
            {
                // Interface types do not list inherited properties, so walking the base interfaces
                // is what brings those properties in.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(intfaceType))
                {
                    yield return property;
                }
            }
        }

        static private IEnumerable<PropertyDescriptor> GetAllBrowsableInterfaceProperties(Type type)
        {
            foreach (PropertyDescriptor property in ItemList.GetAllInterfaceProperties(type))
            {
                // Properties marked not browsable are left out of the binding columns.
                if (property.IsBrowsable)
                {
                    yield return property;
                }
            }
        }

        #endregion Private static methods
    }
}
