/*
 * Edits the name, description and, when allowed, the organisational unit of one access group on a
 * tab page. Assigning AccessGroup loads the text boxes under an initializing flag, shows or hides
 * the org unit selector and resets the modified state. After that, user edits raise TextChanged or
 * SelectedOrgUnitIdChanged handlers, which recompute ModifiedState through HasSomethingChanged.
 * ModifiedAccessGroup builds a new AccessGroup from the current inputs and keeps the original Id.
 * CheckForValidInputAndUpdateData refuses to let the page be left while the name is invalid, and
 * an error icon shows beside the name box.
 */
using System;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
    //------------------------------------------------------------------

    partial class AccessGroupBasicsControl : EditControlBase
    {
        //------------------------------------------------------------------

        #region Construction and Destruction

        //------------------------------------------------------------------

        public AccessGroupBasicsControl()
        {
            InitializeComponent();
        }

        #endregion

        //------------------------------------------------------------------

        #region Private Members

        //------------------------------------------------------------------

        private AccessGroup m_AccessGroup;
        /// <summary>
        /// True only while EnableDisableControls writes the text boxes, so the TextChanged handlers
        /// treat those writes as loading rather than as user edits.
        /// </summary>
        private bool m_Initializing;

        //------------------------------------------------------------------
        
        #endregion

        //------------------------------------------------------------------

        #region User Control Properties

        //------------------------------------------------------------------

        public AccessGroup AccessGroup
        {
            get { return m_AccessGroup; }
            set
            {
                // Assigning the same instance again returns early, so pending edits in the boxes
                // survive and ModifiedState is not reset.
                if (ReferenceEquals(m_AccessGroup, value))
                    return;

                m_AccessGroup = value;
                // In design mode the org unit controls are left alone, because
                // UpdateOrgUnitControl reads LogonData and the editor service through
                // CanChangeOrgUnit.
                EnableDisableControls();
                if (!DesignMode)
                    UpdateOrgUnitControl();
                // A freshly loaded group counts as unmodified; ModifiedStateChanged fires here
                // only if the previous group was left in the modified state.
                ModifiedState = false;

                // The name TextChanged handler validates even while loading, so a loaded name that
                // fails IsValidAccessGroupName would leave an error icon; clearing here starts
                // each group without one.
                errorProviderAccessGroupName.Clear();
            }
        }

        //------------------------------------------------------------------

        public AccessGroup ModifiedAccessGroup
        {
            get 
            {
                // With no group loaded there is nothing to build, and callers get null.
                if (m_AccessGroup == null)
                    return null;

                // The org unit comes from the selector only while it is offered; otherwise the
                // original group's OrgUnit is kept. In both cases the original Id is carried over.
                if (CanChangeOrgUnit)
                {
                    return new AccessGroup(orgUnitSelectionControl.SelectedOrgUnitId,
                                              textBoxAccessGroupName.Text,
                                              m_AccessGroup.Id,
                                              textBoxAccessGroupDescription.Text);
                }
                else
                {
                    return new AccessGroup(m_AccessGroup.OrgUnit,
                                              textBoxAccessGroupName.Text,
                                              m_AccessGroup.Id,
                                              textBoxAccessGroupDescription.Text);
                }
            }
        }

        //------------------------------------------------------------------

        #endregion

        //------------------------------------------------------------------

        #region Private Properties

        //------------------------------------------------------------------

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Group_General; }
        }

        //------------------------------------------------------------------

        private UserManagementEditor Editor
        {
            // Resolved through AdminConsoleServices on every read, not cached.
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        //------------------------------------------------------------------

        private bool CanChangeOrgUnit
        {
            // Evaluated afresh on every read. UpdateOrgUnitControl, HasSomethingChanged and
            // ModifiedAccessGroup all call it, so they agree on whether the selector's value
            // counts.
            get
            {
                // Only the other/common Org Unit can reassign an access group 
                if (LogonData.ActiveOrgUnitId != UserManagerConst.COMMON_ORG_UNIT_ID)
                    return false;

                //  If org units are disabled, then the user cannot assign an access group to an 
                //  organisational unit
                if (!Editor.AreOrgUnitsEnabled)
                    return false;

                //  Don't show control if no access group exists
                if (m_AccessGroup == null)
                    return false;

                //  If everything ok, show org unit selection control
                return true;
            }
        }

        //------------------------------------------------------------------

        #endregion
        
        //------------------------------------------------------------------

        #region User Control Methods

        //------------------------------------------------------------------

        private void EnableDisableControls()
        {
            // The flag is raised before any Text is written so the handlers skip
            // UpdateModifiedState. The finally block lowers it even if a property setter throws.
            m_Initializing = true;
            try
            {
                if (m_AccessGroup == null)
                {
                    // With no group, both boxes are disabled and emptied so text from the previous
                    // group is not left on screen.
                    textBoxAccessGroupName.Enabled = false;
                    textBoxAccessGroupName.Text = string.Empty;
                    textBoxAccessGroupDescription.Enabled = false;
                    textBoxAccessGroupDescription.Text = string.Empty;
                }
                else
                {
                    textBoxAccessGroupName.Enabled = true;
                    textBoxAccessGroupName.Text = m_AccessGroup.Name;

                    textBoxAccessGroupDescription.Enabled = true;
                    textBoxAccessGroupDescription.Text = m_AccessGroup.Description;
                }
            }
            finally
            {
                m_Initializing = false;
            }
        }

        //------------------------------------------------------------------

        private void ShowOrganizationalUnitControls(bool show)
        {
            orgUnitSelectionControl.Visible = show;
            labelOrgUnitInfo.Visible = show;
            labelOrgUnit.Visible = show;
        }

        //------------------------------------------------------------------

        private void UpdateOrgUnitControl()
        {
            // When the selector is not allowed, all three org unit controls are hidden and the
            // selector keeps its old value, which is harmless because every reader also checks
            // CanChangeOrgUnit.
            if (!CanChangeOrgUnit)
            {
                ShowOrganizationalUnitControls(false);
                return;
            }

            // get all available OUs from service
            orgUnitSelectionControl.AvailableOrgUnits = CmUserAccess.AllOrgUnits;

            // The list of available units is assigned before the group's own unit is preselected.
            orgUnitSelectionControl.SelectedOrgUnitId = m_AccessGroup.OrgUnit;
            ShowOrganizationalUnitControls(true);
        }

        //------------------------------------------------------------------

        public override bool HasSomethingChanged()
        {
            // Without a group nothing can have changed.
            if (m_AccessGroup == null)
                return false;

            string currentName = textBoxAccessGroupName.Text;
            string currentDescription = textBoxAccessGroupDescription.Text;

            string origName = m_AccessGroup.Name;
            string origDescription = m_AccessGroup.Description;

            bool changed = false;
            // Any one difference is enough. For example, a name changed from "Lab" to "Lab2"
            // yields true whatever the description is, while a different selected org unit counts
            // only when CanChangeOrgUnit holds.
            changed = (currentName != origName) || (currentDescription != origDescription) || 
                (CanChangeOrgUnit && orgUnitSelectionControl.SelectedOrgUnitId != m_AccessGroup.OrgUnit);

            return changed;
        }

        //------------------------------------------------------------------

        private bool CheckValidNameAndUpdateErrorState()
        {
            string name = textBoxAccessGroupName.Text;
            // Validity is decided by AccessGroup.IsValidAccessGroupName. A failure sets the
            // resource message on the name box, and a success clears the whole provider, which
            // serves only that box.
            if (!AccessGroup.IsValidAccessGroupName(name))
            {
                errorProviderAccessGroupName.SetError(
                        textBoxAccessGroupName, Resources.ERR_INVALID_ACCESS_GROUP_NAME);
                return false;
            }
            else
            {
                errorProviderAccessGroupName.Clear();
                return true;
            }
        }

        //------------------------------------------------------------------

        public override bool CheckForValidInputAndUpdateData()
        {
            // The name is checked first. Only a valid name reaches the base check, which in
            // EditControlBase returns true.
            bool valid = CheckValidNameAndUpdateErrorState();
            if (!valid)
                return false;

            return base.CheckForValidInputAndUpdateData();
        }
        
        //------------------------------------------------------------------

        private void textBoxAccessGroupName_TextChanged(object sender, EventArgs e)
        {
            // Modified state follows user edits only, but the name is validated on every change,
            // including while loading.
            if (!m_Initializing)
            {
                UpdateModifiedState();
            }

            CheckValidNameAndUpdateErrorState();
        }

        //------------------------------------------------------------------

        private void textBoxAccessGroupDescription_TextChanged(object sender, EventArgs e)
        {
            // Writes made while loading are ignored so they don't mark the page modified.
            if (!m_Initializing)
                UpdateModifiedState();
        }

        //------------------------------------------------------------------

        private void orgUnitSelectionControl_SelectedOrgUnitIdChanged(object sender, EventArgs e)
        {
            // Selector changes made while initializing are ignored, in the same way as text
            // changes.
            if (!m_Initializing)
                UpdateModifiedState();
        }
        
        //------------------------------------------------------------------

        #endregion
    }
}
