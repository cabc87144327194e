using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data.SqlClient;
using System.ServiceModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;
using IDataItem = Mivotor.Chromeleon.Data.IDataItem;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
  /// <summary>
  /// List of contained objects which supports sorting. The list is a one way map of
  /// the data items below the specified parent item. When items are removed from the list, they are not removed from
  /// data item folder. Read only properties of item are cached.
  /// The sort will be applied is only if all sub items are thread wise locked.
  /// </summary>
  public class ContainedObjectsCollection : BindingList<IContainedObject>, ITypedList
  {
    #region Private Fields

    /// <summary>
    /// This is shared by every instance and built lazily on first access, without locking. It stays
    /// null if the converter does not support properties.
    /// </summary>
    private static PropertyDescriptorCollection m_ItemProperties;
    private List<ItemTypeId>                    m_ExcludeFilter = new List<ItemTypeId>();
    private List<ItemTypeId>                    m_Filter        = new List<ItemTypeId>();
    private bool                                m_IsSorted;
    private IParentItem                         m_ParentItem;
    private ListSortDirection                   m_SortDirection;
    private PropertyDescriptor                  m_SortProperty;

    #endregion


    #region Public Properties

    /// <summary>
    /// Gets the frozen column count.
    /// </summary>
    /// <value>The frozen column count.</value>
    public static int FrozenColumnCount
    {
      get { return 2; }
    }

    /// <summary>
    /// Gets the properties of collection items.
    /// </summary>
    public static PropertyDescriptorCollection ItemProperties
    {
      get
      {
        if (m_ItemProperties == null)
        {
          Type type             = typeof(ContainedObject);
          TypeConverter converter = TypeDescriptor.GetConverter(type);
          if (converter != null && converter.GetPropertiesSupported())
          {
            // Only properties marked Bindable(true) on ContainedObject become grid columns,
            // whatever the runtime type of the items is.
            m_ItemProperties = converter.GetProperties(null, type, new Attribute[] { new BindableAttribute(true) });
          }
        }

        return m_ItemProperties;
      }
    }

    /// <summary>
    /// Gets or sets the extended mode provider.
    /// </summary>
    /// <value>The extended mode provider.</value>
    public Func<bool> ExtendedModeProvider { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [group sort by sequence and query].
    /// </summary>
    public bool IsGroupSortBySequenceAndQuery { get; set; }

    /// <summary>
    /// Gets a value indicating whether item list is sorted or not.
    /// </summary>
    protected override bool IsSortedCore
    {
      get { return m_IsSorted; }
    }

    /// <summary>
    /// Gets the parent item. Sets the parent item and repopulates item list.
    /// </summary>
    public IParentItem ParentItem
    {
      get { return m_ParentItem; }
      set
      {
        // Assigning the same instance does nothing, so the list is not rebuilt. To refresh, set a
        // different parent or null.
        if (!ReferenceEquals(value, m_ParentItem))
        {
          m_ParentItem = value;
          bool resetBinding = true;
          // List events are suppressed while the list is rebuilt, and a single reset is raised at
          // the end.
          RaiseListChangedEvents = false;
          if (m_ParentItem != null)
            {
              IDataSource dataSource = m_ParentItem.DataSource;
              try
              {
                // The list is populated if the data vault has never been accessed or is currently
                // accessible. Otherwise the list is left as it is and only the bindings are reset.
                if (dataSource != null &&
                    (!DataVaultStatusManagerHelper.IsAccessed(dataSource) ||
                    DataVaultStatusManagerHelper.IsAccessible(dataSource)))
                {
                  // check resource lock for entire data item
                  if (Data.AccessCheck.HasAccess(m_ParentItem))
                  {
                    PopulateList(m_ParentItem);
                    // PopulateList raises its own reset or sort, so a second reset is skipped
                    // here.
                    resetBinding = false;
                  }
                }
              }

              catch (Exception exception)
              {
                // Only data vault connection failures are recorded on the status manager. Any
                // other exception is swallowed and only the bindings are reset.
                if (dataSource != null)
                {
                  // This marks the vault as not accessible for later checks.
                  Exception innerException = GetDataVaultException(exception);
                  if (innerException != null)
                    DataVaultStatusManagerHelper.SetStatus(dataSource, innerException);
                }
              }
            }
            
            else
            {
              // A null parent empties the list. ClearItems disposes every item that was removed.
              Clear();
            }
          RaiseListChangedEvents = true;
          if (resetBinding)
          {
            ResetBindings();
          }
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the sort direction.
    /// </summary>
    protected override ListSortDirection SortDirectionCore
    {
      get { return m_SortDirection; }
    }

    /// <summary>
    /// Gets a value indicating the property, which is used for sorting.
    /// </summary>
    protected override PropertyDescriptor SortPropertyCore
    {
      get { return m_SortProperty; }
    }

    /// <summary>The property the list is sorted by; null while it is unsorted.</summary>
    public PropertyDescriptor SortProperty
    {
      get { return SortPropertyCore; }
    }

    /// <summary>The direction of the list's sort.</summary>
    public ListSortDirection SortDirection
    {
      get { return SortDirectionCore; }
    }

    /// <summary>
    /// Gets a value indicating if sorting is supported or not.
    /// </summary>
    protected override bool SupportsSortingCore
    {
      get { return true; }
    }


    public bool ShowEWorkflows { get; set; }

    public bool ShowExternalObjects { get; set; }

    #endregion


    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ContainedObjectsCollection"/> class.
    /// </summary>
    /// <param name="url">Uri of parent item.</param>
    /// <param name="filter">The filter.</param>
    /// <param name="excludeFilter">The exclude filter.</param>
    public ContainedObjectsCollection(Uri url, IEnumerable<ItemTypeId> filter, IEnumerable<ItemTypeId> excludeFilter) : this(url, filter, excludeFilter, false, false)
    {
    }


    /// <summary>
    /// The url is resolved through ItemCache. A url that does not resolve to a parent item reaches
    /// the constructor below as null, which throws ArgumentNullException.
    /// </summary>
    public ContainedObjectsCollection(Uri url, IEnumerable<ItemTypeId> filter,
                                      IEnumerable<ItemTypeId> excludeFilter, bool showEWorkflows, bool showExternalObjects) : this(ItemCache.GetItem(url) as IParentItem, filter, excludeFilter, showEWorkflows, showExternalObjects)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="ContainedObjectsCollection"/> class.
    /// </summary>
    /// <param name="parentItem">The parent item.</param>
    /// <param name="filter">The filter.</param>
    /// <param name="excludeFilter">The exclude filter.</param>
    public ContainedObjectsCollection(IParentItem parentItem, IEnumerable<ItemTypeId> filter,
                                      IEnumerable<ItemTypeId> excludeFilter) : this(parentItem, filter, excludeFilter,
                                                                                    false, false)
    {
    }


    public ContainedObjectsCollection(IParentItem parentItem, IEnumerable<ItemTypeId> filter,
                                      IEnumerable<ItemTypeId> excludeFilter, bool showEWorkflows, bool showExternalObjects)
    {
      if (parentItem == null)
      {
        throw new ArgumentNullException("parentItem");
      }

      // These flags must be set before Initialize, because setting ParentItem populates the list
      // straight away using them.
      ShowEWorkflows = showEWorkflows;
      ShowExternalObjects = showExternalObjects;
      
      Initialize(parentItem, filter, excludeFilter);
    }


    /// <summary>
    /// Initializes a new, empty instance of the <see cref="ContainedObjectsCollection"/> class.
    /// </summary>
    public ContainedObjectsCollection()
    {
    }

    #endregion

    #region Public methods

    public void SetExcludeFilter(IEnumerable<ItemTypeId> filter)
    {
      m_ExcludeFilter.Clear();

      if (filter != null)
      {
        m_ExcludeFilter.AddRange(filter);
      }
    }


    public void SetFilter(IEnumerable<ItemTypeId> filter)
    {
      m_Filter.Clear();

      if (filter != null)
      {
        m_Filter.AddRange(filter);
      }
    }

    #endregion


    /// <summary>
    /// Sorts the items by a specified property.
    /// </summary>
    /// <param name="prop">Property to sort by.</param>
    /// <param name="direction">Sort direction.</param>
    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
    {
      RaiseListChangedEvents = false;
      // Sorting works in place only when the inner list is a List; otherwise the sort is recorded
      // as not applied.
      List<IContainedObject> list = Items as List<IContainedObject>;
      if (list != null)
      {
        ContainedObjectPropertyComparer comparer = new ContainedObjectPropertyComparer(prop, direction);
        // This option is read at sort time, so changing it has no effect until the next sort.
        comparer.IsGroupSortBySequenceAndQuery = IsGroupSortBySequenceAndQuery;
        list.Sort(comparer);
        m_SortProperty  = prop;
        m_SortDirection = direction;
        m_IsSorted      = true;
      }
      else
      {
        m_IsSorted = false;
      }
      
      RaiseListChangedEvents = true;
      ResetBindings();
    }


    /// <summary>
    /// Removes all items.
    /// </summary>
    protected override void ClearItems()
    {
      // A copy is taken before clearing, so the items can still be disposed after the base class
      // has emptied the list. The list therefore owns its items and disposes them.
      List<IContainedObject> items = new List<IContainedObject>(Items);
      base.ClearItems();
      
      foreach (IContainedObject item in items)
      {
        item.Dispose();
      }
    }


    /// <summary>
    /// Returns the properties of item in collection.
    /// </summary>
    /// <returns></returns>
    protected virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      return ItemProperties;
    }


    /// <summary>
    /// Gets the name of list.
    /// </summary>
    /// <param name="listAccessors"></param>
    /// <returns></returns>
    protected virtual string GetListName(PropertyDescriptor[] listAccessors)
    {
      return typeof(ContainedObject).Name;
    }

    /// <summary>
    /// Remove item at specified index.
    /// </summary>
    /// <param name="index">The item index</param>
    protected override void RemoveItem(int index)
    {
      IContainedObject item = Items[index];
      // The item is disposed only after it has been removed, so bound views no longer point to it
      // when it is disposed.
      base.RemoveItem(index);
      if (item != null)
      {
        item.Dispose();
      }
    }

    /// <summary>
    /// Remove the sorting.
    /// </summary>
    protected override void RemoveSortCore()
    {
      // The sort direction is kept; only the property and the sorted flag are reset.
      m_IsSorted = false;
      m_SortProperty = null;
    }


    private static ItemType GetItemType(IDataItem dataItem)
    {
      Type classType = dataItem.GetType();
      // The match is on the exact runtime class, so subclasses are not matched and the result is
      // null for unknown types.
      return ItemTypeCollection.KnownTypes.FirstOrDefault(type => type.ClassType == classType);
    }
    
    
    private void Initialize(IParentItem parentItem, IEnumerable<ItemTypeId> filter, IEnumerable<ItemTypeId> excludeFilter)
    {
      SetFilter(filter);
      SetExcludeFilter(excludeFilter);
      // The filters must be set before the parent, because assigning the parent populates the list
      // using them.
      ParentItem = parentItem;
    }


    /// <summary>
    /// Checks if specified data item need to be filtered.
    /// </summary>
    /// <param name="dataItem"></param>
    /// <returns></returns>
    private bool IsFilteredDataItem(IDataItem dataItem)
    {
      // An item whose type is not known is never shown.
      bool isPermitted = false;
      ItemType itemType = GetItemType(dataItem);
      if (itemType != null)
      {
        if (itemType.ItemTypeId == ItemTypeId.EWorkflow)
        {
          // EWorkflow items depend only on ShowEWorkflows and skip the include and exclude
          // filters.
          return ShowEWorkflows;
        }

        if (itemType.ItemTypeId == ItemTypeId.DataPresentationLayout || itemType.ItemTypeId == ItemTypeId.InjectionQuery)
        {
          // A layout or query definition is shown only if it is a direct child of this parent,
          // unless external objects are requested.
          if (!ShowExternalObjects && !ReferenceEquals(dataItem.Parent, ParentItem))  // check if we are a child layout
          {
            return false;
          }
        }

        // check excluded types first
        if (!m_ExcludeFilter.Contains(itemType.ItemTypeId))
        {
          // if there is no specific filter all other types are permitted
          isPermitted = m_Filter == null || m_Filter.Count == 0;
          if (!isPermitted)
          {
            // According to the ItemTypeCollection sub folders are derived from
            // every other ItemType, therefor special case candidates.
            isPermitted = itemType.ItemTypeId == ItemTypeId.SubFolder ||
                          m_Filter.Count == 1 && m_Filter[0] == ItemTypeId.None;
            if (!isPermitted)
            {
              // general approach
              foreach (ItemTypeId id in m_Filter)
              {
                isPermitted = id == itemType.ItemTypeId;
                if (!isPermitted)
                {
                  // Besides an exact id match, a type is allowed when its interface derives from a
                  // filtered type's interface. A filtered type no item of this build has (038's
                  // shortcut and file types) matches no other type.
                  ItemType listItemType;
                  isPermitted = ItemTypeCollection.KnownTypes.TryGetType(id, out listItemType) &&
                    (DataItem.IsParentOfType(itemType.InterfaceType, listItemType.InterfaceType) ||
                    DataItem.IsAncestorOfType(itemType.InterfaceType, listItemType.InterfaceType));
                }

                if (isPermitted)
                {
                  break;
                }
              }
            }
          }
        }
      }

      return isPermitted;
    }

    /// <summary>
    /// Populate the list of items.
    /// </summary>
    /// <param name="parentItem"></param>
    private void PopulateList(IParentItem parentItem)
    {
      RaiseListChangedEvents = false;
      // Clear disposes the previous items before new ones are added.
      Clear();

      // The recycle bin lists its recycled items filtered only by access; the type filters are not
      // applied to it.
      if (RecycleBin.IsRecycleBin(parentItem))
      {
        foreach (IDataItem item in RecycleBin.GetRecycledItems(parentItem as ISubFolder))
        {
          if (Data.AccessCheck.HasAccess(item))
          {
            Add(CreateContainedObject(item));
          }
        }
      }
      
      else
      {
        // When the filter contains only SubFolder, the listing is limited to folders and the
        // per-item type filter is skipped.
        if (m_Filter.Count == 1 && m_Filter[0] == ItemTypeId.SubFolder)
        {
          if (DataItem.IsParentOfType(parentItem.GetType(), typeof(ISubFolder)))
          {
            foreach (ISubFolder folder in parentItem.Children.Folders)
            {
              if (!RecycleBin.IsRecycleBin(folder) && ContainedObjectsHelper.CanAccessData(folder))
              {
                Add(CreateContainedObject(folder));
              }
            }
          }
        }
        else
        {
          // if item is procedure select sequence definition children
          IProcedure procedure = parentItem as IProcedure;
          // For a procedure, the children of its sequence definition are listed instead of its own
          // children.
          IChildCollection children = procedure != null && procedure.SequenceDefinition != null ? procedure.SequenceDefinition.Children : parentItem.Children;
        
          foreach (IDataItem item in children)
          {
            if (!RecycleBin.IsRecycleBin(item) &&
              ContainedObjectsHelper.CanAccessData(item) &&
              IsFilteredDataItem(item))
            {
              Add(CreateContainedObject(item));
            }
          }

          if (ShowExternalObjects)
          {
            ISequence sequence = parentItem as ISequence;
            if (sequence != null)
            {
              Uri reportUri = UriHelper.ConvertToUri(sequence.PreferredReportDefinitionName, UriKind.Absolute);
              if (reportUri != null)
              {
                // Definitions stored directly inside this sequence are already listed as children,
                // so they are not added a second time.
                if (!reportUri.ParentUri().Equals(sequence.Url))
                {
                  // The external entry loads its data item lazily, the first time a grid reads it.
                  Add(CreateContainedExternalObject(reportUri));
                }
              }
              
              Uri layoutUri = UriHelper.ConvertToUri(sequence.PreferredDataPresentationLayoutName, UriKind.Absolute);
              if (layoutUri != null)
              {
                if (!layoutUri.ParentUri().Equals(sequence.Url))
                {
                  Add(CreateContainedExternalObject(layoutUri));
                }
              }
            }

            IInjectionQueryDataItem injectionQuery = parentItem as IInjectionQueryDataItem;
            if (injectionQuery != null)
            {
              Uri reportUri = UriHelper.ConvertToUri(injectionQuery.PreferredReportDefinitionName, UriKind.Absolute);
              if (reportUri != null)
              {
                if (!reportUri.ParentUri().Equals(injectionQuery.Url))
                {
                  Add(CreateContainedExternalObject(reportUri));
                }
              }
              
              Uri layoutUri = UriHelper.ConvertToUri(injectionQuery.PreferredDataPresentationLayoutName, UriKind.Absolute);
              if (layoutUri != null)
              {
                if (!layoutUri.ParentUri().Equals(injectionQuery.Url))
                {
                  Add(CreateContainedExternalObject(layoutUri));
                }
              }
            }
          }
        }
      }
      
      RaiseListChangedEvents = true;
      // A sort chosen earlier is applied again to the new contents; ApplySortCore raises the reset
      // itself.
      if (IsSortedCore)
      {
        ApplySortCore(SortPropertyCore, SortDirectionCore);
      }
      else
      {
        ResetBindings();
      }
    }
    
    
    private IContainedObject CreateContainedObject(IDataItem dataItem)
    {
      return new ContainedObject(dataItem) { ExtendedModeProvider = ExtendedModeProvider };
    }

    private IContainedObject CreateContainedExternalObject(Uri externalObjectUrl)
    {
      return new ContainedExternalObject(externalObjectUrl);
    }

    private static Exception GetDataVaultException(Exception exception)
    {
      Exception innerException = null;
      // Adapter failures and unreachable endpoints count directly as data vault errors. For other
      // exceptions, only a SqlException one level deep is recognised.
      if (exception is DataAdapterException || exception is EndpointNotFoundException)
      {
        innerException = exception;
      }
      else if (exception.InnerException is SqlException)
      {
        innerException = exception.InnerException;
      }
      
      return innerException;
    }


    PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      return GetItemProperties(listAccessors);
    }
    
    
    string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
    {
      return GetListName(listAccessors);
    }
  }
}
