/*
 * Base class for mappers that describe Chromeleon 6 SDK objects as data items of the connection.
 * LoadChildren resolves the parent's CmObjLocation through the connection's
 * ObjLocationGuidMapping, lists the child locations and asks the connection for an item adapter
 * per child type. Each supported child becomes a DataItemInfo with a mapped GUID and a relative id
 * unique among its siblings; unsupported types are written to the import log as warnings.
 * Subclasses implement full LoadData, while Save and per-category loading throw. Protected helpers
 * add sample injections, release COM objects and build transaction log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;


namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
  abstract class BaseChromeleon6Mapper : IItemAdapter
  {
    private readonly Chromeleon6ConnectionAdapter m_ConnectionAdapter;
    private readonly Type m_DataItemType;

    public Chromeleon6ConnectionAdapter ConnectionAdapter
    {
      get
      {
        return m_ConnectionAdapter;
      }
    }


    public Type DataItemType
    {
      get
      {
        return m_DataItemType;
      }
    }


    /// <summary>
    /// Both arguments are required; a null in either throws ArgumentNullException before any field
    /// is set.
    /// </summary>
    protected BaseChromeleon6Mapper(Chromeleon6ConnectionAdapter connectionAdapter, Type dataItemType)
    {
      if (connectionAdapter == null)
        throw new ArgumentNullException("connectionAdapter");
      if (dataItemType == null)
        throw new ArgumentNullException("dataItemType");

      m_ConnectionAdapter = connectionAdapter;
      m_DataItemType = dataItemType;
    }


    /// <summary>
    /// Writing is not supported here, so subclasses that can save must override this.
    /// </summary>
    public virtual void Save(IDataItem item)
    {
      throw new NotSupportedException();
    }


    public virtual IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
    {
      return LoadChildrenFromCmObjLocation(item);
    }


    /// <summary>
    /// Loading a single category always throws; callers must use the one-argument LoadData, which
    /// loads everything.
    /// </summary>
    public virtual void LoadData(IDataItem item, string category)
    {
      throw new NotSupportedException(Resources.ErrorAlwaysLoadsCompleteData);
    }


    public abstract void LoadData(IDataItem item);


    private IEnumerable<DataItemInfo> LoadChildrenFromCmObjLocation(IParentItem item, CmObjLocation dir)
    {
      var objLocations = CmObjLocationDto.GetChildrenOf(dir);
      // The children list holds relative ids already given out in this call, so each new child
      // gets an id that no earlier sibling holds.
      var items = new List<DataItemInfo>(objLocations.Count);
      var children = new List<int>();

      var mapping = m_ConnectionAdapter.ObjLocationGuidMapping;
      var parentId = item.Id;

      foreach (var objLocation in objLocations)
      {
        // A null adapter marks an unsupported type and sends the child to the warning branch
        // instead of the result.
        IItemAdapter itemAdapter = m_ConnectionAdapter.GetItemAdapter(objLocation.Type);
        if (itemAdapter != null)
        {
          var itemType = ItemTypeCollection.KnownTypes[itemAdapter.DataItemType].ItemTypeId;
          var itemName = GetName(objLocation, item is IInjection);

          // The GUID is keyed on the parent id plus the child's moniker, so the same child under
          // the same parent should map to the same GUID on each load.
          var itemObjLocation = new ImplicitCopyObjLocation(item.Id, objLocation.Moniker, ParentChildRelationType.ImplicitCopy, null);
          var itemId = mapping.GetOrCreateGuid(itemObjLocation);

          var relativeId = RelativeIdGenerator.CreateRelativeId(itemId, children);
          children.Add(relativeId);

          // The id is passed as both the item id and the copied id.
          var info = new DataItemInfo(itemId, itemId, itemType, itemName, parentId, relativeId, ParentChildRelationType.ImplicitCopy);
          items.Add(info);

          // handle 'virtual' report children
          if (itemAdapter.DataItemType == typeof(IReportDefinition))
          {
            // A report definition also gets a sibling ReportSource item at child index 1 of the
            // report's moniker, with the report's name and parent and its own relative id.
            var reportRecipeObjLocation = new ChildIndexObjLocation(objLocation.Moniker, 1);
            var reportRecipeId = mapping.GetOrCreateGuid(reportRecipeObjLocation);

            relativeId = RelativeIdGenerator.CreateRelativeId(reportRecipeId, children);
            children.Add(relativeId);

            var recipeItemInfo = new DataItemInfo(reportRecipeId, reportRecipeId, ItemTypeId.ReportSource, itemName, parentId, relativeId, ParentChildRelationType.ImplicitCopy);
            items.Add(recipeItemInfo);
          }
        }
        else
        {
          // No item is created for this child; the warning names the type and child, and the loop
          // goes on with the next one.
          var message = string.Format(Resources.CM6_ERR_UnsupportedItemType, MappingHelper.GetDisplayName(objLocation.Type), objLocation.Name);
          var logEntry = new LogEntry(ImportIssue.ItemTypeNotSupported, Severity.Warn) { Item = item, Message = message };
          ImportLog.Write(logEntry);
        }
      }

      return items;
    }


    private IEnumerable<DataItemInfo> LoadChildrenFromCmObjLocation(IParentItem item)
    {
      CmObjLocation dir = null;
      // The finally block releases dir on every path, including when loading throws; the result is
      // a fully built list, so release happens after all use of dir.
      try
      {
        dir = GetObjLocation(item);
        return LoadChildrenFromCmObjLocation(item, dir);
      }
      finally
      {
        SafeReleaseComObject(dir);
      }
    }



    protected CmObjLocation GetObjLocation(IDataItem item)
    {
      return m_ConnectionAdapter.ObjLocationGuidMapping.GetDirectlyReferencedCmObjLocation(item.Id);
    }


    /// <summary>
    /// Channel-based lists take their channel as the name; an audit under an injection is always
    /// named "Audit", otherwise the location name is used.
    /// </summary>
    private static string GetName(CmObjLocationDto objLocation, bool childOfInjection)
    {
      string itemName;
      switch (objLocation.Type)
      {
        case CmDirType.DD_IDX_AUTOMATION:
        case CmDirType.DD_IDX_PULSE_LIST:
        case CmDirType.DD_IDX_PULSE_WAVEFORM_LIST:
        case CmDirType.DD_IDX_LABEL_LIST:
          itemName = objLocation.Channel;
          break;

        case CmDirType.DD_IDX_AUDIT:
          if (childOfInjection)
            itemName = "Audit";
          else
            itemName = objLocation.Name;
          break;

        default:
          itemName = objLocation.Name;
          break;
      }
      return itemName;
    }


    /// <summary>
    /// Adds one injection for the sample unless a child with the same GUID is already in the list;
    /// its relative id is added to reservedIds even when the child is skipped.
    /// </summary>
    protected void AddCm7DataItemForSample(IParentItem parent, IList<DataItemInfo> children, CmSample cm6Sample, ICollection<int> reservedIds, ParentChildRelationType relationType)
    {
      var sampleName = MappingHelper.GetValidChildItemName(parent, ItemTypeId.Injection, cm6Sample.Name);
      var rawId = cm6Sample.RawID;

      // To prevent having multiple items with the same GUID we have to add the raw ID (see SDRAC-3729)
      var cm7ItemObjLocation = new ImplicitCopyObjLocation(parent.Id, cm6Sample.Directory, relationType, rawId);
      var cm7ItemGuid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(cm7ItemObjLocation);
      
      // Clones of Cm7 injections appear in the sample set, these injections should get the GUID 
      // of the original Cm7 injections.
      var cm7ItemGuidFromCm6 = cm6Sample.Guid;
      Guid copiedId;
      // The copied id comes from the sample's own GUID string and falls back to the mapped GUID
      // when that string is empty, Guid.Empty, or already used as a sibling's copied id. A string
      // that is not a GUID makes the Guid constructor throw.
      if (!string.IsNullOrEmpty(cm7ItemGuidFromCm6))
      {
        copiedId = new Guid(cm7ItemGuidFromCm6);
        if (copiedId == Guid.Empty)
          copiedId = cm7ItemGuid;
        else
        {
          // in some cases DCMS returns empty vials instead of just empty GUIDs
          var copiedId1 = copiedId;
          if (children.Any(child => child.CopiedId == copiedId1)) 
            copiedId = cm7ItemGuid;
        }
      }
      else
      {
        copiedId = cm7ItemGuid;
      }

      int relativeId;
      // A numeric raw id is reused as the relative id when still free: raw "5" with reserved {1,
      // 2} gives 5, while a reserved 5 or a non-numeric raw id gives a generated one.
      if (!Int32.TryParse(rawId, out relativeId) || reservedIds.Contains(relativeId))
        relativeId = RelativeIdGenerator.CreateRelativeId(cm7ItemGuid, reservedIds, ItemTypeId.Injection);

      reservedIds.Add(relativeId);

      if (children.All(child => child.Id != cm7ItemGuid))
      {
        var info = new DataItemInfo(cm7ItemGuid, copiedId, ItemTypeId.Injection, sampleName, parent.Id, relativeId, relationType);
        children.Add(info);
      }
    }


    protected static void ReleaseComObject(object comObject)
    {
      Marshal.ReleaseComObject(comObject);
    }


    protected static void SafeReleaseComObject(object comObject)
    {
      MappingHelper.SafeReleaseComObject(comObject);
    }


    /// <summary>
    /// Collects the relative ids of existing children, for use as the reserved set in
    /// AddCm7DataItemForSample.
    /// </summary>
    protected static List<int> GetReservedIds(IEnumerable<DataItemInfo> children)
    {
      return children.Select(child => child.RelativeId).ToList();
    }


    /// <summary>
    /// Lazily yields each library spectrum and releases it when the caller moves on to the next
    /// one, so a spectrum must not be kept past its loop step.
    /// </summary>
    protected static IEnumerable<CmLibSpectrum> ChildrenOf(CmSpecLib specLib)
    {
      int nSpectra = specLib.NLibSpectra;
      for (int ii = 0; ii < nSpectra; ++ii)
      {
        var spectrum = specLib.GetLibSpectrum(ii);
        yield return spectrum;
        SafeReleaseComObject(spectrum);
      }
    }


    /// <summary>
    /// Gives the raw id only for a DataItem of a Chromeleon 6 connection whose id maps to an
    /// ImplicitCopyObjLocation; any other injection gives null, and null input throws.
    /// </summary>
    protected static string GetRawId(IInjection cm7Injection)
    {
      if (cm7Injection == null)
        throw new ArgumentNullException("cm7Injection");

      var dataItem = cm7Injection as DataItem;
      if (dataItem != null)
      {
        var cm6ConnectionAdapter = dataItem.ConnectionAdapter as Chromeleon6ConnectionAdapter;
        IObjLocation objLocation;
        if (cm6ConnectionAdapter != null 
          && cm6ConnectionAdapter.ObjLocationGuidMapping.TryGetObjLocation(cm7Injection.Id, out objLocation) 
          && objLocation is ImplicitCopyObjLocation)
          return ((ImplicitCopyObjLocation) objLocation).RawId;
      }
      return null;
    }


    protected static void InitializeCreationAndUpdateTime(ItemData item)
    {
    }


    /// <summary>
    /// Returns null when the time is the OLE Automation date zero and there is no user name. The
    /// time is taken at offset zero, and the entry id is built from user, time and data source
    /// name, so the same input gives the same id.
    /// </summary>
    protected ITransactionLogEntry CreateLogEntry(DateTime dateTime, string userName)
    {
      if (Math.Abs(dateTime.ToOADate()) <= 1e-12 && string.IsNullOrEmpty(userName))
        return null;

      var user = CreateUser(userName);

      var offset = new DateTimeOffset(dateTime, TimeSpan.Zero);
      var transactionNumber = TransactionLogMapper.GetTransactionNumberFromTime(offset);
      var dataSourceName = m_ConnectionAdapter.Name;
      var id = MappingHelper.CreateDeterministicTransactionId(user, offset, string.Empty, dataSourceName);

      var entry = new TransactionLogEntry
      {
        User = user,
        StartTime = offset,
        Id = id,
        Number = transactionNumber,
        Duration = TimeSpan.Zero,
        DataSourceName = dataSourceName,
        ClientComputer = string.Empty,
        Comment = string.Empty
      };
      return entry;
    }


    /// <summary>
    /// An empty or null name gives the unknown user with Guid.Empty; any other name gets an id
    /// derived from the name alone.
    /// </summary>
    private static UserData CreateUser(string userName)
    {
      UserData user;
      if (string.IsNullOrEmpty(userName))
      {
        // the unknown user is used if there are no user infos available in the database
        user = new UserData(String.Empty, Guid.Empty);
      }
      else
      {
        var userId = MappingHelper.CreateDeterministicUserId(userName, string.Empty, string.Empty);
        user = new UserData(userName, userId);
      }
      return user;
    }


    /// <summary>
    /// Returns defaultValue whenever MappingHelper.IsInvalid rejects value, otherwise value
    /// unchanged.
    /// </summary>
    protected static double GetFiniteOrDefault(double value, double defaultValue)
    {
      return MappingHelper.IsInvalid(value) ? defaultValue : value;
    }

  }
}
