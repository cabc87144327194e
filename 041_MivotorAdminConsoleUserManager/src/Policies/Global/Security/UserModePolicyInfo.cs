/*
 * Describes the user-mode global policy to the policy editor. It gives the policy's name, its
 * record-set names for the user-mode and org-units flags, and an edit control and list item. It is
 * not allowed for org units other than the common one. Change detection, the list summary and both
 * reports read the flags through a GlobalPolicies view of a PoliciesSet. Change detection, the
 * summary and the HTML report consider the org-units flag only while user mode is enabled, whereas
 * the XML report always writes both flags. Both reports read the common org unit's set, whichever
 * org unit the context belongs to.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security
{
  class UserModePolicyInfo : PolicyEditorInfo
  {
    public UserModePolicyInfo()
    {
      Name = PoliciesResources.GLOBAL_POLICY_NAME_USER_MODE;

      AddRecordSetNames("UserMode/Enabled", "UserMode/OrgUnits/Enabled");

      // Marks the policy as not offered for org units other than the common one.
      AllowedForNotCommonOrgUnits = false;
    }

#region PolicyEditorInfo

    /// <summary>
    /// Gets the policy editor control PolicyInfo is wrapping. PolicyInfo takes ownership of this control.
    /// </summary>
    public override SinglePolicyEditControl CreateEditControl()
    {
      return new UserModePolicyControl();
    }

    /// <summary>
    /// Gets a list box item for this policy PolicyInfo is wrapping.
    /// </summary>
    public override PolicyEditorRichListBoxItem CreateListItem()
    {
      PolicyEditorRichListBoxItem result = new PolicyEditorRichListBoxItem();
      result.Text = Name;
      return result;
    }

    /// <summary>
    /// Determines if something has been changed in the policy editor control of this PolicyInfo.
    /// </summary>
    public override bool HasSomethingChanged(IEditPoliciesContext context)
    {
      if (null == context)
        throw new ArgumentNullException("context");

      GlobalPolicies originalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
      GlobalPolicies currentPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

      bool currentUserModeEnabled = currentPolicies.UserModeEnabled;
      
      // Example: original has user mode on and org units on, current has user mode on and org
      // units off. User mode matches and is on, org units differ, so the result is true. If user
      // mode is off in both, any org-units difference is ignored and the result is false.
      if (currentUserModeEnabled != originalPolicies.UserModeEnabled)
        return true;

      if (!currentUserModeEnabled)
        return false;

      bool currentOrgUnitEnabled = currentPolicies.OrgUnitsEnabled;
      if (currentOrgUnitEnabled != originalPolicies.OrgUnitsEnabled)
        return true;

      return false;
    }
    
    /// <summary>
    /// Update the info text in the given listBoxItem and sets the policies from policiesSet also to the control in the listBoxItem.
    /// </summary>
    public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
    {
      base.UpdateInfoText(listBoxItem, policiesSet);

      GlobalPolicies policies = new GlobalPolicies(policiesSet);

      List<String> infoText = new List<string>();
      // The summary text is literal English rather than resource text, for example "User Mode:
      // enabled" then "Org. Units: disabled". With user mode disabled, only one line is produced.
      infoText.Add("User Mode: " + (policies.UserModeEnabled ? "enabled" : "disabled"));
      if (policies.UserModeEnabled)
        infoText.Add("Org. Units: " + (policies.OrgUnitsEnabled ? "enabled" : "disabled"));

      listBoxItem.InfoTextLines = infoText;
    }

    public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
    {
      // The report reads the common set, not the context's current or original set.
      GlobalPolicies commonPolicies = new GlobalPolicies(context.CommonPoliciesSet);

      htmlNode.AddLabelAndValue_EnabledDisabled(PoliciesResources.HTML_USER_MODE, commonPolicies.UserModeEnabled);

      if (commonPolicies.UserModeEnabled) {
        htmlNode.AddLabelAndValue_EnabledDisabled(PoliciesResources.HTML_ORG_UNITS, commonPolicies.OrgUnitsEnabled);
      }
    }

    public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
    {
      GlobalPolicies commonPoliciesOfGroup = new GlobalPolicies(context.CommonPoliciesSet);

      XmlNode securityPoliciesNode = ReportHelper.FindOrAddNode(xmlNode, "SecurityPolicies");

      ReportHelper.AddYesNoNode(securityPoliciesNode, "UserModeEnabled", commonPoliciesOfGroup.UserModeEnabled);

      // Unlike the HTML report, OrgUnitsEnabled is written even when user mode is disabled.
      ReportHelper.AddYesNoNode(securityPoliciesNode, "OrgUnitsEnabled", commonPoliciesOfGroup.OrgUnitsEnabled);
    }

#endregion // PolicyEditorInfo Members

    public override HelpTopicId HelpTopic
    {
      get
      {
        return HelpTopicId.GlobalPol_UserMode;
      }
    }

    public override string PrivilegedActionId
    {
      get
      {
        return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.UserMode;
      }
    }
  }
}
