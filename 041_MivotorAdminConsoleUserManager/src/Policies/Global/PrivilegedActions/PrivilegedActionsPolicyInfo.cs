/*
 * Describes the global privileged-actions policy to the policy editor: it creates the edit
 * control, reads and writes the org-unit override flag, detects unsaved edits and writes the HTML
 * and XML reports. Most methods that take a context first narrow it to EditGlobalPoliciesContext
 * and return early, or return false, when it is some other kind. Change detection compares the
 * original settings with the current editor settings: first the override flag, then the action
 * dictionaries, then the standard comments. Both reports choose which actions and settings to show
 * by one rule. The common org unit shows its own common data, and any other unit shows its edited
 * data only when both the common override flag and its own override flag are set.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.Report;
using System.Xml;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.AdminConsole.UserManager.Policies.Common;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
    internal class PrivilegedActionsPolicyInfo : PolicyEditorInfo
    {
        /// <summary>
        /// Holds the control from the latest CreateEditControl call. It stays null until then, and
        /// while it is null CanChangeAllowOverrideState returns false.
        /// </summary>
        private SinglePolicyEditControl m_SinglePolicyEditControl;

        public PrivilegedActionsPolicyInfo()
        {
            Name = PoliciesResources.GLOBAL_POLICY_NAME_PRIVILEGED_ACTIONS;
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.GlobalPol_PrivilegedActions;
            }
        }

        public override string PrivilegedActionId
        {
            get
            {
                return Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.PrivilegedActions;
            }
        }

        /// <summary>
        /// Each call replaces the stored control, so the read-only check always follows the most
        /// recently created control.
        /// </summary>
        public override SinglePolicyEditControl CreateEditControl()
        {
            m_SinglePolicyEditControl = new PrivilegedActionsPolicyControl();
            return m_SinglePolicyEditControl;
        }

        /// <summary>
        /// Returns Global context for edit global policies, or NULL if wrong
        /// </summary>
        /// <param name="context">appropriate context</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> can't be NULL</exception>
        private static EditGlobalPoliciesContext GetGlobalContext(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // The as-cast turns a context of another type into null instead of throwing; callers
            // treat that null as "not applicable" and return early.
            EditGlobalPoliciesContext globalContext = context as EditGlobalPoliciesContext;
            return globalContext;
        }

        public override void AddPolicyDefaultTo(IEditPoliciesContext context)
        {
            EditGlobalPoliciesContext globalContext = GetGlobalContext(context);
            if (globalContext == null)
                return;

            // Only the editor copy is reset: override off, no standard comments and no actions.
            // The original settings are left as they were, so HasSomethingChanged reports a change
            // whenever the originals held data.
            globalContext.CurrentEditorPrivilegedActionsSettings.OrgUnitOverride = false;
            globalContext.CurrentEditorPrivilegedActionsSettings.StandardComments = null;
            globalContext.CurrentEditorPrivilegedActions.Clear();
        }

        public override bool CommonOrgUnitOverrideFlag(IEditPoliciesContext context)
        {
            EditGlobalPoliciesContext globalContext = GetGlobalContext(context);
            if (globalContext == null)
                return false;

            // When the common org unit itself is being edited, its editor settings are the common
            // ones and are read directly. For any other unit the stored common settings are read,
            // so the result is the common unit's flag and not this unit's.
            PrivilegedActionsSettings privilegedActionsSettings = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id ? globalContext.CurrentEditorPrivilegedActionsSettings : globalContext.CommonPrivilegedActionsSettings;
            return privilegedActionsSettings.OrgUnitOverride;
        }

        public override bool OrgUnitOverrideFlag(IEditPoliciesContext context)
        {
            EditGlobalPoliciesContext globalContext = GetGlobalContext(context);
            if (globalContext == null)
                return false;

            // Unlike CommonOrgUnitOverrideFlag, this reads the editor settings whatever org unit
            // is being edited.
            PrivilegedActionsSettings privilegedActionsSettings = globalContext.CurrentEditorPrivilegedActionsSettings;
            return privilegedActionsSettings.OrgUnitOverride;
        }

        public override void StoreOrgUnitOverrideFlag(IEditPoliciesContext context, bool allowOverride)
        {
            EditGlobalPoliciesContext globalContext = GetGlobalContext(context);
            if (globalContext == null)
                return;

            PrivilegedActionsSettings privilegedActionsSettings = globalContext.CurrentEditorPrivilegedActionsSettings;
            // Only the editor copy changes, so HasSomethingChanged picks up the difference from
            // the originals.
            privilegedActionsSettings.OrgUnitOverride = allowOverride;
        }

        public override bool CanChangeAllowOverrideState(IEditPoliciesContext context)
        {
            // Changing needs three things together: a control was created, that control is not
            // read-only, and the user holds the privilege checked on the next line.
            bool canChangeState = m_SinglePolicyEditControl != null && !m_SinglePolicyEditControl.ReadOnly;
            bool currentCanChangeState = canChangeState && LogonData.HasPrivilege("ManagePrivilegedActions"); // state cannot changes for user without proper privilege
            return currentCanChangeState;
        }

        public override bool CanChangeDoOverrideState(IEditPoliciesContext context)
        {
            // Unlike CanChangeAllowOverrideState, this depends only on the privilege and not on
            // the edit control or the context.
            bool canChangeState = LogonData.HasPrivilege("ManagePrivilegedActions"); // state cannot changes for user without proper privilege
            return canChangeState;
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            EditGlobalPoliciesContext globalContext = context as EditGlobalPoliciesContext;
            if (globalContext == null)
                return false;

            // A context without privileged-action support never counts as changed, whatever its
            // settings hold.
            if (!globalContext.ArePrivilegedActionsSupported)
                return false;

            // The checks run from cheapest to dearest, and the first difference found ends the
            // method with true.
            if (globalContext.OriginalPrivilegedActionsSettings.OrgUnitOverride != globalContext.CurrentEditorPrivilegedActionsSettings.OrgUnitOverride)
                return true;

            if (AreDifferent(globalContext.OriginalPrivilegedActions, globalContext.CurrentEditorPrivilegedActions))
                return true;

            // Check standard comments
            IEnumerable<string> originalComments = globalContext.OriginalPrivilegedActionsSettings.StandardComments;
            IEnumerable<string> currentComments = globalContext.CurrentEditorPrivilegedActionsSettings.StandardComments;
            // A null list and an empty list count as different here. For example, original null
            // against an empty current list gives true.
            if (AreDifferent(originalComments, currentComments))
                return true;

            return false;
        }

        /// <summary>
        /// Compares the two lists without regard to order. Both are sorted and then compared item
        /// by item, so {"b","a"} against {"a","b"} gives false. Duplicates count, so {"a","a"}
        /// against {"a"} gives true. The same reference, including both being null, counts as no
        /// difference.
        /// </summary>
        private static bool AreDifferent(IEnumerable<string> strings1, IEnumerable<string> strings2)
        {
            if (strings1 == strings2)
                return false; // same

            if (strings1 == null || strings2 == null)
                return true;

            strings1 = strings1.OrderBy(item => item);
            strings2 = strings2.OrderBy(item => item);

            bool diff = !strings1.SequenceEqual(strings2);
            return diff;
        }

        /// <summary>
        /// Same reference means no difference, and a null on one side or a different count means a
        /// difference. After that, each entry of the first dictionary is looked up in the second by
        /// the value's Id, and the loop stops at the first entry that is missing or not equal.
        /// </summary>
        private static bool AreDifferent(IDictionary<string, PrivilegedAction> privilegedActions1, IDictionary<string, PrivilegedAction> privilegedActions2)
        {
            if (privilegedActions1 == privilegedActions2)
                return false; // same

            if (privilegedActions1 == null || privilegedActions2 == null)
                return true;

            if (privilegedActions1.Count != privilegedActions2.Count)
                return true;

            bool diff = false;

            foreach (KeyValuePair<string, PrivilegedAction> item1 in privilegedActions1)
            {
                PrivilegedAction privilegedAction1 = item1.Value;

                if (!privilegedActions2.ContainsKey(privilegedAction1.Id))
                {
                    diff = true;
                    break;
                }

                PrivilegedAction privilegedAction2 = privilegedActions2[privilegedAction1.Id];

                // A pair that is not == is checked further: a null on either side counts as a
                // difference, and otherwise Equals decides.
                if (privilegedAction1 != privilegedAction2)
                {
                    if (privilegedAction1 == null || privilegedAction2 == null)
                    {
                        diff = true;
                        break;
                    }

                    if (!privilegedAction1.Equals(privilegedAction2))
                    {
                        diff = true;
                        break;
                    }
                }
            }

            return diff;
        }

        /// <summary>
        /// Picks the action set for the reports, then puts it in catalog order. For example, with
        /// the common override flag true and this unit's flag false, the common actions are
        /// reported.
        /// </summary>
        private static IDictionary<string, PrivilegedAction> GetReportPrivilegedActions(EditGlobalPoliciesContext globalContext)
        {
            IDictionary<string, PrivilegedAction> privilegedActions;

            bool isCommonOrgUnit = globalContext.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (isCommonOrgUnit)
            {
                privilegedActions = globalContext.CommonPrivilegedActions;
            }
            else
            {
                bool commonOverrideFlag = globalContext.CommonPrivilegedActionsSettings.OrgUnitOverride;
                bool currentOverrideFlag = globalContext.CurrentEditorPrivilegedActionsSettings.OrgUnitOverride;
                // Both flags are needed: the common unit must allow overriding, and this unit must
                // have chosen to override.
                bool displayActions = (commonOverrideFlag && currentOverrideFlag);

                privilegedActions = displayActions ? globalContext.CurrentEditorPrivilegedActions : globalContext.CommonPrivilegedActions;
            }

            IDictionary<string, PrivilegedAction> orderedPrivilegedActions = GetOrderedPrivilegedActions(privilegedActions);
            return orderedPrivilegedActions;
        }

        /// <summary>
        /// Builds a new dictionary by walking ActionGroups and each group's Actions in order,
        /// inserting only the Ids that the input holds. Input keys not listed in any group are
        /// dropped, and a null input gives an empty dictionary. An Id listed in two groups would
        /// make Add throw ArgumentException.
        /// </summary>
        private static IDictionary<string, PrivilegedAction> GetOrderedPrivilegedActions(IDictionary<string, PrivilegedAction> privilegedActions)
        {
            Dictionary<string, PrivilegedAction> orderedDictionary = new Dictionary<string, PrivilegedAction>();

            // No actions defined
            if (privilegedActions == null)
                return orderedDictionary;

            foreach (Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.Group actionGroup in Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.ActionGroups)
            {
                // Go thru all actions defined for this action group
                foreach (Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.ActionInfo actionInfo in actionGroup.Actions)
                {
                    // Try to find action in policies
                    PrivilegedAction privilegedAction = null;
                    if (privilegedActions.TryGetValue(actionInfo.Id, out privilegedAction))
                    {
                        orderedDictionary.Add(actionInfo.Id, privilegedAction);
                    }
                }
            }

            return orderedDictionary;
        }

        /// <summary>
        /// Applies the same choice rule as GetReportPrivilegedActions, so the reported settings
        /// match the reported actions.
        /// </summary>
        private static PrivilegedActionsSettings GetReportActivePrivilegedActionsSettings(EditGlobalPoliciesContext globalContext)
        {
            bool isCommonOrgUnit = globalContext.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (isCommonOrgUnit)
            {
                return globalContext.CommonPrivilegedActionsSettings;
            }
            else
            {
                bool commonOverrideFlag = globalContext.CommonPrivilegedActionsSettings.OrgUnitOverride;
                bool currentOverrideFlag = globalContext.CurrentEditorPrivilegedActionsSettings.OrgUnitOverride;
                bool displayActions = (commonOverrideFlag && currentOverrideFlag);

                return displayActions ? globalContext.CurrentEditorPrivilegedActionsSettings : globalContext.CommonPrivilegedActionsSettings;
            }
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode node)
        {
            EditGlobalPoliciesContext globalContext = context as EditGlobalPoliciesContext;
            if (globalContext == null)
                return;

            if (!globalContext.ArePrivilegedActionsSupported)
                return;

            // The report runs in this order: the org-unit override section, the action table, the
            // standard comments table (common unit only), and the allow-override section last.
            HtmlReport_AddOrgUnitOverridesPolicy(context, node);

            // Actions
            HtmlNode table = node.AddTable(1);
            HtmlNode tr = table.AddTableRow();
            // visibleColumns counts the header cells so that the "no data" row spans all five
            // columns.
            int visibleColumns = 0;
            tr.AddTableHeaderCell(PrivilegedActionsResources.ReportGroup);
            ++visibleColumns;
            tr.AddTableHeaderCell(PrivilegedActionsResources.ReportAction);
            ++visibleColumns;
            tr.AddTableHeaderCell(PrivilegedActionsResources.AuthorizationRequired);
            ++visibleColumns;
            tr.AddTableHeaderCell(PrivilegedActionsResources.CommentRequired);
            ++visibleColumns;
            tr.AddTableHeaderCell(PrivilegedActionsResources.DefaultComment);
            ++visibleColumns;

            IDictionary<string, PrivilegedAction> privilegedActions = GetReportPrivilegedActions(globalContext);

            bool noData = true;
            if (privilegedActions != null)
            {
                foreach (KeyValuePair<string, PrivilegedAction> item in privilegedActions)
                {
                    PrivilegedAction policy = item.Value;

                    // Only policies with data
                    if (!PrivilegedActionGroupDetail.HasData(policy))
                        continue;

                    noData = false;

                    string groupName = Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.GetGroupName(policy.Id);

                    tr = table.AddTableRow();
                    tr.AddTableCell(groupName);
                    tr.AddTableCell(policy.Name);
                    // The flag columns stay blank when false, so only the required flags are
                    // visible.
                    tr.AddTableCell(GetValue_YesNo(policy.AuthorizationRequired), "center");
                    tr.AddTableCell(GetValue_YesNo(policy.CommentRequired), "center");
                    tr.AddTableCell(policy.DefaultComment);
                }
            }

            if (noData)
                HtmlNode.AddTableRowNoData(table, visibleColumns);

            // Standard comments are global to the common unit, so other org units get no comments
            // table.
            bool isCommonOrgUnit = globalContext.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (isCommonOrgUnit)
            {
                node.AddNewLine();

                // Standard comments
                table = node.AddTable(1);
                tr = table.AddTableRow();
                visibleColumns = 0;
                tr.AddTableHeaderCell(PrivilegedActionsResources.StandardComments);
                ++visibleColumns;

                PrivilegedActionsSettings privilegedActionsSettings = GetReportActivePrivilegedActionsSettings(globalContext);
                // Comments are sorted for display. A null list gives null through ?., which leads
                // to the "no data" row, and blank entries are skipped below.
                IEnumerable<string> standardComments = privilegedActionsSettings.StandardComments?.OrderBy(item => item);

                noData = true;
                if (standardComments != null)
                {
                    foreach (string standardComment in standardComments)
                    {
                        if (!string.IsNullOrWhiteSpace(standardComment))
                        {
                            noData = false;

                            tr = table.AddTableRow();
                            tr.AddTableCell(standardComment);
                        }
                    }
                }

                if (noData)
                    HtmlNode.AddTableRowNoData(table, visibleColumns);

                node.AddNewLine();
            }

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, node);
        }

        /// <summary>
        /// True maps to the HtmlNode yes text and false maps to an empty string, so false cells in
        /// the table read as empty.
        /// </summary>
        private static string GetValue_YesNo(bool value)
        {
            if (value)
                return HtmlNode.GetValue_YesNo(value);
            else
                return String.Empty;
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            EditGlobalPoliciesContext globalContext = context as EditGlobalPoliciesContext;
            if (globalContext == null)
                return;

            if (!globalContext.ArePrivilegedActionsSupported)
                return;

            // Actions
            XmlNode nodeReport = xmlNode.FindOrAddNode("PrivilegedActions");
            XmlNode nodeActions = nodeReport.FindOrAddNode("Actions");

            IDictionary<string, PrivilegedAction> privilegedActions = GetReportPrivilegedActions(globalContext);

            if (privilegedActions != null)
            {
                foreach (KeyValuePair<string, PrivilegedAction> item in privilegedActions)
                {
                    PrivilegedAction policy = item.Value;

                    // Only policies with data
                    if (!PrivilegedActionGroupDetail.HasData(policy))
                        continue;

                    string groupName = Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.GetGroupName(policy.Id);

                    XmlNode nodeAction = nodeActions.AddNode("Item");
                    nodeAction.AddNodeIfNotNull("Group", groupName);
                    nodeAction.AddNodeIfNotNull("Action", policy.Name);
                    // Unlike the HTML report, booleans are written with bool.ToString, giving
                    // "True" or "False", and false values are still written.
                    nodeAction.AddNodeIfNotNull("AuthorizationRequired", policy.AuthorizationRequired.ToString());
                    nodeAction.AddNodeIfNotNull("CommentRequired", policy.CommentRequired.ToString());
                    nodeAction.AddNodeIfNotNull("DefaultComment", policy.DefaultComment);
                }
            }

            bool isCommonOrgUnit = globalContext.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (isCommonOrgUnit)
            {
                // Standard comments
                XmlNode nodecomments = nodeReport.FindOrAddNode("StandardComments");

                PrivilegedActionsSettings privilegedActionsSettings = GetReportActivePrivilegedActionsSettings(globalContext);
                // Unlike the HTML report, the comments are written in their stored order, not
                // sorted.
                IEnumerable<string> standardComments = privilegedActionsSettings.StandardComments;

                if (standardComments != null)
                {
                    foreach (string standardComment in standardComments)
                    {
                        if (!string.IsNullOrWhiteSpace(standardComment))
                        {
                            XmlNode nodecomment = nodecomments.AddNode("Item");
                            nodecomment.AddNodeIfNotNull("Comment", standardComment);
                        }
                    }
                }
            }

            // This reads the editor settings, so for a non-common unit it is that unit's own flag,
            // even when the action list shown above came from the common unit.
            bool orgUnitOverrideFlag = OrgUnitOverrideFlag(context);
            nodeReport.AddYesNoNode("AllowOverrideGlobalPolicy", orgUnitOverrideFlag);
        }
    }
}
