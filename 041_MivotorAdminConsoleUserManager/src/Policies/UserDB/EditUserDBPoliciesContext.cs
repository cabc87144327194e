using System;
using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Authentication;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Locking;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Password;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Signature;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB
{
    internal class EditUserDBPoliciesContext : IEditPoliciesContext
    {
        #region members

        /// <summary>
        /// Both constructors set every readonly field except that old servers stop before reading
        /// AreOrgUnitsEnabled.
        /// </summary>
        private readonly Guid m_OrgUnitId;

        /// <summary>
        ///   This member is needed as a readonly reference to the policies set
        ///   of the Common org unit. Is is used to render new policies in the editor
        ///   with the right default values (the ones of the Common org unit).
        /// </summary>
        private readonly PoliciesSet m_CommonOrgUnitPoliciesSet;

        /// <summary>
        ///   This object contains the original unchanged database policies set.
        ///   It is used to display correct no overridden overriden and inherited icons.
        ///   For Common org unit this member is equal to m_CommonOrgUnitPoliciesSet.
        /// </summary>
        private readonly PoliciesSet m_OriginalPoliciesSet;

        /// <summary>
        ///   This object contains the current editor's database policies set.
        ///   It contains all changes the user has performed in the editor.
        /// </summary>
        private readonly PoliciesSet m_CurrentEditorPoliciesSet;

        private static List<PolicyEditorInfo> s_AllUserDbPoliciesInfo;
        private readonly UserServerInfo m_ServerInfo;
        private readonly bool m_OrgUnitsEnabled;

        #endregion

        #region construction

        /// <summary>
        ///   This constructor is called when the user database policies from the server are read.
        ///   It reads the original database policies of the Common org unit, the database policies
        ///   of the currently edited org unit and the original database policies of the
        ///   given org unit.
        /// </summary>
        /// <param name="orgUnitId"> The org unit id for which the policies are edited. </param>
        public EditUserDBPoliciesContext(Guid orgUnitId)
        {
            m_OrgUnitId = orgUnitId;

            UserManagementEditor editor = AdminConsoleServices.GetService<UserManagementEditor>();
            m_OriginalPoliciesSet = editor.GetUserDatabasePolicies(orgUnitId).PoliciesSet;
            // A missing policy set becomes an empty one so the current set can always be copied
            // from it.
            if (m_OriginalPoliciesSet == null)
                m_OriginalPoliciesSet = new PoliciesSet();
            // A separate copy, so edits land in the current set and the original stays untouched
            // for showing overridden and inherited icons.
            m_CurrentEditorPoliciesSet = new PoliciesSet(m_OriginalPoliciesSet);
            // Unlike the export constructor, the Common set here is the editor's own object, not a
            // copy.
            m_CommonOrgUnitPoliciesSet = editor.UserDatabasePoliciesOfCommonOrgUnit.PoliciesSet;
            m_ServerInfo = editor.ServerInfo;
            // Servers without org unit policies always get OrgUnitsEnabled false, whatever the
            // editor reports.
            if (!m_ServerInfo.IsFeatureSupported("OrgUnit Policies"))
            {
                // For old servers, there is no such feature
                m_OrgUnitsEnabled = false;
                return;
            }
            m_OrgUnitsEnabled = editor.AreOrgUnitsEnabled;
        }

        /// <summary>
        ///   This constructor is called when the user database policies are exported to a file.
        /// </summary>
        /// <param name="orgUnitId"> The org unit id for which the policies are edited. </param>
        public EditUserDBPoliciesContext(Guid orgUnitId, PoliciesSet commonOrgUnitPoliciesSet, PoliciesSet originalPoliciesSet,
                                         PoliciesSet currentEditorPoliciesSet)
        {
            m_OrgUnitId = orgUnitId;

            UserManagementEditor editor = AdminConsoleServices.GetService<UserManagementEditor>();
            // All three sets are copied, so later changes by the caller do not reach this context
            // and the reverse.
            m_CommonOrgUnitPoliciesSet = new PoliciesSet(commonOrgUnitPoliciesSet);
            m_OriginalPoliciesSet = new PoliciesSet(originalPoliciesSet);
            m_CurrentEditorPoliciesSet = new PoliciesSet(currentEditorPoliciesSet);
            m_ServerInfo = editor.ServerInfo;
            if (!m_ServerInfo.IsFeatureSupported("OrgUnit Policies"))
            {
                // For old servers, there is no such feature
                m_OrgUnitsEnabled = false;
                return;
            }
            m_OrgUnitsEnabled = editor.AreOrgUnitsEnabled;
        }

        #endregion

        #region public properties

        /// <summary>
        ///   The org unit id of the org unit which is currently edited.
        /// </summary>
        public Guid OrgUnitId {
            get { return m_OrgUnitId; }
        }

        /// <summary>
        ///   Returns all policy groups which have to be displayed in the editor.
        /// </summary>
        public static IEnumerable<PolicyEditorInfo> AllUserDbPoliciesInfo {
            get {
                // Built once per process and cached statically; a later change of the server's
                // "Privileged Actions" support is not picked up. Not guarded against concurrent
                // first access.
                if (s_AllUserDbPoliciesInfo == null) {
                    var infos = new List<PolicyEditorInfo>();

                    // don't show the logon from remoting policy page if there's a newer connector available
                    if (!LogonData.IsFeatureSupportedByUserManagementServer("Privileged Actions"))
                        infos.Add(new FurtherAuthenticationPolicyInfo());

                    // The list order is the order the pages are offered in the editor.
                    infos.Add(new ClientLockingPolicyInfo());
                    infos.Add(new DefaultUserNamePolicyInfo());
                    infos.Add(new LdapLogonPolicyInfo());
                    infos.Add(new CharacterSetPolicyInfo());
                    infos.Add(new MinimalPasswordLengthPolicyInfo());
                    infos.Add(new PasswordAttemptsPolicyInfo());
                    infos.Add(new PasswordHistoryPolicyInfo());
                    infos.Add(new SignatureFlagsPolicyInfo());
                    infos.Add(new SignatureProgramsPolicyInfo());
                    infos.Add(new PasswordRecoveryPolicyInfo());
                    s_AllUserDbPoliciesInfo = infos;
                }
                return s_AllUserDbPoliciesInfo;
            }
        }

        public IEnumerable<PolicyEditorInfo> AllPoliciesInfo {
            get { return AllUserDbPoliciesInfo; }
        }

        /// <summary>
        ///   The database policies set object, which is affected by all user interactions 
        ///   with the UI Control.
        /// </summary>
        public PoliciesSet CurrentPoliciesSet {
            get { return m_CurrentEditorPoliciesSet; }
        }

        /// <summary>
        ///   The original database policies of the currently edited org unit.
        ///   This object must not be affected by user interaction with the UI Control.
        ///   It is used to render not overwritten overwritten and inherited icons.
        ///   If the currently edited org unit is the Common org unit, this object contains
        ///   the same as the common policies set.
        /// </summary>
        public PoliciesSet OriginalPoliciesSet {
            get { return m_OriginalPoliciesSet; }
        }

        /// <summary>
        ///   The original database policies of the Common org unit.
        ///   It is used to display default values in the editor.
        ///   This object must not be affected by user interaction with the UI Control.
        ///   If the currently edited org unit is the Common org unit, this member is
        ///   the same as the original database policies.
        /// </summary>
        public PoliciesSet CommonPoliciesSet {
            get { return m_CommonOrgUnitPoliciesSet; }
        }

        public UserServerInfo ServerInfo {
            get { return m_ServerInfo; }
        }

        /// <summary>
        /// Always false when the server lacks the "OrgUnit Policies" feature.
        /// </summary>
        public bool OrgUnitsEnabled { get { return m_OrgUnitsEnabled; } }

        #endregion
    }
}
