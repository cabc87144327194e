/*
 * Edits a method-name cell. It uses an editable combo box filled from the MethodCellModel's names
 * for the cell's column, or a plain text box when the grid or cell is read-only or that list is
 * empty. A name picked from the list is written to the control and confirmed at once. Validation
 * accepts empty text, or a listed name within the model's length limit. The two resource texts for
 * creating a processing method and an instrument method are never written to the text box and are
 * not saved.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    using Mivotor.Chromeleon;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.SequenceEditorControl.Properties;
    using Syncfusion.Windows.Forms.Grid;
    using Syncfusion.Windows.Forms.Grid.Grouping;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Forms;

    internal class MethodCellRenderer : TypedCellRenderer
    {
        public MethodCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            // Keeps the names in the order the model supplies them.
            ListBoxPart.Sorted = false;
        }

        /// <summary>
        /// Drops writes while the control shows either create text.
        /// </summary>
        protected override string TextBoxText
        {
            get { return base.TextBoxText; }
            set
            {
                if (this.IsControlTextEqual)
                {
                    base.TextBoxText = value;
                }
            }
        }

        /// <summary>
        /// With a create text in the control, success is reported without saving; otherwise the
        /// base save decides.
        /// </summary>
        protected override bool OnSaveChanges()
        {
            return !this.IsControlTextEqual || base.OnSaveChanges();
        }

        /// <summary>
        /// A click on an item both picks the name and commits it, because ConfirmChanges follows
        /// immediately.
        /// </summary>
        protected override void ListBoxMouseUp(object sender, MouseEventArgs e)
        {
            if (this.ListBoxPart.SelectedItem != null)
            {
                this.ControlValue = this.ListBoxPart.SelectedItem.ToString();
                // End Edit Mode in Grid
                this.CurrentCell.ConfirmChanges();
            }
            else
            {
                // Standard case
                base.ListBoxMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Maps the renderer's grid column index to a field index and returns that visible column's
        /// name. The name keys the model's name lists and the header lookup.
        /// </summary>
        private string GetColumnMappingName()
        {
            GridTableControl gridTable = this.Grid as GridTableControl;
            int colIndex = gridTable.TableDescriptor.ColIndexToField(ColIndex);
            return gridTable.TableDescriptor.VisibleColumns[colIndex].Name;
        }

        /// <summary>
        /// Header text shown in validation error messages.
        /// </summary>
        private string GetColumnCaption(string mappingName)
        {
            GridTableControl gridTable = this.Grid as GridTableControl;
            return gridTable.TableDescriptor.Columns[mappingName].HeaderText;
        }

        /// <summary>
        /// Chooses the editor each time the style is applied. The list source is set only when
        /// names exist, so an empty list leaves the previous source in place and shows the text
        /// box.
        /// </summary>
        protected override void ApplyStyle()
        {
            var value = this.CurrentTypedValue;
            bool allowComboBox = !Grid.Model.ReadOnly && !CurrentStyle.ReadOnly;
            if (allowComboBox)
            {
                // if the list is empty, simply show the textbox
                var cellModel = this.Model as MethodCellModel;
                var methodNames = cellModel.GetStrings(GetColumnMappingName());
                allowComboBox = methodNames.Count > 0;
                if (allowComboBox)
                {
                    this.ListBoxPart.DataSource = methodNames;
                }
            }

            if (allowComboBox)
            {
                ApplyListBoxStyle(value);
            }
            else
            {
                ApplyTextBoxStyle();
            }
        }

        /// <summary>
        /// Sets no list source, because ApplyStyle already did; the typed value is not used.
        /// </summary>
        protected override void ApplyListBoxStyle(IValue typedValue)
        {
            m_State = CellState.EditableComboBox;
            this.Model.ButtonBarSize = m_ButtonBarSize;
            RemoveButton(m_TempButton);
            if (m_TempButton != null)
            {
                AddButton(m_TempButton);
            }

            SupportsFocusControl = true;
        }



        /// <summary>
        /// Example: with names [A, B] and a limit of 10, "A" and "" pass. "C" fails with the
        /// invalid-name text, and an 11-character name fails with the too-long text, each formatted
        /// with the column header. When the base fails, false is returned without changing the cell
        /// error.
        /// </summary>
        protected override bool OnValidate()
        {
            var result = base.OnValidate();
            if (result)
            {
                var cellModel = this.Model as MethodCellModel;
                var columnMappingName = GetColumnMappingName();
                IList<string> list = cellModel.GetStrings(columnMappingName);
                if (this.ControlText.Length == 0 ||
                    (list.Contains(this.ControlText) && this.ControlText.Length <= cellModel.MaximumMethodNameLength))
                {
                    this.CurrentCell.Exception = null;
                    this.CurrentCell.ErrorMessage = null;
                    return true;
                }
                else
                {
                    var txt = this.ControlText.Length > cellModel.MaximumMethodNameLength ?
                        Resources.MethodNameExceedsMaximumLength : Resources.InvalidMethodName;
                    var err = string.Format(CultureInfo.CurrentCulture, txt, GetColumnCaption(columnMappingName));

                    this.CurrentCell.ErrorMessage = err;
                    this.CurrentCell.Exception = new Exception(this.CurrentCell.ErrorMessage);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the control text matches neither create text, compared in the current culture.
        /// </summary>
        private bool IsControlTextEqual
        {
            get
            {
                return !string.Equals(this.ControlText, Resources.CreateProcessingMethod, StringComparison.CurrentCulture) &&
                 !string.Equals(this.ControlText, Resources.CreateInstrumentMethod, StringComparison.CurrentCulture);
            }
        }
    }
}
