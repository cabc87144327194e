using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.CustomVariableManager.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Control class to handle the custom field type List.
    /// </summary>
    internal class ListControl : BaseTypeControl, ITypeControl
	{
        /// <summary>
        /// Gets the current custom field's type.
        /// </summary>
        /// <returns>The custom field's type.</returns>
        public IType GetCustomType()
        {
            return m_TypeList;
        }

        #region Private variables

        /// <summary>
        /// Placeholder list with no entries and no default, used until UpdateControls supplies the
        /// field's type.
        /// </summary>
        private TypeNumeric m_TypeList = new TypeNumeric(null, null, 0, string.Empty, new DiscreteValueCollection<double>());
        private bool m_HandleControlEvents = true;
        private DataGridViewRow m_EmptyValueRow = new DataGridViewRow();

        private IContainer components;
        private Label m_LabelListItems;
        private DataGridView m_GridControl;
        private Button m_AddItem;
        private Button m_Delete;
        private Button m_MoveUp;
        private Button m_MoveDown;
        private ContextMenuStrip m_ContextMenuStrip;
        private ToolStripMenuItem m_SetAsDefaultMenuItem;
        private Label m_DefaultLabel;
        private Label m_DefaultValue;
        private ErrorProvider m_ErrorProvider;

        #endregion

        /// <summary>
        /// The constructor for the ListControl
        /// </summary>
        public ListControl()
        {
            InitializeComponent();
            InitializeGridControl();
            this.AllowEditing = true; // The whole control can be edited by default.
        }

        /// <summary>
        /// Initializes the grid with the proper columns.
        /// </summary>
        private void InitializeGridControl()
        {
            //add the headers to the grid control
            m_GridControl.Columns.Add(string.Empty, Resources.GridCaption);

            m_GridControl.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Hidden until the type allows empty values; UpdateEmptyValue toggles it.
            m_EmptyValueRow = new DataGridViewRow
            {
                Height = 20,
                ReadOnly = true,
                DefaultCellStyle = { BackColor = Color.LightGray },
                Visible = false
            };

            // Placeholder for the empty entry: value 0 with an empty name. Its value counts as
            // taken in FindFirstAvailableValue even while the row is hidden.
            var discreteValue = new DiscreteValue<double>(0, string.Empty);

            m_EmptyValueRow.Cells.Add(new DataGridViewTextBoxCell
            {
                Value = Resources.Empty,
                Tag = discreteValue
            });

            // With the empty placeholder type, this leaves only the hidden empty row and the
            // buttons disabled.
            UpdateUIControls();
        }

	    /// <summary>
        /// Let the User's code set the values used by the customfield.
        /// <para>UsedValues will be also set with GetUsedListValues() helper method</para>
        /// </summary>
	    public IEnumerable<double> UsedValues { get; set; }

        /// <summary>
        /// Update the values in the TypeNumeric with data from UI.
        /// </summary>
        private void UpdateTypeNumericFromUI()
        {
            var discreteValues = m_TypeList.DiscreteValues as DiscreteValueCollection<double>;
            discreteValues.Clear();
            // Row 0 is always the "empty" row, so named entries start at index 1 and the
            // collection is rebuilt in grid order; moving a row changes the stored order.
            for (var i = 1; i < m_GridControl.RowCount; i++) //index 0 contains the "empty" row
            {
                var discreteValue = m_GridControl[0, i].Tag as IDiscreteValue<double>;
                discreteValues.Add(discreteValue);
            }

            // The empty entry is appended after all named entries and only while empty values are
            // allowed, even though its row sits at the top of the grid.
            if (m_TypeList.AllowNullValue)
            {
                discreteValues.Add(m_EmptyValueRow.Cells[0].Tag as IDiscreteValue<double>);
            }

            var discreteDefaultValue = m_DefaultValue.Tag as DiscreteValue<double>;
            // With no default row, the type's previous default is left unchanged.
            if (discreteDefaultValue != null) m_TypeList.Default = discreteDefaultValue.Value;

            m_TypeList.DefaultUnit = string.Empty;
        }

        /// <summary>
        /// Updates the control with the data from CF.
        /// </summary>
        /// <param name="type">The current type. The type should be TypeNumeric for the List.</param>
        public void UpdateControls(IType type)
        {
            var currentType = type as TypeNumeric;
            // Any other type is ignored and the current list stays as shown.
            if (currentType != null)
            {
                m_TypeList = currentType;
                UpdateUIControls();
            }
        }

        /// <summary>
        /// Updates control items with data in the list.
        /// </summary>
        private void UpdateUIControls()
        {
            // Clearing and refilling the grid raises selection events; with the flag off, those
            // handlers do not validate or sync a half-built list.
            m_HandleControlEvents = false;
            m_GridControl.Rows.Clear();
            m_GridControl.Rows.Insert(0, m_EmptyValueRow);

            m_DefaultValue.Text = string.Empty;

            foreach (var discreteValue in m_TypeList.DiscreteValues)
            {
                if (m_TypeList.Default != null && discreteValue.Value.EpsilonEquals(m_TypeList.Default.Value))
                {
                    m_DefaultValue.Text = string.IsNullOrEmpty(discreteValue.Name) ? Resources.Empty : discreteValue.Name;
                    m_DefaultValue.Tag = discreteValue;
                }

                // An entry with an empty name is not shown as a grid row; it becomes the tag of
                // the empty row, so its stored number is kept.
                if (string.IsNullOrEmpty(discreteValue.Name))
                {
                    m_EmptyValueRow.Cells[0].Tag = discreteValue;
                }
                else
                {
                    m_GridControl.Rows.Add(discreteValue.Name);
                    m_GridControl[0, m_GridControl.RowCount - 1].Tag = discreteValue;

                    // UsedValues must be set before UpdateControls runs, or nothing is locked. A
                    // locked row is read-only, which also keeps the Delete button disabled for it.
                    if (UsedValues != null && UsedValues.Contains(discreteValue.Value)) // "empty" can be already set
                    {
                        m_GridControl.Rows[m_GridControl.RowCount - 1].ReadOnly = true;
                        m_GridControl.Rows[m_GridControl.RowCount - 1].DefaultCellStyle.BackColor = Color.LightGray;
                    }
                }
            }

            UpdateEmptyValue();
            ResetDefaultValueIfNeeded();
            UpdateListButtons();

            this.m_HandleControlEvents = true;
            // Runs after events are re-enabled, so a toggled empty row is written back to the
            // type.
            this.ValidateInputs();
        }

        /// <summary>
        /// Updates the according to the state of controls in the grid.
        /// </summary>
        private void UpdateListButtons()
        {
            m_MoveDown.Enabled = false;
            m_MoveUp.Enabled = false;
            m_Delete.Enabled = false;

            // Nothing can be moved or deleted while no cell is current or the empty row is
            // current.
            if (m_GridControl.CurrentRow == m_EmptyValueRow || m_GridControl.CurrentCell == null)
            {
                return;
            }

            m_Delete.Enabled = !m_GridControl.CurrentCell.ReadOnly;
            m_MoveDown.Enabled = m_GridControl.CurrentCell.RowIndex < m_GridControl.RowCount - 1;
            // Index 1 is the first named row; moving up from it would place an entry above the
            // empty row.
            m_MoveUp.Enabled = m_GridControl.CurrentCell.RowIndex > 1; // index 0 contains "empty"
        }

		/// <summary>
		/// Validates all the inputs from the user, shows an error if the input is bad.
		/// </summary>
		/// <returns>True if the all inputs are valid, false otherwise.</returns>
		public bool ValidateInputs()
        {
            var wasEmptyAdded = UpdateEmptyValue();
            var hasError = false;
            var hasValues = false;

            // A hidden empty row is not validated. When it is visible its cell holds the "Empty"
            // caption, so it never gets an error.
            var first = m_EmptyValueRow.Visible ? 0 : 1; //If the empty row is visible, skip it.
            for (var i = first; i <= m_GridControl.RowCount - 1; i++)
            {
                var strValue = (m_GridControl[0, i].Value as string ?? string.Empty).Trim();

                //Trim any user whitespace
                m_GridControl[0, i].Value = strValue.Trim();

                // A selected row may stay empty, so a newly added row can be typed into without an
                // error showing first. Its error appears once the selection moves away.
                if (string.IsNullOrEmpty(strValue) && !m_GridControl.Rows[i].Selected)
                {
                    m_GridControl[0, i].ErrorText = Resources.EmptyValuesAllowedError;
                    hasError = true;

                }
                else
                {
                    m_GridControl[0, i].ErrorText = string.Empty;
                }

                hasValues = true;
            }

            // give priority and only show the other error if the first one does not exists 
            var value = !hasError && hasValues;

            // additional checks that can trigger a custom field control modified
            if (value)
            {
                // A change in empty-row visibility alters the stored list, so the type is rebuilt
                // even when nothing else changed.
                if (wasEmptyAdded) { UpdateTypeNumericFromUI(); }
            }

            return value;
        }

        /// <summary>
        /// Adds a new element to the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnAdd(object sender, EventArgs e)
        {
            this.m_HandleControlEvents = false;
            var firstAvailable = FindFirstAvailableValue();
            // The new row gets an unused number in its tag. It is selected so that an empty name
            // does not show an error yet, and no events are raised until it is edited.
            m_GridControl.Rows.Add(string.Empty);
            m_GridControl[0, m_GridControl.RowCount - 1].Tag = new DiscreteValue<double>(firstAvailable, string.Empty);            
            m_GridControl.Rows[m_GridControl.RowCount - 1].Selected = true;
            m_GridControl.Focus();
            // Adding a row can make a default available when none was set.
            ResetDefaultValueIfNeeded();
            this.m_HandleControlEvents = true;
        }

        /// <summary>
        /// Walk through the double range and return 
        /// the first magic number that it is not used.
        /// </summary>
        /// <returns>the first value that is not in use</returns>
        private double FindFirstAvailableValue()
        {
            var values = new List<double>();

            foreach (DataGridViewRow row in m_GridControl.Rows)
            {
                var tag = row.Cells[0].Tag as IDiscreteValue<double>;
                if (tag != null) { values.Add(tag.Value); }
            }

            var firstAvailable = 0.0d;
            // Counts up from 0 over every row tag, including the empty row. Example: tags 0, 1 and
            // 3 in use give 2.
            while (values.Any(v => v.EpsilonEquals(firstAvailable))) //while "firstAvailable" exists in "values", try next
            {
                firstAvailable++;
            }

            return firstAvailable;
        }

        /// <summary>
        /// Deletes the selected item from the list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnDelete(object sender, EventArgs e)
        {
            // Deletion needs no validation; the remaining rows are pushed to the type at once.
            m_HandleControlEvents = false;
            m_GridControl.Rows.RemoveAt(m_GridControl.CurrentCell.RowIndex);

            ResetDefaultValueIfNeeded();
            UpdateTypeNumericFromUI();
            m_TypeChangedEventManager.RaiseEvent(this);
            m_ControlModifiedEventManager.RaiseEvent(this);

            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Moves the selected item one place up.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnMoveUp(object sender, EventArgs e)
        {
            MoveRow(-1);
        }

        /// <summary>
        /// Moves the selected item one place down.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnMoveDown(object sender, EventArgs e)
        {
            MoveRow(1);
        }

        /// <summary>
        /// Moves the current row up (negative offset) or down (positive offset).
        /// </summary>
        /// <param name="offset">The offset to move the row.</param>
        private void MoveRow(int offset)
        {
            m_HandleControlEvents = false;

            var i = m_GridControl.CurrentCell.RowIndex;
            DataGridViewRow selectedRow = m_GridControl.Rows[i];
            // Remove, then insert at the shifted index; resetting CurrentCell keeps the moved row
            // current for the next move.
            m_GridControl.Rows.Remove(selectedRow);
            m_GridControl.Rows.Insert(i + offset, selectedRow);
            m_GridControl.CurrentCell = m_GridControl[0, i + offset];

            UpdateListButtons();
            m_MoveDown.Focus();

            // Reordering is always reported as a modification, but the type is updated only while
            // all entries are valid.
            if (ValidateInputs())
            {
                UpdateTypeNumericFromUI();
                m_TypeChangedEventManager.RaiseEvent(this);
            }
            m_ControlModifiedEventManager.RaiseEvent(this);

            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Handles events when a new item is selected in the list box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (!m_HandleControlEvents) return;

            for (var i = 0; i < m_GridControl.RowCount; i++)
            {
                if (m_GridControl.Rows[i].Selected)
                {
                    //assign the selected one as current cell the grid knows where to perform the opperations
                    m_GridControl.CurrentCell = m_GridControl[0, i];
                }
            }

            UpdateListButtons();
            ValidateInputs();
        }

        /// <summary>
        /// Sets the data of the Custom Field from the user input.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnControlValidated(object sender, EventArgs e)
        {
            // Bound to both CellValueChanged and the grid's Validated event. TypeChanged is raised
            // only for valid input, while ControlModified is raised either way.
            if (!m_HandleControlEvents || this.m_GridControl.RowCount == 0) return;

            //if something changed, update the custom field
            if (ValidateInputs())
            {
                // Names are copied into the tags before the default check and the rebuild, so the
                // field definition receives the edited names.
                KeepNamesAndValuesInTagsSynchronized();
                ResetDefaultValueIfNeeded();
                UpdateTypeNumericFromUI();
                m_TypeChangedEventManager.RaiseEvent(this);

            }
            m_ControlModifiedEventManager.RaiseEvent(this);
        }

        /// <summary>
        ///  In UI, the tag is also updated with the new name, to keep things tidy and synced (if needed).
        /// </summary>
        private void KeepNamesAndValuesInTagsSynchronized()
        {
            for (var i = 1; i < m_GridControl.RowCount; i++)
            {
                var discreteValue = m_GridControl[0, i].Tag as IDiscreteValue<double>;
                var name = m_GridControl[0, i].Value as string;

                // A new tag carries the edited name with the old number, so renaming an entry
                // never changes the value samples store for it.
                m_GridControl[0, i].Tag = new DiscreteValue<double>(discreteValue.Value, name);
            }
        }

        /// <summary>
        /// Add or remove the empty value from the grid.
        /// </summary>
        /// <returns>True if the "empty" value was just added (changing something in UI), false otherwise.</returns>
        private bool UpdateEmptyValue()
        {
            // Returns true only when visibility actually toggles, so callers resync the type only
            // then.
            if (m_EmptyValueRow.Visible != m_TypeList.AllowNullValue)
            {
                m_EmptyValueRow.Visible = m_TypeList.AllowNullValue;
                ResetDefaultValueIfNeeded();

                // if the default row was made visible, scroll to the top of the grid in order to keep the top row visible.
                if (m_EmptyValueRow.Visible && m_GridControl.RowCount > 0)
                {
                    m_GridControl.FirstDisplayedScrollingRowIndex = 0;
                }

                return true; // changed
            }

            return false;
        }
            
        /// <summary>
        /// Update the default value to be empty if empty value has been added or default value was eliminated.
        /// </summary>
        private void ResetDefaultValueIfNeeded()
        {
            //first condition, empty value not allowed and there is only one value on the grid view (that is the current default value)
            if (!m_TypeList.AllowNullValue && m_GridControl.RowCount == 1)
            {
                m_DefaultValue.Text = string.Empty;
                m_DefaultValue.Tag = null;
                return;
            }

            var firstRow = m_EmptyValueRow.Visible ? 0 : 1; //0 if empty allowed, 1 otherwise.

            // second condition, not empty default value in grid view
            var defaultValue = m_DefaultValue.Tag as DiscreteValue<double>;
            if (defaultValue != null)
            {
                for (var i = firstRow; i < m_GridControl.RowCount; i++)
                {
                    var discreteValue = m_GridControl[0, i].Tag as DiscreteValue<double>;
                    // The default survives if a visible row matches its number; the row's current
                    // name is taken over.
                    if (defaultValue.Value.EpsilonEquals(discreteValue.Value))
                    {
                        m_DefaultValue.Text = m_GridControl[0, i].Value as string;
                        m_DefaultValue.Tag = discreteValue;
                        return;
                    }
                }
            }

            //default value was deleted or empty was added
            if (m_GridControl.RowCount == 0)
            {
                return; //nothing to do.
            }

            // Otherwise the first visible row becomes the default: the empty row when it is shown,
            // else the first named entry.
            m_DefaultValue.Text = m_GridControl[0, firstRow].Value as string;
            m_DefaultValue.Tag = m_GridControl[0, firstRow].Tag;
        }

        /// <summary>
        /// Sets the currently selected value as the default value.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnSetAsDefault(object sender, EventArgs e)
        {
            // A default can be set only while every entry is valid; otherwise the change is only
            // reported as a modification.
            if (!ValidateInputs())
            {
                m_ControlModifiedEventManager.RaiseEvent(this);
                return; // inputs must be valid for setting a default value
            }

            // Uses the current row, which OnSelectionChanged moved to the row picked in the grid
            // or by right-click.
            m_DefaultValue.Text = m_GridControl[0, m_GridControl.CurrentCell.RowIndex].Value as string;
            m_DefaultValue.Tag = m_GridControl[0, m_GridControl.CurrentCell.RowIndex].Tag;
            UpdateTypeNumericFromUI();
            m_TypeChangedEventManager.RaiseEvent(this);
            m_ControlModifiedEventManager.RaiseEvent(this);
        }

        /// <summary>
        /// Is called when this control detects a mouse-up event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">One of the EventArgs.</param>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;   

            var it = m_GridControl.HitTest(e.X, e.Y);

            if (it.RowIndex >= 0)
            {
                // A right-click selects the row under the pointer first, so "Set as default" acts
                // on that row. Clicks on the header or on blank area give RowIndex -1 and show no
                // menu.
                m_GridControl.ClearSelection();
                m_GridControl.Rows[it.RowIndex].Selected = true;
                m_ContextMenuStrip.Show(m_GridControl, e.Location);
            }

        }

        internal void InitializeUsedValues(IDataItem containerItem, ICustomField customField, CustomVariablesContext context)
        {
            UsedValues = GetUsedListValues(containerItem, customField, context);
        }

        private static IEnumerable<double> GetUsedListValues(IDataItem containerItem, ICustomField customField, CustomVariablesContext context)
        {
            var list = new List<double>();

            var sequence = containerItem as ISequence;

            if (sequence != null)
            {
                // In the sequence context only sequence-level values count as used; otherwise the
                // injections' values count.
                if (context.CustomFieldType == CustomFieldContext.Sequence)
                {
                    list.AddRange(GetUsedListValues(sequence.CustomFieldValues, customField));
                }
                else
                {
                    if (sequence.Injections != null)
                    {
                        foreach (var injection in sequence.Injections)
                        {
                            if (injection.CustomFieldValues != null)
                            {
                                list.AddRange(GetUsedListValues(injection.CustomFieldValues, customField));
                            }
                        }
                    }
                }

                // A value used by several items is listed once.
                return list.Distinct();
            }

            var method = containerItem as IProcessingMethod;

            // For a processing method the components' values count as used.
            if (method != null && method.Components != null)
            {
                foreach (var component in method.Components)
                {
                    if (component.CustomFieldValues != null)
                    {
                        list.AddRange(GetUsedListValues(component.CustomFieldValues, customField));
                    }
                }
                    
            }

            return list.Distinct();
        }

        private static IEnumerable<double> GetUsedListValues(ICustomFieldValueCollection customFieldValues, ICustomField customField)
        {
            foreach (CustomFieldValue customFieldValue in customFieldValues)
            {
                // Values of other custom fields are ignored; entries with no numeric value are
                // skipped.
                if (!customFieldValue.CustomField.Equals(customField))
                {
                    continue;
                }

                var numericValue = customFieldValue.Value as INumericValue;

                if (numericValue != null && numericValue.Value != null)
                {
                    yield return numericValue.Value.Value;
                }   
            }
        }

	    #region Keyboard completion
  
        /// <summary>
        /// Processes a command key.
        /// This method overrides Control.ProcessCmdKey.
        /// It allows control key light the custom variable control, to increment or remove the items
        /// </summary>
        /// <param name="msg">The Windows message to process.</param>
        /// <param name="keyData">One of the Keys values that represents the key to process.</param>
        /// <returns>True if the characters has been processed by the control; otherwise, false to enable
        /// normal processing of the character by the Control.</returns>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While a cell is being edited or the grid is read-only, these keys keep their normal
            // meaning.
            if (m_GridControl.ReadOnly || m_GridControl.IsCurrentCellInEditMode) return base.ProcessCmdKey(ref msg, keyData);

            switch (keyData)
            {
                case Keys.Delete:
                case Keys.Shift | Keys.Delete:
                case Keys.Control | Keys.Delete:
                case Keys.Alt | Keys.Delete:
                    {
                        if (m_Delete.Enabled) OnDelete(m_GridControl, EventArgs.Empty);
                        // The key is consumed even when the matching button is disabled, so it
                        // never reaches the grid.
                        return true;
                    }
                case Keys.Insert:                                                             // Insert
                    {
                        if (m_AddItem.Enabled) OnAdd(m_GridControl, EventArgs.Empty);
                        return true;
                    }
                case Keys.Control | Keys.Up:                                                  // Control + Up
                    {
                        if (m_MoveUp.Enabled) OnMoveUp(m_GridControl, EventArgs.Empty);
                        return true;
                    }
                case Keys.Control | Keys.Down:                                                // Control + Down
                    {
                        if (m_MoveDown.Enabled) OnMoveDown(m_GridControl, EventArgs.Empty);
                        return true;
                    }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
            
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListControl));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            m_LabelListItems = new Label();
            m_GridControl = new DataGridView();
            m_ContextMenuStrip = new ContextMenuStrip(components);
            m_SetAsDefaultMenuItem = new ToolStripMenuItem();
            m_AddItem = new Button();
            m_Delete = new Button();
            m_MoveUp = new Button();
            m_MoveDown = new Button();
            m_DefaultLabel = new Label();
            m_DefaultValue = new Label();
            m_ErrorProvider = new ErrorProvider(components);
            ((ISupportInitialize)m_GridControl).BeginInit();
            m_ContextMenuStrip.SuspendLayout();
            ((ISupportInitialize)m_ErrorProvider).BeginInit();
            SuspendLayout();
            // 
            // m_LabelListItems
            // 
            resources.ApplyResources(m_LabelListItems, "m_LabelListItems");
            m_LabelListItems.Name = "m_LabelListItems";
            // 
            // m_GridControl
            // 
            m_GridControl.AllowUserToAddRows = false;
            m_GridControl.BackgroundColor = SystemColors.Control;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = SystemColors.Control;
            dataGridViewCellStyle2.Font = new Font("Tahoma", 8F);
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            m_GridControl.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(m_GridControl, "m_GridControl");
            m_GridControl.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            m_GridControl.MultiSelect = false;
            m_GridControl.Name = "m_GridControl";
            m_GridControl.RowHeadersVisible = false;
            m_GridControl.RowTemplate.Height = 20;
            m_GridControl.RowTemplate.Resizable = DataGridViewTriState.False;
            m_GridControl.CellValueChanged += OnControlValidated;
            m_GridControl.SelectionChanged += OnSelectionChanged;
            m_GridControl.MouseUp += OnMouseUp;
            m_GridControl.Validated += OnControlValidated;
            // 
            // m_ContextMenuStrip
            // 
            m_ContextMenuStrip.ImageScalingSize = new Size(20, 20);
            m_ContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            m_SetAsDefaultMenuItem});
            m_ContextMenuStrip.Name = "m_ContextMenuStrip";
            resources.ApplyResources(m_ContextMenuStrip, "m_ContextMenuStrip");
            // 
            // m_SetAsDefaultMenuItem
            // 
            m_SetAsDefaultMenuItem.Name = "m_SetAsDefaultMenuItem";
            resources.ApplyResources(m_SetAsDefaultMenuItem, "m_SetAsDefaultMenuItem");
            m_SetAsDefaultMenuItem.Click += OnSetAsDefault;
            // 
            // m_AddItem
            // 
            resources.ApplyResources(m_AddItem, "m_AddItem");
            m_AddItem.Name = "m_AddItem";
            m_AddItem.UseVisualStyleBackColor = true;
            m_AddItem.Click += OnAdd;
            // 
            // m_Delete
            // 
            resources.ApplyResources(m_Delete, "m_Delete");
            m_Delete.Name = "m_Delete";
            m_Delete.UseVisualStyleBackColor = true;
            m_Delete.Click += OnDelete;
            // 
            // m_MoveUp
            // 
            resources.ApplyResources(m_MoveUp, "m_MoveUp");
            m_MoveUp.Name = "m_MoveUp";
            m_MoveUp.UseVisualStyleBackColor = true;
            m_MoveUp.Click += OnMoveUp;
            // 
            // m_MoveDown
            // 
            resources.ApplyResources(m_MoveDown, "m_MoveDown");
            m_MoveDown.Name = "m_MoveDown";
            m_MoveDown.UseVisualStyleBackColor = true;
            m_MoveDown.Click += OnMoveDown;
            // 
            // m_DefaultLabel
            // 
            resources.ApplyResources(m_DefaultLabel, "m_DefaultLabel");
            m_DefaultLabel.Name = "m_DefaultLabel";
            // 
            // m_DefaultValue
            // 
            m_DefaultValue.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(m_DefaultValue, "m_DefaultValue");
            m_DefaultValue.Name = "m_DefaultValue";
            // 
            // m_ErrorProvider
            // 
            m_ErrorProvider.ContainerControl = this;
            // 
            // ListControl
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(m_DefaultValue);
            Controls.Add(m_MoveDown);
            Controls.Add(m_DefaultLabel);
            Controls.Add(m_MoveUp);
            Controls.Add(m_Delete);
            Controls.Add(m_AddItem);
            Controls.Add(m_GridControl);
            Controls.Add(m_LabelListItems);
            Name = "ListControl";
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)m_GridControl).EndInit();
            m_ContextMenuStrip.ResumeLayout(false);
            ((ISupportInitialize)m_ErrorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

    }
}
