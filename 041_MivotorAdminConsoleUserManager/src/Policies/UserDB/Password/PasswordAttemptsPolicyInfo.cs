namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    using System;
    using System.Xml;

    using Mivotor.AdminConsole.UserManager.Policies.Common;
    using Mivotor.Chromeleon.Common.Report;
    using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Help;

    /// <summary>
    /// Information for the policy editor "Password".
    /// </summary>
    class PasswordAttemptsPolicyInfo : PolicyEditorInfo
    {
        #region Construction ...............................................................
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordAttemptsPolicyInfo"/> class.
        /// </summary>
        public PasswordAttemptsPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_PASSWORD_ATTEMPTS;

            // These record paths are the policy records this editor is responsible for; each path
            // has to match a record name in the policy set, or that value is ignored here.
            AddRecordSetNames(new[]
                {
                    "Password/Retry/Limit",
                    "Password/Notify/AccountLocked",
                    "Password/Notify/AccountLockedEmail",
                    "Password/Notify/AccountSignatureLocked",
                    "Password/Notify/SignatureLockedEmail"
                });
            // The org-unit override flag lives in its own record, kept apart from the values it
            // allows org units to override.
            AllowForOrgUnitsPolicySetRecordName = "Password/Retry/Override";
        }
        #endregion


        #region PolicyEditorInfo implementation ............................................
        /// <summary>
        /// Gets the ID for the help topic for this policy.
        /// </summary>
        /// <value>The help id.</value>
        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_PasswordAttempts; }
        }

        /// <summary>
        /// Names the privileged action a user needs in order to edit this policy.
        /// </summary>
        public override string PrivilegedActionId
        {
            get { return AdminUserDatabasePolicies.PasswordAttempts; }
        }

        /// <summary>
        /// Creates a new instance of the control which will be placed in the right side of the policy editor.
        /// </summary>
        /// <returns>New policy control.</returns>
        public override SinglePolicyEditControl CreateEditControl()
        {
            return new PasswordAttemptsPolicyControl();
        }

        /// <summary>
        /// Checks if the policy was changed.
        /// </summary>
        /// <param name="context">Context to use.</param>
        /// <returns>True if something is changed, false otherwise.</returns>
        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Both sets are wrapped the same way so the comparison below checks typed values and
            // not raw records.
            UserDatabasePolicies originalSet = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentSet = new UserDatabasePolicies(context.CurrentPoliciesSet);
            // A new policy value has to be added to this comparison as well as to the record
            // names, or editing it will not count as a change.
            return currentSet.WrongPasswordRetryLimit != originalSet.WrongPasswordRetryLimit
                || currentSet.OrgUnitsCanOverrideWrongPasswordRetryLimit != originalSet.OrgUnitsCanOverrideWrongPasswordRetryLimit
                || currentSet.NotifyAccountLocked != originalSet.NotifyAccountLocked
                || currentSet.NotifyAccountLockedEmail != originalSet.NotifyAccountLockedEmail
                || currentSet.NotifyAccountSignatureLocked != originalSet.NotifyAccountSignatureLocked
                || currentSet.NotifySignatureLockedEmail != originalSet.NotifySignatureLockedEmail;
        }
        #endregion

        #region Public methods .............................................................
        /// <summary>
        /// Adds the policy to the Administrator Configuration report.
        /// </summary>
        /// <param name="context">Context to use.</param>
        /// <param name="htmlNode">The HTML node to add it to.</param>
        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            // The report reads the active set through the base class helper, so it can differ from
            // the set being edited.
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);
            // A retry limit of 0 means accounts are never locked, so the HTML report prints the
            // limit only when it is non-zero.
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_LOCK_USER_WRONG_PASSWORDS, policies.WrongPasswordRetryLimit != 0);
            if (policies.WrongPasswordRetryLimit != 0)
            {
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_MAXIMUM_PASSWORD_ATTEMPTS_ALLOWED, policies.WrongPasswordRetryLimit);
            }

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_NOTIFY_ACCOUNT_LOCKED, policies.NotifyAccountLocked);
            // The e-mail values are written even when their notification flag is off, so the
            // report can show an address that is not in use.
            htmlNode.AddLabelAndValue(PoliciesResources.HTML_NOTIFY_ACCOUNT_LOCKED_EMAIL, policies.NotifyAccountLockedEmail);

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_NOTIFY_ACCOUNT_SIGNATURE_LOCKED, policies.NotifyAccountSignatureLocked);
            htmlNode.AddLabelAndValue(PoliciesResources.HTML_NOTIFY_SIGNATURE_LOCKED_EMAIL, policies.NotifySignatureLockedEmail);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        /// <summary>
        /// Adds the policy to the configuration report.
        /// </summary>
        /// <param name="context">Context to use.</param>
        /// <param name="xmlNode">The XML node to add it to.</param>
        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // Unlike the HTML report, the XML report always writes the limit, including 0, next to
            // the derived yes/no flag.
            ReportHelper.AddYesNoNode(xmlNode, "LockAfterWrongPassword", policies.WrongPasswordRetryLimit != 0);
            ReportHelper.AddNode(xmlNode, "WrongPasswordRetryLimit", policies.WrongPasswordRetryLimit);
            // The override flag is written as a node of its own here, while the HTML report adds
            // it through the base class helpers.
            ReportHelper.AddYesNoNode(xmlNode, "OverrideLockAfterWrongPassword", policies.OrgUnitsCanOverrideWrongPasswordRetryLimit);
            ReportHelper.AddYesNoNode(xmlNode, "NotifyAccountLocked", policies.NotifyAccountLocked);
            ReportHelper.AddNode(xmlNode, "NotifyAccountLockedEmail", policies.NotifyAccountLockedEmail);
            ReportHelper.AddYesNoNode(xmlNode, "NotifyAccountSignatureLocked", policies.NotifyAccountSignatureLocked);
            ReportHelper.AddNode(xmlNode, "NotifySignatureLockedEmail", policies.NotifySignatureLockedEmail);
        }
        #endregion
    }
}
