/*
 * Gives data items a typed TData payload held through a reference whose Strength switches between
 * Hard and Soft. The Data getter loads the payload through the connection adapter when no target
 * is held. Creating, cloning, updating, deserializing and loading follow the same order: set the
 * reference Hard, store the payload, clear the outdated and deleted flags, then run the init
 * hooks. Before commit, inserted or updated items in an unsigned sequence within a raw-file data
 * source may lose data that the target schema does not know. Properties that raise list or change
 * events are mirrored into the payload's event forwarders, chosen once by reflection and cached
 * statically.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Transactions;
using System.ComponentModel;
using System.Reflection;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common;


namespace Mivotor.Chromeleon.Data
{
  [CmDataContract]
  public abstract class DataItem<TData> : DataItem where TData : ItemData
  {
    /// <summary>
    /// Reflection cache of forwardable properties; because it is static in a generic class there is
    /// one list per closed TData type, filled lazily by CreateNestedPropertyInfos and then shared
    /// by every instance of that type.
    /// </summary>
    private static List<PropertyInfo> s_NestedPropertyInfos;

    /// <summary>
    /// Starts with no target, so the first Data access loads the payload; each path that stores a
    /// payload sets Strength to Hard first.
    /// </summary>
    private readonly SoftReference<TData> m_DataReference = new SoftReference<TData>(null);

    static List<PropertyInfo> NestedPropertyInfos
    {
      get { return s_NestedPropertyInfos; }
      set { s_NestedPropertyInfos = value; }
    }

    #region Constructors

    protected DataItem(string name) : base(name)
    {
    }

    protected DataItem(IDataItem item, string name) : base(item, name)
    {
    }

    internal DataItem(IDataItem item, Guid id, string name, IDataItemVersionInfo versionInfo)
      : base(item, id, name, versionInfo)
    {
    }
    
    internal DataItem(IDataItem item, long versionTransactionNumber)
      : base(item, item.Id, versionTransactionNumber, item.Name)
    {
    }

    internal DataItem(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
      : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
    {
    }

    #endregion Constructors

    #region Serialization

    /// <summary>
    /// The current target is passed to ReadObject and the returned payload is stored and
    /// back-linked to this item; afterwards the item counts as neither outdated nor deleted.
    /// </summary>
    public override void ReadFrom(ICmSerializationSource source)
    {
      base.ReadFrom(source);

      m_DataReference.Strength = ReferenceStrength.Hard;
      TData data;
      source.ReadObject("Data", m_DataReference.Target, true, out data);
      data.Item = this;

      m_DataReference.Target = data;
      MayBeOutdated = false;
      MayBeDeleted = false;
    }

    public override void WriteTo(ICmSerializationTarget target)
    {
      base.WriteTo(target);

      // The payload is pinned Hard and AssureAllDataLoaded runs before Data is written under the
      // key "Data", the same key ReadFrom reads.
      KeepDataAlive();

      RecentlyAccessed = true;

      AssureAllDataLoaded();

      target.WriteObject("Data", Data);
    }

    #endregion Serialization

    internal override ItemData BaseData
    {
      get
      {
        return Data;
      }
    }

    /// <summary>
    /// A stored version above the threshold wins; otherwise the threshold or MinimumTypeVersion is
    /// returned. Example: a stored version equal to the threshold with no AdditionalItemData yields
    /// MinimumTypeVersion.
    /// </summary>
    public override Version CurrentTypeVersion
    {
      get
      {
        if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
          return BaseData.StoredTypeVersion;
        
        // In order not to determine automatically a data item as downgrade critical just because it has got AdditionalItemData attached
        // we check if the attached AdditionalItemData might require serialization into the database. If this is the case 
        // (besides items with data streams, for example, this will be true for items with .NET serializable AdditionalItemData) we return 
        // TypeVersionWithAdditionalItemData (which will cause the item to be treated as downgrade-critical). Otherwise we revert 
        // at this point to the minimum type version for items with attached AdditionalItemData.
        if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
          return TypeVersionWithUnversionedAdditionalItemData;
        else
          return MinimumTypeVersion;
      }
    }

    #region DataItem Voodoo

    /// <summary>
    /// Supplies an empty payload; CreateData uses it as is, while LoadData hands it to the
    /// connection adapter to be filled.
    /// </summary>
    protected abstract TData NewData();

    /// <summary>
    /// Unlike DataLoadedNoRenew, a true answer also pins the payload Hard and marks the item
    /// recently accessed; a payload flagged MayBeOutdated counts as not loaded.
    /// </summary>
    internal override bool DataLoaded
    {
      get
      {
        TData data = m_DataReference.Target;
        if (data != null && !MayBeOutdated)
        {
          KeepDataAlive();
          RecentlyAccessed = true;
          return true;
        }
        return false;
      }
    }

    internal override bool DataLoadedNoRenew
    {
      get
      {
        TData data = m_DataReference.Target;
        return (data != null && !MayBeOutdated);
      }
    }

    /// <summary>
    /// Disposes and drops the payload only when one is held, then lets the base class clean up; a
    /// later Data access loads a fresh payload.
    /// </summary>
    internal override void DisposeData()
    {
      TData data = m_DataReference.Target;
      if (data != null)
      {
        data.Dispose();
        m_DataReference.Target = null;
      }
      base.DisposeData();
    }

    /// <summary>
    /// Only lowers the strength to Soft; the target is not cleared here, and the next Data access
    /// sets it back to Hard.
    /// </summary>
    internal override void ReleaseData()
    {
      m_DataReference.Strength = ReferenceStrength.Soft;
    }

    internal override ReferenceStrength DataReferenceStrength
    {
      get { return m_DataReference.Strength; }
    }

    protected override void KeepDataAlive()
    {
      m_DataReference.Strength = ReferenceStrength.Hard;
    }

    /// <summary>
    /// Runs InitDataAfterNew before InitDataAfterLoadOrCreate, the same order LoadData uses around
    /// its adapter call.
    /// </summary>
    protected override void CreateData()
    {
      m_DataReference.Strength = ReferenceStrength.Hard;
      m_DataReference.Target = NewData();
      MayBeOutdated = false;
      MayBeDeleted = false;

      InitDataAfterNew();
      InitDataAfterLoadOrCreate();
    }


    /// <summary>
    /// Lets subclasses choose how the source payload is copied for a clone; the default below calls
    /// Copy with this item as the target.
    /// </summary>
    protected delegate TData CopyOriginalDataCallback(TData originalData, DataItem<TData> targetItem);
    
    protected override void CloneData(IDataItem item)
    {
      CloneData(item, delegate(TData originalData, DataItem<TData> targetItem)
                        {
                          return (TData) originalData.Copy(targetItem);
                        });
    }

    /// <summary>
    /// Loads the source fully, copies its payload through the callback and runs only
    /// InitDataAfterLoadOrCreate, not InitDataAfterNew.
    /// </summary>
    protected virtual void CloneData(IDataItem item, CopyOriginalDataCallback copyOriginalDataCallback)
    {
      (item as DataItem).AssureAllDataLoaded();
      TData originalData = (((item as DataItem).BaseData as TData));

      m_DataReference.Strength = ReferenceStrength.Hard;

      m_DataReference.Target = copyOriginalDataCallback(originalData, this);
      MayBeOutdated = false;
      MayBeDeleted = false;

      InitDataAfterLoadOrCreate();
    }
    
    /// <summary>
    /// Replaces the payload with a copy of the other item's data but keeps this item's own creation
    /// and last-update log entries; unlike the other paths, MayBeDeleted is left unchanged.
    /// </summary>
    protected override void UpdateFromImplementation(IDataItem item)
    {
      DataItem dataItem = item as DataItem;
      dataItem.AssureAllDataLoaded();
      TData updatedData = (dataItem.BaseData as TData);

      // Read before the swap, since afterwards Data refers to the copy.
      ITransactionLogEntry creationLogEntry = Data.CreationLogEntry;
      ITransactionLogEntry lastUpdateLogEntry = Data.LastUpdateLogEntry;

      // Forwarders live in the payload being replaced, so they are disposed before the copy takes
      // its place.
      UnregisterComplexPropertyEvents();

      m_DataReference.Strength = ReferenceStrength.Hard;
      m_DataReference.Target = (TData) updatedData.Copy(this);
      Data.CreationLogEntry = creationLogEntry;
      Data.LastUpdateLogEntry = lastUpdateLogEntry;
      MayBeOutdated = false;

      InitDataAfterUpdateFrom(updatedData);

      // Custom values and type system properties are adjusted only after InitDataAfterUpdateFrom
      // has seen the source data.
      AdjustCustomValues();
      AdjustTypeSystemProperties();
    }

    /// <summary>
    /// Throws when the item has no connection adapter; access requires passing AccessCheck or
    /// holding ModifyGlobalSecuritySettings for the data source's org unit, which is null when
    /// there is no data source.
    /// </summary>
    protected override void LoadData()
    {
      if (ConnectionAdapter == null)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadDataOfDanglingItem, Url));

      try
      {
        string orgUnit = DataSource?.OrgUnit;
        if (!AccessCheck.HasAccess(this) && !LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", orgUnit))
          throw new NotInAnyAccessGroupException();


        Cache.CleanUp();

        // Pre-fetched data is disposed before the full load replaces it.
        if (PreFetchedDataLoaded)
        {
          DisposePreFetchedData();
        }

        m_DataReference.Strength = ReferenceStrength.Hard;

        m_DataReference.Target = NewData();
        MayBeOutdated = false;
        InitDataAfterNew();

        // The adapter fills the fresh payload in place; KeepOriginalData runs only after the init
        // hooks have finished.
        ConnectionAdapter.LoadData(this);

        MayBeDeleted = false;
        InitDataAfterLoadOrCreate();
        KeepOriginalData();
      }
      catch
      {
        // On any failure the partly filled payload is dropped and the exception rethrown, so the
        // next Data access tries the load again.
        m_DataReference.Target = null;
        throw;
      }
    }

    #endregion DataItem Voodoo

    private static readonly object s_SyncRoot = new object();

    internal override void OnCommitting()
    {
      base.OnCommitting();

			/// Check for Downgrade after every edit (except delete)
			if (Inserted || Updated)
			{
				CheckDowngrade();
			}
		}

    /// <summary>
    /// Uses the current sequence and raw-file data source, falling back to the old ones; with no
    /// raw-file data source there is no schema version to check against, so nothing is changed.
    /// </summary>
    internal void CheckDowngrade()
    {
      ISequence containingSequence =
        GetCurrentSequence() ??
        OldSequence;

      // Do not check sequences and its children that are signed
      if (containingSequence != null && containingSequence.ElectronicSignature.Status != SignatureStatus.None)
      {
        return;
      }

      IDataSource containingRawFileDataSource =
        GetCurrentRawFileDataSource() ??
        OldDataSource;

      if (containingRawFileDataSource == null)
      {
        return;
      }

      OnDowngrading(containingRawFileDataSource.PresentSchemaVersion);
    }

    /// <summary>
    /// This method is called always before this item gets committed if Inserted or Updated is true.
    /// It can be overridden to remove information that is not known for the schema the item will be read in for.
    /// </summary>
    /// <param name="presentSchemaVersion">The version of the schema in which the item is committed.</param>
    protected virtual void OnDowngrading(Version presentSchemaVersion)
    {
      // Example: committing into a schema older than VersionWithUnversionedAdditionalItemData
      // while CurrentTypeVersion equals that version drops the AdditionalItemData; a newer schema
      // or any other type version keeps it.
      if (presentSchemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
      {
        return;
      }

      if (CurrentTypeVersion != SchemaVersions.VersionWithUnversionedAdditionalItemData)
      {
        return;
      }

      Data.AdditionalItemData = null;
    }
    

    /// <summary>
    /// Each get pins the payload, marks access, runs CheckIfOutdated and loads when no target is
    /// held, so reading it can throw whatever LoadData throws.
    /// </summary>
    internal TData Data
    {
        get
        {
            KeepDataAlive();

            RecentlyAccessed = true;

            CheckIfOutdated();

            if (m_DataReference.Target == null)
                LoadData();

            return m_DataReference.Target;
        }
        // Pins the reference but leaves the outdated and deleted flags untouched.
        set
        {
            KeepDataAlive();
            m_DataReference.Target = value;
        }
    }
    /// <summary>
    /// Returns the current target without pinning or loading, so the result can be null.
    /// </summary>
    internal override ItemData BaseDataInternal
    {
        get
        {
            return m_DataReference.Target;
        }
    }

    #region Members for syncing of complex properties with the respective item data

    /// <summary>
    /// Raises PropertyChanged first, then points an existing forwarder for that property at the new
    /// value; a property without a forwarder is left alone.
    /// </summary>
    protected void OnComplexPropertyChanged(string changedProperty, object newValue)
    {
      OnPropertyChanged(changedProperty);

      // Than resync the item data member.
      ReRegisterComplexPropertyEvent(changedProperty, newValue);
    }

    /// <summary>
    /// Properties whose value is null or implements none of the interfaces are skipped, as are
    /// names that already have a forwarder. Binding lists get a list forwarder, other
    /// INotifyPropertyChanged values a property forwarder, and field collections a field-collection
    /// forwarder, the custom kind when the value also implements ICustomFieldCollection.
    /// </summary>
    protected virtual void RegisterComplexPropertyEvents()
    {
      if (NestedPropertyInfos == null)
        CreateNestedPropertyInfos();

      foreach (PropertyInfo pi in NestedPropertyInfos)
      {
        object nestedPropertyValue = pi.GetValue(this, null);

        IBindingList nestedBindingList = nestedPropertyValue as IBindingList;
        INotifyPropertyChanged nestedNotifyPropertyChanged = (nestedBindingList == null) ? (nestedPropertyValue as INotifyPropertyChanged) : null;
        IFieldCollection nestedFieldCollection = (nestedPropertyValue as IFieldCollection);
        ICustomFieldCollection nestedCustomFieldCollection = (nestedPropertyValue as ICustomFieldCollection);

        if ((nestedBindingList != null) || (nestedNotifyPropertyChanged != null) || (nestedFieldCollection != null))
        {
          if (!Data.EventForwarders.Contains(pi.Name))
          {
            if (nestedBindingList != null)
              Data.EventForwarders.Add(new NestedListChangedEventForwarder(pi.Name, Data.OnNestedPropertyChanged, nestedBindingList));
            if (nestedNotifyPropertyChanged != null)
              Data.EventForwarders.Add(new NestedPropertyChangedEventForwarder(pi.Name, Data.OnNestedPropertyChanged, nestedNotifyPropertyChanged));
            if (nestedFieldCollection != null)
            {
              if (nestedCustomFieldCollection != null)
                Data.EventForwarders.Add(new CustomFieldCollectionEventForwarder(pi.Name, Data.OnNestedPropertyChanged, nestedCustomFieldCollection));
              else
                Data.EventForwarders.Add(new FieldCollectionEventForwarder(pi.Name, Data.OnNestedPropertyChanged, nestedFieldCollection));
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks DataLoaded first so clearing forwarders never triggers a load.
    /// </summary>
    protected virtual void UnregisterComplexPropertyEvents()
    {
      if (DataLoaded)
      {
        foreach (NestedEventForwarder eventForwarder in Data.EventForwarders)
        {
          eventForwarder.Dispose();
        }
        Data.EventForwarders.Clear();
      }
    }

    /// <summary>
    /// Double-checked under s_SyncRoot so concurrent first callers build the list once. Public,
    /// readable, non-indexed instance properties qualify if their type is IBindingList,
    /// INotifyPropertyChanged or IFieldCollection, unless a ForwardNestedChangedEventsAttribute
    /// sets ForwardEvents to false.
    /// </summary>
    private void CreateNestedPropertyInfos()
    {
      lock (s_SyncRoot)
      {
        if (NestedPropertyInfos == null)
        {
          List<PropertyInfo> props = new List<PropertyInfo>();
          // Properties whose type implements an interface with this name are never forwarded,
          // whatever their attributes say.
          Type itemListInterface = ItemList.GetGenericInterfaceType();

          List<PropertyInfo> scanPropertyInfos = new List<PropertyInfo>(GetType().GetProperties());
          foreach (PropertyInfo pi in scanPropertyInfos)
          {
            MethodInfo mi = pi.GetGetMethod();
            if (pi.CanRead && pi.GetIndexParameters().Length == 0 && mi != null && !mi.IsStatic)
            {
              bool forward = true;
              if (pi.PropertyType.GetInterface(itemListInterface.Name) != null)
              {
                forward = false;
              }
              else
              {
                object[] attrs = pi.GetCustomAttributes(true);
                foreach (object attr in attrs)
                {
                  ForwardNestedChangedEventsAttribute fncea = attr as ForwardNestedChangedEventsAttribute;
                  if (fncea != null)
                  {
                    forward = fncea.ForwardEvents;
                  }
                }
              }

              if (forward)
              {
                Type ptype = pi.PropertyType;
                if (typeof(IBindingList).IsAssignableFrom(ptype) || typeof(INotifyPropertyChanged).IsAssignableFrom(ptype) || typeof(IFieldCollection).IsAssignableFrom(ptype))
                  props.Add(pi);
              }
            }
          } //foreach pi
          // Assigned only after the scan is complete, so readers outside the lock never see a
          // partly built list.
          NestedPropertyInfos = props;
        }
      }
    }

    /// <summary>
    /// Only an existing forwarder is retargeted; no new forwarder is created here.
    /// </summary>
    private void ReRegisterComplexPropertyEvent(string propertyName, object newValue)
    {
      if (Data.EventForwarders.Contains(propertyName))
      {
        NestedEventForwarder existingNestedEventForwarder = Data.EventForwarders[propertyName];
        existingNestedEventForwarder.ReplaceInnerObject(newValue);
      }
    }

    #endregion
  }
}
