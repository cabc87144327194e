/*
 * Describes the password recovery setting to the policy editor. The constructor ties it to the
 * single PasswordRecovery/Mode record and clears AllowedForNotCommonOrgUnits, and the overrides
 * supply its help topic, privileged action and edit control. HasSomethingChanged and
 * ConfirmChanges both wrap the context's original and current policy sets in UserDatabasePolicies
 * and look only at the recovery mode. The two report methods read the set returned by
 * Report_GetActivePolicySet and write the same localized mode string, once as a labelled HTML
 * value and once as an XML node.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System;
using System.Windows.Forms;
using System.Xml;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    /// <summary>
    /// Policy information for the password recovery setting. 
    /// </summary>
    internal class PasswordRecoveryPolicyInfo : PolicyEditorInfo
    {
        public PasswordRecoveryPolicyInfo()
        {
            Name = UserDatabasePolicies.PolicyDisplayName_PasswordRecovery;
            AddRecordSetNames("PasswordRecovery/Mode");
            AllowedForNotCommonOrgUnits = false;
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UserMgr_Logon_PasswordRecovery;

        public override string PrivilegedActionId => PrivilegedActions.AdminUserDatabasePolicies.PasswordRecovery;

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new PasswordRecoveryPolicyControl();
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // True exactly when the mode differs between the two sets. A null context is rejected
            // above rather than treated as unchanged.
            return currentPolicies.PasswordRecoveryMode != originalPolicies.PasswordRecoveryMode;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            htmlNode.AddLabelAndValue(UserDatabasePolicies.PolicyDisplayName_PasswordRecovery, policies.ToLocalizedPasswordRecoveryString());
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddNode(xmlNode, "PasswordRecovery", policies.ToLocalizedPasswordRecoveryString());
        }

        /// <summary>
        /// Confirms value changes.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if the policy change was confirmed; otherwise <c>false</c>.
        /// </returns>
        public override bool ConfirmChanges(IEditPoliciesContext context)
        {
            // Allow cancel only for the Common OU policies
            if (context == null)
            {
                // A missing context is not an error here, unlike in HasSomethingChanged. The
                // change is accepted without a prompt.
                return true;
            }

            if (context.OrgUnitId != OrgUnit.CommonOrgUnit.Id)
            {
                // Changes made for any org unit other than the common one go through without
                // confirmation.
                return true;
            }

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);

            // If already disabled permanently
            if (originalPolicies.PasswordRecoveryMode == UserDatabasePolicies.PasswordRecoveryType.Removed)
            {
                // An original mode that is already Removed means nothing more is given up, so no
                // prompt is shown even when the current mode is also Removed.
                return true;
            }

            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // If not disabled for now
            if (currentPolicies.PasswordRecoveryMode != UserDatabasePolicies.PasswordRecoveryType.Removed)
            {
                // Only a change from a non-Removed original mode to a Removed current mode reaches
                // the dialog below.
                return true;
            }

            string message = Resources.ASK_PASSWORD_RECOVERY_DISABLE_PERMANENTLY;
            string caption = Resources.NAME_APPLICATION;

            // This is a modal Yes/No warning. Any answer other than Yes returns false, so the
            // change is not confirmed.
            DialogResult result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            return result == DialogResult.Yes;
        }
    }
}
