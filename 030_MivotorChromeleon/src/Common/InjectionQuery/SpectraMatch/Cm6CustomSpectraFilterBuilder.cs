/*
 * Builds a SpectraMatchQueryDataModel from spectrum library search settings and hands it to a
 * custom spectra filter. Each Add method appends rules to one model whose rules are joined with
 * And: fixed numeric limits, ranges whose bounds are formulas on peak values, and rules parsed
 * from text such as "Sample Name starts with X". WriteTo then stores the model's culture-invariant
 * formula and its XML form in the filter and activates it, or only deactivates the filter when no
 * rule was added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  class Cm6CustomSpectraFilterBuilder : ICm6CustomSpectraFilterBuilder
  {
    /// <summary>
    /// Wrapped in braces like the bounds built in AddRelativeRangeRule; the model is created with
    /// AllowFormulaValues on.
    /// </summary>
    public const string CheckNumberOfRelativeExtremaFormula = "{peak.uvSpectrum.nExtrema}";

    public SpectraMatchQueryDataModel QueryModel { get; private set; }

    public Cm6CustomSpectraFilterBuilder()
    {
      QueryModel = new SpectraMatchQueryDataModel( LogicalOperator.And );
      QueryModel.AllowFormulaValues = true;
    }

    #region ICm6CustomSpectraFilterBuilder

    public void AddGreatestRelativeMaximumDevivationRule( double value )
    {
      // The caller's value is the limit that RelativeMaximumDeviation is compared against with
      // Less.
      AddRule( "RelativeMaximumDeviation", ComparisonOperator.Less, value );
    }

    public void AddMaxKovatsIndexRelativeDeviationRule( double value )
    {
    }

    public void AddMaxRetentionIndexRelativeDeviationRule( double value )
    {
        // With value 50 the bounds become the formulas {0.5 * peak.ri} and {1.5 * peak.ri}, so a
        // Between rule on RetentionIndex is tied to the peak's own retention index.
        AddRelativeRangeRule( "RetentionIndex", "peak.ri", value );
    }

    public void AddMaxRetentionTimeRelativeDeviationRule( double value )
    {
        AddRelativeRangeRule( "RetentionTime", "peak.retention_time", value );
    }

    public void AddCheckNumberOfRelativeExtremaRule()
    {
      AddRule( "ExtremumCount", ComparisonOperator.Equal, CheckNumberOfRelativeExtremaFormula );
    }

    public void AddRulesForRestrictions( IEnumerable<string> rules )
    {
      foreach( string rule in rules )
      {
        // Text that matches no known variable or no known operator adds no rule and raises no
        // error.
        AddRule( rule );
      }
    }

    #endregion

    #region Private methods

    private void AddRule( string rule )
    {
      var variableKeyValue = GetCm6Variable( rule );
      if( variableKeyValue.Key != null )
      {
        // Matching is by prefix only, so "Commentary is equal to x" matches "Comment" and leaves
        // "ary is equal to x", which finds no operator and is dropped.
        string ruleWithoutVariable = rule.Substring( variableKeyValue.Key.Length ).TrimStart();
        var operatorKeyValue = GetComparisonOperator( ruleWithoutVariable );
        if( operatorKeyValue.Key != null )
        {
          // Everything after the operator, trimmed and passed through StringHelper.Unquote,
          // becomes the single rule value.
          string value = StringHelper.Unquote( ruleWithoutVariable.Substring( operatorKeyValue.Key.Length ).Trim() );
          AddRule( variableKeyValue.Value, operatorKeyValue.Value, value );
        }
      }
    }

    private void AddRelativeRangeRule( string variable, string peakFormula, double value )
    {
      SpectraMatchQueryRule libRetIndexRule = new SpectraMatchQueryRule( variable, ComparisonOperator.Between );
      QueryModel.QueryRules.Add( libRetIndexRule );
      // Converts a percentage to factors: 50 gives 0.5 and 1.5, and a value above 100 makes the
      // lower factor negative.
      double lowerBoundFactor = 1 - ( value / 100 );
      double upperBoundFactor = 1 + ( value / 100 );
      // Invariant culture keeps the decimal separator independent of the current culture, and the
      // doubled braces emit literal braces around each product.
      libRetIndexRule.Values.AssignValues( new[] { string.Format( CultureInfo.InvariantCulture, "{{{0} * {1}}}", lowerBoundFactor, peakFormula ), string.Format( CultureInfo.InvariantCulture, "{{{0} * {1}}}", upperBoundFactor, peakFormula ) } );
    }

    private KeyValuePair<string, string> GetCm6Variable( string rule )
    {
      var ruleMappings = new[]
        {
          new KeyValuePair<string, string>( "Solvent Composition", "SolventComposition" ),
          new KeyValuePair<string, string>( "Control Program", "InstrumentMethodName" ),
          new KeyValuePair<string, string>( "Substance Name", "Title" ),
          new KeyValuePair<string, string>( "Unique ID", "Name" ),
          new KeyValuePair<string, string>( "Comment", "Comment" ),
          new KeyValuePair<string, string>( "Detector Name", "DetectorDevice" ),
          new KeyValuePair<string, string>( "Detector Serial Number", "DetectorSerialNumber" ),
          new KeyValuePair<string, string>( "Timebase", "Instrument" ),
          new KeyValuePair<string, string>( "Sequence Name", "SequenceName" ),
          new KeyValuePair<string, string>( "Sample Name", "SampleName" ),
          new KeyValuePair<string, string>( "Extract Operator", "ExtractUser" )
        };
      // Case-insensitive prefix match in array order; when nothing matches, FirstOrDefault yields
      // a pair with a null Key, which AddRule checks.
      return ruleMappings.FirstOrDefault( keyValue => rule.StartsWith( keyValue.Key, StringComparison.InvariantCultureIgnoreCase ) );
    }

    private KeyValuePair<string, ComparisonOperator> GetComparisonOperator( string ruleWithoutVariable )
    {
      var comparisonMappings = new[]
      {
        new KeyValuePair<string, ComparisonOperator>( "is equal to", ComparisonOperator.Equal ),
        new KeyValuePair<string, ComparisonOperator>( "starts with", ComparisonOperator.StartsWith ),
        new KeyValuePair<string, ComparisonOperator>( "does not start with", ComparisonOperator.NotStartWith ),
        new KeyValuePair<string, ComparisonOperator>( "ends with", ComparisonOperator.EndsWith ),
        new KeyValuePair<string, ComparisonOperator>( "does not end with", ComparisonOperator.NotEndWith ),
        new KeyValuePair<string, ComparisonOperator>( "contains", ComparisonOperator.Contains ),
        new KeyValuePair<string, ComparisonOperator>( "does not contain", ComparisonOperator.NotContain ),
      };
      // Same prefix lookup for the operator text, also yielding a null Key when nothing matches.
      return comparisonMappings.FirstOrDefault( keyValue => ruleWithoutVariable.StartsWith( keyValue.Key, StringComparison.InvariantCultureIgnoreCase ) );
    }

    private void AddRule( string variable, ComparisonOperator comparisonOperator, object value )
    {
      var rule = new SpectraMatchQueryRule( variable, comparisonOperator );
      QueryModel.QueryRules.Add( rule );
      rule.Values.AssignValues( new[] { value } );
    }

    public void WriteTo(ICustomSpectraFilter filter)
    {
      if ( QueryModel.QueryRules.Count > 0 )
      {
        var formula = (ISupportFormula)QueryModel;
        var formulaValue = formula.ToFormula( true, null );
        var serializedValue = Serialize( QueryModel );
        filter.Update( formulaValue, serializedValue );
        filter.IsActive = true;
      }
      else
      {
        // Only IsActive changes here; a formula and model stored earlier stay in the filter, and
        // PeakSpectraMatchFilter loads no model while IsActive is false.
        filter.IsActive = false;
      }
    }

    private static string Serialize( SpectraMatchQueryDataModel model )
    {
      var writer = new CmDataWriter();
      // This element name equals SpectraMatchHelper.QueryModelId, the name Deserialize reads back.
      writer.Target.WriteObject( "SpectraMatchQueryDataModel", model );
      return writer.XmlDocument.OuterXml;
    }
    #endregion
  }
}
