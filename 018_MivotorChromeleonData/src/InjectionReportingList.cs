/*
 * Wraps an arbitrary set of injections, which may belong to different sample parents, so they can
 * be handed to code expecting an IInjectionList and ISupportDataBaseQuery. Fields and CustomFields
 * are assembled on each read by merging the sample definitions of every injection's parent, with
 * the first parent taking precedence. All database-query members forward to the internal static
 * helpers of InjectionList, passing this list, so lookups behave the same as for a parent's own
 * injection list. Every binding and typed-list member throws NotSupportedException, and so do
 * several dictionary members.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

#endregion // Using Directives

namespace Mivotor.Chromeleon.Data
{
    public class InjectionReportingList : List<IInjection>, IInjectionList, ISupportDataBaseQuery
    {
        /// <summary>
        /// Copies the given injections in order; a null argument fails in the foreach with a
        /// NullReferenceException.
        /// </summary>
        public InjectionReportingList(IList<IInjection> injections)
        {
            foreach (IInjection injection in injections)
            {
                this.Add(injection);
            }
        }

        #region IInjectionList Members

        public ICustomFieldCollection CustomFields
        {
            get
            {
                // A new collection is built on every read, so changes made to the returned
                // collection are not kept, and each read repeats the whole merge.
                ICustomFieldCollection customFieldCollection = new CustomFieldCollection();
                foreach (IInjection injection in this)
                {
                    ISampleParent parent = injection.Parent as ISampleParent;
                    if (parent == null)
                    {
                        throw new InvalidOperationException(Chromeleon.Data.Common.ErrorMessages.InvalidInjectionParent);
                    }
                    foreach (ICustomField customField in parent.SampleCustomFields)
                    {
                        // A parent field is added only if neither its mapping name nor its short
                        // or long name is already taken, so the first parent in list order wins.
                        // If parent A defines short name pH and parent B has another field also
                        // named pH, only A's field is kept. An injection whose parent is not an
                        // ISampleParent throws, and an empty list gives an empty collection.
                        if (!customFieldCollection.Contains(customField.MappingName) &&
                                !customFieldCollection.Any(item => 
                                    string.Equals(item.ShortName, customField.ShortName) || 
                                    string.Equals(item.LongName, customField.LongName)))
                        {
                            customFieldCollection.Add(customField);
                        }
                    }
                }
                return customFieldCollection;
            }
        }

        public IFieldCollection Fields
        {
            get
            {
                IFieldCollection fieldCollection = new FieldCollection();

                foreach (IInjection injection in this)   
                {
                    ISampleParent parent = injection.Parent as ISampleParent;
                    if (parent == null)
                    {
                        throw new InvalidOperationException(Chromeleon.Data.Common.ErrorMessages.InvalidInjectionParent);
                    }
                    foreach (IField sampleField in parent.SampleFields)
                    {
                        // Sample fields are merged by mapping name only, unlike CustomFields,
                        // which also compares short and long names.
                        if (!fieldCollection.Contains(sampleField.MappingName))
                        {
                            fieldCollection.Add(sampleField);
                        }
                    }
                }

                return fieldCollection;
            }
        }

        #endregion

        #region IList<IInjection> Members

        /// <summary>
        /// Returns the base enumerator typed as IEnumerator&lt;IInjection&gt;, hiding the
        /// List&lt;T&gt; method that returns its struct enumerator.
        /// </summary>
        public new IEnumerator<IInjection> GetEnumerator()
        {
            return base.GetEnumerator();
        }

        #endregion

        #region IDictionary<string,IInjection> Members


        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// The key is ignored, and the injection is appended as a plain list item.
        /// </summary>
        public void Add(string key, IInjection value)
        {
            base.Add(value);
        }

        public bool ContainsKey(string key)
        {
                return false;
        }

        public ICollection<string> Keys
        {
            get { return null; }
        }

        public bool Remove(string key)
        {
            throw new NotSupportedException();
        }

        public bool TryGetValue(string key, out IInjection value)
        {
            throw new NotSupportedException();
        }

        public ICollection<IInjection> Values
        {
            get { return this; }
        }

        public IInjection this[string key]
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string,IInjection>> Members

        /// <summary>
        /// The key-value members act on the value alone: Add appends the injection, and Contains
        /// and Remove compare only the injection, whatever the key.
        /// </summary>
        public void Add(KeyValuePair<string, IInjection> item)
        {
            base.Add(item.Value);
        }

        public bool Contains(KeyValuePair<string, IInjection> item)
        {
            return base.Contains(item.Value);
        }

        public void CopyTo(KeyValuePair<string, IInjection>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public bool Remove(KeyValuePair<string, IInjection> item)
        {
            return base.Remove(item.Value);
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,IInjection>> Members

        IEnumerator<KeyValuePair<string, IInjection>> IEnumerable<KeyValuePair<string, IInjection>>.GetEnumerator()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IBindingList Members

        /// <summary>
        /// Every IBindingList member from here through SupportsSorting throws
        /// NotSupportedException, including the ListChanged accessors, so the list cannot be
        /// sorted, searched, edited or observed through IBindingList.
        /// </summary>
        public void AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        public object AddNew()
        {
            throw new NotSupportedException();
        }

        public bool AllowEdit
        {
            get { throw new NotSupportedException(); }
        }

        public bool AllowNew
        {
            get { throw new NotSupportedException(); }
        }

        public bool AllowRemove
        {
            get { throw new NotSupportedException(); }
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        public bool IsSorted
        {
            get { throw new NotSupportedException(); }
        }

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        public void RemoveSort()
        {
            throw new NotSupportedException();
        }

        public ListSortDirection SortDirection
        {
            get { throw new NotSupportedException(); }
        }

        public PropertyDescriptor SortProperty
        {
            get { throw new NotSupportedException(); }
        }

        public bool SupportsChangeNotification
        {
            get { throw new NotSupportedException(); }
        }

        public bool SupportsSearching
        {
            get { throw new NotSupportedException(); }
        }

        public bool SupportsSorting
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region ITypedList Members

        /// <summary>
        /// Both ITypedList members throw, so this list cannot supply binding columns the way
        /// InjectionList.GetItemProperties does.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            throw new NotSupportedException();
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ITypeKeyed Members

        public Type Type
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region ISupportDataBaseQuery
        /// <summary>
        /// The query properties depend only on the queryable type, not on the injections held here.
        /// </summary>
        System.Collections.Generic.IEnumerable<ISqlQueryProperty> ISupportDataBaseQuery.GetProperties(QueryableType type)
        {
            return SqlQueryUtilities.GetSqlQueryProperties(type);
        }

        System.Collections.Generic.IEnumerable<IDataItem> ISupportDataBaseQuery.ExecuteQuery(IInjectionQueryDataItem dataItem)
        {            
            return new List<IDataItem>();
        }

        /// <summary>
        /// Injection-level field lookups in the shared helpers read this list's CustomFields, which
        /// here are the merged definitions of all parents rather than one parent's.
        /// </summary>
        System.Collections.Generic.IEnumerable<ICustomFieldInfo> ISupportDataBaseQuery.GetCustomFieldInfos(QueryableType type)
        {
            return InjectionList.GetCustomFieldInfos(this, type);
        }

        System.Collections.Generic.IEnumerable<KeyValuePair<string, ValueTypeId>> ISupportDataBaseQuery.GetCustomFields(QueryableType type)
        {
            return InjectionList.GetCustomFields(this, type);
        }

        ICustomField ISupportDataBaseQuery.GetCustomField(ICustomFieldInfo info)
        {
            return InjectionList.GetCustomField(this, info);
        }

        /// <summary>
        /// Unlike InjectionList, no empty-name check is made here; an unsupported item type still
        /// ends in an ArgumentException from the static helper.
        /// </summary>
        ICustomField ISupportDataBaseQuery.GetCustomField(QueryableType itemType, string shortName, ValueTypeId dataType)
        {
            return InjectionList.GetCustomField(this, itemType, shortName, dataType);
        }

        System.Collections.Generic.IEnumerable<ICustomFieldValueInfo> ISupportDataBaseQuery.GetCustomFieldValueInfos(QueryableType type, string shortName, ValueTypeId dataType)
        {
            return InjectionList.GetCustomFieldValueInfos(this, type, shortName);
        }
        
        /// <summary>
        /// injnumber values are positions in this list, not in any parent's own injection list.
        /// </summary>
        System.Collections.Generic.IEnumerable<object> ISupportDataBaseQuery.GetPropertyValues(ISqlQueryProperty property, QueryableType type, bool distinct)
        {
            return InjectionList.GetPropertyValues(this, property, distinct);
        }
        
        ISqlQueryProperty ISupportDataBaseQuery.GetProperty (string propertyId, QueryableType type)
        {
            return SqlQueryUtilities.GetSqlQueryProperties(type).FirstOrDefault(property => property.Identifier == propertyId);
        }
        
        IType ISupportDataBaseQuery.GetPropertyType (string propertyId)
        {
            return SqlQueryUtilities.GetPropertyType(propertyId);
        }
        #endregion // ISupportDataBaseQuery
    }
}
