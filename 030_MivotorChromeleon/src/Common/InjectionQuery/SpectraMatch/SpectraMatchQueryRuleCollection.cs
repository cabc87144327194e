/*
 * Holds the ordered child rules of a spectra-match rule or data model, making itself the parent of
 * each rule it adopts or loads. ToFormula renders every rule and joins them with the collection's
 * logical operator, and serialization stores the rule list under "QueryRules".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
  public class SpectraMatchQueryRuleCollection : QueryRuleCollectionBase<SpectraMatchQueryRule>, ISupportFormula, ICmExtensibleDataObject, ICmSerializable, IQueryValueProvider
  {
    private const string QueryRulesId = "QueryRules";

    internal SpectraMatchQueryRuleCollection(IQueryParent parent)
      : base(parent)
    {
    }

    public SpectraMatchQueryRuleCollection()
    {
    }

    public CmExtensionDataObject ExtensionData { get; set; }

    protected override void AdoptQueryRule(SpectraMatchQueryRule queryRule)
    {
      // Null rules are ignored instead of being adopted.
      if (queryRule == null)
        return;
      queryRule.Parent = this;
    }

    private static IEnumerable<Type> GetKnownTypes()
    {
      return new Type[1]
      {
        typeof (SpectraMatchQueryRule)
      };
    }

    /// <summary>
    /// Each rule but the last is followed by the operator; three rules give "r1 op r2 op r3", one
    /// rule gives just its formula, and an empty collection gives an empty string. No outer
    /// parentheses are added here.
    /// </summary>
    public string ToFormula(bool cultureInvariant, IReportObject context)
    {
      CultureInfo cultureInfo = cultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
      StringBuilder stringBuilder = new StringBuilder();
      IEnumerable<ISupportFormula> source = Enumerable.Cast<ISupportFormula>(this);
      int num = Enumerable.Count<ISupportFormula>(source);
      if (num > 0)
      {
        if (num > 1)
        {
          string formulaOperator = ReportFormulaExtensions.GetFormulaOperator(this.LogicalOperator);
          foreach (ISupportFormula supportFormula in Enumerable.Take<ISupportFormula>(source, num - 1))
            stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0} {1} ", (object) supportFormula.ToFormula(cultureInvariant, context), (object) formulaOperator);
        }
        stringBuilder.AppendFormat((IFormatProvider) cultureInfo, "{0}", (object) Enumerable.Last<ISupportFormula>(source).ToFormula(cultureInvariant, context));
      }
      return stringBuilder.ToString();
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // A missing list becomes an empty list, so QueryRules is never null after reading, and each
      // loaded rule is re-parented to this collection.
      this.QueryRules = source.ReadKnownObject<List<SpectraMatchQueryRule>>("QueryRules", false) ?? new List<SpectraMatchQueryRule>();
      foreach (SpectraMatchQueryRule queryRule in this.QueryRules)
        queryRule.Parent = this;
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      target.WriteObject("QueryRules", this.QueryRules);
    }

    public IEnumerable<string> GetPossibleValues(string variable)
    {
      // Same lookup order as the rule: the data model's provider, then the parent as a provider,
      // then an empty sequence.
      SpectraMatchQueryDataModel matchQueryDataModel = this.Parent as SpectraMatchQueryDataModel;
      if (matchQueryDataModel != null && matchQueryDataModel.ValueProvider != null)
        return matchQueryDataModel.ValueProvider.GetPossibleValues(variable);
      IQueryValueProvider queryValueProvider = this.Parent as IQueryValueProvider;
      if (queryValueProvider != null)
        return queryValueProvider.GetPossibleValues(variable);
      else
        return Enumerable.Empty<string>();
    }
  }
}
