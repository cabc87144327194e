/*
 * Describes one report table column: six formula rows (body, header, unit, injection, channel,
 * component), an optional fixed channel name and a column id. Each Set*Formula call sends its text
 * to one side. Ordinary text is parsed into a ReportFormula field. Empty text, or text
 * FormulaHelper recognises as a spreadsheet formula, leaves that field null and is kept in the
 * lazily created CachedColumnInformation. The matching Get* returns whichever side is set, and the
 * Is*RenderedBySpreadsheet flags test the cache side. Subclasses supply Clone and the custom
 * formula source used by RequiresChannel and FormulaRequiresComponent.
 */
using System;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
  [CmDataContract]
  public abstract class ReportTableColumnHeader : ICmFormattedSerializable, ICmExtensibleDataObject
  {
    /// <summary>
    /// Starts as a fresh id; ReadFrom, WriteTo and the ColumnId getter replace Guid.Empty with a
    /// new one, so the id returned or written is never empty.
    /// </summary>
    [CmDataMember(MemberName = "ColumnId")]
    private Guid m_ColumnId = Guid.NewGuid();

    [CmDataMember(MemberName = "Formula")]
    private ReportFormula m_Formula;

    [CmDataMember(MemberName = "Header")]
    private ReportFormula m_HeaderFormula;

    [CmDataMember(MemberName = "Dimension")]
    private ReportFormula m_UnitFormula;

    [CmDataMember(MemberName = "Channel")]
    private string m_FixedChannelName;

    [CmDataMember(MemberName = "InjectionFormula")]
    private ReportFormula m_InjectionFormula;

    [CmDataMember(MemberName = "ChannelFormula")]
    private ReportFormula m_ChannelFormula;

    [CmDataMember(MemberName = "ComponentFormula")]
    private ReportFormula m_ComponentFormula;

    /// <summary>
    /// Created on first access through the CachedColumnInformation property and holds the
    /// spreadsheet-side text of each row plus values such as BodyNumberFormat; unlike the fields
    /// above it carries no CmDataMember attribute.
    /// </summary>
    private CachedColumnInformation m_CachedColumnInformation;

    public abstract ICustomFormulaSource GetCustomFormulaSource();

    public abstract void SetCustomFormulaSource(ICustomFormulaSource source);

    public abstract ReportTableColumnHeader Clone();

    public ReportFormula HeaderFormula
    {
      get
      {
        return m_HeaderFormula;
      }
      set
      {
        m_HeaderFormula = value;
      }
    }

    public bool IsHeaderRowRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelHeaderFormula != null;
      }
    }

    public ReportFormula Formula
    {
      get
      {
        return m_Formula;
      }
      // Assigns the field only; unlike SetFormula it leaves the cached spreadsheet text for this
      // row unchanged, and the other formula property setters behave the same way.
      set
      {
        m_Formula = value;
      }
    }

    public bool AreBodyRowsRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelBodyFormula != null;
      }
    }

    public ReportFormula UnitFormula
    {
      get
      {
        return m_UnitFormula;
      }
      set
      {
        m_UnitFormula = value;
      }
    }

    public bool IsUnitRowRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelUnitFormula != null;
      }
    }

    public ReportFormula InjectionFormula
    {
      get
      {
        return m_InjectionFormula;
      }
      set
      {
        m_InjectionFormula = value;
      }
    }

    public bool IsInjectionRowRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelInjectionFormula != null;
      }
    }

    public ReportFormula ChannelFormula
    {
      get
      {
        return m_ChannelFormula;
      }
      set
      {
        m_ChannelFormula = value;
      }
    }

    public bool IsChannelRowRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelChannelFormula != null;
      }
    }

    public ReportFormula ComponentFormula
    {
      get
      {
        return m_ComponentFormula;
      }
      set
      {
        m_ComponentFormula = value;
      }
    }

    public bool IsComponentRowRenderedBySpreadsheet
    {
      get
      {
        return CachedColumnInformation.ExcelComponentFormula != null;
      }
    }

    /// <summary>
    /// False whenever the body is held as spreadsheet text, since m_Formula is then null; otherwise
    /// the subclass's custom formula source is passed to the check.
    /// </summary>
    public bool RequiresChannel
    {
      get { return m_Formula != null && m_Formula.RequiresChannel( GetCustomFormulaSource() ); }
    }

    public bool FormulaRequiresComponent
    {
      get { return m_Formula != null && m_Formula.RequiresComponent( GetCustomFormulaSource() ); }
    }

    internal bool HasSequenceVersionVariable
    {
      get
      {
        // True if any of the six parsed formulas reports a sequence version variable; rows held
        // only as spreadsheet text are null here and never count.
        return TestForSeqVersion(m_Formula ) || TestForSeqVersion( m_ChannelFormula) || TestForSeqVersion( m_ComponentFormula ) 
          || TestForSeqVersion( m_HeaderFormula ) || TestForSeqVersion( m_InjectionFormula) || TestForSeqVersion( m_UnitFormula );
      }
    }

    private static bool TestForSeqVersion(ReportFormula formula)
    {
      return formula != null && formula.HasSequenceVersionVariable();
    }

    public string FixedChannelName
    {
      get
      {
        return m_FixedChannelName;
      }
      set
      {
        m_FixedChannelName = value;
      }
    }

    public bool HasFixedChannel { get { return !string.IsNullOrEmpty( FixedChannelName ); } }

    public Guid ColumnId
    {
      get
      {
        // Regenerates the id if it was set to Guid.Empty, so callers never receive an empty id.
        CreateColumnIdIfEmpty();

        return m_ColumnId;
      }
      set
      {
        m_ColumnId = value;
      }
    }

    internal CachedColumnInformation CachedColumnInformation
    {
      get
      {
        if ( m_CachedColumnInformation == null )
        {
          m_CachedColumnInformation = new CachedColumnInformation();
        }

        return m_CachedColumnInformation;
      }
    }

    private void CreateColumnIdIfEmpty()
    {
      if ( m_ColumnId == Guid.Empty )
      {
        m_ColumnId = Guid.NewGuid();
      }
    }

    protected ReportTableColumnHeader()
    {
    }

    /// <summary>
    /// Copies each formula by reading it back as text and setting it again, which re-parses it or
    /// re-stores it as spreadsheet text. The column id is not copied, so the copy keeps the new id
    /// from the field initializer and a cloned column has a different id.
    /// </summary>
    protected ReportTableColumnHeader(ReportTableColumnHeader other)
    {
      SetFormula(other.GetFormula());
      SetHeaderFormula(other.GetHeaderFormula());
      SetUnitFormula(other.GetUnitFormula());
      
      SetInjectionFormula( other.GetInjectionFormula());
      SetChannelFormula( other.GetChannelFormula());
      SetComponentFormula( other.GetComponentFormula());

      m_FixedChannelName = other.m_FixedChannelName;

      // Runs after the Set* calls so that a copy of the source cache replaces the cache those
      // calls created, carrying over values such as BodyNumberFormat; with no source cache the one
      // filled by the Set* calls stays.
      if ( other.m_CachedColumnInformation != null )
      {
        m_CachedColumnInformation = new CachedColumnInformation( other.m_CachedColumnInformation );
      }
    }

    /// <summary>
    /// Example: SetFormula("") stores null in m_Formula and "" as ExcelBodyFormula, so
    /// AreBodyRowsRenderedBySpreadsheet is true; SetFormula(null) stores null on both sides and the
    /// flag is false. GetFormula returns string.Empty in both cases.
    /// </summary>
    public void SetFormula(string formula)
    {
      m_Formula = GetReportFormula(formula);
      CachedColumnInformation.ExcelBodyFormula = GetExcelFormula(formula);
    }

    public string GetFormula()
    {
      return m_Formula == null ? ToSpreadsheetFormulaIfNotNull( CachedColumnInformation.ExcelBodyFormula ) : m_Formula.Formula;
    }

    public void SetHeaderFormula(string formula)
    {
      m_HeaderFormula = GetReportFormula(formula);
      CachedColumnInformation.ExcelHeaderFormula = GetExcelFormula(formula);
    }

    public string GetHeaderFormula()
    {
      return m_HeaderFormula == null ? ToSpreadsheetFormulaIfNotNull(CachedColumnInformation.ExcelHeaderFormula) : m_HeaderFormula.Formula;
    }

    public void SetUnitFormula(string formula)
    {
      m_UnitFormula = GetReportFormula(formula);
      CachedColumnInformation.ExcelUnitFormula = GetExcelFormula( formula );
    }

    public string GetUnitFormula()
    {
      return m_UnitFormula == null ? ToSpreadsheetFormulaIfNotNull(CachedColumnInformation.ExcelUnitFormula) : m_UnitFormula.Formula;
    }

    public void SetInjectionFormula(string formula)
    {
      m_InjectionFormula = GetReportFormula(formula);
      CachedColumnInformation.ExcelInjectionFormula = GetExcelFormula(formula);
    }

    public string GetInjectionFormula()
    {
      return m_InjectionFormula == null ? ToSpreadsheetFormulaIfNotNull( CachedColumnInformation.ExcelInjectionFormula ) : m_InjectionFormula.Formula;
    }

    public void SetChannelFormula(string formula)
    {
      m_ChannelFormula = GetReportFormula(formula);
      CachedColumnInformation.ExcelChannelFormula = GetExcelFormula(formula);
    }

    public string GetChannelFormula()
    {
      return m_ChannelFormula == null ? ToSpreadsheetFormulaIfNotNull(CachedColumnInformation.ExcelChannelFormula) : m_ChannelFormula.Formula;
    }

    public void SetComponentFormula(string formula)
    {
      m_ComponentFormula = GetReportFormula(formula);
      CachedColumnInformation.ExcelComponentFormula = GetExcelFormula(formula);
    }

    public string GetComponentFormula()
    {
      return m_ComponentFormula == null ? ToSpreadsheetFormulaIfNotNull(CachedColumnInformation.ExcelComponentFormula) : m_ComponentFormula.Formula;
    }

    public virtual void ReadFrom(ICmSerializationSource source)
    {
      if (!source.ReadGuid("ColumnId", ref m_ColumnId, false))
      {
        // Emtpy GUID to indicate that GUID was not found in Xml and ReadFrom could not restore field
        m_ColumnId = Guid.Empty;
      }
      // Reached on both paths, so a missing id or a stored empty id becomes a new Guid; a column
      // read without an id gets a different id on each load.
      CreateColumnIdIfEmpty();
    }

    public virtual void WriteTo(ICmSerializationTarget target)
    {
      // Replaces an empty id before it is written, so an empty id is never written.
      CreateColumnIdIfEmpty();
      target.WriteGuid("ColumnId", m_ColumnId);
    }

    public virtual void WriteTo(ICmFormattedSerializationTarget target)
    {
      // Writes only the body, header and unit formulas and the fixed channel display text; the
      // injection, channel and component rows are not part of this formatted output.
      target.WriteProperty(Properties.Resources.FORMATTED_FORMULA, GetFormula());
      target.WriteProperty(Properties.Resources.FORMATTED_HEADER, GetHeaderFormula());
      target.WriteProperty(Properties.Resources.FORMATTED_UNIT, GetUnitFormula());
      target.WriteProperty( Properties.Resources.FORMATTED_FIXED_CHANNEL, GetFormattedFixedChannelName() );
    }

    /// <summary>
    /// Falls back to a resource display text when the fixed channel name is null or empty.
    /// </summary>
    protected virtual string GetFormattedFixedChannelName()
    {
      if ( !string.IsNullOrEmpty( m_FixedChannelName ) )
      {
        return m_FixedChannelName;
      }

      return Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL;
    }

    /// <summary>
    /// Returns true when any of the seven given values differs from the current state, using
    /// ordinal string equality. Unset formulas read back as string.Empty, so passing null for one
    /// counts as a change; format is compared with the cached BodyNumberFormat directly.
    /// </summary>
    public bool IsChangedBySetting(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
    {
      return GetFormula() != formula ||
        GetHeaderFormula() != header ||
        GetUnitFormula() != unit ||
        CachedColumnInformation.BodyNumberFormat != format ||
        GetInjectionFormula() != injectionHeader ||
        GetChannelFormula() != channelHeader ||
        GetComponentFormula() != componentHeader;
    }

    #region ICmExtensibleDataObject Members

    /// <summary>
    /// Explicit auto-property, reachable only through the ICmExtensibleDataObject interface.
    /// </summary>
    CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
    {
      get;
      set;
    }

    #endregion ICmExtensibleDataObject Members

    public override string ToString()
    {
      // Uses the runtime type name; for example, a FrameTableColumn whose body formula is unset
      // prints FrameTableColumn("").
      return string.Format("{0}(\"{1}\")", GetType().Name, GetFormula());
    }

    /// <summary>
    /// Returns null exactly when GetExcelFormula returns the text, so for any non-null input only
    /// one side of a row is filled; null input leaves both sides null.
    /// </summary>
    private static ReportFormula GetReportFormula( string formula )
    {
      if ( IsEvaluationDelegatedToSpreadsheet(formula) )
      {
        return null;
      }

      return new ReportFormula( formula );
    }

    private static string GetExcelFormula( string formula )
    {
            if (!IsEvaluationDelegatedToSpreadsheet(formula))
            {
                return null;
            }
            return formula;
    }

    private static bool IsEvaluationDelegatedToSpreadsheet(string formula)
    {
      // Null and empty text count as delegated, so a cleared row never gets a ReportFormula.
      return string.IsNullOrEmpty( formula ) || IsSpreadsheetFormula( formula );
    }

    private static bool IsSpreadsheetFormula (string formula)
    {
      return formula != null && FormulaHelper.IsSpreadsheetFormula( formula );
    }

    /// <summary>
    /// Used by every Get* method when the parsed field is null; the result is never null, so an
    /// unset row reads back as string.Empty.
    /// </summary>
    private static string ToSpreadsheetFormulaIfNotNull( string formula )
    {
      if ( IsSpreadsheetFormula( formula ) )
      {
        return formula;
      }
      else if ( !string.IsNullOrEmpty( formula ) )
      {
        // Other non-empty stored text gets an '=' prefix.
        return '=' + formula;
      }
      else
      {
        // Null when nothing was ever set for this row, or empty when an empty formula was set.
        return string.Empty;
      }
    }
  }
}
