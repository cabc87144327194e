/*
 * Shows enum cell values in a combo box as the strings their TypeConverter produces, and lets
 * other values be edited as plain text. On initialization the renderer picks a list-box mode for
 * enum values and a text-box mode for empty or non-enum values, and records the choice in m_State,
 * which later decides how clicks and Delete or Backspace keys are handled. Values go from enum to
 * string through the converter in GetFormattedText and the list building. The way back from string
 * to enum runs through the same converter in OnSaveChanges, OnValidate, SynchronizeDisplayText and
 * ListBoxMouseUp. The renderer switches the model's ButtonBarSize between modes, and the model
 * adds that width to the cell's preferred size. Read-only cells draw no button, open no drop-down
 * and refuse editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    //-------------------------------------------------------------------EnumCellModel

    [Serializable]
    public class EnumCellModel : GridComboBoxCellModel
    {
        /// <summary>
        /// Creates a new instance from Serialization
        /// </summary>
        protected EnumCellModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// Instantiates a new instance of EnumCellModel and assigns it to its grid.
        /// </summary>
        /// <param name="grid">The GridModel that is associated with this GridCellModelBase</param>
        public EnumCellModel(GridModel grid)
            : base(grid)
        {
            // Keeps a double click from stepping the selected item.
            AllowDoubleClickChangeSelectedIndex = false;
        }

        /// <summary>
        /// Creates a renderer that can paint this cell.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new EnumCellRenderer(control, this);
        }

        /// <summary>
        /// Gets the formatted string representation of the specified value if they are enums
        /// </summary>
        /// <param name="style"></param>
        /// <param name="value"></param>
        /// <param name="textInfo"></param>
        /// <returns></returns>
        public override string GetFormattedText(GridStyleInfo style, object value, int textInfo)
        {
            // Only non-null enum values use their type converter, so a custom converter on the
            // enum decides the shown text; everything else is formatted by the base class.
            if ((value != null) && value.GetType().IsEnum)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(value);
                // If the converter does not return a string, the cast yields null.
                return converter.ConvertTo(value, typeof(string)) as string;
            }

            return (base.GetFormattedText(style, value, textInfo));
        }

        /// <summary>
        /// Overriden to add extra space for the button, onmy if the button is visible
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <param name="style"></param>
        /// <param name="queryBounds"></param>
        /// <returns></returns>
        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            // Adds the model's current button bar width, which ApplyTextBoxStyle sets to zero, so
            // text-box cells get no extra room; e.g. a base width of 80 and a bar of 16 give 96.
            Size size = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);

            size.Width += base.ButtonBarSize.Width;
            return size;
        }
    }
    //----------------------------------------------------------------------EnumCellRenderer
    public class EnumCellRenderer : GridComboBoxCellRenderer
    {
        /// <summary>
        /// Current mode, set only by ApplyListBoxStyle and ApplyTextBoxStyle.
        /// </summary>
        private CellState m_State;
        /// <summary>
        /// Holds the drop-down button so it can be removed in text-box mode and added back in
        /// list-box mode.
        /// </summary>
        private GridCellButton m_TempButton;
        /// <summary>
        /// Button bar size taken from the model at construction; list-box mode restores it after
        /// text-box mode has zeroed the model's value.
        /// </summary>
        private Size m_ButtonBarSize = Size.Empty;
        /// <summary>
        /// Converted names of m_LocalizedType's standard values, rebuilt only when the enum type
        /// changes.
        /// </summary>
        private List<string> m_LocalizedStrings = new List<string>();
        private GridCellModelBase m_Model;
        private Type m_LocalizedType;

        //----------------------------------------------------------------------EnumCellRenderer
        public EnumCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            m_TempButton = DropDownButton;
            m_Model = cellModel;
            m_ButtonBarSize = m_Model.ButtonBarSize;
        }

        /// <summary>
        /// Read-only cells get no drop-down button drawn.
        /// </summary>
        protected override void OnDrawCellButton(GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            if (IsReadOnly() == false)
            {
                base.OnDrawCellButton(button, g, rowIndex, colIndex, bActive, style);
            }
        }

        protected override void OnShowDropDown()
        {
            if (IsReadOnly() == false)
            {
                base.OnShowDropDown();
            }
        }

        /// <summary>
        /// Returning false keeps a read-only cell out of edit mode.
        /// </summary>
        protected override bool OnStartEditing()
        {
            if (IsReadOnly() == false)
            {
                return base.OnStartEditing();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Converts enum values to string if custom enum converter is used
        /// Otherwise just calls base class
        /// </summary>
        /// <returns></returns>
        protected override bool OnSaveChanges()
        {
            // The stored value supplies the enum type that the edited text is converted back into.
            object obj = Grid.Model[RowIndex, ColIndex].CellValue;
            if (obj != null && obj.GetType().IsEnum)
            {
                var converter = TypeDescriptor.GetConverter(obj.GetType());
                // The value is written only when the change is allowed by NotifyChanging and the
                // text is non-empty; NotifyChanged follows the write. Any other case goes to the
                // base save.
                if (converter != null && CurrentCell.NotifyChanging() && (ControlText != null) && (ControlText.Length > 0))
                {
                    GridModel model = Grid.Model;
                    model[RowIndex, ColIndex].CellValue = converter.ConvertFrom(ControlText);
                    CurrentCell.NotifyChanged();
                    return true;
                }
            }

            return base.OnSaveChanges();
        }

        /// <summary>
        /// Base click handling runs only when the cell is not in text-box mode.
        /// </summary>
        protected override void OnClick(int rowIndex, int colIndex, System.Windows.Forms.MouseEventArgs e)
        {
            // User should only be able to pick from the list ( when cell is in readonly mode )
            if (m_State != CellState.TextBox)
            {
                base.OnClick(rowIndex, colIndex, e);
            }
        }

        protected override bool OnValidate()
        {
            // The cell is valid when ControlText converts to a non-null value of the stored
            // value's type.
            object val = Grid.Model[RowIndex, ColIndex].CellValue;

            // An empty cell has no type to convert to, so the base class validates it.
            if (val == null)
            {
                return base.OnValidate();
            }
            Type type = val.GetType();

            TypeConverter converter = TypeDescriptor.GetConverter(type);
            object obj = converter.ConvertFrom(ControlText);

            if (obj != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For an enum value the list item at index is converted back to the enum and both value
        /// and text are set; a null conversion throws instead of keeping a partial change.
        /// </summary>
        protected override void SynchronizeDisplayText(int index)
        {
            object val = ControlValue;
            Type type = val.GetType();

            if (type.IsEnum)
            {
                var converter = TypeDescriptor.GetConverter(type);
                var text = ListBoxPart.Items[index] as string;
                var newVal = converter.ConvertFrom(text);

                if (newVal != null)
                {
                    ControlValue = newVal;
                    ControlText = text;
                }
                else
                {
                    throw new Exception("Failed to convert enum");
                }
            }
            else
            {
                base.SynchronizeDisplayText(index);
            }
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Outside text-box mode, Delete and Backspace are marked handled so the chosen value
            // cannot be erased; the base still sees the event with Handled set.
            if (m_State != CellState.TextBox && (e.KeyCode == System.Windows.Forms.Keys.Delete || e.KeyCode == System.Windows.Forms.Keys.Back))
            {
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        //---------------------------------------------------------------------ListBoxMouseUp
        protected override void ListBoxMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // For enum values the selected string is converted and stored, and the drop-down
            // closes as done without the base handler; an empty selection closes it with the value
            // unchanged.
            object val = Grid.Model[RowIndex, ColIndex].CellValue;
            if (val.GetType().IsEnum)
            {
                string stringValue = null;
                if (ListBoxPart.SelectedItem != null)
                {
                    stringValue = ListBoxPart.SelectedItem.ToString();
                }

                if (stringValue != null && stringValue.Length > 0)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(val.GetType());
                    object result = converter.ConvertFrom(stringValue);
                    ControlValue = result;
                }

                CurrentCell.CloseDropDown(PopupCloseType.Done);
                return;
            }//if

            base.ListBoxMouseUp(sender, e);
        }

        protected override void OnInitialize(int rowIndex, int colIndex)
        {
            // The base initialization runs first, then the stored value decides the mode: an enum
            // gets the list, while null or any other type gets the text box.
            base.OnInitialize(rowIndex, colIndex);

            if (Grid.Model[rowIndex, colIndex].CellValue != null)
            {
                if (ControlValue.GetType().IsEnum)
                {
                    ApplyListBoxStyle();
                }
                else
                {
                    ApplyTextBoxStyle();
                }
            }
            else
            {
                ApplyTextBoxStyle();
            }
        }

        /// <summary>
        /// While the list is open, a wheel turn scrolls it one item (negative delta moves down) and
        /// the event is consumed; a closed list returns false.
        /// </summary>
        public override bool ProcessMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            if (IsDroppedDown)
            {
                if (e.Delta < 0)
                {
                    ListBoxPart.TopIndex++;
                }
                else
                {
                    ListBoxPart.TopIndex--;
                }
                return true;
            }

            return false;
        }

        private void ApplyListBoxStyle()
        {
            // Restores the bar width and removes the button before adding it back, so switching
            // modes repeatedly leaves one button.
            m_Model.ButtonBarSize = m_ButtonBarSize;
            RemoveButton(m_TempButton);
            if (m_TempButton != null)
            {
                AddButton(m_TempButton);
            }

            // Cells of the same enum type reuse the cached strings; a cell of another enum type
            // rebuilds them.
            if (ControlValue.GetType() != m_LocalizedType)
            {
                m_LocalizedType = ControlValue.GetType();
                m_LocalizedStrings.Clear();

                var converter = TypeDescriptor.GetConverter(ControlValue);
                var enumValues = converter.GetStandardValues();

                foreach (object val in enumValues)
                {
                    // Standard values whose name is "UnknownEnumValue" are left out of the list.
                    if (!val.ToString().Equals("UnknownEnumValue"))
                    {
                        string localizedStr = converter.ConvertTo(val, typeof(string)) as string;
                        m_LocalizedStrings.Add(localizedStr);
                    }
                }
            }

            ListBoxPart.DataSource = m_LocalizedStrings;
            // Disabling the text box and using the exclusive style restrict input to list picks.
            DisableTextBox = true;
            CurrentStyle.DropDownStyle = GridDropDownStyle.Exclusive;

            m_State = CellState.ComboBox;
        }

        private void ApplyTextBoxStyle()
        {
            // Re-reads the drop-down button so m_TempButton holds it for a later
            // ApplyListBoxStyle.
            m_TempButton = DropDownButton;
            // Remove drop down button when state is textbox
            // Since the type will not be switched that often, is ok to just modify button each time
            if (m_TempButton != null)
            {
                RemoveButton(m_TempButton);
            }

            // Need this to overcome grid not resetting textbox size when style is changed
            TextBox.Size = new Size(10, 10);
            // Zero width means OnQueryPrefferedClientSize adds nothing for the hidden button.
            m_Model.ButtonBarSize = new Size(0, 0);
            DisableTextBox = false;
            // Editable style allows free text entry.
            CurrentStyle.DropDownStyle = GridDropDownStyle.Editable;

            m_State = CellState.TextBox;
        }
    }
}
