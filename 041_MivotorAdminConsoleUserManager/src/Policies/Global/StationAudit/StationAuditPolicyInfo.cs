/*
 * Describes the station audit logging global policy, which org units may override through a
 * separate override record. Beyond the help topic, privileged action and edit control, it builds a
 * list item showing the name, with the logging state as info text. It also writes HTML and XML
 * reports and detects edits. Both report methods choose the policy set the same way. The common
 * org unit reads its own set; another org unit reads its current set only when the common org unit
 * allows overrides and the org unit's own override flag is set, and otherwise falls back to the
 * common set.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.StationAudit
{
    internal class StationAuditPolicyInfo : PolicyEditorInfo
    {
		public StationAuditPolicyInfo()
		{
            Name = PoliciesResources.GLOBAL_POLICY_NAME_STATION_AUDIT;

            AddRecordSetNames(new[]
            { 
                "StationAudit/Enabled", 
            });
            AllowForOrgUnitsPolicySetRecordName = "StationAudit/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_StationAudit;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.StationAudit;
            }
        }

        public override SinglePolicyEditControl CreateEditControl()
		{
			return new StationAuditPolicyControl();
		}

        public override PolicyEditorRichListBoxItem CreateListItem()
        {
            return new PolicyEditorRichListBoxItem { Text = Name };
        }

        public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
        {
            // Info text is built after the base call and sets InfoTextLines to a single logging
            // line, e.g. "Enable Station Audit Trail logging: enabled" when the flag is true.
            base.UpdateInfoText(listBoxItem, policiesSet);

            var localPolicies = new GlobalPolicies(policiesSet);
            var infoLines = new System.Collections.Generic.List<string>();
            infoLines.Add("Enable Station Audit Trail logging: " + (localPolicies.StationAuditEnableLogging ? "enabled" : "disabled"));
            listBoxItem.InfoTextLines = infoLines;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, Chromeleon.Common.Report.HtmlNode htmlNode)
        {
            // The result decides both which policy set is read and which extra rows appear around
            // the logging value.
            bool isCommonOrgUnitSelected = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

            GlobalPolicies policies;

            if (isCommonOrgUnitSelected)
            {
                policies = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                bool commonOrgUnitAllowsOverride = CommonOrgUnitOverrideFlag(context);
                bool serverAveObjectOverride = OrgUnitOverrideFlag(context);
                // An override is active only when both flags hold. Example: the common org unit
                // allows overrides (true) but the org unit's flag is false, so the active flag is
                // false, CommonPoliciesSet is read and "use global settings" is reported as Yes.
                bool serverAveObjectOverrideActive = (commonOrgUnitAllowsOverride && serverAveObjectOverride);
                policies = new GlobalPolicies(serverAveObjectOverrideActive ? context.CurrentPoliciesSet : context.CommonPoliciesSet);

                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !serverAveObjectOverrideActive);
            }

            // Every org unit gets this logging row; it comes after the "use global settings" row
            // when that row is written.
            htmlNode.AddLabelAndValue_EnabledDisabled(PoliciesResources.HTML_STATION_AUDIT_LOGGING, policies.StationAuditEnableLogging);

            // The row on whether org units may have separate policies is added only for the common
            // org unit, after the logging row.
            if (isCommonOrgUnitSelected)
            {
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
            }
        }

        public override void AddToXmlReport(IEditPoliciesContext context, System.Xml.XmlNode xmlNode)
        {
            bool isCommonOrgUnitSelected = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

            GlobalPolicies policies;

            if (isCommonOrgUnitSelected)
            {
                policies = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                // Same selection as in the HTML report, but no "use global settings" node is
                // written, so the XML holds only the logging value.
                bool commonOrgUnitAllowsOverride = CommonOrgUnitOverrideFlag(context);
                bool serverAveObjectOverride = OrgUnitOverrideFlag(context);
                bool serverAveObjectOverrideActive = (commonOrgUnitAllowsOverride && serverAveObjectOverride);
                policies = new GlobalPolicies(serverAveObjectOverrideActive ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
            }

            var sectionNode = Chromeleon.Common.Report.ReportHelper.FindOrAddNode(xmlNode, "StationAudit");
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "LoggingEnabled", policies.StationAuditEnableLogging);
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
		{
            if (context == null)
                throw new System.ArgumentNullException("context");

            var originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
            var currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

            // True if either the logging value or the org unit override permission differs between
            // the original and current sets.
            if (originalPolicies.StationAuditEnableLogging != currentPolicies.StationAuditEnableLogging)
                return true;
            if (originalPolicies.OrgUnitsCanOverrideStationAudit != currentPolicies.OrgUnitsCanOverrideStationAudit)
                return true;

            return false;
        }
	}
}
