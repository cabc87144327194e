/*
 * Exposes a fixed snapshot of sequences as a read-only child collection, typed and untyped list,
 * and binding list, so that data-bound UI and item-lookup code can consume it through whichever
 * interface they expect. Name-based lookups (Contains, the three-key indexer, TryGetValue) match
 * only when the requested type is ISequence or assignable to it and the relation is GeneralChild;
 * any other combination finds nothing. Positional access and enumeration read the wrapped list
 * directly, so indices follow the order of the sequences passed in. GetItemProperties builds the
 * column descriptors once, caches them in a shared field, and returns that same instance on later
 * top-level calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
  #region InstrumentSequenceCollection
  /// <summary>
  /// Items are fixed at construction; IsReadOnly, AllowNew, AllowEdit and AllowRemove all report
  /// that callers may not change the contents.
  /// </summary>
  class InstrumentSequenceCollection : IChildCollection,
      IList<IDataItem>, ISequenceList, IBindingList
  {
    /// <summary>
    /// Snapshot of the sequences in constructor order; every index-based member reads from this
    /// list.
    /// </summary>
    private List<ISequence> m_Sequences;

    /// <summary>
    /// Holds the handlers attached and detached through the ListChanged event accessors.
    /// </summary>
    private ListChangedManager m_ListChangedManager = new ListChangedManager();

    /// <summary>
    /// Starts empty and is filled on the first top-level GetItemProperties call; an empty count is
    /// what marks it as not yet built.
    /// </summary>
    private PropertyDescriptorCollection m_Properties =
      new PropertyDescriptorCollection(new PropertyDescriptor[0]);


    public InstrumentSequenceCollection(IEnumerable<ISequence> sequences)
    {
      // Copies the references into a new list, so later changes to the source enumerable do not
      // show up here; a null argument makes the List constructor throw ArgumentNullException.
      m_Sequences = new List<ISequence>(sequences);
    }


    #region Implementation of IChildCollection
    public IAssociatedFileList AssociatedFiles
    {
      get { throw new System.NotImplementedException(); }
    }

    public IAuditTrailList AuditTrails
    {
      get { throw new System.NotImplementedException(); }
    }

    public IMSRawItemList MSRawItems
    {
      get { throw new System.NotImplementedException(); }
    }

    public IChromatogramList Chromatograms
    {
      get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Name comparison uses string equality, so it is ordinal and case-sensitive: "Seq1" does not
    /// match "seq1". A null type gives false because IsAssignableFrom(null) returns false.
    /// </summary>
    public bool Contains(string name, System.Type type, ParentChildRelationType relationType)
    {
      if (typeof(ISequence).IsAssignableFrom(type) &&
          relationType == ParentChildRelationType.GeneralChild)
      {
        return m_Sequences.Any(item => item.Name == name);
      }
      return false;
    }

    public IDataPresentationLayoutList DataPresentationLayouts
    {
      get { throw new System.NotImplementedException(); }
    }

    public IDataSourceHostList DataSourceHosts
    {
      get { throw new System.NotImplementedException(); }
    }

    public IDataSourceList DataSources
    {
      get { throw new System.NotImplementedException(); }
    }

    public IElectronicReportList ElectronicReports
    {
      get { throw new System.NotImplementedException(); }
    }

    public IFolderList Folders
    {
      get { throw new System.NotImplementedException(); }
    }

    public IInjectionQueryDataItemList InjectionQueryDataItems
    {
      get { throw new System.NotImplementedException(); }
    }

    public IElectronicInjectionReportList InjectionReports
    {
      get { throw new System.NotImplementedException(); }
    }

    public IInjectionList Injections
    {
      get { throw new System.NotImplementedException(); }
    }

    public IInstrumentMethodList InstrumentMethods
    {
      get { throw new System.NotImplementedException(); }
    }

    public ILibrarySpectraList LibrarySpectra
    {
      get { throw new System.NotImplementedException(); }
    }

    public IProcedureSampleList ProcedureSamples
    {
      get { throw new System.NotImplementedException(); }
    }

    public IProcedureList Procedures
    {
      get { throw new System.NotImplementedException(); }
    }

    public IProcessingMethodList ProcessingMethods
    {
      get { throw new System.NotImplementedException(); }
    }

    public IReferenceSpectraList ReferenceSpectra
    {
      get { throw new System.NotImplementedException(); }
    }

    public bool Remove(string name, System.Type type, ParentChildRelationType relationType)
    {
      throw new System.NotImplementedException();
    }

    public IReportDefinitionList ReportDefinitions
    {
      get { throw new System.NotImplementedException(); }
    }

    public ISequenceDefinitionList SequenceDefinitions
    {
      get { throw new System.NotImplementedException(); }
    }

    public ISequenceLayoutList SequenceLayouts
    {
      get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Returns this same object, so sequence-list callers share the snapshot and its cached
    /// properties.
    /// </summary>
    public ISequenceList Sequences
    {
      get { return this; }
    }

    public ISignalList Signals
    {
      get { throw new System.NotImplementedException(); }
    }

    public ISpectraLibraryList SpectraLibraries
    {
      get { throw new System.NotImplementedException(); }
    }

    public ISpectralFieldList SpectralFields
    {
      get { throw new System.NotImplementedException(); }
    }

    public ICustomRawItemList CustomRawItems
    {
      get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Delegates to the three-key indexer; returns false both when no name matches and when the
    /// type or relation is not a sequence lookup.
    /// </summary>
    public bool TryGetValue(string name, System.Type type, ParentChildRelationType relationType, out IDataItem item)
    {
      item = this[name, type, relationType];
      return null != item;
    }

    /// <summary>
    /// With duplicate names, FirstOrDefault returns the earliest sequence in list order.
    /// </summary>
    public IDataItem this[string name, System.Type type, ParentChildRelationType relationType]
    {
      get
      {
        if (typeof(ISequence).IsAssignableFrom(type) &&
            relationType == ParentChildRelationType.GeneralChild)
        {
          return m_Sequences.FirstOrDefault(item => item.Name == name);
        }
        return null;
      }
    }
    #endregion
    #region Implementation of IList<IDataItem>
    /// <summary>
    /// Items that are not sequences short-circuit to -1 instead of being searched for as null.
    /// </summary>
    public int IndexOf(IDataItem item)
    {
      ISequence sequence = item as ISequence;
      if (sequence == null)
        return -1;

      return m_Sequences.IndexOf(sequence);
    }

    public void Insert(int index, IDataItem item)
    {
      throw new System.NotImplementedException();
    }

    public void RemoveAt(int index)
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// An out-of-range index surfaces as the ArgumentOutOfRangeException thrown by List.
    /// </summary>
    public IDataItem this[int index]
    {
      get { return m_Sequences[index]; }
      set { throw new System.NotImplementedException(); }
    }

    public void Add(IDataItem item)
    {
      throw new System.NotImplementedException();
    }

    public void Clear()
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// The as-cast turns a non-sequence item into null, so the result is true only if the list
    /// actually holds a null entry.
    /// </summary>
    public bool Contains(IDataItem item)
    {
      return m_Sequences.Contains(item as ISequence);
    }

    public void CopyTo(IDataItem[] array, int arrayIndex)
    {
      throw new System.NotImplementedException();
    }

    public int Count
    {
      get { return m_Sequences.Count; }
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public bool Remove(IDataItem item)
    {
      throw new System.NotImplementedException();
    }
    #endregion
    #region Implementation of IEnumerable<IDataItem>
    /// <summary>
    /// Enumerates in list order, upcasting each ISequence to IDataItem through Cast.
    /// </summary>
    public IEnumerator<IDataItem> GetEnumerator()
    {
      return m_Sequences.Cast<IDataItem>().GetEnumerator();
    }

    /// <summary>
    /// The non-generic enumerator yields the same items in the same order as the typed ones.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_Sequences.GetEnumerator();
    }
    #endregion
    #region Implementation of IItemList<ISequence>
    /// <summary>
    /// Explicit implementation, so callers using the sequence-list interface get ISequence elements
    /// without casting.
    /// </summary>
    IEnumerator<ISequence> IItemList<ISequence>.GetEnumerator()
    {
      return m_Sequences.GetEnumerator();
    }

    ISequence IItemList<ISequence>.this[int index]
    {
      get { return m_Sequences[index]; }
      set { throw new System.NotImplementedException(); }
    }
    #endregion
    #region Implementation of IList<ISequence>
    public int IndexOf(ISequence item)
    {
      return m_Sequences.IndexOf(item);
    }

    public void Insert(int index, ISequence item)
    {
      throw new System.NotImplementedException();
    }

    ISequence IList<ISequence>.this[int index]
    {
      get { return m_Sequences[index]; }
      set { throw new System.NotImplementedException(); }
    }

    public void Add(ISequence item)
    {
      throw new System.NotImplementedException();
    }

    public bool Contains(ISequence item)
    {
      return m_Sequences.Contains(item);
    }

    public void CopyTo(ISequence[] array, int arrayIndex)
    {
      throw new System.NotImplementedException();
    }

    public bool Remove(ISequence item)
    {
      throw new System.NotImplementedException();
    }

    IEnumerator<ISequence> IEnumerable<ISequence>.GetEnumerator()
    {
      return m_Sequences.GetEnumerator();
    }
    #endregion
    #region Implementation of IDictionary<string, ISequence>
    public void Add(string key, ISequence value)
    {
      throw new System.NotImplementedException();
    }

    public bool ContainsKey(string key)
    {
      throw new System.NotImplementedException();
    }

    public ICollection<string> Keys
    {
      get { throw new System.NotImplementedException(); }
    }

    public bool Remove(string key)
    {
      throw new System.NotImplementedException();
    }

    public bool TryGetValue(string key, out ISequence value)
    {
      throw new System.NotImplementedException();
    }

    public ICollection<ISequence> Values
    {
      get { throw new System.NotImplementedException(); }
    }

    public ISequence this[string key]
    {
      get { throw new System.NotImplementedException(); }
      set { throw new System.NotImplementedException(); }
    }

    public void Add(KeyValuePair<string, ISequence> item)
    {
      throw new System.NotImplementedException();
    }

    public bool Contains(KeyValuePair<string, ISequence> item)
    {
      throw new System.NotImplementedException();
    }

    public void CopyTo(KeyValuePair<string, ISequence>[] array, int arrayIndex)
    {
      throw new System.NotImplementedException();
    }

    public bool Remove(KeyValuePair<string, ISequence> item)
    {
      throw new System.NotImplementedException();
    }

    IEnumerator<KeyValuePair<string, ISequence>> IEnumerable<KeyValuePair<string, ISequence>>.GetEnumerator()
    {
      throw new System.NotImplementedException();
    }
    #endregion
    #region Implementation of IBindingList
    public void AddIndex(PropertyDescriptor property)
    {
      throw new System.NotImplementedException();
    }

    public object AddNew()
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Binding consumers read these false flags and do not offer in-place editing, adding or
    /// deleting rows.
    /// </summary>
    public bool AllowEdit
    {
      get { return false; }
    }

    public bool AllowNew
    {
      get { return false; }
    }

    public bool AllowRemove
    {
      get { return false; }
    }

    public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
    {
      throw new System.NotImplementedException();
    }

    public int Find(PropertyDescriptor property, object key)
    {
      throw new System.NotImplementedException();
    }

    public bool IsSorted
    {
      get { return false; }
    }

    /// <summary>
    /// Subscriptions are stored in m_ListChangedManager rather than in a compiler-generated event
    /// field.
    /// </summary>
    public event ListChangedEventHandler ListChanged
    {
      add { m_ListChangedManager.Add(value); }
      remove { m_ListChangedManager.Remove(value); }
    }

    public void RemoveIndex(PropertyDescriptor property)
    {
      throw new System.NotImplementedException();
    }

    public void RemoveSort()
    {
      throw new System.NotImplementedException();
    }

    public ListSortDirection SortDirection
    {
      get { throw new System.NotImplementedException(); }
    }

    public PropertyDescriptor SortProperty
    {
      get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Reporting false tells binding consumers not to wait for ListChanged notifications about item
    /// changes.
    /// </summary>
    public bool SupportsChangeNotification
    {
      get { return false; }
    }

    public bool SupportsSearching
    {
      get { return false; }
    }

    public bool SupportsSorting
    {
      get { return false; }
    }
    #endregion
    #region Implementation of IList
    public int Add(object value)
    {
      throw new System.NotImplementedException();
    }

    public bool Contains(object value)
    {
      return m_Sequences.Contains(value as ISequence);
    }

    /// <summary>
    /// Unlike the IDataItem overload, a non-sequence value becomes null and is searched for, so it
    /// yields -1 unless a null entry exists.
    /// </summary>
    public int IndexOf(object value)
    {
      return m_Sequences.IndexOf(value as ISequence);
    }

    public void Insert(int index, object value)
    {
      throw new System.NotImplementedException();
    }

    public bool IsFixedSize
    {
      get { throw new System.NotImplementedException(); }
    }

    public void Remove(object value)
    {
      throw new System.NotImplementedException();
    }

    object IList.this[int index]
    {
      get { return m_Sequences[index]; }
      set { throw new System.NotImplementedException(); }
    }

    public void CopyTo(System.Array array, int index)
    {
      throw new System.NotImplementedException();
    }

    public bool IsSynchronized
    {
      get { throw new System.NotImplementedException(); }
    }

    public object SyncRoot
    {
      get { throw new System.NotImplementedException(); }
    }
    #endregion

    /// <summary>
    /// Only top-level requests (null or empty accessors) get descriptors; any nested list path gets
    /// the empty collection. The first top-level call fills m_Properties inside a lock on that
    /// collection, so concurrent callers cannot both append. Each interface is queried separately
    /// because descriptors for an interface type cover only its own declared members, so inherited
    /// ones would otherwise be missing. The resulting order is: bindable ISequence properties, then
    /// ILockableItem, IParentItem and IDataItem properties.
    /// </summary>
    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      if (listAccessors == null || listAccessors.Length == 0)
      {
        lock (m_Properties)
        {
          // If all four queries yield nothing, the count stays zero and the build is attempted
          // again on the next call.
          if (m_Properties.Count == 0)
          {
            // Only the ISequence query is filtered by BindableAttribute(true); the other three
            // interfaces contribute all their properties.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(typeof(ISequence),
                new System.Attribute[] { new BindableAttribute(true) }))
            {
              m_Properties.Add(pd);
            }
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(typeof(ILockableItem)))
            {
              m_Properties.Add(pd);
            }
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(typeof(IParentItem)))
            {
              m_Properties.Add(pd);
            }
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(typeof(IDataItem)))
            {
              m_Properties.Add(pd);
            }
          }
        }
        // Returns the shared cached instance, so every top-level caller receives the same
        // collection object.
        return m_Properties;
      }
      return PropertyDescriptorCollection.Empty;
    }

    public string GetListName(PropertyDescriptor[] listAccessors)
    {
      // Returns the type name "ISequence" whatever accessors are passed.
      return typeof(ISequence).Name;
    }

    public System.Type Type
    {
      get { throw new System.NotImplementedException(); }
    }
  }
  #endregion
}
