/*
 * Applies a set-global-policies command to one org unit's module data and records an admin audit
 * trail entry showing the state before and after. Execute first snapshots the org unit's global
 * policies, privileged actions and privileged-action settings into the old fields and copies them
 * into the new fields. It then merges the policies set after a transaction-counter check, deletes
 * and changes privileged actions, and replaces the settings, marking module data dirty after each
 * change. Finally it builds an audit record that lists the changed policy names and holds two
 * serialized trees written side by side, so the old and new versions line up node by node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
	internal class SetGlobalPoliciesCommandExecutor
	{
		private XmlCmUserModule m_Module;
		private SetGlobalPoliciesCommand m_Command;
		private SetGlobalPoliciesResult m_Result;

		private GlobalPolicies m_OldPolicies;
		private GlobalPolicies m_NewPolicies;
		private Dictionary<string, PrivilegedAction> m_OldPrivilegedActions;
		private Dictionary<string, PrivilegedAction> m_NewPrivilegedActions;
		private PrivilegedActionsSettings m_OldPrivilegedActionsSettings;
		private PrivilegedActionsSettings m_NewPrivilegedActionsSettings;

		/// <summary>
		/// Optimistic concurrency check: the incoming policies must carry the same counter as the
		/// stored ones, and on a match the incoming counter is raised by one. For example, stored 7
		/// and incoming 7 saves with 8, while incoming 6 throws with the last saver's time,
		/// operator and computer. It changes newPolicies, so it must run before the policies are
		/// merged.
		/// </summary>
		public static void CheckPoliciesTransactionCounter(
			PoliciesBase oldPolicies, PoliciesBase newPolicies)
		{
			int oldCounter = oldPolicies.TransactionCounter;
			if (newPolicies.TransactionCounter != oldCounter)
			{
				string errorMessage = string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					UserManagementResources.ERR_POLICIES_CHANGED_BY_OTHER_3,
					oldPolicies.LastSaveTime,
					oldPolicies.LastSaveOperator,
					oldPolicies.LastSaveComputer);

				throw new UserManagementException(errorMessage,
					UserManagementErrorCode.PoliciesTransactionCounterMismatch);
			}

			newPolicies.TransactionCounter = oldCounter + 1;
		}

		/// <summary>
		/// Both arguments are required; Result starts as a fresh, empty result object.
		/// </summary>
		public SetGlobalPoliciesCommandExecutor(
			XmlCmUserModule module, SetGlobalPoliciesCommand command)
		{
			if (module == null)
			{
				throw new ArgumentNullException("module");
			}

			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			this.m_Module = module;
			this.m_Command = command;
			this.m_Result = new SetGlobalPoliciesResult();
		}

		public XmlCmUserModule Module
		{
			get { return m_Module; }
		}

		public SetGlobalPoliciesCommand Command
		{
			get { return m_Command; }
		}

		public SetGlobalPoliciesResult Result
		{
			get { return m_Result; }
		}

		/// <summary>
		/// Runs when the client does not support org-unit policies and always throws the module's
		/// not-supported exception, so Execute stops before any privileged action is touched or an
		/// audit record is written.
		/// </summary>
		private SetGlobalPoliciesResult SetGlobalPolicies_CompatibilityFormat()
		{
			// only for old clients
			throw this.Module.NotSupportedForOldClientException();
		}

		/// <summary>
		/// A null policies set leaves m_NewPolicies as the copy Execute made, so the audit trail
		/// shows no policy change. A counter mismatch throws before MergeGlobalPolicies, which
		/// leaves module data unchanged.
		/// </summary>
		private void SetGlobalPolicies_NewFormat()
		{
			PoliciesSet rawPolicies = this.Command.PoliciesSet;
			if (rawPolicies == null)
			{
				return;
			}

			Guid ouid = this.Command.OrgUnitId;

			// create new policies copies
			this.m_NewPolicies = new GlobalPolicies(this.Command.PoliciesSet);
			CheckPoliciesTransactionCounter(this.m_OldPolicies, this.m_NewPolicies);

			// Save metadata is stamped only after the counter check passes, so the error message
			// always reports the previous saver.
			this.m_NewPolicies.LastSaveComputer = this.Command.ComputerName;
			this.m_NewPolicies.LastSaveOperator = this.Command.LoggedOnUserName;
			this.m_NewPolicies.LastSaveTime = this.Command.ClientTime;

			this.Module.MergeGlobalPolicies(ouid, this.m_NewPolicies.PoliciesSet);
			this.Module.MarkGlobalPoliciesDataAsDirty(ouid);
		}

		/// <summary>
		/// A null or empty id list does nothing. Ids are collected into a dictionary for lookup, so
		/// duplicate ids collapse into one and ids with no matching action are ignored. The
		/// remaining actions keep their previous order.
		/// </summary>
		private void DeletePrivilegedActions()
		{
			var removedActionsIds = this.Command.DeletePrivilegedActions;
			if (removedActionsIds == null || !removedActionsIds.Any())
			{
				return;
			}

			Guid ouid = this.Command.OrgUnitId;

			var idsToDelete = new Dictionary<string, int>();
			foreach (var item in removedActionsIds)
			{
				idsToDelete[item] = 1;
			}

			var moduleData = this.Module.GetOrgUnitModuleData(ouid);

			var newList = new List<PrivilegedAction>();
			var deletedList = new List<PrivilegedAction>();
			foreach (var item in moduleData.PrivilegedActions)
			{
				if (idsToDelete.ContainsKey(item.Id))
				{
					deletedList.Add(item);
				}
				else
				{
					newList.Add(item);
				}
			}
			moduleData.PrivilegedActions = newList;
			Module.MarkPrivilegedActionDataAsDirty(ouid);

			// mimic logic of readback
			this.m_NewPrivilegedActions = CopyPrivilegedActionsOfOrgUnitModule();
		}

		/// <summary>
		/// Each changed action is upserted by Id: an existing entry is replaced and an unknown id
		/// is added. If the command repeats an id, the later item wins. This depends on
		/// m_NewPrivilegedActions having been filled by Execute or refreshed by
		/// DeletePrivilegedActions.
		/// </summary>
		private void ChangePrivilegedActions()
		{
			var changedActions = this.Command.ChangePrivilegedActions;
			if (changedActions == null || !changedActions.Any())
			{
				return;
			}

			Guid ouid = this.Command.OrgUnitId;

			foreach (var item in changedActions)
			{
				this.m_NewPrivilegedActions[item.Id] = item;
			}

			var moduleData = Module.GetOrgUnitModuleData(ouid);
			// The module list is rebuilt from the dictionary values, so its order follows
			// dictionary enumeration rather than the previous list order.
			moduleData.PrivilegedActions = new List<PrivilegedAction>(m_NewPrivilegedActions.Values);
			Module.MarkPrivilegedActionDataAsDirty(ouid);
		}

		/// <summary>
		/// The whole settings set is replaced, not merged, and the new snapshot is built from that
		/// same set so the audit trail matches what was stored.
		/// </summary>
		private void ChangePrivilegedActionSettings()
		{
			PoliciesSet newSettings = this.Command.ChangePrivilegedActionSettings;
			if (newSettings == null)
			{
				return;
			}

			Guid ouid = this.Command.OrgUnitId;

			var moduleData = this.Module.GetOrgUnitModuleData(ouid);
			moduleData.PrivilegedActionSettings = newSettings;
			Module.MarkPrivilegedActionDataAsDirty(ouid);

			// use modified data to get consistent view of written data
			m_NewPrivilegedActionsSettings = new PrivilegedActionsSettings(newSettings);
		}

		private GlobalPolicies CopyGlobalPoliciesOfOrgUnitModule()
		{
			Guid ouid = this.Command.OrgUnitId;
			var modData = this.Module.GetOrgUnitModuleData(ouid);
			return new GlobalPolicies(modData.GlobalPolicies);
		}

		/// <summary>
		/// Keys the org unit's actions by Id. If the module list holds an id twice, the later item
		/// overwrites the earlier one.
		/// </summary>
		private Dictionary<string, PrivilegedAction> CopyPrivilegedActionsOfOrgUnitModule()
		{
			Guid ouid = this.Command.OrgUnitId;
			var modData = Module.GetOrgUnitModuleData(ouid);

			var actions = new Dictionary<string, PrivilegedAction>()
			{
			};
			foreach (var item in modData.PrivilegedActions)
			{
				actions[item.Id] = item;
			}

			return actions;
		}

		private PrivilegedActionsSettings CopyPrivilegedActionsSettingsOfOrgUnitModule()
		{
			Guid ouid = this.Command.OrgUnitId;
			var modData = this.Module.GetOrgUnitModuleData(ouid);

			var set = new PoliciesSet(modData.PrivilegedActionSettings);
			var settings = new PrivilegedActionsSettings(set);
			return settings;
		}

		/// <summary>
		/// Writes identical node structure into the old and new targets so the two trees differ
		/// only in their values. OrgUnitOverride and every catalogued action are always written.
		/// </summary>
		private void WritePrivilegedActionsTo(
			ICmFormattedSerializationTarget targetOld,
			Dictionary<string, PrivilegedAction> oldActions,
			PrivilegedActionsSettings oldSettings,
			ICmFormattedSerializationTarget targetNew,
			Dictionary<string, PrivilegedAction> newActions,
			PrivilegedActionsSettings newSettings)
		{
			string name = oldActions.GetType().Name;
			var oldSub = targetOld.AddSubObject("PrivilegedActions", name);
			var newSub = targetNew.AddSubObject("PrivilegedActions", name);

			oldSub.WriteYesNo("OrgUnitOverride", oldSettings.OrgUnitOverride);
			newSub.WriteYesNo("OrgUnitOverride", newSettings.OrgUnitOverride);

			// serialize all groups
			string groupValueTypeName = typeof(IEnumerable<PrivilegedAction>).Name;
			var oldList = oldSub.AddSubObject("ListOfPrivilegedActions", groupValueTypeName);
			var newList = newSub.AddSubObject("ListOfPrivilegedActions", groupValueTypeName);
			WritePrivilegedActionsGroups(oldList, oldActions, newList, newActions);

			// Standard comments are serialized only when the command targets the common org unit.
			if (this.Command.OrgUnitId == OrgUnit.CommonOrgUnit.Id)
			{
				string standardCommentsValueTypeName = typeof(IEnumerable<string>).Name;
				var oldComments = oldSub.AddSubObject("StandardCommentsForPrivilegedActions", standardCommentsValueTypeName);
				var newComments = newSub.AddSubObject("StandardCommentsForPrivilegedActions", standardCommentsValueTypeName);
				WriteStandardComments(oldComments, oldSettings, newComments, newSettings);
			}
		}

		/// <summary>
		/// Iterates the static PrivilegedActions.ActionGroups catalog rather than the dictionaries,
		/// so every known action appears in both trees even if neither side stores it. Stored
		/// actions whose id is not in the catalog are not written.
		/// </summary>
		private void WritePrivilegedActionsGroups(
			ICmFormattedSerializationTarget actionsTreeOld,
			Dictionary<string, PrivilegedAction> oldActions,
			ICmFormattedSerializationTarget actionsTreeNew,
			Dictionary<string, PrivilegedAction> newActions)
		{
			string nameOfGroup = typeof(PrivilegedActions.Group).Name;
			string nameOfAction = typeof(PrivilegedAction).Name;

			foreach (var group in PrivilegedActions.ActionGroups)
			{
				var oldGroupNode = actionsTreeOld.AddSubObject(group.Name, nameOfGroup, group.Id);
				var newGroupNode = actionsTreeNew.AddSubObject(group.Name, nameOfGroup, group.Id);

				foreach (var action in group.Actions)
				{
					var oldActionNode = oldGroupNode.AddSubObject(action.Name, nameOfAction, action.Id);
					var newActionNode = newGroupNode.AddSubObject(action.Name, nameOfAction, action.Id);

					string id = action.Id;

					// An action missing on one side is written as a placeholder that requires
					// neither authorization nor a comment and has a null default comment.
					PrivilegedAction oldAction;
					oldActions.TryGetValue(id, out oldAction);
					if (oldAction == null)
					{
						oldAction = new PrivilegedAction(id, false, false, null);
					}

					PrivilegedAction newAction;
					newActions.TryGetValue(id, out newAction);
					if (newAction == null)
					{
						newAction = new PrivilegedAction(id, false, false, null);
					}

					oldActionNode.WriteYesNo("AuthorizationRequired", oldAction.AuthorizationRequired);
					oldActionNode.WriteYesNo("CommentRequired", oldAction.CommentRequired);
					oldActionNode.WriteProperty("DefaultComment", oldAction.DefaultComment);

					newActionNode.WriteYesNo("AuthorizationRequired", newAction.AuthorizationRequired);
					newActionNode.WriteYesNo("CommentRequired", newAction.CommentRequired);
					newActionNode.WriteProperty("DefaultComment", newAction.DefaultComment);
				}
			}
		}

		/// <summary>
		/// Linear search from startIndex using ordinal string equality. Returns -1 when the comment
		/// is not found or when startIndex is already at or past the end.
		/// </summary>
		private static int FindCommentInList(List<string> commentList, string comment, int startIndex)
		{
			int count = commentList.Count;
			while (startIndex < count)
			{
				if (commentList[startIndex] == comment)
				{
					return startIndex;
				}
				++startIndex;
			}
			return -1;
		}

		/// <summary>
		/// Builds the property name for a comment slot; for example, 3 gives "#3".
		/// </summary>
		private static string MakeDefaultCommentPropertyName(int commentIndex)
		{
			return "#" + commentIndex.ToString();
		}

		/// <summary>
		/// Pairs two sorted comment lists with two cursors. One counter, oldIndex, numbers the
		/// property names from "#1", so aligned comments share a name in both trees and a comment
		/// present on one side only gets a name written to that side alone.
		/// </summary>
		private void WriteStandardComments(
			ICmFormattedSerializationTarget targetOld,
			PrivilegedActionsSettings oldSettings, 
			ICmFormattedSerializationTarget targetNew, 
			PrivilegedActionsSettings newSettings)
		{
			// order lists before comparison and diff
			var oldList = new List<string>(oldSettings.StandardComments);
			oldList.Sort(StringComparer.InvariantCulture);
			var newList = new List<string>(newSettings.StandardComments);
			newList.Sort(StringComparer.InvariantCulture);

			// compute paired differences
			int oldIndex = 1;
			int oldCount = oldList.Count;
			int oldScan = 0;
			int newCount = newList.Count;
			int newScan = 0;

			// Each pass advances at least one cursor, so the loop ends once both lists are used
			// up.
			while (oldScan < oldCount || newScan < newCount)
			{
				if (oldScan < oldCount && newScan < newCount)
				{
					string oldComment = oldList[oldScan];
					string newComment = newList[newScan];
					if (oldComment == newComment)
					{
						// no change, write it to both and advance and continue
						string propertyName = MakeDefaultCommentPropertyName(oldIndex);
						targetOld.WriteProperty(propertyName, oldComment);
						targetNew.WriteProperty(propertyName, newComment);
						oldScan++;
						newScan++;
						oldIndex++;
					}
					else
					{
						// modified item
						int newListModifiedIndex = FindCommentInList(newList, oldComment, newScan);
						int oldListModifiedIndex = FindCommentInList(oldList, newComment, oldScan);
						// Example: old [A,B,D] and new [A,C,D]. After A pairs as #1, B and C are
						// each missing from the other list, so #2 is written as B in old and C in
						// new, and D then pairs as #3.
						if (newListModifiedIndex < 0 && oldListModifiedIndex < 0)
						{
							// old comment not found in the new list and vice versa
							//  -> some item was modified
							string oldPropertyName = MakeDefaultCommentPropertyName(oldIndex);

							targetOld.WriteProperty(oldPropertyName, oldComment);
							targetNew.WriteProperty(oldPropertyName, newComment);
							oldScan++;
							newScan++;
							oldIndex++;
						}
						else if (newListModifiedIndex < 0)
						{
							// only the old comment is changed
							// -> was deleted in the new list
							string deltedCommentPropertyName = MakeDefaultCommentPropertyName(oldIndex);
							targetOld.WriteProperty(deltedCommentPropertyName, oldComment);
							oldScan++;
							oldIndex++;
						}
						else if (oldListModifiedIndex < 0)
						{
							// only the new comment is changed
							// -> is new in the new list
							string newCommentPropertyName = MakeDefaultCommentPropertyName(oldIndex);
							targetNew.WriteProperty(newCommentPropertyName, newComment);
							newScan++;
							oldIndex++;
						}
						else
						{
							// both comments change
							// compute old and new advance cost:
							// furthest item has higher cost
							int newAdvanceCount = newListModifiedIndex - newScan;
							int oldAdvanceCount = oldListModifiedIndex - oldScan;
							if (oldAdvanceCount <= newAdvanceCount)
							{
								// advance old, write old item only
								while (oldScan < oldListModifiedIndex)
								{
									string oldPropertyName = MakeDefaultCommentPropertyName(oldIndex);

									targetOld.WriteProperty(oldPropertyName, oldList[oldScan]);
									oldScan++;
									oldIndex++;
								}

								// write new and old item and advance both
								string propertyName = MakeDefaultCommentPropertyName(oldIndex);

								targetOld.WriteProperty(propertyName, oldList[oldScan]);
								targetNew.WriteProperty(propertyName, newComment);
								oldScan++;
								newScan++;
								oldIndex++;
							}
							else
							{
								// advance new, write new item only
								while (newScan < newListModifiedIndex)
								{
									string propertyName = MakeDefaultCommentPropertyName(oldIndex);

									targetNew.WriteProperty(propertyName, newList[newScan]);
									newScan++;
									oldIndex++;
								}

								// write new and old item and advance both
								string newPropertyName = MakeDefaultCommentPropertyName(oldIndex);

								targetOld.WriteProperty(newPropertyName, oldComment);
								targetNew.WriteProperty(newPropertyName, newList[newScan]);
								oldScan++;
								newScan++;
								oldIndex++;
							}
						}
					}
				}
				else if (oldScan < oldCount)
				{
					// only old is in list
					string oldComment = oldList[oldScan];
					string propertyName = MakeDefaultCommentPropertyName(oldIndex);
					targetOld.WriteProperty(propertyName, oldComment);
					oldScan++;
					oldIndex++;
				}
				else if (newScan < newCount)
				{
					// only new is in list
					string newComment = newList[newScan];
					string propertyName = MakeDefaultCommentPropertyName(oldIndex);
					targetNew.WriteProperty(propertyName, newComment);
					newScan++;
					oldIndex++;
				}
			}
		}

		/// <summary>
		/// Reports a change if the settings differ by Equals, if the action counts differ, or if
		/// any old key is missing or unequal in the new dictionary. Checking only old keys is
		/// enough: with equal counts, an added new key forces some old key to be missing.
		/// </summary>
		private bool CheckPrivilegedActionsChanged()
		{
			if (this.m_OldPrivilegedActionsSettings != null && this.m_NewPrivilegedActionsSettings != null)
			{
				if (!this.m_OldPrivilegedActionsSettings.Equals(this.m_NewPrivilegedActionsSettings))
				{
					return true;
				}
			}

			if (this.m_OldPrivilegedActions != null && this.m_OldPrivilegedActions != null)
			{
				if (this.m_OldPrivilegedActions.Count != this.m_NewPrivilegedActions.Count)
				{
					return true;
				}
				foreach (var item in this.m_OldPrivilegedActions)
				{
					PrivilegedAction newAction;
					if (!this.m_NewPrivilegedActions.TryGetValue(item.Key, out newAction))
					{
						return true;
					}

					if (!item.Value.Equals(newAction))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns an empty string when nothing changed. Otherwise it chooses the singular or
		/// plural resource prefix by count; for example, two changes give the plural prefix, then
		/// ": ", then the names joined by ", ".
		/// </summary>
		private string GetChangedPoliciesList()
		{
			if (this.m_OldPolicies == null || this.m_NewPolicies == null)
			{
				return string.Empty;
			}

			var changedNames = new List<string>(m_NewPolicies.GetChangedPoliciesList(this.m_OldPolicies));

			// All privileged-action and settings differences are reported as one entry in the
			// list.
			if (CheckPrivilegedActionsChanged())
			{
				changedNames.Add(UserManagementResources.PRIVILEGED_ACTIONS);
			}

			int changeCount = changedNames.Count();
			if (changeCount < 1)
			{
				return string.Empty;
			}

			if (changeCount == 1)
			{
				return UserManagementResources.AUDIT_TRAIL_CHANGED_POLICY + ": " + string.Join(", ", changedNames);
			}

			return UserManagementResources.AUDIT_TRAIL_CHANGED_POLICIES + ": " + string.Join(", ", changedNames);
		}

		/// <summary>
		/// Builds the audit record. If no old snapshot exists, it reloads the policies from module
		/// data, which by this point hold the merged values; a missing new version falls back to
		/// the old one, so no difference is shown.
		/// </summary>
		private void CreateGlobalPoliciesChangedAdminAuditTrail()
		{
			Guid ouid = this.Command.OrgUnitId;

			XmlModuleOrgUnitData modData;
			if (this.m_OldPolicies == null)
			{
				modData = this.Module.GetOrgUnitModuleData(ouid);
				this.m_OldPolicies = new GlobalPolicies(modData.GlobalPolicies);
			}
			if (this.m_NewPolicies == null)
			{
				this.m_NewPolicies = this.m_OldPolicies;
			}

			var auditTrailRecord = this.Module.CreateAuditTrailRecordFromCommand(this.Command, null);
			auditTrailRecord.Operation = "ChangedGlobalPolicies";
			auditTrailRecord.AffectedObject = this.Module.GetOrgUnitName(ouid);

			auditTrailRecord.AdditionalInformation = this.GetChangedPoliciesList();

			DetailsPair detailsPair = new DetailsPair();
			const string nodeName = "GlobalPolicies";

			// Separate writers produce separate root nodes, which become the original and changed
			// versions of the details pair.
			var originalWriter = new CmUnifiedDataWriter();
			var oldPoliciesTarget = originalWriter.Target.AddSubObject(
				nodeName, this.m_OldPolicies.GetType().Name);
			this.m_OldPolicies.WriteTo(oldPoliciesTarget);

			var changedWriter = new CmUnifiedDataWriter();
			var newPoliciesTarget = changedWriter.Target.AddSubObject(
				nodeName, this.m_NewPolicies.GetType().Name);
			this.m_NewPolicies.WriteTo(newPoliciesTarget);

			// write privileged actions
			WritePrivilegedActionsTo(
				oldPoliciesTarget, this.m_OldPrivilegedActions, this.m_OldPrivilegedActionsSettings,
				newPoliciesTarget, this.m_NewPrivilegedActions, this.m_NewPrivilegedActionsSettings);

			detailsPair.OriginalVersion = originalWriter.RootNode;
			detailsPair.ChangedVersion = changedWriter.RootNode;

			auditTrailRecord.SetDetails(detailsPair);

			this.Module.AddAuditTrail(ouid, "Global Policies", auditTrailRecord);
		}

		/// <summary>
		/// The order matters: snapshots are taken before any change, and the new copies start equal
		/// to the old ones, so a step that does nothing leaves old and new identical in the audit
		/// trail. The dictionary copy is shallow: it is a new dictionary, but the PrivilegedAction
		/// objects are shared.
		/// </summary>
		public void Execute()
		{
			// copy the current polices into member variables, they may be modified by the actual command
			this.m_OldPolicies = this.CopyGlobalPoliciesOfOrgUnitModule();
			this.m_OldPrivilegedActions = this.CopyPrivilegedActionsOfOrgUnitModule();
			this.m_OldPrivilegedActionsSettings = this.CopyPrivilegedActionsSettingsOfOrgUnitModule();
			this.m_NewPolicies = new GlobalPolicies(m_OldPolicies);
			this.m_NewPrivilegedActions = new Dictionary<string, PrivilegedAction>(this.m_OldPrivilegedActions);
			this.m_NewPrivilegedActionsSettings = new PrivilegedActionsSettings(this.m_OldPrivilegedActionsSettings);

			if (Module.ClientSupportsOrgunitPolicies)
			{
				SetGlobalPolicies_NewFormat();
			}
			else
			{
				SetGlobalPolicies_CompatibilityFormat();
			}

			// These three steps run in this order after the policies step. Deletion refreshes
			// m_NewPrivilegedActions, changes are then applied on top of it, and settings are
			// replaced last.
			DeletePrivilegedActions();
			ChangePrivilegedActions();
			ChangePrivilegedActionSettings();

			CreateGlobalPoliciesChangedAdminAuditTrail();
		}
	}
}
