/*
 * Describes the raw data verification global policy, which has a single record and is marked as
 * not allowed for non-common org units. Beyond the help topic, privileged action and edit control,
 * it builds a list item that shows the policy name and fills that item's info text with the
 * verification state. It also reports the state as HTML and XML, and flags a change when the value
 * differs between the original and current sets. Both reports read the common org unit's policy
 * set, whatever org unit the context holds.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System.Xml;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.RawData
{
    internal class RawDataPolicyInfo : PolicyEditorInfo
    {
        public RawDataPolicyInfo()
        {
            Name = PoliciesResources.GLOBAL_POLICY_NAME_RAW_DATA;

            AddRecordSetNames(new[] 
            { 
                "RawData/Enabled", 
            });
            // Set false and given no override record name, matching the reports below, which only
            // ever read CommonPoliciesSet.
            AllowedForNotCommonOrgUnits = false;
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_RawData;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.RawData;
            }
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new RawDataPolicyControl();
        }

        public override PolicyEditorRichListBoxItem CreateListItem()
        {
            return new PolicyEditorRichListBoxItem { Text = Name };
        }

        public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
        {
            // The base call runs first; the list assigned afterwards then sets InfoTextLines to
            // one line, e.g. "Enable Raw Data Verification: disabled" when the flag is false.
            base.UpdateInfoText(listBoxItem, policiesSet);

            var localPolicies = new GlobalPolicies(policiesSet);
            var infoLines = new System.Collections.Generic.List<string>();
            infoLines.Add("Enable Raw Data Verification: " + (localPolicies.RawDataEnableVerification ? "enabled" : "disabled"));
            listBoxItem.InfoTextLines = infoLines;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, Chromeleon.Common.Report.HtmlNode htmlNode)
        {
            // Only CommonPoliciesSet is read, so the HTML row shows the common value even when
            // another org unit is selected.
            var policies = new GlobalPolicies(context.CommonPoliciesSet);
            htmlNode.AddLabelAndValue_EnabledDisabled(PoliciesResources.HTML_RAW_DATA_VERIFICATION, policies.RawDataEnableVerification);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            var policies = new GlobalPolicies(context.CommonPoliciesSet);
            // The XML gets one yes/no node, EnableRawDataVerification, under the RawData section.
            var sectionNode = Chromeleon.Common.Report.ReportHelper.FindOrAddNode(xmlNode, "RawData");
            Chromeleon.Common.Report.ReportHelper.AddYesNoNode(sectionNode, "EnableRawDataVerification", policies.RawDataEnableVerification);
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new System.ArgumentNullException("context");

            // Only the verification flag is compared, so true means that one value differs between
            // the original and current sets.
            var originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
            var currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

            if (originalPolicies.RawDataEnableVerification != currentPolicies.RawDataEnableVerification)
                return true;

            return false;
        }
    }
}
