namespace Mivotor.Chromeleon.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Data.Properties;
  using Mivotor.Common.Globalization;
  using Mivotor.Common.Serialization;
  using Mivotor.Common.Serialization.Implementation;

  /// <summary>
  /// Implements the <see cref="Mivotor.Chromeleon.Data.IInjection"/> interface for data system.
  /// </summary>
  /// <seealso cref="Mivotor.Chromeleon.Data.SampleBase{Mivotor.Chromeleon.Data.SampleData}" />
  /// <seealso cref="Mivotor.Common.Serialization.ICmFormattedSerializable" />
  [CmDataContract]
  public class Injection : SampleBase<SampleData>, ICmFormattedSerializable
  {
    /// <summary>
    /// Collection of DisplayNames for standard properties,
    /// </summary>
    private static readonly IDictionary<string, string> s_DisplayNamesCache;

    /// <summary>
    /// Collection of Descriptions for standard properties,
    /// </summary>
    private static readonly IDictionary<string, string> s_DescriptionsCache;

    static Injection()
    {
      s_DisplayNamesCache = new Dictionary<string, string>();
      s_DescriptionsCache = new Dictionary<string, string>();

      // Attribute values are read from SampleBase<SampleData>, so the property names must be
      // declared there with globalization attributes.
      GlobalizedPropertyAttributeInfo attributeInfo = new GlobalizedPropertyAttributeInfo(typeof(SampleBase<SampleData>));
      string[] propertiesArray = new string[]
      {
        PropertyType,
        PropertyCategory,
        PropertyStatus,
        PropertyComment,
        PropertyConcentrationLevel,
        PropertyPosition,
        PropertyInjectVolume,
        PropertyInjectTime,
        PropertySpikeGroup,
        PropertyProcessingMethodName,
        PropertyInstrumentMethodName,
        PropertyWeight,
        PropertyDilutionFactor,
        PropertyIstdAmount,
        PropertyReplicateId,
        PropertySingleInjectionLocked,
        PropertyGuid,
        PropertyNumberOfReinjections
      };

      // Every name used as a key by WriteInjectionProperties and WriteAcquisitionProperties must
      // be listed above, or the dictionary lookup there throws KeyNotFoundException. A duplicate
      // entry would make Add throw inside the static constructor, which leaves the type unusable.
      foreach (string property in propertiesArray)
      {
        s_DisplayNamesCache.Add(property, attributeInfo.GetPropertyAttributeValue(property, GlobalizedPropertyAttributeType.DisplayName));
        s_DescriptionsCache.Add(property, attributeInfo.GetPropertyAttributeValue(property, GlobalizedPropertyAttributeType.Description));
      }
    }

    /// <summary>
    /// Initializes a new injection instance with the specified name.
    /// </summary>
    /// <param name="name">The name of the injection.</param>
    /// <param name="parent">The parent item.</param>
    /// <param name="relationType">The parent-child relation type.</param>
    public Injection(string name, IParentItem parent, ParentChildRelationType relationType)
      : this(name)
    {
      // Sample defaults are applied only when the parent is an ISampleParent. Any other parent, or
      // null, leaves the data from CreateData unchanged.
      var sample = parent as ISampleParent;

      if (sample != null)
      {
        //Load the definitions from the sample.sequence.
        ApplySampleParentDefaults(sample, true);
      }

      // Add the data sample to the cache of the parent folder
      MoveToInternal(-1, parent, relationType);
    }

    /// <summary>
    /// Initializes a new data sample with the specified name in the specified place and with the default <see cref="Mivotor.Chromeleon.Data.ParentChildRelationType.Compacted"/> relation type.
    /// </summary>
    /// <param name="name">The name of the new data sample.</param>
    /// <param name="parent">The parent item; or <see langword="null"/>, if the new data sample is to become a root item.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
    /// <exception cref="T:System.InvalidOperationException">The specified <paramref name="parent"/> is not connected, <paramref name="parent"/> is the <see cref="P:Mivotor.Chromeleon.Data.DataItem.DeletedItemsRoot"/> of its cache, or <paramref name="name"/> contains invalid characters or is empty.</exception>
    /// <exception cref="T:System.UnauthorizedAccessException">The current user does not have the necessary permissions to perform the requested operation.</exception>
    /// <exception cref="T:Mivotor.UpdateRequiredException">Chromeleon is running an outdated version.</exception>
    public Injection(string name, IParentItem parent)
      : this(name, parent, ParentChildRelationType.Compacted)
    {
    }

    /// <summary>
    /// Initializes a new data sample with the specified name.
    /// </summary>
    /// <param name="name">The name of the new data sample.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
    /// <exception cref="T:System.InvalidOperationException"><paramref name="name"/> contains invalid characters or is empty.</exception>
    public Injection(string name)
      : base(name)
    {
      // Data must exist before the derived constructors apply defaults or move the item.
      this.CreateData();
    }

    /// <summary>
    /// Initializes a new data sample.
    /// </summary>
    public Injection()
      : this(string.Empty)
    {
    }

    /// <summary>
    /// The relation type is taken from the source injection, so a copy keeps the original
    /// parent-child relation.
    /// </summary>
    public Injection(IInjection injection, string name, IParentItem parent)
      : this(injection, name, parent, injection.ParentRelation)
    {
    }

    public Injection(IInjection injection, string name, IParentItem parent, ParentChildRelationType relationType)
      : this(injection, name, parent, relationType, c => true)
    {
    }

    /// <summary>
    /// This overload accepts every progress report and supplies a fresh abort token, so the copy
    /// always runs to completion.
    /// </summary>
    public Injection(IInjection injection, string name, IParentItem parent, ParentChildRelationType relationType, Predicate<IDataItem> copyChild)
      : this(injection, name, parent, relationType, copyChild, (item) => true, new CopyAborted())
    {
    }

    private Injection(IInjection injection, string name, IParentItem parent, ParentChildRelationType relationType, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
      : base(injection, name)
    {
      // The timer and the update flag scope cover cloning, the move and the child copy, and both
      // are disposed even when one of them throws.
      using (new PerformanceTimer("Injection.Copy", injection.ToString(), PerformanceLog))
      using (new UpdateFlagCopyScope(this, injection))
      {
        // Data is cloned before the parent is set, so the processing method name override below
        // lands on the copied data and not on the source.
        this.CloneData(injection);

        // We are copying/moving to an procedure
        // => update the procedure name in the data sample accordingly
        if (parent is IProcessingMethod)
        {
          this.Data.ProcessingMethodName.Value = parent.Name;
        }

        // Add the data sample to the cache of the parent folder
        this.MoveToInternal(-1, parent, relationType);

        // Children are copied only after this item is attached to its parent, so each child copy
        // has a connected parent. copyChild filters which children are copied, and copyAborted
        // lets a long copy stop early.
        this.CopyChildren(injection, copyChild, progressCallback, copyAborted);
      }
    }

    /// <summary>
    /// Initializes a version of the current data item with the specified ID and versioning data.
    /// </summary>
    /// <param name="injection">The item being versioned.</param>
    /// <param name="id">The GUID of the version.</param>
    /// <param name="name">The name of the version to be copied.</param>
    /// <param name="parent">The parent item; or <see langword="null"/>, if the versioned item is to become a root item.</param>
    /// <param name="relationType">The parent-child relation type.</param>
    /// <param name="versionInfo">The version information for the new instance.</param>
    internal Injection(IInjection injection, Guid id, string name, IParentItem parent, ParentChildRelationType relationType, IDataItemVersionInfo versionInfo)
      : this(injection, id, name, parent, relationType, versionInfo, false)
    {
    }

    /// <summary>
    /// Initializes a version of the current data item with the specified ID and versioning data.
    /// </summary>
    /// <param name="injection">The item being versioned.</param>
    /// <param name="id">The GUID of the version.</param>
    /// <param name="name">The name of the version to be copied.</param>
    /// <param name="parent">The parent item; or <see langword="null"/>, if the versioned item is to become a root item.</param>
    /// <param name="relationType">The parent-child relation type.</param>
    /// <param name="versionInfo">The version information for the new instance.</param>
    /// <param name="recursionHint"></param>
    internal Injection(IInjection injection, Guid id, string name, IParentItem parent, ParentChildRelationType relationType, IDataItemVersionInfo versionInfo, bool recursionHint)
      : base(injection, id, name, versionInfo)
    {
      // Unlike the copy constructor, a version copy does not copy children. The recursion hint is
      // passed on to the move.
      using (new PerformanceTimer("Injection.Copy", injection.ToString(), PerformanceLog))
      using (new UpdateFlagCopyScope(this, injection))
      {
        this.CloneData(injection);

        // We are versioned to an procedure
        // => update the procedure name in the data sample accordingly
        if (parent is IProcessingMethod)
        {
          this.Data.ProcessingMethodName.Value = parent.Name;
        }

        // Add the data sample to the cache of the parent folder
        this.MoveToInternal(-1, parent, relationType, recursionHint);
      }
    }

    internal Injection(IInjection injection, long versionTransactionNumber, IParentItem parent)
      : base(injection, versionTransactionNumber)
    {
      // A transaction number version has no update flag scope and always attaches with the
      // Compacted relation.
      using (new PerformanceTimer("Injection.Copy", injection.ToString(), PerformanceLog))
      {
        this.CloneData(injection);

        if (parent is IProcessingMethod)
        {
          this.Data.ProcessingMethodName.Value = parent.Name;
        }

        // Add the data sample to the cache of the parent folder
        this.MoveToInternal(-1, parent, ParentChildRelationType.Compacted);
      }
    }

    internal Injection(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
      : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
    {
    }

    /// <summary>
    /// Gets the file extension, without leading dot, used for the data sample.
    /// </summary>
    /// <value>The file extension of the data sample.</value>
    public override string Extension
    {
      get
      {
        return "smp";
      }
    }

    /// <summary>
    /// Gets a value indicating whether this data item type has a URL that shall be checked against the constant in <see cref="P:Mivotor.Chromeleon.Data.DataItem.MaxUrlLength"/> on save.
    /// </summary>
    /// <value>The value is always <see langword="true"/> for the <see cref="T:Mivotor.Chromeleon.Data.Injection"/>. See <see cref="P:Mivotor.Chromeleon.Data.DataItem.MaxUrlLength"/> and general IDataAccess API documentation for limitations.</value>
    public override bool TypeHasUrlLimit
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Create a copy of the item at the specified place.
    /// </summary>
    /// <param name="parent">The parent item.</param>
    /// <param name="name">The name of the copy.</param>
    /// <param name="relationType">The parent-child relation type.</param>
    /// <returns>The copy.</returns>
    public IDataItem CopyTo(IParentItem parent, string name, ParentChildRelationType relationType)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");
      // A null parent is rejected here, though the constructors would accept it as a root item.
      return new Injection(this, name, parent, relationType);
    }

    /// <summary>
    /// Deletes the current injection from its parent.
    /// </summary>
    /// <exception cref="T:System.InvalidOperationException">Current injection is not connected to a parent.</exception>
    /// <exception cref="T:System.UnauthorizedAccessException">The current user does not have the necessary permissions to perform the requested operation.</exception>
    /// <exception cref="T:Mivotor.UpdateRequiredException">Chromeleon is running an outdated version.</exception>
    public override void Delete()
    {
      // before deleting this injection, we get its children, which ensures that all children-related fields are up-to-date
      // otherwise, we'd get WriteErrorExceptions later in IItemCache.UpdateVersionDataOfExistingItem due to the Children timestamps being out of sync
      var children = this.Children;

      // Children are read first so their version data is current. Without this, the base delete
      // fails later with WriteErrorExceptions on stale Children timestamps.
      base.Delete();
    }

    /// <summary>
    /// Moves the data sample to the specified place.
    /// </summary>
    /// <param name="index">The zero-based index of the specified child or -1 if the destination item is to be appended.</param>
    /// <param name="parent">The parent item.</param>
    /// <param name="relationType">The parent-child relation type.</param>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="parent"/> is <see langword="null"/> and this is an ordinary data sample.</exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is invalid.</exception>
    /// <exception cref="T:System.InvalidOperationException">The specified <paramref name="parent"/> is not connected, <paramref name="parent"/> is the <see cref="P:Mivotor.Chromeleon.Data.DataItem.DeletedItemsRoot"/> of its cache, or the data sample name contains invalid characters or is empty.</exception>
    /// <exception cref="T:System.UnauthorizedAccessException">The current user does not have the necessary permissions to perform the requested operation.</exception>
    /// <exception cref="T:Mivotor.UpdateRequiredException">Chromeleon is running an outdated version.</exception>
    protected override void MoveToInternal(int index, IParentItem parent, ParentChildRelationType relationType, bool recursionHint)
    {
      //this would force the children to cache their parent if not property initialized yet
      if (parent == null)
      {
        // Reading Children here is deliberate, and the value is discarded. It makes the children
        // cache their parent before the base move runs with a null parent.
        var children = this.Children;
      }

      base.MoveToInternal(index, parent, relationType, recursionHint);
    }

    /// <summary>
    /// This should only be called by ItemCache below; it should not be called on any other objects.
    /// It does not do all the necessary things to copy an object, such as updating reference count
    /// and versionID of the parent.
    /// </summary>
    internal override DataItem CopyItemNoVersions(IParentItem parent,
                                                  string name,
                                                  Predicate<IDataItem> copyChild,
                                                  CopyProgressCallback progressCallback,
                                                  DataItem.CopyAborted copyAborted)
    {
      // The source's own ParentRelation is reused, not a relation given by the caller.
      return new Injection(this, name, parent, ParentRelation, copyChild, progressCallback, copyAborted);
    }

    /// <summary>
    /// This should only be called by ItemCache below; it should not be called on any other objects.
    /// It does not do all the necessary things to copy an object, such as updating reference count
    /// and versionID of the parent.
    /// </summary>
    protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
    {
      return this.CopyVersion(id, parent, name, versionInfo, false);
    }

    protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo, bool recursionHint)
    {
      return new Injection(this, id, name, parent, ParentRelation, versionInfo, recursionHint);
    }

    protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
    {
      return new Injection(this, versionTransactionNumber, parent);
    }

    protected override SampleData NewData()
    {
      return this.NewData(this);
    }

    protected override SampleData NewData(DataItem item)
    {
      return new SampleData(item);
    }

    protected override void CloneData(IDataItem item)
    {
      this.CloneData(item, (originalData, targetItem) => new SampleData(originalData, targetItem));
    }

    protected override bool ShowCopyAuditTrailEntries
    {
      get
      {
        // Copy audit entries are shown for a recursive copy, or whenever the injection has signals
        // or other children.
        return this.Recursive || this.Children.Count > 0;
      }
    }

    internal override bool ChildrenVersionListBulkLoad
    {
      get
      {
        return true;
      }
    }

    internal override void RevertInternal(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, bool resurrection)
    {
      // The base revert runs first so that Signals and VersionInfoList reflect the restored state
      // before manipulations are examined.
      base.RevertInternal(oldVersion, revertChild, resurrection);

      foreach (ISignal signal in this.Signals)
      {
        var chromatogram = signal.Chromatogram;

        // Only manipulated chromatograms with MS signal extraction parameters are reset. Others
        // keep whatever the base revert restored.
        if (chromatogram != null && chromatogram.Channel.MSSignalExtractionParameters != null && chromatogram.Manipulated)
        {
          var relSignalPath = signal.Url.Segments.Last();
          var versionFound = this.VersionInfoList.FirstOrDefault(v => v.AuditTrailEntries.Any(a => a.RelativePath.Equals(relSignalPath) && a.Operation == ItemOperation.Create));
          if (versionFound != null)
          {
            // A signal counts for reset only when a version's audit trail records its creation
            // under the signal's last URL segment. Reset if that version is newer than the one
            // reverted to, or if it is that very version but the chromatogram came from a
            // different creation transaction.
            var revert = versionFound.Number > this.VersionRevertedTo;
            var fallback = VersionRevertedTo == versionFound.Number && versionFound.CreationTransactionNumber != chromatogram.VersionCreationLogEntry.Number;
            if (revert || fallback)
            {
              using (var editor = chromatogram.CreateEditor())
              {
                // Clearing manipulations only takes effect once Commit runs. The editor is
                // disposed either way, so nothing is left open if Commit throws.
                editor.ClearManipulations();
                editor.Commit();
              }
            }
          }
        }
      }
    }

    protected override void KeepOriginalData()
    {
      base.KeepOriginalData();

      // The formatted export of the current state is saved as the original, so
      // CreateAuditTrailDetails can later compare before and after.
      this.Data.OriginalData = FormattedExportUtils.GetFormattedInjectionDataExport(this);
    }

    /// <summary>
    /// Create a new version of the injection.
    /// </summary>
    /// <param name="smp">The smp.</param>
    /// <returns>IInjection.</returns>
    public static IInjection CreateFrom(IProcedureSample smp)
    {
      // With a null parent the new injection becomes a root item. The overloads that take a parent
      // reject null explicitly.
      return new Injection(smp, smp.Name, null);
    }

    /// <summary>
    /// Create a new version of the injection.
    /// </summary>
    /// <param name="smp">The smp.</param>
    /// <param name="parent">The parent.</param>
    /// <returns>IInjection.</returns>
    public static IInjection CreateFrom(IProcedureSample smp, IParentItem parent)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");

      return new Injection(smp, smp.Name, parent);
    }

    /// <summary>
    /// Create a new version of the injection.
    /// </summary>
    /// <param name="smp">The smp.</param>
    /// <param name="name">The name.</param>
    /// <returns>IInjection.</returns>
    public static IInjection CreateFrom(IProcedureSample smp, string name)
    {
      return new Injection(smp, name, null);
    }

    /// <summary>
    /// Create a new version of the injection.
    /// </summary>
    /// <param name="smp">The smp.</param>
    /// <param name="name">The name.</param>
    /// <param name="parent">The parent.</param>
    /// <returns>IInjection.</returns>
    public static IInjection CreateFrom(IProcedureSample smp, string name, IParentItem parent)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");

      return new Injection(smp, name, parent);
    }

    /// <summary>
    /// Format the value with the unit attached.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>System.String.</returns>
    private string FormatValueWithUnits(IValue value)
    {
      string formattedValue = string.Empty;
      if (value != null)
      {
        formattedValue = value.ToString();
        var numericValue = value as INumericValue;
        if (numericValue != null)
        {
          var valueType = numericValue.ChromeleonType;
          // Only numeric types carry a unit. Any other type, or an empty unit, leaves the plain
          // ToString text, and a null value gives an empty string.
          var defaultUnit = valueType is ITypeNumeric ? ((ITypeNumeric)valueType).DefaultUnit : string.Empty;
          if (defaultUnit.Length > 0)
          {
            // The UnitsFormat resource decides how the unit is placed next to the value, formatted
            // for the current culture.
            formattedValue += string.Format(System.Globalization.CultureInfo.CurrentCulture, InjectionResources.UnitsFormat, defaultUnit);
          }
        }
      }

      return formattedValue;
    }

    private void WriteInjectionProperties(ICmFormattedSerializationTarget target)
    {
      // The order of this array sets the order of rows in the export. Every key must also be in
      // the static cache.
      var injectionProperties = new[] 
      {   
        new {PropertyName = PropertyType, Value = FormatValueWithUnits(this.Type)},
        new {PropertyName = PropertyStatus, Value = FormatValueWithUnits(this.Status)},
        new {PropertyName = PropertyComment, Value = FormatValueWithUnits(this.Comment)},
        new {PropertyName = PropertyConcentrationLevel, Value = FormatValueWithUnits(this.ConcentrationLevel)},
        new {PropertyName = PropertyPosition, Value = FormatValueWithUnits(this.Position)},
        new {PropertyName = PropertyInjectVolume, Value = FormatValueWithUnits(this.InjectVolume)},
        new {PropertyName = PropertyInjectTime, Value = FormatValueWithUnits(this.InjectTime)},
        new {PropertyName = PropertySpikeGroup, Value = FormatValueWithUnits(this.SpikeGroup)},
        new {PropertyName = PropertyProcessingMethodName, Value = FormatValueWithUnits(this.ProcessingMethodName)},
        new {PropertyName = PropertyInstrumentMethodName, Value = FormatValueWithUnits(this.InstrumentMethodName)},
        new {PropertyName = PropertyWeight, Value = FormatValueWithUnits(this.Weight)},
        new {PropertyName = PropertyDilutionFactor, Value = FormatValueWithUnits(this.DilutionFactor)},
        new {PropertyName = PropertyIstdAmount, Value = FormatValueWithUnits(this.IstdAmount)},
        new {PropertyName = PropertyReplicateId, Value = FormatValueWithUnits(this.ReplicateId)},
        new {PropertyName = PropertySingleInjectionLocked,  Value = this.SingleInjectionLocked ? InjectionResources.Locked_True : InjectionResources.Locked_False},
        new {PropertyName = PropertyGuid, Value = FormatValueWithUnits(this.Guid)},
        new {PropertyName = PropertyNumberOfReinjections, Value = FormatValueWithUnits(this.NumberOfReinjections)}
      };

      foreach (var sampleProperty in injectionProperties)
      {
        // The display name comes from the static cache, so a property missing from it throws here.
        target.WriteProperty(s_DisplayNamesCache[sampleProperty.PropertyName], sampleProperty.Value);
      }

      // Add the lock properties
      target.WriteProperty(InjectionResources.LockOperator_DisplayName, this.SingleInjectionLockLogEntry != null ? this.SingleInjectionLockLogEntry.User.Name : string.Empty);
      // When the injection is not locked, all three lock rows are still written with empty values,
      // so the export always has the same rows. The lock time uses the current culture's default
      // DateTime format.
      target.WriteProperty(InjectionResources.LockTime_DisplayName, this.SingleInjectionLockLogEntry != null ? this.SingleInjectionLockLogEntry.StartTime.ToString() : string.Empty);
      target.WriteProperty(InjectionResources.LockComment_DisplayName, this.SingleInjectionLockLogEntry != null ? this.SingleInjectionLockLogEntry.Comment : string.Empty);
    }

    public void WriteAcquisitionProperties(ICmFormattedSerializationTarget target)
    {
      var injectionProperties = new[] 
      {   
        new {PropertyName = PropertyStatus, Value = FormatValueWithUnits(this.Status)},
        new {PropertyName = PropertyPosition, Value = FormatValueWithUnits(this.Position)},
        new {PropertyName = PropertyInjectVolume, Value = FormatValueWithUnits(this.InjectVolume)},
        new {PropertyName = PropertyInjectTime, Value = FormatValueWithUnits(this.InjectTime)},
        new {PropertyName = PropertyGuid, Value = FormatValueWithUnits(this.Guid)}
      };

      foreach (var sampleProperty in injectionProperties)
      {
        target.WriteProperty(s_DisplayNamesCache[sampleProperty.PropertyName], sampleProperty.Value);
      }
    }

    protected override DetailsPair CreateAuditTrailDetails()
    {
      // Audit details exist only after KeepOriginalData has run. Otherwise null is returned, and
      // there is no before and after pair.
      if (this.Data.OriginalData != null)
      {
        DetailsPair pair = new DetailsPair
        {
          OriginalVersion = FormattedExportUtils.GetFormattedExport(this, true),
          ChangedVersion = FormattedExportUtils.GetFormattedExport(this, false)
        };

        return pair;
      }

      return null;
    }

    #region ICmFormattedSerializable Members

    /// <summary>
    /// Write the details into the output target.
    /// </summary>
    /// <param name="target">The serialization output target.</param>
    public void WriteTo(ICmFormattedSerializationTarget target)
    {
      if (target == null)
        throw new ArgumentNullException("target");

      // The name's display label comes from the attributes on DataItem, not on SampleBase.
      GlobalizedPropertyAttributeInfo attributeInfo = new GlobalizedPropertyAttributeInfo(typeof(DataItem));

      target.WriteProperty(attributeInfo.GetPropertyAttributeValue(PropertyDataItemName, GlobalizedPropertyAttributeType.DisplayName), this.Name);

      this.WriteInjectionProperties(target);

      // Custom fields are written after the standard properties, labelled by their short names and
      // formatted with units.
      foreach (ICustomFieldValue value in this.CustomFieldValues)
      {
        var formattedValue = FormatValueWithUnits(value.Value);
        target.WriteProperty(value.CustomField.ShortName, formattedValue);
      }

      //If there is any custom data, write out all the chromatographic data since the last save.
      //We cannot simply write out what is dirty since others could be updating the data.
      if (this.Data.ExtensibleInjectionData != null)
      {
        // Extensible data is written in full rather than only the dirty parts, because others may
        // be updating it at the same time.
        this.Data.ExtensibleInjectionData.WriteTo(target);
      }
    }
    #endregion
  }
}
