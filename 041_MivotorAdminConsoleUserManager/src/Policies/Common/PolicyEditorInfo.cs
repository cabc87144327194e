/*
 * Describes one editable policy for the policy editor. It holds the policy-set record names the
 * policy owns, an optional boolean record that says whether org units may use their own values,
 * and whether the policy is open to org units other than the common one. Subclasses supply the
 * privileged action id, the change check and the edit control, and may override the virtual hooks,
 * which default here to doing nothing or returning true. The override helpers read the flag from
 * the context's current or common PoliciesSet. UpdateListItemState, the report helpers and
 * Report_GetActivePolicySet combine these reads to pick an icon, report text or the set whose
 * values apply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    internal abstract class PolicyEditorInfo
    {
        private string m_Name;
        public virtual string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Names of every record this policy writes, and AddPolicyDefaultTo seeds each of them.
        /// Entries are appended in order, and only the AllowForOrgUnits setter checks for an
        /// existing entry.
        /// </summary>
        private readonly List<string> m_PolicySetRecordNames = new List<string>();

        public virtual IEnumerable<string> PolicySetRecordNames
        {
            get
            {
                return m_PolicySetRecordNames;
            }
        }

        public abstract string PrivilegedActionId { get; }

        public abstract bool HasSomethingChanged(IEditPoliciesContext context);

        private string m_AllowForOrgUnitsPolicySetRecordName;

        public string AllowForOrgUnitsPolicySetRecordName
        {
            get
            {
                return m_AllowForOrgUnitsPolicySetRecordName;
            }
            set
            {
                m_AllowForOrgUnitsPolicySetRecordName = value;
                // Adds the record name only once, so assigning the same name again keeps a single
                // entry. Assigning a different name adds it too and leaves the earlier name in the
                // list.
                if (!m_PolicySetRecordNames.Contains(value))
                {
                    AddRecordSetNames(value);
                }
            }
        }

        private bool m_AllowedForCommonOrgUnit = true;

        public bool AllowedForCommonOrgUnit
        {
            get
            {
                return m_AllowedForCommonOrgUnit;
            }
            set
            {
                m_AllowedForCommonOrgUnit = value;
            }
        }

        /// <summary>
        /// When false, CommonOrgUnitOverrideFlag reports no override, StoreOrgUnitOverrideFlag
        /// writes nothing, and the common unit shows the user-mode icon.
        /// </summary>
        private bool m_AllowedForNotCommonOrgUnits = true;

        public bool AllowedForNotCommonOrgUnits
        {
            get
            {
                return m_AllowedForNotCommonOrgUnits;
            }
            set
            {
                m_AllowedForNotCommonOrgUnits = value;
            }
        }

        public virtual HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.None;
            }
        }

        public virtual void AddPolicyDefaultTo(IEditPoliciesContext context)
        {
            // actually this is done over this.PolicySetRecordNames

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet policiesSet = context.CurrentPoliciesSet;

            // The allow-override record defaults to false, so org units start without their own
            // values, and every other record gets a null string. Example: names A and Allow, with
            // Allow as the flag record, add A as null and Allow as false.
            foreach (string recordName in m_PolicySetRecordNames)
            {
                if (recordName == m_AllowForOrgUnitsPolicySetRecordName)
                {
                    policiesSet.AddBoolValue(recordName, false);
                }
                else
                {
                    policiesSet.AddStringValue(recordName, null);
                }
            }
        }

        public abstract SinglePolicyEditControl CreateEditControl();

        public virtual PolicyEditorRichListBoxItem CreateListItem()
        {
            return new PolicyEditorRichListBoxItem() { Text = this.Name };
        }

        public virtual void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
        {
            if (listBoxItem == null)
            {
                throw new ArgumentNullException("listBoxItem");
            }

            if (policiesSet == null)
            {
                throw new ArgumentNullException("policiesSet");
            }
        }

        public virtual bool OrgUnitOverrideFlag(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Without a flag record there is nothing to override, so the result is false. A flag
            // record with no stored value also reads as false.
            if (string.IsNullOrEmpty(m_AllowForOrgUnitsPolicySetRecordName))
            {
                return false;
            }

            PoliciesSet policiesSet = context.CurrentPoliciesSet;
            bool allowOverride = policiesSet.GetBoolValue(m_AllowForOrgUnitsPolicySetRecordName, false);

            return allowOverride;
        }

        public virtual bool CommonOrgUnitOverrideFlag(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // In the common org unit, the current set is itself the common one; in any other unit,
            // the context's separate common set holds the flag.
            PoliciesSet commonPoliciesSet = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id ?
                context.CurrentPoliciesSet :
                context.CommonPoliciesSet;
            if (commonPoliciesSet == null)
            {
                // this can happen when editing polices in the Server Config Wizard
                return true;
            }

            // Order matters. A missing common set gives true before this check, a policy closed to
            // other units gives false even if a flag record exists, and a policy without a flag
            // record counts as allowed.
            if (!this.AllowedForNotCommonOrgUnits)
            {
                return false;
            }

            if (string.IsNullOrEmpty(this.AllowForOrgUnitsPolicySetRecordName))
            {
                return true;
            }

            bool allowOverride = commonPoliciesSet.GetBoolValue(this.AllowForOrgUnitsPolicySetRecordName, false);
            return allowOverride;
        }

        public virtual void StoreOrgUnitOverrideFlag(IEditPoliciesContext context, bool allowOverride)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet policiesSet = context.CurrentPoliciesSet;
            if (policiesSet == null)
            {
                // this can happen when editing polices in the Server Config Wizard
                return;
            }

            // Writes nothing when there is no current set, the policy is closed to other units, or
            // it has no flag record.
            if (!this.AllowedForNotCommonOrgUnits)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.AllowForOrgUnitsPolicySetRecordName))
            {
                return;
            }

            policiesSet.AddBoolValue(this.AllowForOrgUnitsPolicySetRecordName, allowOverride);
        }

        public virtual void UpdateListItemState(IEditPoliciesContext context, PolicyEditorRichListBoxItem listBoxItem)
        {
            if (listBoxItem == null)
            {
                throw new ArgumentNullException("listBoxItem");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PoliciesSet currentPoliciesSet = context.CurrentPoliciesSet;

            // Kept for comparison after the choice below, so the item is repainted only when the
            // icon reference actually changes.
            Image previousImage = listBoxItem.Image;

            // The icon is chosen as follows. With org units off, it is the global icon. In the
            // common unit, a policy closed to other units gets the user-mode icon; otherwise this
            // unit's flag selects unlocked or locked. In another unit, the icon is locked if the
            // common unit does not allow overriding, changed if this unit overrides, and unlocked
            // otherwise.
            if (!context.OrgUnitsEnabled)
            {
                listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesImage_16x16;
            }
            else if (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                if (!this.AllowedForNotCommonOrgUnits)
                {
                    listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesUserModeImage_16x16;
                }
                else if (this.OrgUnitOverrideFlag(context))
                {
                    listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesUnlockedImage_16x16;
                }
                else
                {
                    listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesLockedImage_16x16;
                }
            }
            else if (!this.CommonOrgUnitOverrideFlag(context))
            {
                listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesLockedImage_16x16;
            }
            else if (this.OrgUnitOverrideFlag(context))
            {
                listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesChangedImage_16x16;
            }
            else
            {
                listBoxItem.Image = Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesUnlockedImage_16x16;
            }

            if (previousImage != listBoxItem.Image)
            {
                listBoxItem.Invalidate();
            }
        }

        protected void AddRecordSetNames(params string[] names)
        {
            // AddRange appends without checking for duplicates, so names already added through the
            // setter can appear twice.
            m_PolicySetRecordNames.AddRange(names);
        }

        public virtual bool ConfirmChanges(IEditPoliciesContext context)
        {
            return true;
        }

        public virtual bool CanChangeAllowOverrideState(IEditPoliciesContext context)
        {
            return true;
        }

        public virtual bool CanChangeDoOverrideState(IEditPoliciesContext context)
        {
            return true;
        }

        // helper methods for reports

        protected void HtmlReport_AddOrgUnitOverridesPolicy(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            // Nothing is written while editing the common unit; the row applies only to other
            // units.
            bool inCommonMode = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (inCommonMode)
            {
                return;
            }

            bool allowed = this.CommonOrgUnitOverrideFlag(context);
            bool doOverride = this.OrgUnitOverrideFlag(context);
            // True only when overriding is both allowed and set, and the row shows its negation.
            // For example, allowed and set prints No, while either one being false prints Yes.
            bool useGlobalSettings = !allowed ? false : doOverride;
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useGlobalSettings);
        }

        protected void HtmlReport_AddOrgUnitAllowsOverridePolicy(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            // Written only for policies open to other units, and only while editing the common
            // unit, where CommonOrgUnitOverrideFlag reads the current set.
            if (!AllowedForNotCommonOrgUnits)
            {
                return;
            }

            bool inCommonMode = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (!inCommonMode)
            {
                return;
            }

            bool allowed = this.CommonOrgUnitOverrideFlag(context);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, allowed);
        }

        /// <summary>
        /// In the common unit, or with an allowed and set override, the current set is active;
        /// otherwise the common set is.
        /// </summary>
        protected PoliciesSet Report_GetActivePolicySet(IEditPoliciesContext context)
        {
            bool inCommonMode = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            if (inCommonMode)
            {
                return context.CurrentPoliciesSet;
            }

            bool allowed = this.CommonOrgUnitOverrideFlag(context);
            bool doOverride = this.OrgUnitOverrideFlag(context);
            // Same combination as in the report row above: false whenever overriding is not
            // allowed, regardless of this unit's flag.
            bool useGlobalSettings = !allowed ? false : doOverride;

            if (!useGlobalSettings)
            {
                return context.CommonPoliciesSet;
            }
            else
            {
                return context.CurrentPoliciesSet;
            }
        }

        public virtual void AddToXmlReport(IEditPoliciesContext context, System.Xml.XmlNode xmlNode)
        {
        }

        public virtual void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
        }
    }
}
