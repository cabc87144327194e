using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.UserManagement.Data;


namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
	/// <summary>
	/// Provides methods for maintaining a cache of user database policies.
	/// </summary>
	internal static class UserDatabasePoliciesCache
	{
		/// <summary>
		/// Holds the refreshed policies, one per org unit
		/// </summary>
		private static Dictionary<Guid, UserDatabasePolicies> m_UserDatabasePolicies;

		/// <summary>
		/// Holds the effective policies, one per org unit
		/// </summary>
		private static Dictionary<Guid, UserDatabasePolicies> m_EffectiveUserDatabasePolicies;

		
		/// <summary>
		/// All members take this lock.
		/// </summary>
		private static readonly object m_Sync = new object();


		/// <summary>
		/// Removes the cached policies for a specific org unit.
		/// </summary>
		/// <param name="orgUnitId">Org unit Id.</param>
		internal static void RemovePoliciesOfOrgUnit(Guid orgUnitId)
		{
			lock (m_Sync)
			{
				if (m_UserDatabasePolicies == null)
				{
					return;
				}

				// Only the refreshed policies are removed. The effective policies for the org unit
				// stay cached.
				m_UserDatabasePolicies.Remove(orgUnitId);
			}
		}


		/// <summary>
		/// Clears the cache.
		/// </summary>
		internal static void Clear()
		{
			lock (m_Sync)
			{
				m_UserDatabasePolicies = null;
				m_EffectiveUserDatabasePolicies = null;
			}
		}


		/// <summary>
		/// Puts passed policies to cache.
		/// </summary>
		internal static void SetPoliciesOfOrgUnit(Guid orgUnitId, UserDatabasePolicies policies)
		{
			lock (m_Sync)
			{
				if (m_UserDatabasePolicies == null)
				{
					m_UserDatabasePolicies = new Dictionary<Guid, UserDatabasePolicies>();
				}

				m_UserDatabasePolicies[orgUnitId] = policies;
			}
		}


		/// <summary>
		/// Tries to get policies from cache and on success returns true and the policies through the out parameter, otherwise returns false.
		/// </summary>
		internal static bool TryGetPoliciesOfOrgUnit(Guid orgUnitId, out UserDatabasePolicies policies)
		{
			lock (m_Sync)
			{
				if (m_UserDatabasePolicies == null)
				{
					policies = null;
					return false;
				}

				// A stored null policy returns true with null, so callers cannot treat true as
				// meaning non-null.
				return m_UserDatabasePolicies.TryGetValue(orgUnitId, out policies);
			}
		}

		/// <summary>
		/// Tries to get policies from cache and on success returns true and the policies through the out parameter, otherwise returns false.
		/// </summary>
		internal static bool TryGetEffectivePoliciesOfOrgUnit(Guid orgUnitId, out UserDatabasePolicies policies)
		{
			lock (m_Sync)
			{
				if (m_EffectiveUserDatabasePolicies == null)
				{
					policies = null;
					return false;
				}

				return m_EffectiveUserDatabasePolicies.TryGetValue(orgUnitId, out policies);
			}
		}

		/// <summary>
		/// Puts passed policies to cache.
		/// </summary>
		internal static void SetEffectivePoliciesOfOrgUnit(Guid orgUnitId, UserDatabasePolicies policies)
		{
			lock (m_Sync)
			{
				if (m_EffectiveUserDatabasePolicies == null)
				{
					m_EffectiveUserDatabasePolicies = new Dictionary<Guid, UserDatabasePolicies>();
				}

				m_EffectiveUserDatabasePolicies[orgUnitId] = policies;
			}
		}



		/// <summary>
		/// Updates the specified fresh policies in the cache and forces next access to re-determine effective policies.
		/// </summary>
		/// <param name="orgUnitId">Id of the org unit the policies are related to.</param>
		/// <param name="freshPolicies">The fresh policies for the specified org units or null. In the latter case just resets the effective policy.</param>
		internal static void RefreshUserDatabasePolicies(Guid orgUnitId, UserDatabasePolicies freshPolicies = null)
		{
			// This method locks m_Sync like the other members of this cache.
			lock (m_Sync)
			{
				if (freshPolicies == null)
				{
					if (m_UserDatabasePolicies != null)
					{
						m_UserDatabasePolicies.Remove(orgUnitId);
					}
				}
				else
				{
					if (m_UserDatabasePolicies == null)
					{
						m_UserDatabasePolicies = new Dictionary<Guid, UserDatabasePolicies>();
					}

					m_UserDatabasePolicies[orgUnitId] = freshPolicies;
				}
				

				// The effective entry is always dropped, so the next lookup must derive it again from
				// the fresh policies.
				if (m_EffectiveUserDatabasePolicies != null)
				{
					m_EffectiveUserDatabasePolicies.Remove(orgUnitId);
				}
			}
		}
	}
}
