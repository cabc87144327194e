/*
 * Describes the UI customizations global policy, whose edited record decides whether the QC sample
 * is displayed and whose override record lets org units set it separately. Besides the help topic,
 * privileged action and edit control, it compares the original and current sets for changes. It
 * writes HTML and XML reports from the set chosen by Report_GetActivePolicySet, together with
 * override information.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.UICustomizations
{
	internal class UICustomizationsPolicyInfo : PolicyEditorInfo
    {
		public UICustomizationsPolicyInfo()
		{
            Name = PoliciesResources.GLOBAL_POLICY_NAME_UICUSTOMIZATIONS;

            AddRecordSetNames(new[]
            { 
                "UICustomizations/QCSample/Display", 
            });
            AllowForOrgUnitsPolicySetRecordName = "UICustomizations/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_UICustomizations;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.UICustomization;
            }
        }

        public override SinglePolicyEditControl CreateEditControl()
		{
			return new UICustomizationsPolicyControl();
		}

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new System.ArgumentNullException("context");

            var originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
            var currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

            // A change in either the override permission or the QC sample display value counts as
            // a change; when both match, it returns false.
            if (originalPolicies.OrgUnitsCanOverrideUICustomizations != currentPolicies.OrgUnitsCanOverrideUICustomizations
                || originalPolicies.DisplayQCSample != currentPolicies.DisplayQCSample)
            {
                return true;
            }

            return false;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, Chromeleon.Common.Report.HtmlNode htmlNode)
        {
            // The QC sample row is written between the two base helper rows on overrides, the same
            // layout the remote data vaults policy uses.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            var policies = new GlobalPolicies(Report_GetActivePolicySet(context));

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE,
                policies.DisplayQCSample);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, System.Xml.XmlNode xmlNode)
        {
            // The UICustomizations section gets the displayed value and, as AllowOverride, the
            // context's OrgUnitOverrideFlag.
            var policies = new GlobalPolicies(Report_GetActivePolicySet(context));

            var sectionNode = Chromeleon.Common.Report.ReportHelper.FindOrAddNode(xmlNode, "UICustomizations");
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "DisplayQCSample", policies.DisplayQCSample);
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "AllowOverride", OrgUnitOverrideFlag(context));
        }
    }
}
