using System;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB
{
    /// <summary>
    /// Page that edits the user database policies of an org unit (logon, passwords, signatures,
    /// client locking, password recovery).
    /// </summary>
    internal class EditUserDBPoliciesControl : EditPoliciesControl
    {
        public EditUserDBPoliciesControl()
        {
            Name = "EditUserDBPoliciesControl";
            // The user database's changes are in the audit trail of its org unit.
            AuditTrailButtonVisible = false;
        }

        public override string SaveMessageText
        {
            get { return Properties.Resources.ASK_SAVE_USERDB_POLICIES; }
        }

        /// <summary>Shows the stored policies of the org unit.</summary>
        public void StartEditPolicies(Guid orgUnitId)
        {
            EditPoliciesContext = new EditUserDBPoliciesContext(orgUnitId);
        }

        public override void DoSaveChanges(string userComment)
        {
            if (EditPoliciesContext == null)
                return;
            SaveDataOfActiveEditorItem();
            var context = new UserManagementEditorContext { UserComment = userComment };
            Editor.SetUserDatabasePolicies(OrgUnitId, new UserDatabasePolicies(PoliciesSet), context);
            StartEditPolicies(OrgUnitId);
        }

        public override void DiscardChanges()
        {
            StartEditPolicies(OrgUnitId);
        }

        protected override void GenerateReport()
        {
            if (EditPoliciesContext == null)
                return;
            new Report.UserDatabaseReport().Create(OrgUnitId);
        }

        /// <summary>The common org unit's policies, as an org unit that does not override a policy shows it.</summary>
        protected override IEditPoliciesContext CreateCommonOrgUnitOnlyContext(IEditPoliciesContext basicContext)
        {
            if (basicContext == null)
                return null;
            PoliciesSet common = basicContext.CommonPoliciesSet;
            return new EditUserDBPoliciesContext(OrgUnit.CommonOrgUnit.Id, common, common, common);
        }
    }
}
