/*
 * Defines the user-management history actions as string constants and answers lookups over them.
 * Each constant is tagged with a category through a nested attribute. On first use of any public
 * member, EnsureInitialized takes a lock and Initialize scans the class by reflection, keeping
 * attributed public static string fields whose value equals their name. That scan fills three
 * shared structures: a flat action list, an action-to-category dictionary and a
 * category-to-actions grouping. Unknown actions or categories yield an empty string, false or an
 * empty list rather than an exception. HistoryFilter.Matches uses the category grouping to turn
 * allowed categories into allowed actions.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	/// <summary>
	/// Contains the actions that should be logged in the user management_
	/// </summary>
	public static class HistoryAction
	{
		// Each category is the name of action group can contain
		public const string Category_Logon = "Logon";
		/// <summary>
		/// The category constants carry no HistoryActionAttribute, so Initialize passes over them
		/// and they never appear among the actions. They serve only as attribute arguments and as
		/// category keys.
		/// </summary>
		public const string Category_User = "User";
		public const string Category_AccessGroup = "AccessGroup";
		public const string Category_Role = "Role";
		public const string Category_Policy = "Policy";
		public const string Category_GlobalPolicy = "GlobalPolicy";
		public const string Category_OrgUnits = "OrgUnits";
		public const string Category_StationAudit = "StationAudit"; 
		
		//-------------
		// Logon actions.
		//-------------
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string FailedLogon = "FailedLogon";
		/// <summary>
		/// Every action follows the same pattern: a const whose value is exactly its field name,
		/// plus an attribute naming its category. Initialize skips a field whose value differs from
		/// its name. Renaming the field without its value, or the reverse, therefore drops the
		/// action from AllActions and makes IsValidAction return false for it.
		/// </summary>
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string SuccessfulLogon = "SuccessfulLogon";
		
		/// <summary>
		/// The Logon-category actions are exactly the six that HistoryEntry.AdminAuditTrailCategory
		/// maps to "Logon". A new action added to this category still maps to "User Manager" there
		/// unless that property lists it too.
		/// </summary>
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string LogonPasswordVerified = "LogonPasswordVerified";
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string SignaturePasswordVerified = "SignaturePasswordVerified";
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string LogonPasswordVerificationFailed = "LogonPasswordVerificationFailed";
		[HistoryActionAttribute(Category = Category_Logon)]
		public const string SignaturePasswordVerificationFailed = "SignaturePasswordVerificationFailed";

		//-------------
		// User actions
		//-------------
		[HistoryActionAttribute(Category = Category_User)]
		public const string CreatedUser = "CreatedUser";
		[HistoryActionAttribute(Category = Category_User)]
		public const string DeletedUser = "DeletedUser";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ModifiedUserName = "ModifiedUserName";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ModifiedUserFullName = "ModifiedUserFullName";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ModifiedUserJobTitle = "ModifiedUserJobTitle";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ChangedLogonPassword = "ChangedLogonPassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string LogonPasswordChangeInterval = "LogonPasswordChangeInterval";
		[HistoryActionAttribute(Category = Category_User)]
		public const string CannotChangeLogonPassword = "CannotChangeLogonPassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string MustChangeLogonPassword = "MustChangeLogonPassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string AccountLocked = "AccountLocked";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ChangedSignaturePassword = "ChangedSignaturePassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string SignaturePasswordChangeInterval = "SignaturePasswordChangeInterval";
		[HistoryActionAttribute(Category = Category_User)]
		public const string CannotChangeSignaturePassword = "CannotChangeSignaturePassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string MustChangeSignaturePassword = "MustChangeSignaturePassword";
		[HistoryActionAttribute(Category = Category_User)]
		public const string SignatureLocked = "SignatureLocked";
		[HistoryActionAttribute(Category = Category_User)]
		public const string AccountRetired = "AccountRetired";
		[HistoryActionAttribute(Category = Category_User)]
		public const string AccountInteractive = "AccountInteractive";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ChangedUserOrgUnit = "ChangedUserOrgUnit";

		[HistoryActionAttribute(Category = Category_User)]
		public const string AuthTypeForLogon = "AuthTypeForLogon";
		[HistoryActionAttribute(Category = Category_User)]
		public const string AuthTypeForSignature = "AuthTypeForSignature";
		[HistoryActionAttribute(Category = Category_User)]
		public const string ChangedDefaultLogonRole = "ChangedDefaultLogonRole";

		//-------------
		// AccessGroup actions
		//-------------
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string CreatedAccessGroup = "CreatedAccessGroup";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string DeletedAccessGroup = "DeletedAccessGroup";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string ModifiedAccessGroupName = "ModifiedAccessGroupName";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string ModifiedAccessGroupDescription = "ModifiedAccessGroupDescription";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string AddedAccessGroupMember = "AddedAccessGroupMember";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string RemovedAccessGroupMember = "RemovedAccessGroupMember";
		[HistoryActionAttribute(Category = Category_AccessGroup)]
		public const string ChangedAccessGroupOrgUnit = "ChangedAccessGroupOrgUnit";

		//-------------
		// Role actions
		//-------------
		[HistoryActionAttribute(Category = Category_Role)]
		public const string CreatedRole = "CreatedRole";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string DeletedRole = "DeletedRole";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string ModifiedRoleName = "ModifiedRoleName";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string AddedRoleLicense = "AddedRoleLicense";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string RemovedRoleLicense = "RemovedRoleLicense";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string ModifiedRoleLicense = "ModifiedRoleLicense";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string ModifiedRoleDescription = "ModifiedRoleDescription";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string AddedRoleMember = "AddedRoleMember";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string RemovedRoleMember = "RemovedRoleMember";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string AddedPrivilegeToRole = "AddedPrivilegeToRole";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string RemovedPrivilegeFromRole = "RemovedPrivilegeFromRole";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string ChangedRoleOrgUnit = "ChangedRoleOrgUnit";

		[HistoryActionAttribute(Category = Category_Role)]
		public const string ChangedLogonRole = "ChangedLogonRole";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string ChangedLogonRoleAGroups = "ChangedLogonRoleAGroups";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string AddedLogonRoleAGroup = "AddedLogonRoleAGroup";
		[HistoryActionAttribute(Category = Category_Role)]
		public const string RemovedLogonRoleAGroup = "RemovedLogonRoleAGroup";

		//-------------
		// Policy actions
		//-------------
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string LogonUserDefaultChanged = "LogonUserDefaultChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string MinimalPasswordLengthChanged = "MinimalPasswordLengthChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string PasswordHistoryLengthChanged = "PasswordHistoryLengthChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string PasswordCharacterSetsChanged = "PasswordCharacterSetsChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string LDAPLogonChanged = "LDAPLogonChanged";

		[HistoryActionAttribute(Category = Category_Policy)]
		public const string UndoSignNeedsPasswordChanged = "UndoSignNeedsPasswordChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SubmitterReviewerDifferentChanged = "SubmitterReviewerDifferentChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SubmitterApproverDifferentChanged = "SubmitterApproverDifferentChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string ReviewerApproverDifferentChanged = "ReviewerApproverDifferentChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string MarkAsLIMSReadyChanged = "MarkAsLIMSReadyChanged";

		[HistoryActionAttribute(Category = Category_Policy)]
		public const string ClientLockingDurationChanged = "ClientLockingDurationChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string WrongPasswordRetryChanged = "WrongPasswordRetryChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string NotifyIfLockedAccountChanged = "NotifyIfLockedAccountChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string NotifyIfLockedSignaturePasswordChanged = "NotifyIfLockedSignaturePasswordChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string EnforceAutenticationLockInjectionsChanged = "EnforceAutenticationLockInjectionsChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string EnforceAutenticationUnlockInjectionsChanged = "EnforceAutenticationUnlockInjectionsChanged";

		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramSubmitChanged = "SignatureProgramSubmitChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramSubmitParameterChanged = "SignatureProgramSubmitParameterChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramReviewChanged = "SignatureProgramReviewChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramReviewParameterChanged = "SignatureProgramReviewParameterChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramApproveChanged = "SignatureProgramApproveChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramApproveParameterChanged = "SignatureProgramApproveParameterChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramRemoveSignatureChanged = "SignatureProgramRemoveSignatureChanged";
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string SignatureProgramRemoveSignatureParameterChanged = "SignatureProgramRemoveSignatureParameterChanged";

		[HistoryActionAttribute(Category = Category_Policy)]
		public const string AllowOverridePolicyInOrgUnits = "AllowOverridePolicyInOrgUnits";
		/// <summary>
		/// OverridePolicyInOrgUnit is filed under Category_Policy, not Category_OrgUnits, so a
		/// HistoryFilter allowing only OrgUnits does not match entries with this action.
		/// </summary>
		[HistoryActionAttribute(Category = Category_Policy)]
		public const string OverridePolicyInOrgUnit = "OverridePolicyInOrgUnit";
		//-------------
		// GlobalPolicy actions
		//-------------
		[HistoryActionAttribute(Category = Category_GlobalPolicy)]
		public const string UserModeChanged = "UserModeChanged";

		//-------------
		// OrgUnits actions
		//-------------
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string CreatedOrgUnit = "CreatedOrgUnit";
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string DeletedOrgUnit = "DeletedOrgUnit";
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string ModifiedOrgUnitName = "ModifiedOrgUnitName";
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string ModifiedOrgUnitDescription = "ModifiedOrgUnitDescription";
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string MountedOrgUnit = "MountedOrgUnit";
		[HistoryActionAttribute(Category = Category_OrgUnits)]
		public const string DismountedOrgUnit = "DismountedOrgUnit";
        /// <summary>
        /// RawFileServerEvent is grouped under Category_OrgUnits, so a HistoryFilter that allows
        /// OrgUnits also lets these entries through.
        /// </summary>
        [HistoryActionAttribute(Category = Category_OrgUnits)]
        public const string RawFileServerEvent = "RawFileServerEvent";
		/// <summary>Contains all actions</summary>
		private static volatile List<string> m_AllActions;
		/// <summary>Contains all actions with their associated category</summary>
		private static Dictionary<string, string> m_LookupCategory;
		/// <summary>
		/// Keyed by category Id. A category gets an entry only when at least one attributed action
		/// names it, and these keys are what AllActionCategories lists.
		/// </summary>
		private static Dictionary<string, HistoryActionCategory> m_Categories;

		/// <summary>
		/// Guards Initialize and is taken only inside EnsureInitialized, so Initialize never runs
		/// on two threads at once.
		/// </summary>
		private static object m_Sync = new object();

		/// <summary>
		/// Gets a list of all actions
		/// </summary>
		public static IEnumerable<string> AllActions
		{
			get
			{
				// Every getter call goes through EnsureInitialized; after the first successful run
				// this is only a volatile read of m_AllActions.
				EnsureInitialized();
				// Hands out the stored list itself, typed as IEnumerable. Its order follows the
				// field order reflection returned, which GetFields does not guarantee.
				return m_AllActions;
			}
		}

		public static IEnumerable<string> AllActionCategories
		{
			get
			{
				EnsureInitialized();
				// Keys is a live view over the dictionary, not a snapshot, with one Id per
				// category that has actions.
				return m_Categories.Keys;
			}
		}

		#region Helper_Functions
		/// <summary>
		/// Returns the first element of the array that is a T, or null when the array is null or
		/// holds no T.
		/// </summary>
		private static T GetAttribute<T>(object[] attributeList) where T : Attribute
		{
			if (attributeList == null)
				return null;

			foreach (object attribute in attributeList)
			{
				if (attribute is T)
					return (T)attribute;
			}
			return null;

		}

		private static T GetAttribute<T>(FieldInfo fieldInfo) where T : Attribute
		{
			if (fieldInfo == null)
				return null;

			// Asks only for attributes of type T declared on the field itself (inherit false). The
			// array overload then returns its first element, or null for an empty array.
			object[] attributeList = fieldInfo.GetCustomAttributes(typeof(T), false);
			return GetAttribute<T>(attributeList);
		}
		#endregion

		/// <summary>
		/// Method ensures, that <see cref="m_AllActions"/> and <see cref="m_LookupCategory"/> are initialized
		/// </summary>
		private static void EnsureInitialized()
		{
			// Make sure the lookup table is initialized (thread-safe)
			if (m_AllActions == null)
			{
				lock (m_Sync)
				{
					// Second check inside the lock: a thread that waited while another one
					// initialized finds the list set and skips rebuilding it.
					if (m_AllActions == null)
						Initialize();
				}
			}
		}

		/// <summary>
		/// Method intializes <see cref="m_AllActions"/> and <see cref="m_LookupCategory"/>
		/// </summary>
		private static void Initialize()
		{
			// m_AllActions is assigned last, and it is the field EnsureInitialized tests; a
			// thread reading it without the lock therefore sees it non-null only after the
			// dictionaries are assigned and filled.
			var allActions = new List<string>();
			// These assignments replace the dictionaries outright. That holds up only because
			// Initialize runs under m_Sync and only while m_AllActions is still null.
			m_LookupCategory = new Dictionary<string, string>();
			m_Categories = new Dictionary<string, HistoryActionCategory>();
			Type type = typeof(HistoryAction);
			// Public static fields include the consts. The private m_ fields are excluded by
			// BindingFlags.Public, and nested classes are not fields at all.
			FieldInfo[] fieldInfoArray = type.GetFields(BindingFlags.Static | BindingFlags.Public);

			// For each string constant in this class, we store:
			// - the action in a list
			// - the action to category association
			foreach (FieldInfo fieldInfo in fieldInfoArray)
			{
				if (fieldInfo.FieldType == typeof(string))
				{
					HistoryActionAttribute attribute = GetAttribute<HistoryActionAttribute>(fieldInfo);
					if (attribute != null)
					{
						// The target is null because the field is static; for a const this yields
						// its literal value.
						var val = (string)fieldInfo.GetValue(null);
						// ignore fields whose value differs from their name
						if (val != fieldInfo.Name)
							continue;

						// Field names are unique and each kept value equals its name, so the list
						// and the dictionaries never receive the same action twice.
						allActions.Add(val);

						// Category is used as a dictionary key below, so every attribute must set
						// it. A null Category makes ContainsKey throw ArgumentNullException and
						// aborts initialization.
						var category = attribute.Category;
						m_LookupCategory[val] = category;
						// Example: the first Logon-tagged field reached, say FailedLogon, creates
						// category "Logon" with the list [FailedLogon]. Each later Logon-tagged
						// field appends its value to that same list.
						if (m_Categories.ContainsKey(category))
						{
							var c = m_Categories[category];
							c.Actions.Add(val);
						}
						else
						{
							var c = new HistoryActionCategory();
							c.Id = category;
							c.Actions = new List<string>();
							c.Actions.Add(val);
							m_Categories.Add(category, c);
						}
					}
				}
			}
			// Assigned only after both dictionaries are complete. If anything above throws,
			// m_AllActions stays null and the next caller runs Initialize again.
			m_AllActions = allActions;
		}

		/// <summary>
		/// Gets the category of the specified action.
		/// </summary>
		/// <param name="action">The user action.</param>
		/// <returns>The category of the specified action,
		/// or the empty string if the action is invalid.</returns>
		public static string GetActionCategory(string action)
		{
			EnsureInitialized();
			// A null action makes ContainsKey throw ArgumentNullException. An empty or unknown
			// action falls through to string.Empty, as does any category-less string.
			if (m_LookupCategory.ContainsKey(action))
				return m_LookupCategory[action];

			return string.Empty;
		}

		/// <summary>
		/// Returns all actions of the given category.
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<string> GetAllCategoryActions(string category)
		{
			// HistoryFilter.Matches calls this once per listed category to build its
			// allowed-action set.
			EnsureInitialized();
			// An unknown category gets a new empty list on each call. A known one returns its
			// stored Actions list itself, shared with the lookup. A null category makes
			// ContainsKey throw.
			if (!m_Categories.ContainsKey(category))
				return new List<string>();
			return m_Categories[category].Actions;
		}

		/// <summary>
		/// Checks it the given user action is valid.
		/// </summary>
		/// <param name="action">The user action.</param>
		/// <returns>True if the given user action is valid; otherwise false.</returns>
		public static bool IsValidAction(string action)
		{
			// Checked before EnsureInitialized, so a null or empty action returns false without
			// triggering the reflection scan. It also never reaches ContainsKey, which would throw
			// on null.
			if (string.IsNullOrEmpty(action))
				return false;

			EnsureInitialized();
			return m_LookupCategory.ContainsKey(action);
		}

		/// <summary>
		/// Read only by Initialize through GetAttribute. Its Category decides which group the
		/// tagged constant joins.
		/// </summary>
		internal class HistoryActionAttribute : Attribute
		{
			private string m_Category;

			public HistoryActionAttribute()
			{
			}

			public string Category
			{
				get { return m_Category; }
				set { m_Category = value; }
			}
		}

		/// <summary>
		/// Holds one category's Id, equal to its key in m_Categories, and the actions collected for
		/// it in field-scan order.
		/// </summary>
		private class HistoryActionCategory
		{
			public HistoryActionCategory()
			{
			}

			public string Id { get; set; }
			public List<string> Actions { get; set; }
		}
	}
}
