/*
 * Holds the values of one frame query rule, takes its comparison operator from that rule and
 * creates each value with a type chosen by the rule's ValueType. Loading happens in two steps:
 * ReadFrom only buffers the stored strings, and EnsureValueIntegrity later parses them into
 * ValueList, adding values where needed, before the base class check runs. WriteTo writes each
 * value as an invariant-culture string under a ValueItem entry, the same form ReadFrom reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class FrameQueryValueCollection : QueryValueCollectionBase, ICmSerializable, ICmExtensibleDataObject
  {
    /// <summary>
    /// The operator is not stored here but read from the owning rule on each access, so changing
    /// the rule's Comparison changes it for these values too.
    /// </summary>
    protected override ComparisonOperator Comparison { get { return QueryRule.Comparison; } }
    protected override bool AllowFormulaValues { get { return false; } }

    #region Private members

    private FrameQueryRule QueryRule { get; set; }

    private static readonly string s_ValueItemId = "ValueItem";

    /// <summary>
    /// Strings buffered by ReadFrom until EnsureValueIntegrity parses them; cleared once they have
    /// been parsed.
    /// </summary>
    private readonly List<string> m_DeserializedValues = new List<string>();

    #endregion

    #region Construction

    protected FrameQueryValueCollection()
    {
    }

    public FrameQueryValueCollection(FrameQueryRule queryRule)
    {
      if( queryRule == null )
      {
        throw new System.ArgumentNullException( "queryRule" );
      }

      QueryRule = queryRule;
    }

    #endregion

    #region QueryValueCollection Members

    /// <inheritdoc/>
    protected override void RaiseValuesChanged()
    {
      QueryRule.RaisePropertyChanged( "Values" );
    }

    /// <inheritdoc/>
    protected override QueryValue CreateValue()
    {
      // Integer gets a numeric type bounded by the int range with 0 as its third argument, Double
      // gets the full double range with 5, and any other ValueType gets a string type.
      switch( QueryRule.ValueType )
      {
      case FrameQueryValueType.Integer:
        return new QueryValue( new TypeNumeric( new Range<double>( int.MinValue, int.MaxValue ), 0d, 0, string.Empty ), this );
      case FrameQueryValueType.Double:
        return new QueryValue( new TypeNumeric( new Range<double>( double.MinValue, double.MaxValue ), 0d, 5, string.Empty ), this );
      default:
        return new QueryValue( new TypeString(), this );
      }
    }

    /// <inheritdoc />
    protected override void EnsureValueIntegrity()
    {
      if( m_DeserializedValues.Count > 0 ) // this case occurs if the query is serialized to the database for screening
      {
        for( int index = 0; index < m_DeserializedValues.Count; index++ )
        {
          // The index grows by one, so at most one value is appended per step: with 3 stored
          // strings and 1 existing value, indexes 1 and 2 each append a fresh value before
          // parsing, while values beyond the buffered count are left as they are.
          if( index == ValueList.Count )
          {
            ValueList.Add( CreateValue() );
          }
          try
          {
            // A string that fails to parse is ignored, leaving that value as it was or as
            // CreateValue made it.
            ValueList[index].Parse( m_DeserializedValues[index], FormatInfo.InvariantCultureFormat );
          }
          catch
          {
          }
        }
        m_DeserializedValues.Clear();
      }
      base.EnsureValueIntegrity();
    }

    /// <inheritdoc cref="CmDataContractAttribute" />
    public static IEnumerable<Type> GetKnownTypes()
    {
      yield return typeof( QueryValue );
    }
    #endregion

    #region ICmSerializable

    /// <inheritdoc />
    public void ReadFrom( ICmSerializationSource source )
    {
      m_DeserializedValues.Clear();
      // Only sub-entries named ValueItem are read, and a value whose string cannot be read is
      // skipped, so each later value moves up one index.
      foreach( ICmSerializationSource valueSource in source.SubSources.Where( item => item.Name == s_ValueItemId ) )
      {
        string serializedValue;
        if( valueSource.ReadString( string.Empty, out serializedValue, false ) )
        {
          m_DeserializedValues.Add( serializedValue );
        }
      }
    }
    /// <inheritdoc />
    public void WriteTo( ICmSerializationTarget target )
    {
      foreach( QueryValue value in ValueList )
      {
        var valueTarget = target.AddSubTarget( s_ValueItemId );
        valueTarget.WriteString( string.Empty, value.ToString( FormatInfo.InvariantCultureFormat ) );
      }
    }

    #endregion

    /// <inheritdoc cref="CmDataMemberAttribute" />
    public CmExtensionDataObject ExtensionData { get; set; }
  }
}
