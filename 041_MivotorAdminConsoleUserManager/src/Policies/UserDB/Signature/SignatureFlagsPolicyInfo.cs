/*
 * Describes the signature flags policy to the policy editor: its display name, the records it
 * owns, its help topic, the privileged action it needs and the control that edits it. Both report
 * methods wrap the policy set returned by Report_GetActivePolicySet in UserDatabasePolicies and
 * write four yes/no signature flags plus the org unit override flag. HasSomethingChanged compares
 * the same five values between the original and current policy sets.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System;
using System.Xml;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Signature
{
    internal class SignatureFlagsPolicyInfo : PolicyEditorInfo
    {
        public SignatureFlagsPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_SIGNATURE_FLAGS;

            // Only the four flag records are listed here; the org unit override record is assigned
            // separately just below.
            AddRecordSetNames
            (
                "Signature/SubmitterReviewerDifferent",
                "Signature/SubmitterApproverDifferent",
                "Signature/ReviewerApproverDifferent",
                "Signature/Remove/NeedsPassword"
            );

            AllowForOrgUnitsPolicySetRecordName = "Signature/Override";
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UserDatabase_Policies_SignatureFlags;

        public override string PrivilegedActionId => PrivilegedActions.AdminUserDatabasePolicies.ElectronicSignature;

        /// <summary>
        /// A new control is returned on every call, so nothing is shared between edit sessions.
        /// </summary>
        public override SinglePolicyEditControl CreateEditControl()
        {
            return new SignatureFlagsPolicyControl();
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            // The typed wrapper lets the report read booleans instead of raw records, and the XML
            // report uses the same approach.
            var policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The HTML output lists the org unit override policy first, then the four flags, then
            // whether org units may override them.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_SUBMITTER_REVIEWER_DIFFERENT, policies.SubmitterReviewerDifferent);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_SUBMITTER_APPROVER_DIFFERENT, policies.SubmitterApproverDifferent);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_REVIEWER_APPROVER_DIFFERENT, policies.ReviewerApproverDifferent);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_REMOVING_SIGNATURE_REQUIRES_PASSWORD, policies.UndoSignNeedsPassword);
            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            var policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddYesNoNode(xmlNode, "SubmitterReviewerDifferent", policies.SubmitterReviewerDifferent);
            ReportHelper.AddYesNoNode(xmlNode, "SubmitterApproverDifferent", policies.SubmitterApproverDifferent);
            ReportHelper.AddYesNoNode(xmlNode, "ReviewerApproverDifferent", policies.ReviewerApproverDifferent);
            ReportHelper.AddYesNoNode(xmlNode, "UndoSignNeedsPassword", policies.UndoSignNeedsPassword);
            // The override flag becomes a fifth node here, while the HTML report writes the org
            // unit lines through the shared helpers instead.
            ReportHelper.AddYesNoNode(xmlNode, "OverrideSignaturePolicies", policies.OrgUnitsCanOverrideSignaturePolicies);
        }

        /// <summary>
        /// Returns true at the first flag that differs, so the later flags are not compared once a
        /// difference is found.
        /// </summary>
        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            var originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            var currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            if (originalPolicies.SubmitterReviewerDifferent != currentPolicies.SubmitterReviewerDifferent)
                return true;
            if (originalPolicies.SubmitterApproverDifferent != currentPolicies.SubmitterApproverDifferent)
                return true;
            if (originalPolicies.ReviewerApproverDifferent != currentPolicies.ReviewerApproverDifferent)
                return true;
            if (originalPolicies.UndoSignNeedsPassword != currentPolicies.UndoSignNeedsPassword)
                return true;

            // Switching only the org unit override still counts as a change even when all four
            // signature flags match.
            if (originalPolicies.OrgUnitsCanOverrideSignaturePolicies != currentPolicies.OrgUnitsCanOverrideSignaturePolicies)
                return true;

            return false;
        }
    }
}
