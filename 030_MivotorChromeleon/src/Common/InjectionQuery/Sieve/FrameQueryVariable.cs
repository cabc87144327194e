/*
 * Defines a fixed static table of the frame properties a frame query can test, keyed by the
 * FramePropertyInfo name that each variable also uses as its own variable name, with display names
 * taken from FramePropertyInfo.GetDisplayName. Each entry carries a FrameQueryValueType: seven are
 * Integer, six are Double and none is a string type. This is the same enum that
 * FrameQueryValueCollection.CreateValue switches on to choose between a number bounded by the int
 * range, a double number or a string value.
 */
using System.Collections.Generic;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Common.InjectionQuery.Sieve
{
  internal class FrameQueryVariable : DisplayVariable
  {
    /// <summary>
    /// Set only in the constructor, so the type stays fixed for the life of the variable.
    /// </summary>
    public FrameQueryValueType ValueType { get; private set; }
    /// <summary>
    /// Returns the shared static dictionary itself, not a copy, so a change made through it is seen
    /// by every caller; the FramePropertyInfo name is the lookup key.
    /// </summary>
    public static IDictionary<string,FrameQueryVariable> Variables { get { return s_Variables; } }

    /// <summary>
    /// Constructor.
    /// </summary>
    public FrameQueryVariable( string variable, string displayName, FrameQueryValueType valueType )
    : base( variable, displayName, true )
    {
      ValueType = valueType;
    }

    /// <summary>
    /// <seealso cref="FramePropertyInfo"/>
    /// </summary>
    private static readonly Dictionary<string, FrameQueryVariable> s_Variables = new Dictionary<string, FrameQueryVariable>
    {
      { FramePropertyInfo.FrameId, new FrameQueryVariable( FramePropertyInfo.FrameId, FramePropertyInfo.GetDisplayName( FramePropertyInfo.FrameId ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.ComponentId, new FrameQueryVariable( FramePropertyInfo.ComponentId, FramePropertyInfo.GetDisplayName( FramePropertyInfo.ComponentId ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.Mass, new FrameQueryVariable( FramePropertyInfo.Mass, FramePropertyInfo.GetDisplayName( FramePropertyInfo.Mass ), FrameQueryValueType.Double ) },
      { FramePropertyInfo.RetentionTime, new FrameQueryVariable( FramePropertyInfo.RetentionTime, FramePropertyInfo.GetDisplayName( FramePropertyInfo.RetentionTime ), FrameQueryValueType.Double ) },
      { FramePropertyInfo.WeightedMass, new FrameQueryVariable( FramePropertyInfo.WeightedMass, FramePropertyInfo.GetDisplayName( FramePropertyInfo.WeightedMass ), FrameQueryValueType.Double ) },
      { FramePropertyInfo.Ratio, new FrameQueryVariable( FramePropertyInfo.Ratio, FramePropertyInfo.GetDisplayName( FramePropertyInfo.Ratio ), FrameQueryValueType.Double ) },
      { FramePropertyInfo.ComponentScore, new FrameQueryVariable( FramePropertyInfo.ComponentScore, FramePropertyInfo.GetDisplayName( FramePropertyInfo.ComponentScore ), FrameQueryValueType.Double ) },
      { FramePropertyInfo.BaseComponent, new FrameQueryVariable( FramePropertyInfo.BaseComponent, FramePropertyInfo.GetDisplayName( FramePropertyInfo.BaseComponent ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.PatternRecognitionElement, new FrameQueryVariable( FramePropertyInfo.PatternRecognitionElement, FramePropertyInfo.GetDisplayName( FramePropertyInfo.PatternRecognitionElement ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.PatternRecognitionRoot, new FrameQueryVariable( FramePropertyInfo.PatternRecognitionRoot, FramePropertyInfo.GetDisplayName( FramePropertyInfo.PatternRecognitionRoot ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.PatternRecognitionSize, new FrameQueryVariable( FramePropertyInfo.PatternRecognitionSize, FramePropertyInfo.GetDisplayName( FramePropertyInfo.PatternRecognitionSize ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.Charge, new FrameQueryVariable( FramePropertyInfo.Charge, FramePropertyInfo.GetDisplayName( FramePropertyInfo.Charge ), FrameQueryValueType.Integer ) },
      { FramePropertyInfo.MolecularWeight, new FrameQueryVariable( FramePropertyInfo.MolecularWeight, FramePropertyInfo.GetDisplayName( FramePropertyInfo.MolecularWeight ), FrameQueryValueType.Double ) },
    };
  }
}
