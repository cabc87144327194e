/*
 * Holds the values of one spectra-match rule and creates each value with a type derived from the
 * rule's variable: numeric, date-time or string. Serialization has two formats picked by the
 * rule's comparison: DuringPrevious and NotDuringPrevious store an interval and an identifier,
 * while every other comparison stores each value as invariant text under "ValueItem". Loaded texts
 * are kept in m_DeserializedValues and parsed into values only later, in EnsureValueIntegrity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  [CmDataContractAttribute]
  public class SpectraMatchQueryValueCollection : QueryValueCollectionBase, ICmExtensibleDataObject, ICmSerializable
  {
    private const string ValueItemId = "ValueItem";
    private const string DuringPreviousIdentifierId = "DuringPreviousIdentifier";
    private const string DuringPreviousIntervalId = "DuringPreviousIntervall";
    /// <summary>
    /// Raw value texts from ReadFrom, waiting to be parsed by EnsureValueIntegrity and then
    /// cleared.
    /// </summary>
    private readonly List<string> m_DeserializedValues = new List<string>();

    /// <summary>
    /// Leaves QueryRule null, so Comparison reports None and AllowFormulaValues false until a rule
    /// is attached.
    /// </summary>
    protected SpectraMatchQueryValueCollection()
    {
    }

    public SpectraMatchQueryValueCollection(SpectraMatchQueryRule queryRule)
    {
      this.QueryRule = queryRule;
    }

    private IType CreateNumericValueType()
    {
      IType type = null;
      if (this.QueryRule != null)
      {
        // "RelativeMaximumDeviation" values get one digit and "RetentionIndex" values two; any
        // other variable, or a missing rule, gets a default TypeNumeric.
        if (this.QueryRule.Variable == "RelativeMaximumDeviation")
        {
          TypeNumeric typeNumeric = new TypeNumeric();
          typeNumeric.Digits = 1;
          type = typeNumeric;
        }
        else if (this.QueryRule.Variable == "RetentionIndex")
        {
          TypeNumeric typeNumeric = new TypeNumeric();
          typeNumeric.Digits = 2;
          type = typeNumeric;
        }
      }
      return (IType) (type ?? (IType) new TypeNumeric());
    }

    public override IEnumerable<string> PossibleValues
    {
      get
      {
        return this.GetPossibleValues();
      }
    }

    private IEnumerable<string> GetPossibleValues()
    {
      // Without a rule there is no variable to look up, so the result is empty.
      if (this.QueryRule != null)
      {
        SpectraMatchQueryDataModel matchQueryDataModel = this.QueryRule.Parent as SpectraMatchQueryDataModel;
        if (matchQueryDataModel != null && matchQueryDataModel.ValueProvider != null)
          return matchQueryDataModel.ValueProvider.GetPossibleValues(this.QueryRule.Variable);
        IQueryValueProvider queryValueProvider = this.QueryRule.Parent as IQueryValueProvider;
        if (queryValueProvider != null)
          return queryValueProvider.GetPossibleValues(this.QueryRule.Variable);
      }
      return Enumerable.Empty<string>();
    }

    private SpectraMatchQueryRule QueryRule { get; set; }

    protected override ComparisonOperator Comparison
    {
      get
      {
        if (this.QueryRule != null)
          return this.QueryRule.Comparison;
        else
          return ComparisonOperator.None;
      }
    }

    protected override bool AllowFormulaValues
    {
      get
      {
        if (this.QueryRule != null)
          return this.QueryRule.AllowFormulaValues;
        else
          return false;
      }
    }

    public CmExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Requires QueryRule to be set, since its ValueType chooses the value type.
    /// </summary>
    protected override QueryValue CreateValue()
    {
      IType type;
      switch (this.QueryRule.ValueType)
      {
        case Common.InjectionQuery.SpectraMatch.ValueType.Numeric:
          type = this.CreateNumericValueType();
          break;
        case Common.InjectionQuery.SpectraMatch.ValueType.DateTime:
          type = new TypeDateTime();
          break;
        default:
          type = new TypeString();
          break;
      }
      return new QueryValue(type, this);
    }

    protected override void RaiseValuesChanged()
    {
      // Value changes surface as a "Values" property change on the owning rule.
      this.QueryRule.RaisePropertyChanged("Values");
    }

    protected override void EnsureValueIntegrity()
    {
      // For each stored text, a value is appended when the list is exactly one short, and the text
      // is parsed with the invariant format. With an empty list and two texts, two values are
      // created and parsed in order.
      if (this.m_DeserializedValues.Count > 0)
      {
        for (int index = 0; index < this.m_DeserializedValues.Count; ++index)
        {
          if (index == this.ValueList.Count)
            this.ValueList.Add(this.CreateValue());
          try
          {
            this.ValueList[index].Parse(this.m_DeserializedValues[index], FormatInfo.InvariantCultureFormat);
          }
          catch
          {
          }
        }
        // Clearing the buffer makes the parse happen only once per read.
        this.m_DeserializedValues.Clear();
      }
      base.EnsureValueIntegrity();
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // The interval is set only if present; if the identifier is absent the method returns and
      // DuringPrevious keeps its current value.
      if (this.Comparison == ComparisonOperator.DuringPrevious || this.Comparison == ComparisonOperator.NotDuringPrevious)
      {
        int interval;
        if (source.ReadInteger("DuringPreviousIntervall", out interval, false))
          this.DuringPreviousInterval = interval;
        EnumSerializationAdapter<DuringPreviousIdentifier> initializer = new EnumSerializationAdapter<DuringPreviousIdentifier>();
        if (!source.ReadObject<EnumSerializationAdapter<DuringPreviousIdentifier>>("DuringPreviousIdentifier", initializer, false, ref initializer))
          return;
        this.DuringPrevious = initializer.Value;
      }
      else
      {
        this.m_DeserializedValues.Clear();
        // Only sub-sources named "ValueItem" are read, and their texts are buffered rather than
        // parsed, because the values' types are not created yet.
        foreach (ICmSerializationSource serializationSource in Enumerable.Where<ICmSerializationSource>(source.SubSources, item => item.Name == "ValueItem"))
        {
          string serializedData;
          if (serializationSource.ReadString(string.Empty, out serializedData, false))
            this.m_DeserializedValues.Add(serializedData);
        }
      }
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      // Writing mirrors ReadFrom, so the comparison must be the same when the data is read back
      // for the format to match.
      if (this.Comparison == ComparisonOperator.DuringPrevious || this.Comparison == ComparisonOperator.NotDuringPrevious)
      {
        target.WriteInteger("DuringPreviousIntervall", this.DuringPreviousInterval);
        target.WriteObject("DuringPreviousIdentifier", new EnumSerializationAdapter<DuringPreviousIdentifier>(this.DuringPrevious));
      }
      else
      {
        foreach (QueryValue queryValue in this.ValueList)
        {
          ICmSerializationTarget serializationTarget = target.AddSubTarget("ValueItem");
          serializationTarget.WriteString(string.Empty, queryValue.ToString(FormatInfo.InvariantCultureFormat));
        }
      }
    }
  }
}
