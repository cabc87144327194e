/*
 * Describes the detection algorithm version policy to the policy editor: its name, its record
 * names, its help topic, its privileged action and the control that edits it. Both report methods
 * first choose which policy set to describe. They then write the offer-upgrade flag and each
 * action's algorithm version, either as a sorted HTML table or as XML nodes. HasSomethingChanged
 * compares the original and current sets value by value and returns true at the first difference.
 */
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Processing
{
    internal class DetectionAlgorithmVersionPolicyInfo : AdminConsole.UserManager.Policies.Common.PolicyEditorInfo
    {
        public DetectionAlgorithmVersionPolicyInfo()
        {
            Name = PoliciesResources.GLOBAL_POLICY_NAME_DETECTION_ALGORITHM_VERSION;

            // Lists the five stored records this policy covers: one per processing action, plus
            // the offer-upgrade flag.
            AddRecordSetNames(new[]
            {
                "Detection/AlgorithmVersion/CreateSequenceViaEworkflow",
                "Detection/AlgorithmVersion/CreateSequenceViaWizard",
                "Detection/AlgorithmVersion/CreateSequenceViaSaveAs",
                "Detection/AlgorithmVersion/CreateSequenceFromWorklist",
                "Detection/AlgorithmVersion/OfferUpgradeForExisting"
            });
            AllowForOrgUnitsPolicySetRecordName = "Detection/AlgorithmVersion/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_DetectionAlgorithmVersion;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.DetectionAlgorithmVersion;
            }
        }

        public override AdminConsole.UserManager.Policies.Common.SinglePolicyEditControl CreateEditControl()
        {
            return new DetectionAlgorithmVersionPolicyControl();
        }

        public override void AddToHtmlReport(AdminConsole.UserManager.Policies.Common.IEditPoliciesContext context, HtmlNode htmlNode)
        {
            // For the common org unit, the common set is reported. For any other org unit, the
            // current set is reported only when both the common override flag and the org unit's
            // own flag are set. For example, common true with org unit false reports the common
            // set.
            bool isCommonOrgUnit = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);
            GlobalPolicies log;
            if (isCommonOrgUnit)
            {
                log = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                bool commonPolicesSet = CommonOrgUnitOverrideFlag(context);
                bool orgUnitPolicesSet = OrgUnitOverrideFlag(context);
                bool useCurrentSet = commonPolicesSet && orgUnitPolicesSet;
                log = new GlobalPolicies(useCurrentSet ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
                // Written as the inverse of useCurrentSet, so Yes means the org unit falls back to
                // the common set.
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useCurrentSet);
            }

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_OFFER_UPGRADE_FOR_EXISTING_PROCESSING_METHODS, log.OfferUpgradeForExistingProcessingMethods);
            var table = htmlNode.AddTable();

            // Items are collected and sorted first. The header row is then written, followed by
            // one data row per item in sorted order.
            var items = new ReportTextItemList<AlgorithmVersionResult>();
            foreach (KeyValuePair<ProcessingAction, AlgorithmVersionResult> pair in log.AlgorithmVersionHandling)
            {
                items.Add(new ReportTextItem<AlgorithmVersionResult>(pair.Key.ToLocalizedString(), pair.Value));
            }
            items.Sort();
            var row = table.AddTableRow();
            row.AddTableHeaderCell(PoliciesResources.HTML_PROCESSING_ACTION);
            row.AddTableHeaderCell(PoliciesResources.HTML_PROCESSING_ACTION_ALGORITHM_VERSION);

            foreach (var item in items)
            {
                row = table.AddTableRow();
                row.AddTableCell(item.Text);
                row.AddTableCell(item.Value.ToLocalizedString());
            }
            // Only the report for the common org unit states whether org units may have separate
            // policies.
            if (isCommonOrgUnit)
            {
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
            }
        }

        public override void AddToXmlReport(AdminConsole.UserManager.Policies.Common.IEditPoliciesContext context, XmlNode xmlNode)
        {
            // Uses the same set selection as the HTML report, but writes no label saying whether
            // global settings are used.
            bool isCommonOrgUnit = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);
            GlobalPolicies log;
            if (isCommonOrgUnit)
            {
                log = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                bool commonPolicesSet = CommonOrgUnitOverrideFlag(context);
                bool orgUnitPolicesSet = OrgUnitOverrideFlag(context);
                bool useCurrentSet = commonPolicesSet && orgUnitPolicesSet;
                log = new GlobalPolicies(useCurrentSet ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
            }

            XmlNode rootNode = xmlNode.FindOrAddNode("ProcessingPolicies");
            rootNode.AddYesNoNode("OfferUpgradeForExistingProcessingMethods", log.OfferUpgradeForExistingProcessingMethods);
            XmlNode versionHandling = rootNode.AddNode("VersionHandling");
            foreach (KeyValuePair<ProcessingAction, AlgorithmVersionResult> pair in log.AlgorithmVersionHandling)
            {
                XmlNode action = versionHandling.AddNode("ActionItem");
                // Each item carries the enum name as an Id that does not depend on language,
                // alongside the localized texts.
                action.AddNode("Id", pair.Key.ToString());
                action.AddNode("ProcessingAction", pair.Key.ToLocalizedString());
                action.AddNode("AlgorithmVersionResult", pair.Value.ToLocalizedString());
            }
            // Unlike the HTML report, this flag is written for every org unit, and its value comes
            // from OrgUnitOverrideFlag rather than the common flag.
            rootNode.AddYesNoNode("AllowOverrideVersionHandling", OrgUnitOverrideFlag(context));
        }

        public override bool HasSomethingChanged(AdminConsole.UserManager.Policies.Common.IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new System.ArgumentNullException("context");
            }

            // Compares six stored values, so the order of the checks does not change the result:
            // any single difference returns true.
            var originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
            var policies = new GlobalPolicies(context.CurrentPoliciesSet);
            if (originalPolicies.AlgorithmVersion_CreateSequenceViaEworkflow != policies.AlgorithmVersion_CreateSequenceViaEworkflow)
            {
                return true;
            }

            if (originalPolicies.AlgorithmVersion_CreateSequenceViaWizard != policies.AlgorithmVersion_CreateSequenceViaWizard)
            {
                return true;
            }

            if (originalPolicies.AlgorithmVersion_CreateSequenceViaSaveAs != policies.AlgorithmVersion_CreateSequenceViaSaveAs)
            {
                return true;
            }

            if (originalPolicies.AlgorithmVersion_CreateSequenceFromWorklist != policies.AlgorithmVersion_CreateSequenceFromWorklist)
            {
                return true;
            }
            if (originalPolicies.OfferUpgradeForExistingProcessingMethods != policies.OfferUpgradeForExistingProcessingMethods)
            {
                return true;
            }

            // Also checks the org-unit override flag, which the edit control's StoreInputTo does
            // not write.
            if (originalPolicies.OrgUnitsCanOverrideDetectionAlgorithm != policies.OrgUnitsCanOverrideDetectionAlgorithm)
            {
                return true;
            }

            return false;
        }
    }
}
