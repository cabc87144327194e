/*
 * Describes one customized synchronization job: the item type to synchronize, the source and
 * target URLs, the start time, the repeat interval and backup time limit, two flags for finished
 * tasks, and optional extra settings such as SmartX. It is serialized through CmDataContract, and
 * GetKnownTypes lists the concrete types that may appear in its members. Clone goes through the
 * private copy constructor and keeps the same Identifier.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  using System;
  using System.Collections.Generic;
  using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
  using Mivotor.Chromeleon.Common.UserManagement.Data;
  using Mivotor.Common.Serialization;

  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class CustomizedSyncParameters : ICmExtensibleDataObject, ICloneable
  {
    /// <summary>
    /// Each new instance gets a fresh GUID identifier and new TimeRange instances. By default it
    /// uploads source items rather than deleting target items.
    /// </summary>
    public CustomizedSyncParameters()
    {
      Identifier = Guid.NewGuid().ToString();
      Interval = new TimeRange();
      UsedBackupTimeLimit = new TimeRange();
      DeleteTargetItemsAndRemoveFinishedTask = false;
      UploadSourceItemsAndRemoveFinishedTask = true;
    }

    /// <summary>
    /// Copy constructor used by Clone. Only AdditionalSettings is cloned; every other member is
    /// assigned as it stands on the original.
    /// </summary>
    private CustomizedSyncParameters(CustomizedSyncParameters other)
    {
      Identifier = other.Identifier;
      // If the clone is not a CustomizedSyncAdditionalSettings, the as-cast gives null.
      AdditionalSettings = other.AdditionalSettings != null ? other.AdditionalSettings.Clone() as CustomizedSyncAdditionalSettings : null;
      DeleteTargetItemsAndRemoveFinishedTask = other.DeleteTargetItemsAndRemoveFinishedTask;
      UploadSourceItemsAndRemoveFinishedTask = other.UploadSourceItemsAndRemoveFinishedTask;
      ExtensionData = other.ExtensionData;
      Interval = other.Interval;
      ItemTypeIdOfSource = other.ItemTypeIdOfSource;
      UsedBackupTimeLimit = other.UsedBackupTimeLimit;
      SourceUrl = other.SourceUrl;
      TargetUrl = other.TargetUrl;
      StartDateTime = other.StartDateTime;
    }

    /// <summary>
    /// Default parameters with SmartXSettings attached; GetKnownTypes registers SmartXSettings for
    /// serialization.
    /// </summary>
    public static CustomizedSyncParameters GetCustomizedSynParametersForSmartX()
    {
      return new CustomizedSyncParameters
      {
        AdditionalSettings = new SmartXSettings()
      };
    }

    [CmDataMember(MemberName = "Identifier", IsRequired = true)]
    public string Identifier { get; set; }

    [CmDataMember(IsRequired = true)]
    public Uri SourceUrl { get; set; }

    [CmDataMember(IsRequired = true)]
    public string ItemTypeIdOfSource { get; set; }

    [CmDataMember(IsRequired = true)]
    public Uri TargetUrl { get; set; }

    [CmDataMember(IsRequired = true)]
    public DateTime StartDateTime { get; set; }

    [CmDataMember(IsRequired = true)]
    public TimeRange Interval { get; set; }

    [CmDataMember(IsRequired = true)]
    public TimeRange UsedBackupTimeLimit { get; set; }

    [CmDataMember(MemberName = "AdditionalSettings")]
    public CustomizedSyncAdditionalSettings AdditionalSettings { get; set; }

    [CmDataMember]
    public bool DeleteTargetItemsAndRemoveFinishedTask { get; set; }

    [CmDataMember]
    public bool UploadSourceItemsAndRemoveFinishedTask { get; set; }

    public override string ToString()
    {
      // A false flag contributes an empty string, which leaves a double space in the text. For
      // example, with only the upload flag set, the text reads "... Start at: <time>  Upload
      // source items and remove finished task."
      string uploadSourceItemsAndRemoveFinishedTask = UploadSourceItemsAndRemoveFinishedTask ? "Upload source items and remove finished task." : string.Empty;
      string deleteTargetItemsAndRemoveFinishedTask = DeleteTargetItemsAndRemoveFinishedTask ? "Delete target items and remove finished task." : string.Empty;

      var info = string.Format("Synchronize {0} from {1} to {2}. Start at: {3} {4} {5}", ItemTypeIdOfSource, SourceUrl, TargetUrl, StartDateTime, deleteTargetItemsAndRemoveFinishedTask, uploadSourceItemsAndRemoveFinishedTask);
      if (AdditionalSettings != null)
      {
        // Appended directly, with no separator.
        info += AdditionalSettings.ToString();
      }

      return info;
    }

    public CmExtensionDataObject ExtensionData { get; set; }

    public virtual object Clone()
    {
      return new CustomizedSyncParameters(this);
    }

    /// <summary>
    /// Named as a string in the CmDataContract attribute, so renaming this method breaks that link.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      return new List<Type>
      {
        typeof(SmartXSettings),
        typeof(TimeRange)
      };
    }
  }
}
