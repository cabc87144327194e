/*
 * Holds a spectrum match query: a logical operator, a lazily created rule collection that points
 * back to this model, and a flag that allows formula values. Its formula is whatever the rule
 * collection produces; the database query source and report context return null, and IsValid
 * returns true. The operator and rules fields are marked as data members, while ReadFrom and
 * WriteTo handle only AllowFormulaValues, relinking the rule collection to this model when
 * reading.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  /// <summary>
  /// Represents a complete query definition including query input, logical operator, output and restrictions.
  /// </summary>
  [CmDataContract( KnownTypes = "GetKnownTypes" )]
  public class SpectraMatchQueryDataModel : IQueryDataModel, IQueryParent, ISupportFormula, ICmSerializable
  {
    #region Private members

    /// <summary>
    /// Stored through an adapter; the LogicalOperator property reads and writes its Value.
    /// </summary>
    [CmDataMember( MemberName = "LogicalOperator" )]
    private EnumSerializationAdapter<LogicalOperator> m_LogicalOperator = new EnumSerializationAdapter<LogicalOperator>( InjectionQuery.LogicalOperator.And );
    [CmDataMember( MemberName = "QueryRules" )]
    private SpectraMatchQueryRuleCollection m_QueryRules;

    private const string LogicalOperatorId = "LogicalOperator";
    private const string QueryRulesId = "QueryRules";
    private const string AllowFormulaValuesId = "AllowFormulaValues";

    #endregion

    #region Construction
    /// <summary>
    /// Initializes an instance of the <see cref="SpectraMatchQueryDataModel"/> class with a specified <see cref="LogicalOperator"/>.
    /// </summary>
    /// <param name="logicalOperator"><see cref="LogicalOperator"/> to be used while evaluating the rules in this collection.</param>
    public SpectraMatchQueryDataModel( LogicalOperator logicalOperator )
    {
      LogicalOperator = logicalOperator;
      // The protected constructor skips this line, so an instance it makes keeps
      // AllowFormulaValues false until ReadFrom sets it.
      AllowFormulaValues = true;
    }

    /// <summary>
    /// Initializes an instance of the <see cref="SpectraMatchQueryDataModel"/> class.
    /// </summary>
    protected SpectraMatchQueryDataModel()
    {
    }
    #endregion

    #region IQueryDataModel Members

    /// <inheritdoc />
    public IQueryValueProvider ValueProvider { get; set; }

    /// <inheritdoc cref="CmDataMemberAttribute" />
    public LogicalOperator LogicalOperator
    {
      get { return m_LogicalOperator.Value; }
      set { m_LogicalOperator.Value = value; }
    }

    /// <inheritdoc cref="CmDataMemberAttribute" />
    public SpectraMatchQueryRuleCollection QueryRules { get { return m_QueryRules ?? ( m_QueryRules = new SpectraMatchQueryRuleCollection( this ) ); } }

    /// <inheritdoc/>
    public IQueryRuleCollection QueryRuleCollection { get { return QueryRules; } }

    /// <inheritdoc/>
    public ISupportDataBaseQuery QueryDataSource
    {
      get { return null; }
      // Assignments are ignored and the getter returns null in every case.
      set { }
    }

    /// <inheritdoc/>
    public InjectionQueryReportContext ReportContext { get { return null; } }

    /// <inheritdoc/>
    public bool IsValid
    {
      get
      {
        return true;
      }
    }

    /// <inheritdoc/>
    public bool AllowFormulaValues { get; set; }

    /// <inheritdoc />
    public string ToFormula( bool cultureInvariant, IReportObject context )
    {
      var formula = QueryRuleCollection as ISupportFormula;
      // A rule collection that does not implement ISupportFormula yields an empty string, which
      // PeakSpectraMatchFilter treats as a rejected spectrum.
      return formula != null ? formula.ToFormula( cultureInvariant, context ) : string.Empty;
    }

    #endregion

    private static IEnumerable<Type> GetKnownTypes()
    {
      // Named by the class attribute's KnownTypes as the source of extra types for serialization.
      yield return typeof( SpectraMatchQueryRuleCollection );
    }

    /// <inheritdoc cref="CmDataMemberAttribute" />
    public CmExtensionDataObject ExtensionData { get; set; }

    #region ICmSerializable

    /// <inheritdoc />
    public void ReadFrom( ICmSerializationSource source )
    {
      // Reading QueryRules creates the collection with this parent when it is null; otherwise this
      // check reattaches an existing collection whose Parent is another object.
      if( QueryRules.Parent != this )
      {
        QueryRules.Parent = this;
      }
      // Uses the same id that WriteTo writes under.
      AllowFormulaValues = source.ReadKnownObject<bool>( AllowFormulaValuesId, true );
    }

    /// <inheritdoc />
    public void WriteTo( ICmSerializationTarget target )
    {
      target.WriteObject( AllowFormulaValuesId, AllowFormulaValues );
    }

    #endregion
  }
}
