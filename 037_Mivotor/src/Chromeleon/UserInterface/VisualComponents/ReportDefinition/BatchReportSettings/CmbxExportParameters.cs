#region using
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using System.Text;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Batch report data set for the CMBX export.
  /// </summary>
  [CmDataContract]
  class CmbxExportParameters : ResultExportParameters, ICmbxExportParameters
  {
    #region Constants
    /// <summary>
    /// Constants which can be used with INotifyPropertyChanged.
    /// </summary>
    public const string
      PropertyInjectionList = "InjectionList",
      PropertyExport3DData = "Export3DData",
      PropertyComment = "Comment",
      PropertyExportVersions = "ExportVersions";
    #endregion

    #region Member variables
    /// <summary>
    /// A list of injections to export.
    /// </summary>
    [CmDataMember(MemberName = PropertyInjectionList)]
    private List<IInjection> m_InjectionList;
    /// <summary>
    /// Indicates if rawdata should be exported.
    /// </summary>
    [CmDataMember(MemberName = PropertyExport3DData)]
    private bool m_Export3DData;
    /// <summary>
    /// Indicates if the version history should be exported.
    /// </summary>
    [CmDataMember(MemberName = PropertyExportVersions)]
    private bool m_ExportVersions;
    /// <summary>
    /// The comment to export. 
    /// </summary>
    [CmDataMember(MemberName = PropertyComment)]
    private string m_Comment;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructs a new instance based on a given comma <see cref = "IExportSettings" />
    /// </summary>
    /// <param name = "exportSettings">The export settings (FileName, Folder)</param>
    public CmbxExportParameters(IExportSettings exportSettings)
      : base(exportSettings)
    {
      // Create default file name formula.
      StringBuilder builder = new StringBuilder();
      // The doubled braces write literal braces, so the default formula is "{seq.name}".
      builder.AppendFormat("{{{0}.{1}}}", "seq", "name");
      FileNameFormula = builder.ToString();

      // When the report has no sheet named "CMBX Export", the whole collection is swapped for one
      // holding just that synthetic sheet, and the sheets copied from the report are dropped.
      if (!SheetSetupCollection.Contains("CMBX Export"))
      {
        var description =
          new SheetDescription(null) {Name = "CMBX Export"};
        var sheetSetupCollection = new SetupCollection<ISheetSetup>();
        // This setup is added straight to the collection, without InsertExportSheetSetup, so its
        // changes are not forwarded as PropertyChanged.
        var sheetSetup = new SheetSetup(description, exportSettings.ExportMode);
        sheetSetupCollection.Insert(sheetSetupCollection.Count, sheetSetup);
        SheetSetupCollection = sheetSetupCollection;
      }
      m_Export3DData = true;
      m_Comment = String.Empty;
      m_ExportVersions = true;
      // Setting up defaults is not a user edit, so the new instance starts unmodified.
      Modified = false;
    }
    #endregion

    #region Public members
    /// <summary>
    /// Collection of injections to export.
    /// </summary>
    public IList<IInjection> InjectionList
    {
      get { return m_InjectionList; }
      set
      {
        // Equals on lists compares references, so a different list with the same injections still
        // counts as a change.
        if (!Equals(m_InjectionList, value))
        {
          // An IList that is not a List<IInjection> is stored as null.
          m_InjectionList = value as List<IInjection>;
          Modified = true;
          NotifyPropertyChanged(PropertyInjectionList);
        }
      }
    }

    /// <summary>
    /// Boolean indicating if the raw data of the chromatographic sequence
    /// should be exported.
    /// </summary>
    public bool Export3DData
    {
      get { return m_Export3DData; }
      set
      {
        if (!Equals(m_Export3DData, value))
        {
          m_Export3DData = value;
          Modified = true;
          NotifyPropertyChanged(PropertyExport3DData);
        }
      }
    }

    public bool ExportVersions
    {
      get { return m_ExportVersions; }
      set
      {
        if (!Equals(m_ExportVersions, value))
        {
          m_ExportVersions = value;
          Modified = true;
          NotifyPropertyChanged(PropertyExportVersions);
        }
      }
    }

    /// <summary>
    /// The export comment.
    /// </summary>
    public string Comment
    {
      get { return m_Comment; }
      set
      {
        if (!Equals(m_Comment, value))
        {
          m_Comment = value;
          Modified = true;
          NotifyPropertyChanged(PropertyComment);
        }
      }
    }

    /// <summary>
    /// Interpret the comment string.
    /// </summary>
    /// <returns></returns>
    public string InterpretComment()
    {
      ReportDefinitionReportContext reportContext = new ReportDefinitionReportContext(ExportSettings.ReportDefinition);
      return InterpretComment(reportContext);
    }

    /// <summary>
    /// Interpret the comment string in a given context.
    /// </summary>
    /// <param name="reportContext"></param>
    /// <returns></returns>
    public string InterpretComment(IReportObject reportContext)
    {
      // The comment is a formula, evaluated against the given context when it is used, not when it
      // is set.
      return CombinedFormulaInterpreter.InterpretFormula(Comment, reportContext);
    }

    /// <summary>
    /// Update this report data set from another.
    /// </summary>
    /// <param name="exportParameters"></param>
    public override void Update(IExportParameters exportParameters)
    {
      // The base update already checked the sheet names; the cmbx-specific fields are copied
      // through the setters, so they raise change events and set Modified.
      base.Update(exportParameters);

      var parameters = exportParameters as ICmbxExportParameters;
      if (parameters == null)
      {
        throw new ArgumentException("Wrong parameter");
      }

      Export3DData = parameters.Export3DData;
      Comment = parameters.Comment;
      ExportVersions = parameters.ExportVersions;
    }


    /// <summary>
    /// Write to a Cm6FormattedSerializationTarget.
    /// </summary>
    /// <param name="target">The target to write to.</param>
    public override void WriteTo(ICmFormattedSerializationTarget target)
    {
      target.WriteProperty(Resources.ExportParameters_FileNameFormula_DisplayName, FileNameFormula);

      foreach (ISheetSetup sheetSetup in SheetSetupCollection)
      {
        // Since we only have one sheet for the CMBX export
        // we may use this to write the conditions of the CMBX export only.
        if (String.CompareOrdinal(sheetSetup.Name, "CMBX Export") == 0)
        {
          WriteConditionsTo(target, sheetSetup.Condition);
        }
      }

      target.WriteProperty(Resources.CmbxExportParameters_Include3DFields_DisplayName, Export3DData.ToString());
      // Comment is set to empty in the constructor; a null assigned later would make this call
      // throw.
      target.WriteProperty(Resources.CmbxExportParameters_Comment_DisplayName, Comment.ToString());
      target.WriteProperty(Resources.CmbxExportParameters_IncludeVersions_DisplayName, ExportVersions.ToString());
    }

    /// <summary>
    /// Write the conditions to the target.
    /// </summary>
    /// <param name="target"></param>
    /// <param name="condition"></param>
    private static void WriteConditionsTo(ICmFormattedSerializationTarget target, SetupCondition condition)
    {
      // The checks form a priority order: each injection, then injection types, then extended
      // type, then query. Only the first one that applies is written.
      if (condition.EachInjection)
      {
        target.WriteProperty(Resources.ExportParameters_InjectionCondition_DisplayName,
                             Resources.SheetSetupCondition_EachInjection_DisplayName);
        return;
      }

      InjectionTypeCondition injectionTypeCondition = condition.InjectionTypeCondition;
      if (injectionTypeCondition.InjectionTypes != InjectionTypes.None)
      {
        target.WriteProperty(Resources.ExportParameters_InjectionCondition_DisplayName,
                             injectionTypeCondition.WriteInjectionTypes());
        return;
      }

      ExtendedInjectionTypeCondition extendedInjectionTypeCondition = condition.ExtendedInjectionTypeCondition;
      if (extendedInjectionTypeCondition.ExtendedCondition != ExtendedCondition.None)
      {
        target.WriteProperty(Resources.ExportParameters_InjectionCondition_DisplayName, extendedInjectionTypeCondition.WriteExtendedInjectionTypes());
        return;
      }

      InjectionQueryCondition injectionQueryCondition = condition.InjectionQueryCondition;
      // An enabled query with no query object is written as an empty string.
      if (injectionQueryCondition.Enabled)
      {
        var text = String.Empty;
        if (injectionQueryCondition.InjectionQuery != null)
        {
          text = injectionQueryCondition.InjectionQuery.ToString();
        }
        target.WriteProperty(Resources.ExportParameters_InjectionCondition_DisplayName, text);
      }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Get the file extension for the exported file.
    /// </summary>
    public override string FileExtension
    {
      get { return "cmbx"; }
    }

    /// <summary>
    /// This data set can be cloned.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
      // The clone is a round trip through the data-contract XML, so only members marked for
      // serialization carry over.
      CmDataWriter writer = new CmDataWriter();
      writer.Target.WriteObject(typeof (CmbxExportParameters).Name, this);
      CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] {typeof (CmbxExportParameters)});

      // The target is built with the constructor first, so its default values stay in place for
      // anything the XML does not hold.
      ICmbxExportParameters cloneClone = new CmbxExportParameters(ExportSettings);
      reader.Source.ReadObject(typeof (CmbxExportParameters).Name, cloneClone);
      return cloneClone;
    }

    /// <summary>
    /// This method is implemented in order to satisfy the inherited abstract
    /// method from ExportParameters. It should actually be never be called 
    /// since the serializer should use ReadFrom and WriteTo, as the
    /// rest of the Chromeleon 6.8 export parameter implementations.
    /// </summary>
    /// <param name="node"></param>
    public override void ReadXml(System.Xml.XmlNode node)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Has this data set been modified?
    /// </summary>
    public bool Modified
    {
      get { return IsModified; }
      set { IsModified = value; }
    }

    #endregion
  }
}
