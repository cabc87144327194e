/*
 * Builds the editable list of privileged-action groups from stored settings keyed by action id,
 * and turns the list back into such a dictionary. SetData walks the ActionGroups catalogue, making
 * one PrivilegedActionGroup per catalogue group and attaching a stored setting wherever an id
 * matches. Entries whose ids the catalogue does not know are set aside, so GetData returns them
 * unchanged alongside the edited ones.
 */
using System.Collections.Generic;
using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
	internal class PrivilegedActionBindingList : SafeBindingList<PrivilegedActionGroup>
	{
		/// <summary>
		/// Holds settings whose ids are missing from the catalogue; they are kept only so that
		/// GetData can write them back.
		/// </summary>
		private readonly Dictionary<string, PrivilegedAction> m_UnknownPrivilegedActions = new Dictionary<string, PrivilegedAction>();

		public PrivilegedActionBindingList()
		{
			RaiseListChangedForNewSubscribers = false;
		}

		public void SetData(IDictionary<string, PrivilegedAction> privilegedActions)
		{
			// Both the groups and the unknown entries are reset, so a second call replaces the
			// earlier data rather than merging with it.
			Clear();
			m_UnknownPrivilegedActions.Clear();

			foreach (var actionGroup in ActionGroups)
			{
				var detailGroup = new PrivilegedActionGroup(actionGroup.Name);

				foreach (ActionInfo action in actionGroup.Actions)
				{
					PrivilegedAction privilegedAction = null;

					// A null dictionary is allowed; each catalogue action then gets a detail with
					// no stored setting.
					if (privilegedActions != null && privilegedActions.TryGetValue(action.Id, out privilegedAction))
					{
						detailGroup.Add(action, privilegedAction);
					}
					else
					{
						detailGroup.Add(action);
					}
				}

				// The group flags can only be computed once every detail of the group has been
				// added.
				detailGroup.UpdateAggregatedProperties();
				Add(detailGroup);
			}

			// Also keep unknown actions
			if (privilegedActions == null)
				return;

			foreach (var privilegedAction in privilegedActions)
			{
				string actionId = privilegedAction.Key;
				if (TryGetActionById(actionId, out ActionInfo actionInfo) == false)
				{
					m_UnknownPrivilegedActions.Add(actionId, privilegedAction.Value);
				}
			}
		}

		public Dictionary<string, PrivilegedAction> GetData()
		{
			var privilegedActions = new Dictionary<string, PrivilegedAction>();

			foreach (var group in this)
			{
				foreach (var detail in group.Details)
				{
					// Details for which HasData is false are left out of the result.
					if (detail.HasData())
					{
						var privilegedAction = new PrivilegedAction(detail.Id, detail.AuthorizationRequired, detail.CommentRequired, detail.DefaultComment);
						privilegedActions.Add(detail.Id, privilegedAction);
					}
				}
			}

			privilegedActions.AddMany(m_UnknownPrivilegedActions);
			return privilegedActions;
		}
	}
}
