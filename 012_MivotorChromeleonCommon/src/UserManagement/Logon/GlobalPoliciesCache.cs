/*
 * Keeps two process-wide caches keyed by org unit id: the policies configured directly for a unit,
 * and the effective policies finally applied to it. Both dictionaries are created lazily on the
 * first write, and Clear drops both together, so every reader treats a null dictionary as a miss.
 * Every member takes the same lock, so reads and writes on either cache are serialized across
 * threads. RefreshGlobalPolicies replaces or removes a unit's configured entry and also drops its
 * effective entry, so the next effective lookup for that unit misses until
 * SetEffectivePoliciesOfOrgUnit stores a new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    internal static class GlobalPoliciesCache
    {
        #region Fields: private / global policies
        /// <summary>
        /// Stays null until the first SetPoliciesOfOrgUnit or RefreshGlobalPolicies call with
        /// non-null policies.
        /// </summary>
        private static Dictionary<Guid, GlobalPolicies> m_GlobalPolicies;
        #endregion // fields

        #region Fields: private / effective global policies
        private static Dictionary<Guid, GlobalPolicies> m_EffectiveGlobalPolicies;
        #endregion // fields

        #region Fields: private
        /// <summary>
        /// The one lock that guards both dictionaries, including their null-to-allocated
        /// transitions.
        /// </summary>
        private static object m_Sync = new object();
        #endregion // fields


        internal static void RemovePoliciesOfOrgUnit(Guid orgUnitId)
        {
            lock (m_Sync)
            {
                if (m_GlobalPolicies == null)
                    return;
                // Removing an id that is not cached returns false and does not throw.
                m_GlobalPolicies.Remove(orgUnitId);
            }
        }

        internal static void Clear()
        {
            lock (m_Sync)
            {
                // Setting the fields to null instead of emptying them means the next write
                // allocates a fresh dictionary.
                m_GlobalPolicies = null;
                m_EffectiveGlobalPolicies = null;
            }
        }

        internal static void SetPoliciesOfOrgUnit(Guid orgUnitId, GlobalPolicies policies)
        {
            lock (m_Sync)
            {
                if (m_GlobalPolicies == null)
                {
                    m_GlobalPolicies = new Dictionary<Guid, GlobalPolicies>();
                }
                // The indexer overwrites any existing entry; a null value is stored as well, and
                // TryGet then returns true with null.
                m_GlobalPolicies[orgUnitId] = policies;
            }

        }

        /// <summary>
        /// Gets the policy that has been configed for the org unit from the cache.
        /// </summary>
        internal static bool TryGetPoliciesOfOrgUnit(Guid orgUnitId, out GlobalPolicies policies)
        {
            lock (m_Sync)
            {
                if (m_GlobalPolicies == null)
                {
                    policies = null;
                    return false;
                }
                // On a miss, TryGetValue sets policies to null.
                return m_GlobalPolicies.TryGetValue(orgUnitId, out policies);
            }
        }

        /// <summary>
        /// Gets the effective policy from the cache, the effective policy is the final policy applied to
        /// the org unit, it may include the partial global policies from its parent org unit.
        /// </summary>
        internal static bool TryGetEffectivePoliciesOfOrgUnit(Guid orgUnitId, out GlobalPolicies policies)
        {
            lock (m_Sync)
            {
                if (m_EffectiveGlobalPolicies == null)
                {
                    policies = null;
                    return false;
                }
                return m_EffectiveGlobalPolicies.TryGetValue(orgUnitId, out policies);
            }
        }

        internal static void SetEffectivePoliciesOfOrgUnit(Guid orgUnitId, GlobalPolicies policies)
        {
            lock (m_Sync)
            {
                if (m_EffectiveGlobalPolicies == null)
                {
                    m_EffectiveGlobalPolicies = new Dictionary<Guid, GlobalPolicies>();
                }
                m_EffectiveGlobalPolicies[orgUnitId] = policies;
            }
        }

        internal static void RefreshGlobalPolicies(Guid orgUnitId, GlobalPolicies freshPolicies = null)
        {
            lock (m_Sync)
            {
                // With no fresh policies, the configured entry is removed, so
                // TryGetPoliciesOfOrgUnit misses for that unit.
                if (freshPolicies == null)
                {
                    if (m_GlobalPolicies != null)
                        m_GlobalPolicies.Remove(orgUnitId);
                }
                else
                {
                    if (m_GlobalPolicies == null)
                        m_GlobalPolicies = new Dictionary<Guid, GlobalPolicies>();
                    m_GlobalPolicies[orgUnitId] = freshPolicies;
                }

                // Runs in both branches, because the effective policy for the unit may have been
                // derived from the entry that just changed.
                if (m_EffectiveGlobalPolicies != null)
                {
                    m_EffectiveGlobalPolicies.Remove(orgUnitId);
                }
            }
        }
    }
}
