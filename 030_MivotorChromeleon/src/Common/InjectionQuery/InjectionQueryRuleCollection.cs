/*
 * Holds InjectionQueryRule items, sets itself as the parent of each rule passed to AdoptQueryRule
 * or read from persistence, and forwards cache lookups to its own parent. On persistence the whole
 * rule list is written under the key "QueryRules"; reading restores that list and then re-links
 * every rule's parent. Formatted output writes each rule that supports it under a numbered display
 * label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Mivotor.Chromeleon.Common.InjectionQuery.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.InjectionQuery {
  /// <summary>
  /// A collection of injection query rules.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class InjectionQueryRuleCollection : QueryRuleCollectionBase<InjectionQueryRule>, IInjectionQueryParent, ICmSerializable, ICmExtensibleDataObject, ICmFormattedSerializable {

    /// <summary>
    /// Returns null when there is no parent or the parent is not an IInjectionQueryParent, so
    /// callers must handle a missing cache.
    /// </summary>
    public Dictionary<string, object> CacheData {
      get {
        var parent = this.Parent as IInjectionQueryParent;
        return (parent == null) ? null : parent.CacheData;
      }
    }

    public InjectionQueryRuleCollection() : base() {
    }

    internal InjectionQueryRuleCollection(IInjectionQueryParent parent) : base(parent) {
    }

    #region Overrides

    /// <summary>
    /// Null rules are ignored rather than rejected.
    /// </summary>
    protected override void AdoptQueryRule(InjectionQueryRule queryRule) {
      if (queryRule != null) {
        queryRule.Parent = this;
      }
    }

    #endregion

    /// <summary>
    /// Referenced by name in the CmDataContract attribute so the serializer can resolve the rule
    /// element type.
    /// </summary>
    public static IEnumerable<Type> GetKnownTypes() {
      return new Type[] {typeof(InjectionQueryRule)};
    }

    #region CM Serialization

    public CmExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Used when reading the object from persistence.
    /// </summary>
    public void ReadFrom(ICmSerializationSource source) {
      var queryRules = new List<InjectionQueryRule>();
      // Reading replaces the whole rule list; a fresh empty list is passed as the starting value.
      this.QueryRules = source.ReadObject("QueryRules", queryRules, false);
      // Without this re-link, the rules just read would not reach this collection or its
      // CacheData.
      foreach (InjectionQueryRule queryRule in this.QueryRules) {
        queryRule.Parent = this;
      }
    }

    /// <summary>
    /// Used when writing the object to persistence.
    /// </summary>
    public void WriteTo(ICmSerializationTarget target) {
      target.WriteObject("QueryRules", this.QueryRules);
    }

    #endregion

    #region Formatted Serialization

    void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target) {
      for (int ix = 0; ix < this.Count; ix++) {
        var child = this[ix] as ICmFormattedSerializable;
        if (child != null) {
          // Labels are one-based: the rule at index 0 gets the format filled with 1. Children that
          // are not ICmFormattedSerializable are skipped but still use up their index, so labels
          // can have gaps.
          var name = string.Format(CultureInfo.CurrentCulture, Resources.QueryRuleDisplayFormat, ix + 1);
          target.WriteObject(name, child);
        }
      }
    }

    #endregion
  }
}
