using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
	/// <summary>
	/// Caches privileged actions and their settings per org unit.
	/// </summary>
	internal static class PrivilegedActionsCache
	{
		/// <summary>
		/// All three maps start null and are created lazily under m_Sync. Clear resets them to null
		/// instead of emptying them.
		/// </summary>
		private static Dictionary<Guid, Dictionary<string, PrivilegedAction>> m_Actions;
		private static Dictionary<Guid, Dictionary<string, PrivilegedAction>> m_EffectiveActions;
		private static Dictionary<Guid, PrivilegedActionsSettings> m_Settings;

		private static readonly object m_Sync = new object();


		/// <summary>
		/// Clears the cache.
		/// </summary>
		public static void Clear()
		{
			lock (m_Sync)
			{
				m_Actions = null;
				m_EffectiveActions = null;
				m_Settings = null;
			}
		}


		#region Privileged Actions: Get/Set

		/// <summary>
		/// Tries to get the privileged actions for the specified org unit from the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <returns>The cached actions or null.</returns>
		public static Dictionary<string, PrivilegedAction> TryGetActions(Guid orgUnitId)
		{
			// A miss returns null, which callers must read as "not cached". An org unit cached
			// with no actions returns an empty dictionary instead.
			lock (m_Sync)
			{
				if (m_Actions == null)
				{
					m_Actions = new Dictionary<Guid, Dictionary<string, PrivilegedAction>>();
				}

				Dictionary<string, PrivilegedAction> ret;
				m_Actions.TryGetValue(orgUnitId, out ret);

				return ret;
			}
		}

		/// <summary>
		/// Adds/Sets the privileged actions for the specified org unit in the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <param name="actions">Privileged actions.</param>
		public static void SetActions(Guid orgUnitId, IEnumerable<PrivilegedAction> actions)
		{
			// The lookup is built outside the lock to keep the lock short. A duplicate action Id
			// keeps the last action with that Id, and null actions produce an empty map.
			var setActions = new Dictionary<string, PrivilegedAction>();

			if (actions != null)
			{
				foreach (PrivilegedAction action in actions)
				{
					setActions[action.Id] = action;
				}
			}

			lock (m_Sync)
			{
				if (m_Actions == null)
				{
					m_Actions = new Dictionary<Guid, Dictionary<string, PrivilegedAction>>();
				}

				// The whole map for the org unit is replaced, so actions missing from the new set
				// are dropped rather than merged.
				m_Actions[orgUnitId] = setActions;
			}
		}

		#endregion


		#region Effective Privileged Actions: Get/Set

		/// <summary>
		/// Tries to get the effective privileged actions for the specified org unit from the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <returns>The cached effective actions or null.</returns>
		public static Dictionary<string, PrivilegedAction> TryGetEffectiveActions(Guid orgUnitId)
		{
			lock (m_Sync)
			{
				if (m_EffectiveActions == null)
				{
					m_EffectiveActions = new Dictionary<Guid, Dictionary<string, PrivilegedAction>>();
				}

				Dictionary<string, PrivilegedAction> ret;
				m_EffectiveActions.TryGetValue(orgUnitId, out ret);

				return ret;
			}
		}

		/// <summary>
		/// Adds/Sets the effective privileged actions for the specified org unit in the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <param name="actions">Privileged actions.</param>
		public static void SetEffectiveActions(Guid orgUnitId, IEnumerable<PrivilegedAction> actions)
		{
			var setActions = new Dictionary<string, PrivilegedAction>();

			if (actions != null)
			{
				foreach (PrivilegedAction action in actions)
				{
					setActions[action.Id] = action;
				}
			}

			lock (m_Sync)
			{
				if (m_EffectiveActions == null)
				{
					m_EffectiveActions = new Dictionary<Guid, Dictionary<string, PrivilegedAction>>();
				}

				m_EffectiveActions[orgUnitId] = setActions;
			}
		}

		#endregion



		#region Privileged Action Settings: Get/Set

		/// <summary>
		/// Tries to get the privileged action settings for the specified org unit from the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <returns>The cached settings or null.</returns>
		public static PrivilegedActionsSettings TryGetSettings(Guid orgUnitId)
		{
			lock (m_Sync)
			{
				if (m_Settings == null)
				{
					m_Settings = new Dictionary<Guid, PrivilegedActionsSettings>();
				}
				PrivilegedActionsSettings ret;
				m_Settings.TryGetValue(orgUnitId, out ret);
				return ret;
			}
		}

		/// <summary>
		/// Adds/Sets the privileged action settings for the specified org unit in the cache.
		/// </summary>
		/// <param name="orgUnitId">Id of the facility or user group.</param>
		/// <param name="settings">Privileged action settings.</param>
		public static void SetSettings(Guid orgUnitId, PrivilegedActionsSettings settings)
		{
			lock (m_Sync)
			{
				if (m_Settings == null)
				{
					m_Settings = new Dictionary<Guid, PrivilegedActionsSettings>();
				}

				// A null settings value is stored as is, so TryGetSettings cannot tell a stored
				// null from a miss.
				m_Settings[orgUnitId] = settings;
			}
		}

		#endregion


		/// <summary>
		/// Writes data from privileged actions operation result to the cache.
		/// </summary>
		/// <param name="result">Result data.</param>
		public static void AddData(ManagePrivilegedActionsResult result)
		{
			// The lock is re-entrant for the same thread, so the nested Set calls do not deadlock.
			// Holding it across both loops lets other threads see the result as one update.
			lock (m_Sync)
			{
				if (result == null)
				{
					return;
				}

				// Effective actions are not touched here, so any earlier cached effective set for
				// these org units stays in place.
				foreach (KeyValuePair<Guid, List<PrivilegedAction>> keyValuePair in result.PrivilegedActions)
				{
					SetActions(keyValuePair.Key, keyValuePair.Value);
				}

				foreach (KeyValuePair<Guid, PoliciesSet> keyValuePair in result.PrivilegedActionSettings)
				{
					SetSettings(keyValuePair.Key, new PrivilegedActionsSettings(keyValuePair.Value));
				}
			}
		}
	}
}
