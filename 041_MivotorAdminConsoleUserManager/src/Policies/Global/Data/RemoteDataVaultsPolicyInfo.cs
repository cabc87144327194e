/*
 * Describes the remote data vaults global policy to the policy editor. It names the one edited
 * record and the record that lets org units override it, and supplies the help topic, privileged
 * action and edit control. It also detects edits and writes HTML and XML reports. Each method
 * wraps the context's policy sets in GlobalPolicies and reads two values: whether local data
 * vaults of remote systems are shown, and whether org units may override that.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Data
{
	internal class RemoteDataVaultsPolicyInfo : PolicyEditorInfo
    {
		public RemoteDataVaultsPolicyInfo()
		{
			Name = PoliciesResources.GLOBAL_POLICY_NAME_REMOTE_DATAVAULTS;

            AddRecordSetNames(new[]
            { 
                "DataVaults/RemoteSystemLocals/Show", 
            });
            AllowForOrgUnitsPolicySetRecordName = "DataVaults/RemoteSystemLocals/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_RemoteDataVaults;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.RemoteDataVaults;
            }
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new System.ArgumentNullException("context");

            // Both the original and current sets are wrapped, so the comparison below is between
            // values before and after editing.
            var originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
            var currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

            // Returns true as soon as either the shown value or the override permission differs;
            // when both match, including when nothing was touched, it returns false.
            if (originalPolicies.ShowLocalDataVaultsOfRemoteSystems != currentPolicies.ShowLocalDataVaultsOfRemoteSystems)
                return true;
            if (originalPolicies.OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems != currentPolicies.OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems)
                return true;

            return false;
        }

        public override SinglePolicyEditControl CreateEditControl()
		{
			return new RemoteDataVaultsPolicyControl();
		}

        public override void AddToHtmlReport(IEditPoliciesContext context, Chromeleon.Common.Report.HtmlNode htmlNode)
        {
            // The yes/no row for the shown value sits between the two base helper rows on org unit
            // overrides, so the order of these three calls fixes the report layout.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            // The value reported is read from whichever set Report_GetActivePolicySet returns for
            // the context, not directly from the current set.
            var policies = new GlobalPolicies(Report_GetActivePolicySet(context));

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_DATAVAULTS_SHOW_REMOTE_LOCAL,
                policies.ShowLocalDataVaultsOfRemoteSystems);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, System.Xml.XmlNode xmlNode)
        {
            var policies = new GlobalPolicies(Report_GetActivePolicySet(context));

            // Two yes/no nodes go under the DataPolicies section: the shown value and
            // OrgUnitOverrideFlag for the context.
            var sectionNode = Chromeleon.Common.Report.ReportHelper.FindOrAddNode(xmlNode, "DataPolicies");
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "ShowRemoteLocalDataVaults", policies.ShowLocalDataVaultsOfRemoteSystems);
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "AllowOverrideShowRemoteLocalDataVaults", OrgUnitOverrideFlag(context));
        }
    }
}
