/*
 * Describes the email configuration global policy to the policy editor. It names the policy, lists
 * the policy records it owns and the record that lets org units override it, and supplies the help
 * topic, the privileged action and the edit control. The list-box summary, the HTML report and the
 * XML report each read their values through a GlobalPolicies wrapper over a policy set. The two
 * reports choose between the common set and the current org unit's set from the override flags.
 * HasSomethingChanged compares the original and current sets field by field, and every summary and
 * report shows the password only as a fixed mask.
 */
using System.Collections.Generic;
using System.Xml;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.Report;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.EmailConfiguration
{
	/// <summary>
	/// Info about Email Configuration policy
	/// </summary>
	internal class EmailConfigurationPolicyInfo : PolicyEditorInfo
	{
		public EmailConfigurationPolicyInfo()
		{
			Name = PoliciesResources.GLOBAL_POLICY_NAME_EMAIL_CONFIGURATION;
			// Record paths that belong to this policy; the recipient address is still listed, and
			// in this file only HasSomethingChanged reads it, through the obsolete recipient
			// property.
			AddRecordSetNames(new[]
			{
					"EmailConfiguration/Recipient/Email",
					"EmailConfiguration/Sender/Email",
					"EmailConfiguration/MailServer",
					"EmailConfiguration/MailServer/Port",
					"EmailConfiguration/MailServer/UseSSL",
					"EmailConfiguration/MailServer/UseDefaultCredentials",
					"EmailConfiguration/Authenticate/Email",
					"EmailConfiguration/Authenticate/Email_Password"
				}
				);
			// Name of the record that serves as the org-unit override switch for this policy.
			AllowForOrgUnitsPolicySetRecordName = "EmailConfiguration/Override";
		}

		public override HelpTopicId HelpTopic
		{
			get { return HelpTopicId.GlobalPol_EmailConfiguration; }
		}

		public override string PrivilegedActionId
		{
			get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.EmailConfiguration; }
		}

		public override SinglePolicyEditControl CreateEditControl()
		{
			return new EmailConfigurationPolicyControl();
		}

		public override PolicyEditorRichListBoxItem CreateListItem()
		{
			return new PolicyEditorRichListBoxItem {Text = Name};
		}

		public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
		{
			// The base update runs first, and the lines built here then replace
			// listBoxItem.InfoTextLines as a whole.
			base.UpdateInfoText(listBoxItem, policiesSet);

			var globalPolicies = new GlobalPolicies(policiesSet);

			var infoLines = new List<string>();
			infoLines.Add("Mail Sender: " + globalPolicies.EmailConfigSenderEmailAddress);
			infoLines.Add("Mail Server Address: " + globalPolicies.EmailConfigMailServer);
			infoLines.Add("Mail Server Port Number: " + globalPolicies.EmailConfigMailServerPortNumber);
			// Boolean settings appear as the words enabled or disabled, not as True or False.
			infoLines.Add("Enable TLS/SSL connection: " + (globalPolicies.EmailConfigMailServerUseSSL ? "enabled" : "disabled"));
			infoLines.Add("Authenticate on SMTP Server using logged on User Credentials: " + (globalPolicies.EmailConfigMailServerUseDefaultCredentials ? "enabled" : "disabled"));
			infoLines.Add("Authenticate User: " + globalPolicies.EmailConfigAuthenticateUser);
			// The stored password is not read here; a constant mask stands in its place.
			infoLines.Add("Authenticate User Password: ***********************");

			listBoxItem.InfoTextLines = infoLines;
		}

		public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
		{
			// The common org unit always reports the common set, plus the allow-separate-policies
			// flag at the end.
			var editingCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			GlobalPolicies policies;
			if (editingCommonOrgUnit)
			{
				policies = new GlobalPolicies(context.CommonPoliciesSet);
			}
			else
			{

				var commonOrgUnitSetting = CommonOrgUnitOverrideFlag(context);
				var individualOrgUnitSetting = OrgUnitOverrideFlag(context);
				// Per-org-unit values are used only when both flags are true; for example, common
				// true and unit false selects the common set and shows Use global settings as Yes.
				var usePerOrgUnitPolicies = commonOrgUnitSetting && individualOrgUnitSetting;

				policies = new GlobalPolicies(usePerOrgUnitPolicies ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
				// Shown as the inverse of usePerOrgUnitPolicies, so Yes means the common values
				// are listed.
				htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !usePerOrgUnitPolicies);
			}

			htmlNode.AddLabelAndValue(PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SENDER, policies.EmailConfigSenderEmailAddress);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER, policies.EmailConfigMailServer);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_PORT, policies.EmailConfigMailServerPortNumber);
			htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_ENABLESSL, policies.EmailConfigMailServerUseSSL);
			htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_DEFAULT_CREDENTIALS, policies.EmailConfigMailServerUseDefaultCredentials);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_EMAIL_CONFIGURATION_AUTH_USER, policies.EmailConfigAuthenticateUser);
			htmlNode.AddLabelAndValue(PoliciesResources.HTML_EMAIL_CONFIGURATION_AUTH_USER_PASSWORD, "***********************");

			if (editingCommonOrgUnit)
			{
				// Only the common org unit row reports whether org units may have separate
				// policies.
				htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
			}
		}

		public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
		{
			// Uses the same set-selection rule as AddToHtmlReport but writes no
			// use-global-settings entry.
			var editingCommonOrgUnit = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;

			GlobalPolicies policies;
			if (editingCommonOrgUnit)
			{
				policies = new GlobalPolicies(context.CommonPoliciesSet);
			}
			else
			{
				var commonOrgUnitSetting = CommonOrgUnitOverrideFlag(context);
				var individualOrgUnitSetting = OrgUnitOverrideFlag(context);
				var usePerOrgUnitPolicies = commonOrgUnitSetting && individualOrgUnitSetting;

				policies = new GlobalPolicies(usePerOrgUnitPolicies ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
			}

			// All values go under one EmailConfiguration element that is found or added on
			// xmlNode.
			var emailConfigNode = ReportHelper.FindOrAddNode(xmlNode, "EmailConfiguration");

			ReportHelper.AddNode(emailConfigNode, "MailSender", policies.EmailConfigSenderEmailAddress);
			ReportHelper.AddNode(emailConfigNode, "MailServer", policies.EmailConfigMailServer);
			ReportHelper.AddNode(emailConfigNode, "MailServerPort", policies.EmailConfigMailServerPortNumber);
			ReportHelper.AddYesNoNode(emailConfigNode, "UseSSL", policies.EmailConfigMailServerUseSSL);
			ReportHelper.AddYesNoNode(emailConfigNode, "UseDefaultCredentials", policies.EmailConfigMailServerUseDefaultCredentials);
			ReportHelper.AddNode(emailConfigNode, "AuthenticateUser", policies.EmailConfigAuthenticateUser);
			// The password is masked here just as in the HTML report.
			ReportHelper.AddNode(emailConfigNode, "AuthenticateUserPassword", "***********************");

			// Unlike the HTML report, this flag is written for every org unit, and its value comes
			// from OrgUnitOverrideFlag.
			ReportHelper.AddYesNoNode(emailConfigNode, "AllowOverrideEmailConfigurationPolicies", OrgUnitOverrideFlag(context));
		}

		public override bool HasSomethingChanged(IEditPoliciesContext context)
		{
			// The context supplies both sets that are compared, so a null context is rejected at
			// once.
			if (context == null) { throw new System.ArgumentNullException("context"); }

			var orig = new GlobalPolicies(context.OriginalPoliciesSet);
			var curr = new GlobalPolicies(context.CurrentPoliciesSet);

			// The first field that differs returns true. The obsolete recipient and the password
			// count as changes even though the reports do not show their values.
			if (orig.ObsoleteEmailConfigRecipientEmailAddress != curr.ObsoleteEmailConfigRecipientEmailAddress) { return true; }
			if (orig.EmailConfigSenderEmailAddress != curr.EmailConfigSenderEmailAddress) { return true; }
			if (orig.EmailConfigMailServer != curr.EmailConfigMailServer) { return true; }

			if (orig.EmailConfigMailServerPortNumber != curr.EmailConfigMailServerPortNumber) { return true; }
			if (orig.EmailConfigMailServerUseSSL != curr.EmailConfigMailServerUseSSL) { return true; }
			if (orig.EmailConfigMailServerUseDefaultCredentials != curr.EmailConfigMailServerUseDefaultCredentials) { return true; }
			if (orig.EmailConfigAuthenticateUser != curr.EmailConfigAuthenticateUser) { return true; }
			if (orig.EmailConfigAuthenticateUserPassword != curr.EmailConfigAuthenticateUserPassword) { return true; }
			// A change to the org-unit override permission alone also counts as a change.
			if (orig.OrgUnitsCanOverrideEmailConfig != curr.OrgUnitsCanOverrideEmailConfig) { return true; }

			return false;
		}
	}
}
