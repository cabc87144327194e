using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text;

namespace Mivotor.Chromeleon.UserManager.UserInterface.UserManagementAuditTrail
{
	/// <summary>
	/// Maps user-management audit operations to localized names and to icons. The logon and
	/// org-unit visualizers reuse it and override only the category.
	/// </summary>
	internal class UserManagementVisualizer : AuditTrailVisualizer
	{
		#region Fields

		/// <summary>
		/// This is a lazily created, per-instance cache of localized operation names, filled on
		/// first lookup of each operation.
		/// </summary>
		private Dictionary<string, string> m_LocalizedOperationNames;
		/// <summary>
		/// This is built on first image lookup. An operation not listed here shows no image, not an
		/// error.
		/// </summary>
		private Dictionary<string, Image> m_OperationImages;

		#endregion Fields

		#region Initialization

		private void InitOperationImages()
		{
			Image logonImage = UserManagementImages.LogonImage_16x16;
			Image logoffImage = UserManagementImages.LogoffImage_16x16;
			Image errorImage = UserManagementImages.ErrorImage_16x16;

			Image userImage = UserManagementImages.UserImage_16x16;
			Image usersImage = UserManagementImages.UsersImage_16x16;		 //unused. Could be used in several operation, not only user
			Image groupImage = UserManagementImages.AccessGroupImage_16x16;
			Image groupsImage = UserManagementImages.AccessGroupsImage_16x16;//unused. Could be used in several operation, not only group
			Image roleImage = UserManagementImages.RoleImage_16x16;
			Image rolesImage = UserManagementImages.RolesImage_16x16;        //unused. Could be used in several operation, not only role
			Image globalImage = UserManagementImages.UserDBImage_16x16;
            Image licenseImage = UserManagementImages.LicenseImage_16x16;
            Image orgUnitImage = UserManagementImages.OrgUnitImage_16x16;

            // Keys must be unique, since the collection initializer calls Add, and a duplicate key
            // throws ArgumentException on the first image lookup. Keys are compared
            // case-sensitively and must match record.Operation exactly.
            m_OperationImages = new Dictionary<string, Image>
			{
				// user operations
				{ "AccountInteractive", userImage },
				{ "AccountLocked", userImage },
				{ "AccountRetired", userImage },
				{ "AddedAccessGroupMember", groupImage },
				{ "AddedPrivilegeToRole", roleImage},
                { "AddedRoleLicense", licenseImage},
				{ "AddedRoleMember", roleImage },
				{ "ChangedDefaultLogonRole", userImage },
				{ "ChangedLogonPassword", userImage },
				{ "ChangedSignaturePassword", userImage },
				{ "ClientLockingDurationChanged", globalImage },
				{ "EnforceAutenticationLockInjectionsChanged", globalImage },
				{ "EnforceAutenticationUnlockInjectionsChanged", globalImage },
				{ "LDAPLogonChanged", globalImage },
				{ "LogonPasswordChangeInterval", userImage },
				{ "LogonUserDefaultChanged", globalImage },
				{ "MinimalPasswordLengthChanged", globalImage },
				{ "PasswordHistoryLengthChanged", globalImage },
				{ "PasswordCharacterSetsChanged", globalImage },
				{ "ModifiedAccessGroupDescription", groupImage },
				{ "ModifiedAccessGroupName", groupImage },
				{ "ModifiedRoleDescription", roleImage },
                { "ModifiedRoleLicense", licenseImage},
				{ "ModifiedRoleName", roleImage },
				{ "ModifiedUserFullName", userImage },
				{ "ModifiedUserJobTitle", userImage },
				{ "ModifiedUserName", userImage },
				{ "MustChangeLogonPassword", userImage },
				{ "MustChangeSignaturePassword", userImage },
				{ "CannotChangeLogonPassword", userImage },
				{ "CannotChangeSignaturePassword", userImage },
				{ "RemovedAccessGroupMember", groupImage },
				{ "RemovedPrivilegeFromRole", roleImage },
                { "RemovedRoleLicense", licenseImage},
				{ "RemovedRoleMember", roleImage },
				{ "ReviewerApproverDifferentChanged", globalImage },
				{ "SignatureLocked", userImage },
				{ "SignaturePasswordChangeInterval", userImage },
				{ "SubmitterApproverDifferentChanged", globalImage },
				{ "SubmitterReviewerDifferentChanged", globalImage },
				{ "UndoSignNeedsPasswordChanged", globalImage },
				{ "UserModeChanged", globalImage },
				{ "WrongPasswordRetryChanged", globalImage },
				{ "SignatureProgramSubmitChanged", globalImage },
				{ "SignatureProgramSubmitParameterChanged", globalImage },
				{ "SignatureProgramReviewChanged", globalImage },
				{ "SignatureProgramReviewParameterChanged", globalImage },
				{ "SignatureProgramApproveChanged", globalImage },
				{ "SignatureProgramApproveParameterChanged", globalImage },
				{ "SignatureProgramRemoveSignatureChanged", globalImage },
				{ "SignatureProgramRemoveSignatureParameterChanged", globalImage },

                //OrgUnit specific operation
                { "DeletedOrgUnit", orgUnitImage},
                { "ModifiedOrgUnitName", orgUnitImage},
                { "ModifiedOrgUnitDescription", orgUnitImage},
                { "ChangedUserOrgUnit", orgUnitImage},
                { "ChangedAccessGroupOrgUnit", orgUnitImage},
                { "ChangedRoleOrgUnit", orgUnitImage},

                    {"ChangedLogonRole", roleImage },
                    {"ChangedLogonRoleAGroups", roleImage },
                    {"AddedLogonRoleAGroup", roleImage },
                    {"RemovedLogonRoleAGroup", roleImage },
                    {"AuthTypeForLogon", userImage },
                    {"AuthTypeForSignature", userImage },
                    {"AllowOverridePolicyInOrgUnits", globalImage },
                    {"OverridePolicyInOrgUnit", globalImage },
                    {"ChangedUserDbPolicies", globalImage },

				// admin operations
				{ "CreatedUser", userImage },
				{ "ClonedUser", userImage },
				{ "DeletedUser", userImage },
				{ "ChangedUser", userImage },
				{ "RetiredUser", userImage },
				{ "ReactivatedUser", userImage },
				{ "CreatedAccessGroup", groupImage },
				{ "ChangedAccessGroup", groupImage },
				{ "DeletedAccessGroup", groupImage },
				{ "CreatedRole", roleImage },
				{ "ChangedRole", roleImage },
				{ "DeletedRole", roleImage },

                //ou admin operations
                {"CreatedOrgUnit", orgUnitImage },
                {"ChangedOrgUnit", orgUnitImage },
                {"MountedOrgUnit", orgUnitImage },
                {"DismountedOrgUnit", orgUnitImage },

                //logon
				{ "SuccessfulLogon", logonImage },
				{ "FailedLogon", errorImage },
				{ "LogonPasswordVerified", logonImage },
				{ "LogonPasswordVerificationFailed", errorImage },
				{ "SignaturePasswordVerified", logonImage },
				{ "SignaturePasswordVerificationFailed", errorImage },
				{ "Logoff", logoffImage },
			};
		}

		#endregion Initialization

		#region Methods

		#region Localisation

		/// <summary>
		/// Gets the localized value of the specified resource.
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="fallbackText"></param>
		/// <returns></returns>
		public static string GetResourceString(string resourceName, string fallbackText)
		{
			string text = UserManagementAuditTrailResources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture);
			if (text == null)
			{
				text = fallbackText;
			}
			return text;
		}

		private string GetLocalizedActionName(string action)
		{
			if (string.IsNullOrEmpty(action)) return string.Empty;

			if (m_LocalizedOperationNames == null)
			{
				m_LocalizedOperationNames = new Dictionary<string, string>();
			}

			string name;
			if (!m_LocalizedOperationNames.TryGetValue(action, out name))
			{
				// The "NAME_" prefix keeps operation names apart from the "PRIV_" and "LIC_" keys
				// used when localizing details.
				name = GetResourceString("NAME_" + action, action);
				m_LocalizedOperationNames[action] = name;
			}

			return name;
		}

		#endregion Localisation

		// Interface IAuditTrailVisualizer

		/// <summary>
		/// Get the text for the specified column.
		/// </summary>
		/// <param name="slot">The audit trail slot object containing the information for all columns.</param>
		/// <param name="record">The audit trail record to fetch the information for from <paramref name="slot"/>.</param>
		/// <param name="columnId">The ID of the column whose text value is to be returned.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="slot"/>, <paramref name="record"/>, or <paramref name="columnId"/> is null.</exception>
		/// <returns>The column text value for the specified column.</returns>		
		public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			if (columnId == null)
			{
				throw new ArgumentNullException("columnId");
			}

			switch (columnId)
			{
				case "operation":
					return this.GetLocalizedActionName(record.Operation);
				case "category":
					return UserManagementAuditTrailResources.CATEGORY_USER_MANAGEMENT;
				default:
					// The base class will also cover the username.
					return base.GetColumnValue(slot, record, columnId);
			}
		}

		/// <summary>
		/// Gets the image associated with the specified column.
		/// </summary>
		/// <param name="slot">The audit trail slot object containing the information for all columns.</param>
		/// <param name="record">The audit trail record to fetch the information for from <paramref name="slot"/>.</param>
		/// <param name="columnId">The ID of the column whose text value is to be returned.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="slot"/>, <paramref name="record"/>, or <paramref name="columnId"/> is null.</exception>
		/// <returns>The column image for the specified column, or <i>null</i> if there is no image for that column.</returns>
		public override Image GetColumnImage(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			if (columnId == null)
			{
				throw new ArgumentNullException("columnId");
			}

			switch (columnId)
			{
				case "operation":
					// Null or empty operations and unknown operations both give a null image.
					return LookupOperationImage(record.Operation);
				default:
					return base.GetColumnImage(slot, record, columnId);
			}
		}

		private Image LookupOperationImage(string operation)
		{
			if (string.IsNullOrEmpty(operation))
			{
				return null;
			}

			if (m_OperationImages == null)
			{
				InitOperationImages();
			}

			Image image;
			// The return value is ignored on purpose. On a miss, TryGetValue leaves image as null,
			// which is the "no image" result.
			m_OperationImages.TryGetValue(operation, out image);
			return image;
		}

		/// <summary>
		/// Gets the details of the specified <paramref name="record"/> in the specified <paramref name="slot"/>.
		/// </summary>
		/// <param name="slot"></param>
		/// <param name="record"></param>
		/// <returns></returns>
		public override IDetailsPair GetDetails(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
		{
			IDetailsPair details = base.GetDetails(slot, record);
			if (details == null)
			{
				return null;
			}

			// A new localizer is built on every call, so privilege and license names reflect the
			// current culture and license data each time.
			var successfulLocalizer = new DefaultBaseNodeTextLocalizer(UserManagementAuditTrailResources.ResourceManager);

			// Localize the privileges in the old and new version.
			foreach (string privilege in Privileges.AllPrivileges)
			{
				string translation = Privileges.GetPrivilegeName(privilege);
				// Keys look like "PRIV_" plus the privilege id, mapped to its display name. A
				// privilege id that appears twice simply overwrites its entry.
				successfulLocalizer.Replacement["PRIV_" + privilege] = translation;
			}

			// Localize the licences in the old and new version.
			foreach (LicenseFlagInfo licenseInfo in LicenseFeatures.UserOrGroupLicenseFlags)
			{
				// Keys look like "LIC_" plus the license id, mapped to its license name.
				successfulLocalizer.Replacement["LIC_" + licenseInfo.LicenseId] = licenseInfo.LicenseName;
			}

			// Localize the settings details in the old and new version.
			IBaseNodeTreeUtils.LocalizeIBaseNodeTree(successfulLocalizer, details.OriginalVersion);
			// The same localizer is applied to both versions, so old and new details use identical
			// names for comparison.
			IBaseNodeTreeUtils.LocalizeIBaseNodeTree(successfulLocalizer, details.ChangedVersion);
			return details;
		}

		#endregion Methods
	}
}
