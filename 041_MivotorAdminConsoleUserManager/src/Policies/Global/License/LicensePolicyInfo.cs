/*
 * Describes the License grace-period notification policies to the admin console's policy editor.
 * It registers the four value records and the record for separate org unit settings, and supplies
 * the edit control and list item. It renders the values as list info text, as HTML report rows and
 * as XML report nodes. Both reports read the common policy set, except for a non-common org unit
 * whose own flag and the common unit's flag are both set. HasSomethingChanged compares the
 * original and current sets field by field.
 */
using System.Collections.Generic;
using System.Xml;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.License {
	/// <summary>
	/// This file contains the info for the License policies in the admin console.
	/// </summary>
	class LicensePolicyInfo : PolicyEditorInfo {
		/// <summary>
		/// Constructor.
		/// </summary>
		public LicensePolicyInfo() {
			Name = PoliciesResources.GLOBAL_POLICY_NAME_LICENSE;

			// These four grace-period records are the values read through GlobalPolicies in the
			// info text, both reports and the change check below.
			AddRecordSetNames(new string[] {
				"License/GracePeriod/NotificationEnabled",
				"License/GracePeriod/NotificationRecipient",
				"License/GracePeriod/NoticePeriod",
				"License/GracePeriod/ResendInterval"
			});

			// Kept apart from the four value records; none of the methods below reads it directly.
			AllowForOrgUnitsPolicySetRecordName = "License/Override";
		}

		/// <summary>
		/// An associated on-line help topic.
		/// </summary>
		public override HelpTopicId HelpTopic => HelpTopicId.GlobalPol_License;

		/// <summary>
		/// An privileged action id required to edit these policies or null if the policies cannot be edited.
		/// </summary>
		public override string PrivilegedActionId => Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.License;

		/// <summary>
		/// Creates and returns an edit control.
		/// </summary>
		/// <returns></returns>
		public override SinglePolicyEditControl CreateEditControl() {
			return new LicensePolicyControl();
		}

		/// <summary>
		/// Creates and returns a list item.
		/// </summary>
		/// <returns></returns>
		public override PolicyEditorRichListBoxItem CreateListItem() {
			// The item carries only the policy name; its detail lines come from UpdateInfoText.
			return new PolicyEditorRichListBoxItem { Text = Name };
		}

		/// <summary>
		/// Updates the info text for the list item.
		/// </summary>
		public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet) {
			// The base call runs first; the assignment at the end then replaces InfoTextLines with
			// the four lines built here.
			base.UpdateInfoText(listBoxItem, policiesSet);
			GlobalPolicies policies = new GlobalPolicies(policiesSet);

			// The flag is shown as "enabled" or "disabled", while the other three values are
			// concatenated after their labels as they are.
			List<string> infoTextLines = new List<string> {
				"Enable License Grace Period Notifications: " + (policies.LicenseGracePeriodNotificationEnabled ? "enabled" : "disabled"),
				"License Grace Period Notification Recipient: " + policies.LicenseGracePeriodNotificationRecipient,
				"License Grace Period Notice Period: " + policies.LicenseGracePeriodNoticePeriod,
				"License Grace Period Resend Interval: " + policies.LicenseGracePeriodResendInterval
			};

			listBoxItem.InfoTextLines = infoTextLines;
		}

		/// Adds policy values to the specified html node for the report.
		public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode) {
			// Decides both which policy set is reported and which extra row is written: the
			// use-global row for other units, the allow-separate row for the common unit.
			var isCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			GlobalPolicies policies;
			if (isCommonOrgUnit) {
				policies = new GlobalPolicies(context.CommonPoliciesSet);
			}
			else {
				bool commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag(context);
				bool currentOrgUnitOverrideFlag = OrgUnitOverrideFlag(context);
				// Both flags are needed: if the common flag is true and the unit's flag is false,
				// the common set is used and "use global settings" is reported Yes; only when both
				// are true is the current set used and No reported.
				bool useOrgUnitPolicies = commonOrgUnitOverrideFlag && currentOrgUnitOverrideFlag;

				policies = new GlobalPolicies(useOrgUnitPolicies ? context.CurrentPoliciesSet : context.CommonPoliciesSet);

				// Negated because the row answers whether global values apply, the opposite of
				// useOrgUnitPolicies.
				htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useOrgUnitPolicies);
			}

			htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTIFICATIONS_ENABLED, policies.LicenseGracePeriodNotificationEnabled);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTIFICATIONS_RECIPIENT, policies.LicenseGracePeriodNotificationRecipient);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTICE_PERIOD, policies.LicenseGracePeriodNoticePeriod);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_LICENSE_GRACE_PERIOD_RESEND_INTERVAL, policies.LicenseGracePeriodResendInterval);

			// Written only for the common unit; every other unit got the use-global row instead.
			if (isCommonOrgUnit) {
				htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
			}
		}

		/// Adds policy values to the specified xml node for the report.
		public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode) {
			var isCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			// Same set selection as the HTML report, but the XML output has no use-global or
			// allow-separate entry.
			GlobalPolicies policies;
			if (isCommonOrgUnit) {
				policies = new GlobalPolicies(context.CommonPoliciesSet);
			}
			else {
				bool commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag(context);
				bool currentOrgUnitOverrideFlag = OrgUnitOverrideFlag(context);
				bool useOrgUnitPolicies = commonOrgUnitOverrideFlag && currentOrgUnitOverrideFlag;
				policies = new GlobalPolicies(useOrgUnitPolicies ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
			}

			// All four values are written as children of the License node returned here.
			XmlNode subNode = ReportHelper.FindOrAddNode(xmlNode, "License");

			ReportHelper.AddYesNoNode(subNode, "LicenseGracePeriodNotificationEnabled", policies.LicenseGracePeriodNotificationEnabled);
			ReportHelper.AddNode(subNode, "LicenseGracePeriodNotificationRecipient", policies.LicenseGracePeriodNotificationRecipient);
			ReportHelper.AddNode(subNode, "LicenseGracePeriodNoticePeriod", policies.LicenseGracePeriodNoticePeriod);
			ReportHelper.AddNode(subNode, "LicenseGracePeriodResendInterval", policies.LicenseGracePeriodResendInterval);
		}

		/// <summary>
		/// Returns true at the first of the four grace-period values that differs, checking the
		/// original set against the current one. The record for separate org unit settings is not
		/// compared, so a change only there yields false.
		/// </summary>
		public override bool HasSomethingChanged(IEditPoliciesContext context) {
			if (context == null) {
				throw new System.ArgumentNullException(nameof(context));
			}

			GlobalPolicies originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
			GlobalPolicies currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

			if (originalPolicies.LicenseGracePeriodNotificationEnabled != currentPolicies.LicenseGracePeriodNotificationEnabled) {
				return true;
			}

			if (originalPolicies.LicenseGracePeriodNotificationRecipient != currentPolicies.LicenseGracePeriodNotificationRecipient) {
				return true;
			}

			if (originalPolicies.LicenseGracePeriodNoticePeriod != currentPolicies.LicenseGracePeriodNoticePeriod) {
				return true;
			}

			if (originalPolicies.LicenseGracePeriodResendInterval != currentPolicies.LicenseGracePeriodResendInterval) {
				return true;
			}

			return false;
		}
	} // class
} // namespace
