/*
 * Decides which operations are allowed on an item of a given type and type version when it is
 * checked against a reference version, using forward and backward rules. AddRule keeps one rule
 * per direction, type, item version and reference version, and clears the result cache.
 * GetCompatibility ANDs the forward and backward results and caches the result per key. The
 * GetRequired methods instead pick the lowest rule that grants a requested set of operations and
 * return its version or message. Both directions first narrow their candidates by matching version
 * components, from Major down to Revision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Mivotor.Chromeleon.Data
{
	internal class VersionCompatibilityManager
	{
		/// <summary>
		/// Fallback returned by GetRequiredItemTypeVersion when no backward rule grants the
		/// requested operations.
		/// </summary>
		public static readonly Version CommonMinimumTypeVersion = Data.Common.SchemaVersions.Version70Final;

		/// <summary>
		/// Results of GetCompatibility, keyed by type id, item version and reference version; every
		/// AddRule empties it so no stale answer outlives a rule change.
		/// </summary>
		private IDictionary<CompatibilityKey, VersionCompatibilityOperations> CompatibilityCache { get; set; }

		private IList<VersionCompatibilityRule> Rules { get; set; }

		public VersionCompatibilityManager()
		{
			CompatibilityCache = new Dictionary<CompatibilityKey, VersionCompatibilityOperations>();
			Rules = new List<VersionCompatibilityRule>();
		}

		public void AddRule(VersionCompatibilityRule rule)
		{
			if (rule == null)
			{
				throw new ArgumentNullException("rule");
			}
			// The cache is cleared even when the new rule is then discarded as older.
			CompatibilityCache.Clear();
			bool flag = false;
			for (int i = 0; i < Rules.Count; i++)
			{
				VersionCompatibilityRule versionCompatibilityRule = Rules[i];
				// A rule counts as the same when direction, type and both versions match; Version
				// == compares values, so separately built equal versions match.
				if (rule.Direction == versionCompatibilityRule.Direction && rule.ItemTypeId == versionCompatibilityRule.ItemTypeId && rule.ItemTypeVersion == versionCompatibilityRule.ItemTypeVersion && rule.ReferenceVersion == versionCompatibilityRule.ReferenceVersion)
				{
					flag = true;
					// The existing rule wins ties: the new one replaces it only when its
					// RuleVersion is strictly greater, e.g. an incoming RuleVersion 2 replaces 1,
					// but another 2 is dropped.
					if (rule.RuleVersion <= versionCompatibilityRule.RuleVersion)
					{
						break;
					}
					Rules[i] = rule;
					break;
				}
			}
			if (!flag)
			{
				Rules.Add(rule);
			}
		}

		/// <summary>
		/// An operation is allowed only if both the forward and the backward result grant it, since
		/// the two are combined with a bitwise AND; null versions throw before the cache is
		/// touched.
		/// </summary>
		public VersionCompatibilityOperations GetCompatibility(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
		{
			if (itemTypeVersion == null)
			{
				throw new ArgumentNullException("itemTypeVersion");
			}
			if (referenceVersion == null)
			{
				throw new ArgumentNullException("referenceVersion");
			}
			VersionCompatibilityOperations compatibility;
			CompatibilityKey key = new CompatibilityKey(itemTypeId, itemTypeVersion, referenceVersion);
			if (!CompatibilityCache.TryGetValue(key, out compatibility))
			{
				var forwardCompatibility = GetForwardCompatibility(itemTypeId, itemTypeVersion, referenceVersion);
				var backwardCompatibility = GetBackwardCompatibility(itemTypeId, itemTypeVersion, referenceVersion);
				compatibility = forwardCompatibility & backwardCompatibility;
				CompatibilityCache.Add(key, compatibility);
			}
			return compatibility;
		}

		/// <summary>
		/// Returns the item type version of the lowest backward rule that grants all the given
		/// operations, or CommonMinimumTypeVersion when none does.
		/// </summary>
		public Version GetRequiredItemTypeVersion(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			if (itemTypeVersion == null)
			{
				throw new ArgumentNullException("itemTypeVersion");
			}
			if (referenceVersion == null)
			{
				throw new ArgumentNullException("referenceVersion");
			}
			VersionCompatibilityRule matchingBackwardRule = GetMatchingBackwardRule(itemTypeId, itemTypeVersion, referenceVersion, operations);
			if (matchingBackwardRule != null)
			{
				return matchingBackwardRule.ItemTypeVersion;
			}
			return CommonMinimumTypeVersion;
		}

		public string GetRequiredItemTypeVersionMessage(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			if (itemTypeVersion == null)
			{
				throw new ArgumentNullException("itemTypeVersion");
			}
			if (referenceVersion == null)
			{
				throw new ArgumentNullException("referenceVersion");
			}
			VersionCompatibilityRule matchingBackwardRule = GetMatchingBackwardRule(itemTypeId, itemTypeVersion, referenceVersion, operations);
			if (matchingBackwardRule != null)
			{
				return matchingBackwardRule.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the reference version of the lowest forward rule granting all the given
		/// operations; with no such rule it returns the item type version itself, matching the
		/// forward default that a reference at least as new as the item allows everything.
		/// </summary>
		public Version GetRequiredReferenceVersion(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			if (itemTypeVersion == null)
			{
				throw new ArgumentNullException("itemTypeVersion");
			}
			if (referenceVersion == null)
			{
				throw new ArgumentNullException("referenceVersion");
			}
			VersionCompatibilityRule matchingForwardRule = GetMatchingForwardRule(itemTypeId, itemTypeVersion, referenceVersion, operations);
			if (matchingForwardRule != null)
			{
				return matchingForwardRule.ReferenceVersion;
			}
			return itemTypeVersion;
		}

		public string GetRequiredReferenceVersionMessage(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			if (itemTypeVersion == null)
			{
				throw new ArgumentNullException("itemTypeVersion");
			}
			if (referenceVersion == null)
			{
				throw new ArgumentNullException("referenceVersion");
			}
			VersionCompatibilityRule matchingForwardRule = GetMatchingForwardRule(itemTypeId, itemTypeVersion, referenceVersion, operations);
			if (matchingForwardRule != null)
			{
				return matchingForwardRule.Message;
			}
			return string.Empty;
		}

		private VersionCompatibilityOperations GetBackwardCompatibility(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
		{
			IEnumerable<VersionCompatibilityRule> matchingBackwardRules = GetMatchingBackwardRules(itemTypeId, itemTypeVersion, referenceVersion);
			var matchingRules = from comp in matchingBackwardRules
				orderby comp.ItemTypeVersion descending
				select comp;
			if (!matchingRules.Any())
			{
				return VersionCompatibilityOperations.All;
			}
			var matchingRule = (from comp in matchingRules
				where comp.ItemTypeVersion <= itemTypeVersion
				select comp).FirstOrDefault();
			if (matchingRule != null)
			{
				return matchingRule.Operations;
			}
			return VersionCompatibilityOperations.None;
		}

		private IEnumerable<VersionCompatibilityRule> GetMatchingBackwardRules(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
		{
			var rules = Rules.Where((VersionCompatibilityRule comp) => comp.Direction == VersionCompatibilityDirection.Backward && comp.ItemTypeId == itemTypeId && comp.ReferenceVersion == referenceVersion && !comp.Obsolete).ToList();
			for (int i = 0; i < 4; i++)
			{
				int currentItemComponent = GetVersionComponent(itemTypeVersion, i);
				var anyRules = rules.Where((VersionCompatibilityRule comp) => GetVersionComponent(comp.ItemTypeVersion, i) == currentItemComponent).ToList();
				if (!anyRules.Any())
				{
					break;
				}
				rules = anyRules;
			}
			return rules;
		}

		/// <summary>
		/// Candidates are sorted ascending, so the lowest ItemTypeVersion that grants every
		/// requested flag wins. If candidates exist but none grants them, the search repeats with
		/// item version 0.0.0.0. That usually widens the set to all backward rules for the type and
		/// reference version, or only those with Major 0 if any exist. No candidates at all gives
		/// null.
		/// </summary>
		private VersionCompatibilityRule GetMatchingBackwardRule(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			var matchingRules = (from comp in GetMatchingBackwardRules(itemTypeId, itemTypeVersion, referenceVersion)
				orderby comp.ItemTypeVersion
				select comp).ToList();
			if (matchingRules.Any())
			{
				matchingRules = (from comp in matchingRules
					where (comp.Operations & operations) == operations
					select comp).ToList();
				if (matchingRules.Any())
				{
					return matchingRules.First();
				}
				matchingRules = (from comp in GetMatchingBackwardRules(itemTypeId, new Version(0, 0, 0, 0), referenceVersion)
					orderby comp.ItemTypeVersion
					select comp).Where((VersionCompatibilityRule comp) => (comp.Operations & operations) == operations).ToList();
				if (matchingRules.Any())
				{
					return matchingRules.First();
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// With no forward rules, the result falls back to version order: a reference at least as
		/// new as the item gets All, and an older one gets None. Otherwise the candidate with the
		/// highest ReferenceVersion not above the given reference decides, or None if all are
		/// newer.
		/// </summary>
		private VersionCompatibilityOperations GetForwardCompatibility(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
		{
			IEnumerable<VersionCompatibilityRule> matchingForwardRules = GetMatchingForwardRules(itemTypeId, itemTypeVersion, referenceVersion);
			var matchingRules = from comp in matchingForwardRules
				orderby comp.ReferenceVersion descending
				select comp;
			if (!matchingRules.Any())
			{
				if (referenceVersion >= itemTypeVersion)
				{
					return VersionCompatibilityOperations.All;
				}
				return VersionCompatibilityOperations.None;
			}
			var matchingRule = (from comp in matchingRules
				where comp.ReferenceVersion <= referenceVersion
				select comp).FirstOrDefault();
			if (matchingRule != null)
			{
				return matchingRule.Operations;
			}
			return VersionCompatibilityOperations.None;
		}

		/// <summary>
		/// Mirrors the backward narrowing, but ItemTypeVersion must match exactly and the narrowing
		/// runs over the reference version's components.
		/// </summary>
		private IEnumerable<VersionCompatibilityRule> GetMatchingForwardRules(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
		{
			var rules = Rules.Where((VersionCompatibilityRule comp) => comp.Direction == VersionCompatibilityDirection.Forward && comp.ItemTypeId == itemTypeId && comp.ItemTypeVersion == itemTypeVersion && !comp.Obsolete).ToList();
			for (int i = 0; i < 4; i++)
			{
				int currentRefComponent = GetVersionComponent(referenceVersion, i);
				var anyRules = rules.Where((VersionCompatibilityRule comp) => GetVersionComponent(comp.ReferenceVersion, i) == currentRefComponent).ToList();
				if (!anyRules.Any())
				{
					break;
				}
				rules = anyRules;
			}
			return rules;
		}

		private VersionCompatibilityRule GetMatchingForwardRule(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion, VersionCompatibilityOperations operations)
		{
			var matchingRules = (from comp in GetMatchingForwardRules(itemTypeId, itemTypeVersion, referenceVersion)
				orderby comp.ReferenceVersion
				select comp).ToList();
			if (matchingRules.Any())
			{
				matchingRules = (from comp in matchingRules
					where (comp.Operations & operations) == operations
					select comp).ToList();
				if (matchingRules.Any())
				{
					return matchingRules.First();
				}
				matchingRules = (from comp in GetMatchingForwardRules(itemTypeId, itemTypeVersion, new Version(0, 0, 0, 0))
					orderby comp.ReferenceVersion
					select comp).Where((VersionCompatibilityRule comp) => (comp.Operations & operations) == operations).ToList();
				if (matchingRules.Any())
				{
					return matchingRules.First();
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Maps index 0 to 3 onto Major, Minor, Build and Revision; any other index throws
		/// ArgumentException.
		/// </summary>
		private static int GetVersionComponent(Version version, int component)
		{
			switch (component)
			{
				case 0:
					return version.Major;
				case 1:
					return version.Minor;
				case 2:
					return version.Build;
				case 3:
					return version.Revision;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Cache key with value equality over the type id and both versions, so lookups with
		/// freshly built Version objects find existing entries.
		/// </summary>
		private class CompatibilityKey
		{
			public CompatibilityKey(Data.Common.ItemTypeId itemTypeId, Version itemTypeVersion, Version referenceVersion)
			{
				ItemTypeId = itemTypeId;
				ItemTypeVersion = itemTypeVersion;
				ReferenceVersion = referenceVersion;
			}

			private Data.Common.ItemTypeId ItemTypeId { get; set; }

			private Version ItemTypeVersion { get; set; }

			private Version ReferenceVersion { get; set; }

			public override bool Equals(object obj)
			{
				CompatibilityKey other = obj as CompatibilityKey;
				return other != null && ItemTypeId == other.ItemTypeId && ItemTypeVersion == other.ItemTypeVersion && ReferenceVersion == other.ReferenceVersion;
			}

			public override int GetHashCode()
			{
				// XOR of the three hashes; equal keys always hash equally, which is what
				// Dictionary requires.
				return ItemTypeId.GetHashCode() ^ ItemTypeVersion.GetHashCode() ^ ReferenceVersion.GetHashCode();
			}
		}
	}
}
