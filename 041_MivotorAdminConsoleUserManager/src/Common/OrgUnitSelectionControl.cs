using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Common
{
    /// <summary>
    /// Allows the user to select an organizational unit.
    /// </summary>
    public class OrgUnitSelectionControl : UserControl
    {
        #region Internal format for combobox items

        /// <summary>
        /// Private data type to get better control over the arrangement of the combobox items.
        /// </summary>
        private class ComboItem
        {
            /// <summary>
            /// Id of the organizational unit.
            /// </summary>
            public Guid OrgUnitId { get; set; }

            /// <summary>
            /// Text to display.
            /// </summary>
            public string DisplayText { get; set; }

            /// <summary>
            /// To string method (which is overridden).
            /// </summary>
            public override string ToString()
            {
                string displayText = DisplayText;
                if (displayText == null)
                {
                    // Items added by the SelectedOrgUnitId setter have no name, so the id itself
                    // is shown.
                    displayText = OrgUnitId.ToString();
                }
                return displayText;
            }

        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public OrgUnitSelectionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Fields

        private List<OrgUnit> m_AvailableOrgUnits;
        private bool m_Initializing;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the id of the currently selected organization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid SelectedOrgUnitId
        {
            get
            {
                ComboItem item = comboBoxOrgUnit.SelectedItem as ComboItem;
                if (item == null)
                {
                    // With nothing selected, the common unit's id is reported, so callers never
                    // see an empty id.
                    return UserManagerConst.COMMON_ORG_UNIT_ID;
                }
                return item.OrgUnitId;
            }
            set
            {
                // Is the right value already selected?
                ComboItem selectedItem = comboBoxOrgUnit.SelectedItem as ComboItem;
                // Reassigning the current id is a no-op and raises no event.
                if (selectedItem != null && selectedItem.OrgUnitId == value)
                {
                    return;
                }

                // Initializing. Don't raise events. They will be raised manually at the end of this method.
                m_Initializing = true;
                // The finally resets the flag on every path, including the early return inside the
                // loop and exceptions.
                try
                {
                    // Find the item with the given id and select it.
                    foreach (ComboItem item in comboBoxOrgUnit.Items)
                    {
                        if (item.OrgUnitId == value)
                        {
                            comboBoxOrgUnit.SelectedItem = item;
                            // Returning here skips the manual notification below, and
                            // m_Initializing suppresses SelectedIndexChanged, so selecting an item
                            // already in the list raises no SelectedOrgUnitIdChanged.
                            return;
                        }
                    }

                    // Item not yet there, add it and select it.
                    ComboItem newItem = new ComboItem();
                    newItem.OrgUnitId = value;
                    // This item has no DisplayText, so the combo box shows the raw Guid. That is
                    // how an id missing from AvailableOrgUnits stays visible, sorted among the
                    // named units.
                    comboBoxOrgUnit.Items.Add(newItem);
                    comboBoxOrgUnit.SelectedItem = newItem;

                    // Notify parents an subcontrols.
                    OnSelectedOrgUnitIdChanged(EventArgs.Empty);
                }
                finally
                {
                    m_Initializing = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of organizational units which the user can select from.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<OrgUnit> AvailableOrgUnits
        {
            get
            {
                return m_AvailableOrgUnits;
            }
            set
            {
                // The control keeps its own copy. Later changes to the caller's sequence do not
                // show up here, and the common unit added below goes into the copy, not the
                // caller's collection.
                m_AvailableOrgUnits = value == null ? null : new List<OrgUnit>(value);
                
                // Clean up the list of org units, and change the combo box items accordingly.
                // Importantly, the SelectedOrgUnitId is *not* adjusted when the list changes. The user should
                // see in the combo box that the id is invalid.
                CleanUpOrgUnitList();
                // Clear also drops any item the SelectedOrgUnitId setter added and the current
                // selection, so set SelectedOrgUnitId again after assigning the list.
                RefreshComboItems();
            }
        }

        private void RefreshComboItems()
        {
            // Initializing. Don't raise events.
            m_Initializing = true;
            try
            {
                // Delete old items.
                comboBoxOrgUnit.Items.Clear();

                // Insert new ones.
                if (m_AvailableOrgUnits != null)
                {
                    foreach (OrgUnit unit in m_AvailableOrgUnits)
                    {
                        ComboItem item = new ComboItem();
                        item.OrgUnitId = unit.Id;
                        item.DisplayText = unit.Name;
                        comboBoxOrgUnit.Items.Add(item);
                    }
                }

                // Since Initializing=true, the SelectedOrgUnitId property is not touched. The widget internally
                // selects the first item. This is also good UI behavior, since the control can't let the selection
                // fall through without an org unit id.
            }
            finally
            {
                m_Initializing = false;
            }
        }

        private void CleanUpOrgUnitList()
        {
            // Ensure there is at least one valid org unit.
            if (m_AvailableOrgUnits == null)
            {
                // A null list becomes a list holding only the common unit, so the combo box is
                // never empty.
                m_AvailableOrgUnits = new List<OrgUnit>();
                m_AvailableOrgUnits.Add(OrgUnit.CommonOrgUnit);
                return;
            }

            // Ensure there is a "common" org unit.
            bool hasCommonOrgUnit = false;
            // Any unit flagged as common counts, so a caller-supplied common unit is not
            // duplicated.
            foreach (OrgUnit unit in m_AvailableOrgUnits)
            {
                if (unit.IsCommonOrgUnit)
                {
                    hasCommonOrgUnit = true;
                    break;
                }
            }
            if (!hasCommonOrgUnit)
            {
                // Appending is enough, because the combo box is sorted and ignores list order.
                m_AvailableOrgUnits.Add(OrgUnit.CommonOrgUnit);
            }
        }

        #endregion

        #region Event Handling

        private void comboBoxOrgUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Not initializing already?
            if (m_Initializing)
            {
                // Item changes made by RefreshComboItems and the SelectedOrgUnitId setter run with
                // this flag set and are not reported.
                return;
            }

            OnSelectedOrgUnitIdChanged(e);
        }

        private event EventHandler m_SelectedOrgUnitIdChanged;

        /// <summary>
        /// Occurs when the value of the selected organizational unit changes.
        /// </summary>
        /// <remarks>
        /// The event is not raised when the <see cref="SelectedOrgUnitId"/> property setter selects an item
        /// that is already in the list.
        /// </remarks>
        public event EventHandler SelectedOrgUnitIdChanged
        {
            add
            {
                m_SelectedOrgUnitIdChanged += value;
            }
            remove
            {
                m_SelectedOrgUnitIdChanged -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectedOrgUnitIdChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnSelectedOrgUnitIdChanged(EventArgs e)
        {
            // With no subscribers the delegate is null.
            if (m_SelectedOrgUnitIdChanged != null)
            {
                m_SelectedOrgUnitIdChanged(this, e);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer supported code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrgUnitSelectionControl));
            this.comboBoxOrgUnit = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboBoxOrgUnit
            // 
            resources.ApplyResources(this.comboBoxOrgUnit, "comboBoxOrgUnit");
            this.comboBoxOrgUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOrgUnit.FormattingEnabled = true;
            this.comboBoxOrgUnit.Name = "comboBoxOrgUnit";
            this.comboBoxOrgUnit.Sorted = true;
            this.comboBoxOrgUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxOrgUnit_SelectedIndexChanged);
            // 
            // OrgUnitSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxOrgUnit);
            this.Name = "OrgUnitSelectionControl";
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// The combobox for the orgunit selection.
        /// </summary>
        private ComboBox comboBoxOrgUnit;

        #endregion
    }
}
