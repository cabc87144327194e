#region using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Abstract class for IResultExportParameter implementations.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  abstract class ResultExportParameters : ExportParameters, IResultExportParameters
  {
    /// <summary>
    /// SheetSetupCollection
    /// </summary>
    private SetupCollection<ISheetSetup> m_SheetSetupCollection;

    /// <summary>
    /// Constructs a new instance based on a given <see cref = "IExportSettings" />
    /// </summary>
    /// <param name = "exportSettings">The export settings (FileName, Folder)</param>
    protected ResultExportParameters(IExportSettings exportSettings)
      : base(exportSettings)
    {
      // Initialize SheetSetupCollection as copy of the sheet collection.
      // Saves them the pain to determine which sheets to export manually.
      m_SheetSetupCollection = new SetupCollection<ISheetSetup>();
      // Every sheet already in the report definition gets a setup, so a new data set starts out
      // covering all sheets without the user picking them.
      foreach (ISheetDescription sheetDescription in exportSettings.ReportDefinition.SheetCollection)
      {
        AddExportSheetSetup(sheetDescription);
      }
    }

    /// <summary>
    /// Called by the ReportDefinitionView if a new sheet is added while this
    /// batch report data set is active. 
    /// </summary>
    /// <param name="sheetDescription"></param>
    internal void AddExportSheetSetup(ISheetDescription sheetDescription)
    {
      // Appending is an insert at the current count; all additions go through
      // InsertExportSheetSetup so every setup is subscribed to change events.
      InsertExportSheetSetup(m_SheetSetupCollection.Count, sheetDescription);
    }

    /// <summary>
    /// Called by the ReportDefinitionView if sheet is inserted while a batch report
    /// data set is active.
    /// </summary>
    internal void InsertExportSheetSetup(int index, ISheetDescription sheetDescription)
    {
      SheetSetup sheetSetup = new SheetSetup(sheetDescription, ExportSettings.ExportMode);
      // Forwarding each setup's PropertyChanged makes edits to a single sheet condition show up as
      // changes of the whole data set.
      sheetSetup.PropertyChanged += ExportSheetSetupPropertyChanged;
      m_SheetSetupCollection.Insert(index, sheetSetup);
    }

    /// <summary>
    /// Called by the ReportDefinitionView if a sheet is removed while a batch report
    /// data set is active.
    /// </summary>
    internal void RemoveExportSheetSetup(ISheetDescription sheetDescription)
    {
      // Sheets are matched by name, not by reference, and only the first match is removed, so
      // duplicate names leave the later setups in place.
      foreach (SheetSetup sheetSetup in m_SheetSetupCollection)
      {
        if (sheetSetup.Name.Equals(sheetDescription.Name))
        {
          // The handler is detached before removal so a removed setup can no longer raise change
          // notifications for this data set.
          sheetSetup.PropertyChanged -= ExportSheetSetupPropertyChanged;
          m_SheetSetupCollection.Remove(sheetSetup);
          // Leaving the loop right after Remove is required; going on would enumerate a collection
          // that has just been changed.
          break;
        }
      }
    }

    internal virtual void SetExportMode(ExecutionMode mode)
    {
      foreach (ISheetSetup sheetSetup in m_SheetSetupCollection)
      {
        var setup = sheetSetup as SheetSetup;
        // The cast assumes every entry is a SheetSetup; any other ISheetSetup would make setup
        // null and throw here.
        setup.Mode = mode;
      }
    }

    /// <summary>
    /// Has this data set been modified?
    /// </summary>
    public override bool IsModified
    {
      get
      {
        // The set counts as modified if the base or any single sheet setup is modified.
        if (base.IsModified) return true;

        foreach (ISheetSetup sheetSetup in SheetSetupCollection)
        {
          if (sheetSetup.IsModified) return true;
        }

        return false;
      }
      set
      {
        // Setting the flag is passed down to every sheet setup, so clearing it after a save also
        // clears the per-sheet flags the getter reads.
        base.IsModified = value;
        foreach (ISheetSetup sheetSetup in SheetSetupCollection)
        {
          sheetSetup.IsModified = value;
        }
      }
    }

    /// <summary>
    /// Update this report data set from another data set.
    /// </summary>
    /// <param name="exportParameters"></param>
    public override void Update(IExportParameters exportParameters)
    {
      // Base fields are copied before the type check, so a wrong argument type still changes those
      // fields before the exception.
      base.Update(exportParameters);

      var parameters = exportParameters as IResultExportParameters;
      if (parameters == null)
      {
        throw new ArgumentException("Wrong type");
      }

      // The inner sheet collection could have changed.
      // Don't rely on this and update it as well.
      foreach (ISheetSetup setup in SheetSetupCollection)
      {
        // Each local sheet must exist by name in the source; extra sheets in the source are
        // ignored. On a mismatch, setups earlier in the loop have already been updated.
        if (!parameters.SheetSetupCollection.Contains(setup.Name))
        {
          throw new ArgumentException(
            "SheetCollection of resultExportParameters does not match this sheet collection");
        }
        
        var srcSetup = parameters.SheetSetupCollection[setup.Name];
        setup.IsActive = srcSetup.IsActive;
        // The condition is copied instead of shared, so later edits to the source do not change
        // this set.
        setup.Condition = new SetupCondition(srcSetup.Condition);
      }
    }

    /// <summary>
    /// Collection of sheets to be exported and their conditions.
    /// </summary>
    public ISetupCollection<ISheetSetup> SheetSetupCollection
    {
      get { return m_SheetSetupCollection; }
      // A value that is not a SetupCollection<ISheetSetup> becomes null here, and the loops that
      // use the property would then fail.
      set { m_SheetSetupCollection = value as SetupCollection<ISheetSetup>; }
    }

    public IEnumerable<ISheetDescription> GetSheetsToExport(IInjection injection)
    {
      IList<ISheetDescription> sheetDescriptions = new List<ISheetDescription>();
      foreach (ISheetSetup sheetSetup in SheetSetupCollection)
      {
        IAutoRepeatAreaDescription desc = sheetSetup.SheetDescription.AutoRepeatAreaDescription;

        // Sheets that repeat per injection are skipped once that injection is already reported on
        // them, so a single injection is not exported twice.
        if ((desc.AutoRepeatType == AutoRepeatType.RepeatInjections) &&
            (desc.IsAlreadyReported(injection)))
        {
          continue;
        }

        // Evaluate applies the sheet's own condition; only active sheets that match end up in the
        // result.
        if (sheetSetup.Evaluate(injection))
        {
          sheetDescriptions.Add(sheetSetup.SheetDescription);
        }
      }
      return sheetDescriptions;
    }

    /// <summary>
    /// Interpret the exported file name.
    /// </summary>
    /// <returns></returns>
    public string InterpretFileName()
    {
      var  reportContext = new ReportDefinitionReportContext(ExportSettings.ReportDefinition);
      return InterpretFileName(reportContext);
    }

    #region Serialization of the class with the help of KnownType

    /// <summary>
    /// Called by .Net Serializer. 
    /// </summary>
    /// <returns>Enumeration of types, used by the serialization.</returns>
    private static IEnumerable<Type> GetKnownTypes()
    {
      // The list is built lazily and cached; this is not synchronized, so the first calls from
      // several threads could each build one.
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type> { typeof(SetupCollection<ISheetSetup>) };
      }
      return s_KnownTypeList;
    }

    /// <summary>
    /// List of subtypes which explicitly should be stored in serialization.
    /// </summary>
    private static List<Type> s_KnownTypeList;
    #endregion

    void ExportSheetSetupPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      NotifyPropertyChanged(e.PropertyName);
    }

    #region Chromeleon 6 compatible serialization
    /// <summary>
    /// Read from a Cm6SerializationSource.
    /// </summary>
    /// <param name="source">The source to read from.</param>
    public virtual void ReadFrom(ICmSerializationSource source)
    {
      source.ReadObject("ExportSheetSetups", m_SheetSetupCollection);
    }

    /// <summary>
    /// Write to a Cm6SerializationTarget.
    /// </summary>
    /// <param name="target">The target to write to.</param>
    public virtual void WriteTo(ICmSerializationTarget target)
    {
      target.WriteObject("ExportSheetSetups", SheetSetupCollection);
    }
    #endregion

    /// <summary>
    /// Write to a Cm6FormattedSerializationTarget.
    /// </summary>
    /// <param name="target">The target to write to.</param>
    public override void WriteTo(ICmFormattedSerializationTarget target)
    {
      base.WriteTo(target);

      // sheet setups
      ICmFormattedSerializationTarget subTarget =
        target.AddSubObject(Resources.ResultExportParameters_ExportSheetSetups_DisplayName,
                            typeof(ISetupCollection<ISheetSetup>).Name);

      foreach (ISheetSetup sheetSetup in SheetSetupCollection)
      {
        // Only active sheets are written to the formatted output, so inactive setups do not show
        // up in it.
        if (!sheetSetup.IsActive) continue;
        subTarget.WriteObject(sheetSetup.Name, sheetSetup as ICmFormattedSerializable, sheetSetup.SheetDescription.Id);
      }
    }
  }
}
