/*
 * Presents a flat list of injections to .NET data binding, so that a grid can show a sequence
 * preview as rows and columns. Items enter through ICollection<IInjection>.Add and are stored in
 * m_InjectionList. They are read back through the integer indexers, the Count properties and the
 * generic enumerators. Columns come from ITypedList.GetItemProperties, which builds descriptors
 * once from the browsable properties of PreviewInjection, orders them by m_ColumnsOrder and caches
 * them. The field schemas are taken from a Sequence created with the object, not from the stored
 * items. IBindingList reports no editing, sorting or change notification, and ListChanged keeps no
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// Adapter, wrap the contents of the sequence preview document into an IInjectionList.
    /// </summary>
    class PreviewInjectionList : IInjectionList
    {
        /// <summary>
        /// Backing store for the rows; items are kept in the order they were added, and every
        /// indexer and enumerator that reads data reads from here.
        /// </summary>
        private readonly List<IInjection> m_InjectionList = new List<IInjection>();
        /// <summary>
        /// Gives the schema for CustomFields and Fields; it is created with the object, and nothing
        /// in this class reassigns it or adds the stored injections to it.
        /// </summary>
        private ISequence m_Sequence = new Sequence();

        #region IInjectionList Members

        /// <summary>
        /// Comes from the sequence's injection collection, so the result describes that sequence's
        /// schema whatever items this list holds.
        /// </summary>
        ICustomFieldCollection IInjectionList.CustomFields
        {
            get { return m_Sequence.Injections.CustomFields; }
        }

        /// <summary>
        /// Like CustomFields, this reads the sequence's collection rather than m_InjectionList.
        /// </summary>
        IFieldCollection IInjectionList.Fields
        {
            get { return m_Sequence.Injections.Fields; }
        }
        #endregion

        #region IList<IInjection> Members
        /// <summary>
        /// Empties the backing list, so both Count properties then report zero and the enumerators
        /// yield nothing.
        /// </summary>
        void IItemList<IInjection>.Clear()
        {
            m_InjectionList.Clear();
        }

        /// <summary>
        /// Returns the same number as ICollection.Count, because both read the backing list.
        /// </summary>
        int IItemList<IInjection>.Count
        {
            get { return m_InjectionList.Count; }
        }

        /// <summary>
        /// Returns the List&lt;T&gt; enumerator, so adding or clearing items while it is in use
        /// makes its next MoveNext throw InvalidOperationException.
        /// </summary>
        System.Collections.Generic.IEnumerator<IInjection> IItemList<IInjection>.GetEnumerator()
        {
            return m_InjectionList.GetEnumerator();
        }

        bool IItemList<IInjection>.IsReadOnly
        {
            get { throw new NotImplementedException(); }
        }

        void IItemList<IInjection>.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reading outside 0 to Count-1 throws ArgumentOutOfRangeException from List&lt;T&gt;; for
        /// example, with three items stored, index 3 throws.
        /// </summary>
        IInjection IItemList<IInjection>.this[int index]
        {
            get { return m_InjectionList[index]; }
            set { throw new NotImplementedException(); }
        }

        int IList<IInjection>.IndexOf(IInjection item)
        {
            throw new NotImplementedException();
        }

        void IList<IInjection>.Insert(int index, IInjection item)
        {
            throw new NotImplementedException();
        }

        void IList<IInjection>.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        IInjection IList<IInjection>.this[int index]
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        #endregion

        #region ICollection<IInjection> Members

        /// <summary>
        /// Items enter the list here; List&lt;T&gt;.Add does no checking, so null and duplicate
        /// references are stored as given and appear as separate rows.
        /// </summary>
        void ICollection<IInjection>.Add(IInjection item)
        {
            m_InjectionList.Add(item);
        }

        void ICollection<IInjection>.Clear()
        {
            throw new NotImplementedException();
        }

        bool ICollection<IInjection>.Contains(IInjection item)
        {
            throw new NotImplementedException();
        }

        void ICollection<IInjection>.CopyTo(IInjection[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        int ICollection<IInjection>.Count
        {
            get { throw new NotImplementedException(); }
        }

        bool ICollection<IInjection>.IsReadOnly
        {
            get { throw new NotImplementedException(); }
        }

        bool ICollection<IInjection>.Remove(IInjection item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IEnumerable<IInjection> Members

        /// <summary>
        /// Returns the same List&lt;T&gt; enumerator as IItemList.GetEnumerator, so both interfaces
        /// see identical contents and order.
        /// </summary>
        System.Collections.Generic.IEnumerator<IInjection>
            System.Collections.Generic.IEnumerable<IInjection>.
            GetEnumerator()
        {
            return m_InjectionList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.
            GetEnumerator()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDictionary<string,IInjection> Members

        void System.Collections.Generic.IDictionary<string, IInjection>.Add(
            string key, IInjection value)
        {
            throw new NotImplementedException();
        }

        bool System.Collections.Generic.IDictionary<string, IInjection>.
            ContainsKey(string key)
        {
            throw new NotImplementedException();
        }

        System.Collections.Generic.ICollection<string> System.Collections.
            Generic.IDictionary<string, IInjection>.Keys
        {
            get { throw new NotImplementedException(); }
        }

        bool System.Collections.Generic.IDictionary<string, IInjection>.
            Remove(string key)
        {
            throw new NotImplementedException();
        }

        bool System.Collections.Generic.IDictionary<string, IInjection>.
            TryGetValue(string key, out IInjection value)
        {
            throw new NotImplementedException();
        }

        System.Collections.Generic.ICollection<IInjection> System.Collections.
            Generic.IDictionary<string, IInjection>.Values
        {
            get { throw new NotImplementedException(); }
        }

        IInjection System.Collections.Generic.IDictionary<string, IInjection>
            .this[string key]
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        #endregion

        #region ICollection<KeyValuePair<string,IInjection>> Members

        void System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.Add(System.Collections.Generic.
                    KeyValuePair<string, IInjection> item)
        {
            throw new NotImplementedException();
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.Clear()
        {
            throw new NotImplementedException();
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.Contains(
            System.Collections.Generic.KeyValuePair<string, IInjection> item)
        {
            throw new NotImplementedException();
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.CopyTo(System.Collections.Generic.
                    KeyValuePair<string, IInjection>[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        int System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.Count
        {
            get { throw new NotImplementedException(); }
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.IsReadOnly
        {
            get { throw new NotImplementedException(); }
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.
            KeyValuePair<string, IInjection>>.Remove(System.Collections.Generic.
                    KeyValuePair<string, IInjection> item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,IInjection>> Members

        System.Collections.Generic.IEnumerator<System.Collections.Generic.
            KeyValuePair<string, IInjection>> System.Collections.Generic.
            IEnumerable<System.Collections.Generic.KeyValuePair<string,
            IInjection>>.
            GetEnumerator()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IBindingList Members

        void System.ComponentModel.IBindingList.AddIndex(
            PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        object System.ComponentModel.IBindingList.AddNew()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// False tells a bound grid not to offer cell editing for these rows.
        /// </summary>
        bool System.ComponentModel.IBindingList.AllowEdit
        {
            get { return false; }
        }

        bool System.ComponentModel.IBindingList.AllowNew
        {
            get { throw new NotImplementedException(); }
        }

        bool System.ComponentModel.IBindingList.AllowRemove
        {
            get { throw new NotImplementedException(); }
        }

        void System.ComponentModel.IBindingList.ApplySort(
            PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotImplementedException();
        }

        int System.ComponentModel.IBindingList.Find(
            PropertyDescriptor property, object key)
        {
            throw new NotImplementedException();
        }

        bool System.ComponentModel.IBindingList.IsSorted
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The add and remove accessors discard the handler, so no subscriber is ever called; a
        /// bound control is not told when Add or Clear changes the rows.
        /// </summary>
        event
            System.ComponentModel.ListChangedEventHandler
            System.ComponentModel.IBindingList.ListChanged
        {
            add { }
            remove { }
        }

        void System.ComponentModel.IBindingList.RemoveIndex(
            System.ComponentModel.PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        void System.ComponentModel.IBindingList.RemoveSort()
        {
            throw new NotImplementedException();
        }

        System.ComponentModel.ListSortDirection System.ComponentModel.
            IBindingList.SortDirection
        {
            get { throw new NotImplementedException(); }
        }

        System.ComponentModel.PropertyDescriptor System.ComponentModel.
            IBindingList.SortProperty
        {
            get { throw new NotImplementedException(); }
        }

        bool System.ComponentModel.IBindingList.SupportsChangeNotification
        {
            // False, in line with ListChanged keeping no handlers, so binding code does not wait
            // for change events from this list.
            get { return false; }
        }

        bool System.ComponentModel.IBindingList.SupportsSearching
        {
            get { throw new NotImplementedException(); }
        }

        bool System.ComponentModel.IBindingList.SupportsSorting
        {
            // False, so a bound grid does not offer column sorting; the column order is fixed by
            // m_ColumnsOrder instead.
            get { return false; }
        }

        #endregion

        #region IList Members

        int System.Collections.IList.Add(object value)
        {
            throw new NotImplementedException();
        }

        void System.Collections.IList.Clear()
        {
            throw new NotImplementedException();
        }

        bool System.Collections.IList.Contains(object value)
        {
            throw new NotImplementedException();
        }

        int System.Collections.IList.IndexOf(object value)
        {
            throw new NotImplementedException();
        }

        void System.Collections.IList.Insert(int index, object value)
        {
            throw new NotImplementedException();
        }

        bool System.Collections.IList.IsFixedSize
        {
            // Not fixed size and read only: consumers that go through the non-generic IList see
            // the list as one whose contents they may not change.
            get { return false; }
        }

        bool System.Collections.IList.IsReadOnly
        {
            get { return true; }
        }

        void System.Collections.IList.Remove(object value)
        {
            throw new NotImplementedException();
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        object System.Collections.IList.this[int index]
        {
            // Returns the same object as the typed indexer; binding code that reads rows through
            // non-generic IList takes this path, with the same range rule.
            get { return m_InjectionList[index]; }
            set { throw new NotImplementedException(); }
        }

        #endregion

        #region ICollection Members

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            throw new NotImplementedException();
        }

        int System.Collections.ICollection.Count
        {
            // Reads the backing list, so it always agrees with IItemList.Count.
            get { return m_InjectionList.Count; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { throw new NotImplementedException(); }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region ITypedList Members
        /// <summary>
        /// Preferred column order by property name; PropertyDescriptorCollection.Sort(string[])
        /// puts the named properties first, in this order, and sorts the remaining ones
        /// alphabetically after them.
        /// </summary>
        static readonly string[] m_ColumnsOrder = new [] {
          "Name", "Type", "ConcentrationLevel", "Position", "InjectVolume",
          "InstrumentMethodName", "ProcessingMethodName", "Status", "InjectTime", "Weight",
          "DilutionFactor", "IstdAmount", "ReplicateId", "Comment", "NumberOfReinjections"
        };

        /// <summary>
        /// Cache of column descriptors, filled lazily on the first GetItemProperties call and then
        /// reused for every later call on this instance.
        /// </summary>
        private readonly List<PropertyDescriptor> m_PropertyCollection =
            new List<PropertyDescriptor>();

        /// <summary>
        /// The listAccessors argument is ignored, so every caller gets the same flat set of
        /// columns.
        /// </summary>
        PropertyDescriptorCollection System.ComponentModel.ITypedList.
            GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Builds only when empty; if the build yields no descriptors, this runs again on each
            // call.
            if (m_PropertyCollection.Count == 0)
            {
                CreatePropertyCollection();
            }
            // ToArray copies the cached descriptors into a new array, so the returned collection
            // is separate from the cached list.
            return new PropertyDescriptorCollection(m_PropertyCollection.ToArray());
        }

        string System.ComponentModel.ITypedList.GetListName(
            PropertyDescriptor[] listAccessors)
        {
            // Fixed name reported to binding consumers, whatever the contents or accessors.
            return "Sequence Preview";
        }

        #endregion

        #region ITypeKeyed Members

        Type ITypeKeyed.Type { get { throw new NotImplementedException(); } }

        #endregion

        /// <summary>
        /// Derives the columns from the PreviewInjection type, not from the stored items, so
        /// columns can be produced even while the list is empty.
        /// </summary>
        private void CreatePropertyCollection()
        {
            // Clearing first keeps a rebuild from adding every descriptor a second time.
            m_PropertyCollection.Clear();

            // Only properties marked Browsable(true) are passed on; FillPropertyList then narrows
            // them further.
            PropertyDescriptorCollection props =
              TypeDescriptor.GetProperties(typeof(PreviewInjection),
              new Attribute[] { new BrowsableAttribute(true) });

            FillPropertyList(m_PropertyCollection, props);
        }

        /// <summary>
        /// Wraps a descriptor under the given name. If the property carries
        /// BindingImplementationTypeAttribute, its ImplementationType is passed to the wrapper;
        /// otherwise the two-argument constructor is used.
        /// </summary>
        private static CustomPropertyDescriptor CreateCustomPropertyDescriptor(
            string name, PropertyDescriptor propertyDescriptor)
        {
            CustomPropertyDescriptor customPropertyDescriptor = null;
            // The attribute lookup and the type test happen in one step, so a missing attribute
            // simply takes the else branch.
            if (propertyDescriptor.Attributes[
                    typeof(Chromeleon.Data.
                        BindingImplementationTypeAttribute)]
                    is Chromeleon.Data.BindingImplementationTypeAttribute
                    bindingImplementationTypeAttribute)
            {
                customPropertyDescriptor =
                    new CustomPropertyDescriptor(propertyDescriptor,
                                                 name,
                                                 bindingImplementationTypeAttribute
                                                     .ImplementationType);
            }
            else
            {
                customPropertyDescriptor =
                    new CustomPropertyDescriptor(propertyDescriptor,
                                                 name);
            }

            return customPropertyDescriptor;
        }

        /// <summary>
        /// Adds a wrapped descriptor for each qualifying property, each followed at once by wrapped
        /// descriptors for its bindable child properties, in the order given by m_ColumnsOrder.
        /// </summary>
        private static void FillPropertyList(
            List<PropertyDescriptor> filteredPropertiesList,
            PropertyDescriptorCollection propertyDescriptorCollection)
        {
            // Either argument being null is rejected with an ArgumentException that carries no
            // parameter name.
            if (filteredPropertiesList == null ||
                propertyDescriptorCollection == null)
            {
                throw new ArgumentException();
            }

            // Sorting here sets the final column order, because descriptors are appended in
            // exactly this sequence.
            foreach (PropertyDescriptor propertyDescriptor in
                        propertyDescriptorCollection.Sort(m_ColumnsOrder))
            {
                var bindable = propertyDescriptor
                  .Attributes[typeof(BindableAttribute)] as BindableAttribute;

                // A property is kept if it is marked Bindable(true), or if its type implements an
                // interface found by the simple name of IValue; one that matches neither test gets
                // no column, and neither do its children.
                if ((bindable != null && bindable.Bindable) ||
                  propertyDescriptor.PropertyType.GetInterface(
                  typeof(Common.DataTypes.IValue).Name) != null)
                {
                    CustomPropertyDescriptor pd =
                        CreateCustomPropertyDescriptor(propertyDescriptor.Name,
                                                       propertyDescriptor);
                    filteredPropertiesList.Add(pd);

                    // Only children marked Bindable(true) are expanded, and only one level deep;
                    // grandchildren are not added.
                    PropertyDescriptorCollection children =
                        pd.GetChildProperties(new Attribute[] { new BindableAttribute(true) });
                    foreach
                        (PropertyDescriptor properyChild in children)
                    {
                        // A child column is named parent, underscore, child, so for instance a
                        // child Value under Position becomes Position_Value; this keeps child
                        // columns of different parents distinct and places them right after the
                        // parent's column.
                        CustomPropertyDescriptor customPropertyDescriptorChild =
                            CreateCustomPropertyDescriptor(propertyDescriptor.Name
                                + "_" +
                                properyChild.Name,
                                properyChild);

                        filteredPropertiesList.Add(
                            customPropertyDescriptorChild);
                    }
                }
            }
        }



    }
}
