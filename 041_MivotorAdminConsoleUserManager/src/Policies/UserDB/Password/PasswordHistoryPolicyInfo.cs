namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    using System;
    using System.Globalization;
    using System.Xml;

    using Mivotor.AdminConsole.UserManager.Policies.Common;
    using Mivotor.Chromeleon.Common.Report;
    using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Help;

    /// <summary>
    /// Information on the Password history policy.
    /// </summary>
    class PasswordHistoryPolicyInfo : PolicyEditorInfo
    {
        #region Construction ...............................................................
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordHistoryPolicyInfo"/> class.
        /// </summary>
        public PasswordHistoryPolicyInfo()
        {
            this.Name = PoliciesResources.USERDB_POLICY_NAME_PASSWORD_HISTORY;
            // The history policy reads a single value record; the override flag is held apart in
            // the record named below.
            this.AddRecordSetNames(new[]
            {
                "Password/History/Length",
            });
            this.AllowForOrgUnitsPolicySetRecordName = "Password/History/Override";
        }
        #endregion


        #region PolicyEditorInfo implementation ............................................
        /// <summary>
        /// Gets the ID for the help topic for this policy.
        /// </summary>
        /// <value>The help id.</value>
        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_PasswordHistory; }
        }


        /// <summary>
        /// Names the privileged action a user needs in order to edit the history policy.
        /// </summary>
        public override string PrivilegedActionId
        {
            get { return AdminUserDatabasePolicies.PasswordHistory; }
        }

        /// <summary>
        /// Creates a new instance of the control which will be placed in the right side of the policy editor.
        /// </summary>
        /// <returns>New policy control.</returns>
        public override SinglePolicyEditControl CreateEditControl()
        {
            return new PasswordHistoryPolicyControl();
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

            UserDatabasePolicies originalSet = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentSet = new UserDatabasePolicies(context.CurrentPoliciesSet);
            // Only the history length and its override flag count as changes for this editor.
            return currentSet.PasswordHistoryLength != originalSet.PasswordHistoryLength
                || currentSet.OrgUnitsCanOverridePasswordHistoryLength != originalSet.OrgUnitsCanOverridePasswordHistoryLength;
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
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The order of these calls sets the row order in the HTML report: overrides first,
            // then the value, then the org-unit permission.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);
            // Any length below 1, including a negative one, is reported as disabled. For example,
            // 5 is shown through the format resource as remembering the last 5 passwords.
            if (policies.PasswordHistoryLength < 1)
            {
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_PASSWORD_HISTORY, ReportResources.HTML_DISABLED);
            }
            else
            {
                htmlNode.AddLabelAndValue(
                    PoliciesResources.HTML_PASSWORD_HISTORY,
                    String.Format(CultureInfo.CurrentCulture, PoliciesResources.HTML_REMEMBER_LAST_PASSWORDS, policies.PasswordHistoryLength));
            }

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

            // The XML report writes the raw length with no disabled mapping, so 0 or a negative
            // value shows up as it is stored.
            ReportHelper.AddNode(xmlNode, "PasswordHistory", policies.PasswordHistoryLength);
            ReportHelper.AddYesNoNode(xmlNode, "OverridePasswordHistory", policies.OrgUnitsCanOverridePasswordHistoryLength);
        }
        #endregion
    }
}
