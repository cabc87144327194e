/*
 * Presents the samples of a sequence layout together with a separate list of hidden samples as one
 * bindable list, and keeps the three lists in step. Inserts and removals made here are pushed into
 * the layout's Samples or the hidden list, additions and deletions in the hidden list are mirrored
 * back, and of the layout list's own changes only property descriptor changes are passed on. Every
 * sample gets a value for each custom field of the layout, and hidden samples also follow fields
 * added or removed later. Two flags gate notifications: one mutes the child, inner and hidden list
 * handlers while this list is changing itself, the other lets ItemChanged out only from the child
 * PropertyChanged handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary> Provides a Wrapper list for the procedure controller and its views. </summary>
    internal class ProcedureSampleListWrapper : BindingList<IProcedureSample>, ITypedList, IDisposable
    {
        #region ATTRIBUTES

        /// <summary>
        /// Appended to a property name when a nested change comes from a custom field value, to
        /// find the matching column descriptor.
        /// </summary>
        private const string BindingSuffix = "_BindingValue";

        /// <summary>
        /// Starts true, so ItemChanged notifications pass until the first run of
        /// OnChildPropertyChanged, which resets it to false in its finally block.
        /// </summary>
        private bool m_ChildChanging = true;
        /// <summary>
        /// Set while InsertItem or RemoveItem runs, so the child, inner list and hidden list
        /// handlers ignore the echoes of this list's own updates.
        /// </summary>
        private bool m_WrapperListChanging = false;
        private readonly IProcedureSampleList m_InnerList;
        private readonly ISequenceLayout m_SequenceLayout;
        private readonly ExtendedBindingList<IProcedureSample> m_HiddenSamples;
        private bool m_Disposed;

        #endregion

        #region CONSTRUCTORS

        /// <summary> Initializes a new instance of the <see cref="ProcedureSampleListWrapper"/> class. </summary>
        /// <param name="sequenceLayout">Reference to the Sequence Layout</param>
        /// <param name="hiddenSamples">Samples that are shown in the list but not part of the Sequence Layout</param>
        public ProcedureSampleListWrapper(ISequenceLayout sequenceLayout, ExtendedBindingList<IProcedureSample> hiddenSamples)
        {
            m_SequenceLayout = sequenceLayout;
            m_InnerList = sequenceLayout.Samples;
            m_HiddenSamples = hiddenSamples;

            // Custom field events are detached before the layout's data is disposed and attached
            // again afterwards, see the two handlers below.
            m_SequenceLayout.DataDisposing += OnSequenceLayoutDataDisposing;
            m_SequenceLayout.DataDisposed += OnSequenceLayoutDataDisposed;
            
            // Ensure that the custom field values are in sync with custom field values in inner list.
            foreach (ICustomField customField in m_InnerList.CustomFields)
            {
                foreach (IProcedureSample hidden in m_HiddenSamples)
                {
                    // Only missing values are added, so a hidden sample that already has a field
                    // keeps its value.
                    if (!hidden.CustomFieldValues.ContainsMappingName(customField.MappingName))
                    {
                        (hidden.CustomFieldValues as CustomFieldValueCollection).Add(new Mivotor.Chromeleon.Data.CustomFieldValue(customField));
                    }
                }
            }

            // Initial load
            foreach (IProcedureSample sample in m_InnerList)
            {
                // base.Add still runs the overridden InsertItem; a sample whose Parent is already
                // the layout is not inserted into it again.
                base.Add(sample);
            }

            // Hidden samples are shown as well; InsertItem keeps them out of the sequence layout.
            foreach (IProcedureSample hidden in m_HiddenSamples)
            {
                base.Add(hidden);
            }

            // Handlers are attached only after the initial load, so the load is not echoed back
            // through them.
            m_HiddenSamples.ListChanged += OnHiddenSamplesListChanged;
            m_InnerList.CustomFields.CustomFieldAdded += OnInnerListCustomFieldAdded;
            m_InnerList.CustomFields.CustomFieldRemoved += OnInnerListCustomFieldRemoved;
            ((IBindingList)m_InnerList).ListChanged += OnInnerListChanged;
        }

        #endregion

        protected override object AddNewCore()
        {
            // The sample is created by the inner list's AddNew and then added to this list, since
            // inner list additions are not mirrored here.
            var result = (m_InnerList as IBindingList).AddNew() as IProcedureSample;
            // An AddNew that yields no IProcedureSample returns null without touching this list.
            if (result != null)
            {
                // Goes through InsertItem, which appends the sample here and may place it in the
                // layout by category.
                Add(result);
            }
            return result;
        }

        /// <summary>
        /// Inserts the item here first and then into the layout's Samples, raising a single
        /// ItemAdded only after both lists are updated.
        /// </summary>
        protected override void InsertItem(int index, IProcedureSample item)
        {
            m_WrapperListChanging = true;
            try
            {
                if (item != null)
                {
                    // Child property changes drive the ItemChanged notifications; RemoveItem
                    // detaches this handler again.
                    item.PropertyChanged += OnChildPropertyChanged;
                }
                int insertIndex = 0;
                // The item gets a value for every layout custom field before it appears in the
                // list.
                ApplyCustomFields(item);
                // Mutes the base class's own ItemAdded so listeners are told once, after the
                // layout has been updated.
                this.RaiseListChangedEvents = false;
                base.InsertItem(index, item);
                this.RaiseListChangedEvents = true;
                // Synchronization with ISequenceLayout.Samples
                IParentItem newParent = m_SequenceLayout;
                // Hidden samples and samples already owned by the layout stay out of its Samples.
                if (!m_HiddenSamples.Contains(item) && newParent != null && item.Parent != newParent)
                {
                    // The item is already in this list, so GetInsertIndex counts it at its
                    // category position; -1 leaves it out of the layout.
                    insertIndex = GetInsertIndex(item);
                    if (insertIndex >= 0)
                    {
                        m_SequenceLayout.Samples.Insert(insertIndex, item);
                    }
                }

                // Reports the wrapper index, not the layout index.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
            finally
            {
                m_WrapperListChanging = false;
            }
        }
        
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // ItemChanged passes only while m_ChildChanging is true; every other change type is
            // forwarded unchanged.
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                // Only raise the event during Child Changing
                // to prevent unexpected data refreshing from nested objects
                if (m_ChildChanging)
                {
                    base.OnListChanged(e);
                }
                return;
            }

            base.OnListChanged(e);
        }

        /// <summary> Builds a nested name for ListChangedEvent. </summary>
        protected static string BuildNestedPropertyName(NestedPropertyChangedEventArgs args)
        {
            StringBuilder builder = new StringBuilder();
            // Joins the names of each nesting level with underscores: outer "A" with a plain inner
            // "B" gives "A_B", and a nested inner "B" over "C" gives "A_B_C".
            builder.Append(args.PropertyName);

            PropertyChangedEventArgs inner = args.InnerArgs as PropertyChangedEventArgs;
            // When InnerArgs is not a PropertyChangedEventArgs, the result is only the outer name.
            if (inner != null)
            {
                builder.Append("_");
                if (args.InnerArgs is NestedPropertyChangedEventArgs)
                {
                    NestedPropertyChangedEventArgs innerNest = args.InnerArgs as NestedPropertyChangedEventArgs;
                    builder.Append(BuildNestedPropertyName(innerNest));
                }
                else
                {
                    builder.Append(inner.PropertyName);
                }
            }

            return builder.ToString();
        }

        protected override void RemoveItem(int index)
        {
            m_WrapperListChanging = true;
            try
            {
                IProcedureSample item = null;
                // An index outside 0..Count-1 leaves item null, which skips the unsubscribe and
                // the removal from the layout or hidden list.
                if (index >= 0 && index < this.Count)
                {
                    item = this[index];
                }

                if (item != null)
                {
                    item.PropertyChanged -= OnChildPropertyChanged;
                }

                // As in InsertItem, the base notification is muted so one ItemDeleted is raised
                // after the backing list has been updated.
                this.RaiseListChangedEvents = false;
                base.RemoveItem(index);
                this.RaiseListChangedEvents = true;

                if (item != null)
                {
                    // The sample leaves the layout if it belongs there, otherwise the hidden list;
                    // the hidden list's ListChanged is ignored meanwhile because
                    // m_WrapperListChanging is set.
                    if (m_SequenceLayout.Samples.Contains(item))
                    {
                        m_SequenceLayout.Samples.Remove(item);
                    }
                    else if (m_HiddenSamples.Contains(item))
                    {
                        m_HiddenSamples.Remove(item);
                    }
                }
                // Reports the index the item had in this list before removal.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            finally
            {
                m_WrapperListChanging = false;
            }
        }

        #region Event Handlers

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property changes raised while this list inserts or removes are not forwarded.
                if (m_WrapperListChanging)
                {
                    return;
                }

                // Opens the gate in OnListChanged for the ItemChanged raised below.
                m_ChildChanging = true;

                PropertyDescriptor descriptor = null;
                IProcedureSample sample = sender as IProcedureSample;
                // -1 when the sender is not in this list.
                int index = base.IndexOf(sample);

                // Descriptors come from the inner list via GetItemProperties, so they name the
                // same columns binding clients get from this list.
                PropertyDescriptorCollection collection = GetItemProperties(null);
                NestedPropertyChangedEventArgs nestedArgs = e as NestedPropertyChangedEventArgs;
                if (nestedArgs != null)
                {
                    string nestedName = string.Empty;
                    // A change inside a custom field value maps to PropertyName plus
                    // BindingSuffix, e.g. "Weight" looks for "Weight_BindingValue"; other nested
                    // changes use the underscore-joined name from BuildNestedPropertyName.
                    ICustomFieldValue inner = nestedArgs.InnerObject as ICustomFieldValue;
                    if (inner != null)
                    {
                        nestedName = e.PropertyName + BindingSuffix;
                    }
                    else
                    {
                        nestedName = BuildNestedPropertyName(nestedArgs);
                    }
                    // The inner list's descriptors are searched ignoring case first, then this
                    // wrapper type's own properties with case.
                    descriptor = collection.Find(nestedName, true) ?? TypeDescriptor.GetProperties(this.GetType()).Find(nestedName, false);
                }

                // If the nested name matched nothing, or the change was not nested, the plain
                // property name is tried.
                if (descriptor == null)
                {
                    descriptor = collection.Find(e.PropertyName, true) ?? TypeDescriptor.GetProperties(this.GetType()).Find(e.PropertyName, false);
                }

                // With no matching descriptor the ItemChanged carries a null descriptor.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged,
                                                       index,
                                                       descriptor));
            }
            finally
            {
                // Closing the gate makes OnListChanged drop ItemChanged from any other source.
                m_ChildChanging = false;
            }
        }
        
        private void OnSequenceLayoutDataDisposed(object sender, Mivotor.Chromeleon.Data.DisposeEventArgs e)
        {
            // Re-attaches after the layout's data is disposed, unless this wrapper was disposed
            // meanwhile.
            if (m_InnerList != null && !m_Disposed)
            {
                m_InnerList.CustomFields.CustomFieldAdded += OnInnerListCustomFieldAdded;
                m_InnerList.CustomFields.CustomFieldRemoved += OnInnerListCustomFieldRemoved;
            }
        }

        private void OnSequenceLayoutDataDisposing(object sender, Mivotor.Chromeleon.Data.DisposeEventArgs e)
        {
            // Paired with the DataDisposed handler above, which attaches the same handlers again.
            if (m_InnerList != null && !m_Disposed)
            {
                m_InnerList.CustomFields.CustomFieldAdded -= OnInnerListCustomFieldAdded;
                m_InnerList.CustomFields.CustomFieldRemoved -= OnInnerListCustomFieldRemoved;
            }
        }

        private void OnInnerListChanged(object sender, ListChangedEventArgs e)
        {
            if (m_WrapperListChanging)
            {
                return;
            }

            // Only descriptor changes are forwarded so column changes reach binding clients; item
            // additions and deletions in the layout's list are not mirrored here.
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded ||
                e.ListChangedType == ListChangedType.PropertyDescriptorDeleted ||
                e.ListChangedType == ListChangedType.PropertyDescriptorChanged
               )
            {
                OnListChanged(e);
            }
        }

        private void OnHiddenSamplesListChanged(object sender, ListChangedEventArgs e)
        {
            if (m_WrapperListChanging)
            {
                return;
            }

            // An added hidden sample is appended here unless present; InsertItem keeps it out of
            // the layout.
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                var newSample = m_HiddenSamples[e.NewIndex];
                if (!Contains(newSample))
                {
                    Add(newSample);
                }
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                // Removing needs the deleted item itself, which only ExtendedItemDeletedArgs
                // carries; other ItemDeleted args are ignored.
                var deleted = e as ExtendedItemDeletedArgs<IProcedureSample>;
                if (deleted != null && deleted.AffectedItem != null)
                {
                    if (Contains(deleted.AffectedItem))
                    {
                        Remove(deleted.AffectedItem);
                    }
                }
            }
        }

        private void OnInnerListCustomFieldRemoved(object sender, EventArgs e)
        {
            // Other event args types are ignored; layout samples are not touched here.
            CustomFieldCollectionEventArgs args = e as CustomFieldCollectionEventArgs;
            if (args != null)
            {
                // Remove the corresponding value from hidden samples
                foreach (var hidden in m_HiddenSamples)
                {
                    if (hidden.CustomFieldValues.ContainsMappingName(args.PropertyDescriptor.CustomField.MappingName))
                    {
                        var value = hidden.CustomFieldValues.GetByMappingName(args.PropertyDescriptor.CustomField.MappingName);
                        (hidden.CustomFieldValues as CustomFieldValueCollection).Remove(value);
                    }
                }
            }
        }

        private void OnInnerListCustomFieldAdded(object sender, EventArgs e)
        {
            CustomFieldCollectionEventArgs args = e as CustomFieldCollectionEventArgs;
            if (args == null)
            {
                return;
            }

            // Sync custom field value
            foreach (var hidden in m_HiddenSamples)
            {
                // Samples whose collection is not a CustomFieldValueCollection are skipped, as in
                // ApplyCustomFields.
                var collection = hidden.CustomFieldValues as CustomFieldValueCollection;
                if (collection != null
                    && !hidden.CustomFieldValues.ContainsMappingName(args.PropertyDescriptor.CustomField.MappingName))
                {
                    collection.Add(new Mivotor.Chromeleon.Data.CustomFieldValue(args.PropertyDescriptor.CustomField));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary> Checks if the sample contains the same custom fields as the inner list.
        /// For each one missing, it adds a new CustomFieldValue to the sample. </summary>
        /// <param name="sample"> Sample to apply fields to</param>
        private void ApplyCustomFields(IProcedureSample sample)
        {
            // Only a CustomFieldValueCollection can be extended; other collections are left as
            // they are.
            var collection = sample.CustomFieldValues as CustomFieldValueCollection;
            if (collection == null)
            {
                return;
            }

            foreach (ICustomField customField in m_InnerList.CustomFields)
            {
                if (!sample.CustomFieldValues.ContainsMappingName(customField.MappingName))
                {
                    collection.Add(new Mivotor.Chromeleon.Data.CustomFieldValue(customField));
                }
            }
        }

        /// <summary>
        /// Returns the item's position among the visible samples, ordered first by SampleCategory
        /// declaration order and then by their order in this list. None is skipped, and Standard
        /// is expanded to Standard1 to Standard5. Example: with A (Standard1) and B (Standard2)
        /// here and a new Standard1 item after them, the order is A, new, B, so the result is 1.
        /// Returns -1 when the item's category matches none of these.
        /// </summary>
        private int GetInsertIndex(IProcedureSample item)
        {
            List<IProcedureSample> categorised = new List<IProcedureSample>();

            // Enum.GetValues yields the categories sorted by underlying value.
            foreach (SampleCategory category in Enum.GetValues(typeof(SampleCategory)))
            {
                if (category == SampleCategory.None)
                {
                    continue;
                }

                else if (category == SampleCategory.Standard)
                {
                    for (var i = 1; i <= 5; i++)
                    {
                        // E.g. "Standard" and 3 give "Standard3"; this match is case-sensitive,
                        // while the other categories match ignoring case.
                        string sampleCategory = category.ToString() + i.ToString();

                        var result = this.Where(smp =>
                                            smp.Category.Value.Equals(sampleCategory) && !m_HiddenSamples.Contains(smp));
                        categorised.AddRange(result);
                    }
                }
                else
                {
                    string sampleCategory = category.ToString();

                    var result = this.Where(smp =>
                                        smp.Category.Value.Equals(sampleCategory, StringComparison.InvariantCultureIgnoreCase) &&
                                        !m_HiddenSamples.Contains(smp));
                    categorised.AddRange(result);
                }
            }

            // The item is already in this list, so it is counted; the index is then used as is as
            // the position in the layout's Samples.
            return categorised.IndexOf(item);
        }

        #endregion Private Methods

        #region ITypedList Members

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Delegating to the inner list gives bound views the layout's columns, including the
            // descriptors OnChildPropertyChanged looks up.
            return (m_InnerList as ITypedList).GetItemProperties(listAccessors);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return (m_InnerList as ITypedList).GetListName(listAccessors);
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_InnerList != null)
                    {
                        m_InnerList.CustomFields.CustomFieldAdded -= OnInnerListCustomFieldAdded;
                        m_InnerList.CustomFields.CustomFieldRemoved -= OnInnerListCustomFieldRemoved;
                        (m_InnerList as IBindingList).ListChanged -= OnInnerListChanged;
                    }

                    if (m_HiddenSamples != null)
                    {
                        m_HiddenSamples.ListChanged -= OnHiddenSamplesListChanged;
                    }
                }

                // Setting the flag also stops the layout's DataDisposed handler from re-attaching
                // custom field events.
                m_Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members
    }
}
