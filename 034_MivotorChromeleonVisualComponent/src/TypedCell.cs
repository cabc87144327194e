/*
 * Defines a combo-box grid cell type whose behavior follows the typed value bound to each cell.
 * That value is read from a record property named by the column's mapping name with the binding
 * suffix removed. On initialization the renderer checks whether the value's type offers a choice
 * list. If it does, the renderer shows a drop-down of choices, either editable or choose-only;
 * otherwise it removes the drop-down button and acts as a plain text box. Text that is picked or
 * typed is parsed, validated and formatted through the value and its type using DefaultFormat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Chromeleon.Common.DataTypes;

using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    #region TypedCellModel

    [Serializable]
    public class TypedCellModel : GridComboBoxCellModel
    {
        #region Fields

        /// <summary>
        /// Removed from a column's mapping name to get the record property holding the typed value.
        /// Replace strips every occurrence, so a mapping of Amount_BindingValue reads property
        /// Amount.
        /// </summary>
        public const string BindingExtension = "_BindingValue";
        private static NumericFormatInfo s_NumericFormatInfo;
        #endregion Fields

        #region Construction

        static TypedCellModel()
        {
            // A clone of the default numeric format with units and names turned on. It is shared
            // by all instances and used only to measure numeric text in
            // CalculatePreferredCellSize.
            s_NumericFormatInfo = (NumericFormatInfo.DefaultFormat as FormatInfo).Clone() as NumericFormatInfo;
            s_NumericFormatInfo.UseUnits = true;
            s_NumericFormatInfo.UseNames = true;
        }

        protected TypedCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public TypedCellModel(GridModel grid)
            : base(grid)
        {
            AllowDoubleClickChangeSelectedIndex = false;
        }

        #endregion Construction

        #region Methods

        public override Size CalculatePreferredCellSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            // Only width queries on numeric values are measured here. Height queries and
            // non-numeric or missing values use the base size.
            if (queryBounds == GridQueryBounds.Width)
            {
                IValue val = GetCurrentValue(rowIndex, colIndex);
                if (val != null)
                {
                    INumericValue nval = val as INumericValue;
                    if (nval != null)
                    {
                        // Width is the measured text plus border margins, plus the button bar
                        // width, plus one pixel. For example, text 50 wide, margins 2 and 2, and a
                        // bar 18 wide give 73.
                        string s = nval.ToString(s_NumericFormatInfo);
                        Size txtSize = g.MeasureString(s, style.GdipFont).ToSize();
                        Size size2 = GridMargins.AddMargins(txtSize, Grid.StyleInfoBordersToMargins(style));
                        size2.Width += base.ButtonBarSize.Width + 1;
                        return size2;
                    }
                    else
                    {
                        return base.CalculatePreferredCellSize(g, rowIndex, colIndex, style, queryBounds);
                    }
                }
                else
                {
                    return base.CalculatePreferredCellSize(g, rowIndex, colIndex, style, queryBounds);
                }
            }
            else
            {
                return base.CalculatePreferredCellSize(g, rowIndex, colIndex, style, queryBounds);
            }
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new TypedCellRenderer(control, this);
        }

        #region GridComboBoxCellRenderer Overrides

        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            Size size = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);
            // Widens the base client size by the model's current button bar width, which
            // ApplyTextBoxStyle sets to zero.
            size.Width = size.Width + base.ButtonBarSize.Width;
            return size;
        }

        #endregion GridComboBoxCellRenderer Overrides

        private IValue GetCurrentValue(int rowIndex, int colIndex)
        {
            IValue retVal = null;
            try
            {
                // Reads through the active grid view. Any exception during the lookup yields null,
                // so sizing falls back to the base.
                GridTableControl grid = Grid.ActiveGridView as GridTableControl;
                if (grid != null)
                {
                    Record record = grid.Table.DisplayElements[rowIndex].ParentRecord;
                    if (record != null)
                    {
                        // Maps the grid column index to a visible column, then to its column
                        // descriptor by name, and reads the record property named by the
                        // descriptor's mapping name without the binding suffix.
                        int field_index = grid.TableDescriptor.ColIndexToField(colIndex);
                        GridVisibleColumnDescriptor desc = grid.TableDescriptor.VisibleColumns[field_index];
                        GridColumnDescriptor column_descriptor = grid.TableDescriptor.Columns[desc.Name];
                        string property_name = column_descriptor.MappingName.Replace(BindingExtension, "");
                        retVal = record.GetValue(property_name) as IValue;
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        #endregion Methods
    }

    #endregion TypedCellModel

    #region TypedCellRenderer

    #region NumericCellRenderer

    /// <summary>
    /// OnInitialize chooses text-box or list mode for each cell. Derived renderers change the
    /// choice, the list items or the value lookup through the virtual UseListBox,
    /// ApplyListBoxStyle, CreateListBoxItems and GetCurrentValue.
    /// </summary>
    public class TypedCellRenderer : GridComboBoxCellRenderer
    {
        #region Fields
        /// <summary>
        /// Holds the drop-down button while it is removed in text-box mode, so that list mode can
        /// add it back.
        /// </summary>
        protected GridCellButton m_TempButton;
        protected GridCellModelBase m_Model;
        /// <summary>
        /// TextBox, ComboBox or Invisible. Invisible marks a choose-only list and changes how
        /// OnKeyDown treats F2, Delete and Backspace.
        /// </summary>
        protected CellState m_State = CellState.TextBox;
        /// <summary>
        /// The model's button bar size captured at construction. ApplyListBoxStyle restores it
        /// after ApplyTextBoxStyle has set the model's bar to zero.
        /// </summary>
        protected Size m_ButtonBarSize = Size.Empty;
        #endregion Fields

        #region Construction

        public TypedCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            m_TempButton = DropDownButton;
            m_Model = cellModel;
            m_ButtonBarSize = m_Model.ButtonBarSize;
            // Starting format, used until UseListBox replaces it with the bound value's own
            // format.
            DefaultFormat = FormatInfo.DefaultFormat;
        }

        #endregion Construction

        #region Methods

        #region BaseStyles.GridTextBoxCellRendererBase Overrides


        public override object GetCellValue()
        {
            // Returns the value stored in the grid model, not the text being edited.
            return Grid.Model[this.RowIndex, this.ColIndex].CellValue;
        }

        protected override void OnDrawCellButton(GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            if (!this.IsReadOnly())
                base.OnDrawCellButton(button, g, rowIndex, colIndex, bActive, style);
        }

        protected override void OnShowDropDown()
        {
            if (!this.IsReadOnly())
                base.OnShowDropDown();
        }

        protected override bool OnStartEditing()
        {
            return !this.IsReadOnly() && base.OnStartEditing(); ;
        }
        #endregion GridTextBoxCellRendererBase Overrides
        #region GridComboBoxCellRenderer Overrides
        #region GridComboBox Members
        protected override void OnClick(int rowIndex, int colIndex, System.Windows.Forms.MouseEventArgs e)
        {
            if (!Grid.Focused)
                Grid.Focus();
        }

        protected override bool OnSaveChanges()
        {
            // Check that value is valid
            IValue val = GetCurrentValue();

            if (val != null && val.ChromeleonType != null)
            {
                IType type = val.ChromeleonType;
                // When the change is allowed, the edited text is formatted through the value's
                // type and written to the cell between the two notifications. If NotifyChanging
                // refuses, or the value has no type, base saving runs instead.
                if (CurrentCell.NotifyChanging())
                {
                    string txt = ControlText;
                    Grid.Model[this.RowIndex, this.ColIndex].CellValue = type.Format(txt, DefaultFormat);
                    CurrentCell.NotifyChanged();
                    return true;
                }
            }
            return base.OnSaveChanges();
        }

        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) && !Grid.Focused)
            {
                Grid.Focus();
            }
            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Outside choose-only mode, F2 while editing is marked handled and moves focus into
            // the text box.
            if (m_State != CellState.Invisible && e.KeyCode == Keys.F2 && IsEditing)
            {
                e.Handled = true;
                TextBox.Focus();
            }
            else
            {
                if (m_State == CellState.Invisible)
                {
                    // In choose-only mode, Delete and Backspace are marked handled unless the
                    // value's type allows null. Other keys pass to the base unchanged.
                    bool rtn = true;
                    if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                    {
                        IValue value = GetCurrentValue();
                        if (value != null && value.ChromeleonType != null && value.ChromeleonType.AllowNullValue)
                        {
                            rtn = false;    // keyboard events are handled automatically
                        }
                        e.Handled = rtn;    // if the KeyBoard event cannot be handled, then the key event is NOT handled
                    }
                }
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Set TextBox and ListBox item with text that is same as the ListBox item at index.
        /// </summary>
        /// <param name="index">Index to obtain the "normal" valid item.</param>
        protected override void SynchronizeDisplayText(int index)
        {
            //Clone the value it it supports it
            ICloneable val = GetCurrentValue() as ICloneable;
            // Works on a clone, so parsing the list text leaves the bound value alone. A
            // non-cloneable value uses the base synchronization.
            if (val != null)
            {
                IValue cloned = val.Clone() as IValue;
                if (cloned != null)
                {

                    string display_text = ListBoxPart.Items[index] as string;

                    ITypeNumeric num = cloned.ChromeleonType as ITypeNumeric;
                    // For numeric types without a range, the placeholder that CreateListBoxItems
                    // inserts stands for no value and is parsed as an empty string.
                    if (num != null && num.Range == null
                        && string.Equals(display_text, Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase))
                    {
                        display_text = string.Empty;
                    }

                    cloned.Parse(display_text, this.DefaultFormat);

                    // The control shows the parsed value re-formatted with DefaultFormat, not the
                    // raw list text.
                    this.ControlValue = cloned.ToString(this.DefaultFormat);
                    ListBoxPart.SelectedIndex = index;
                }
            }
            else
            {
                base.SynchronizeDisplayText(index);
            }
        }

        /// <summary>
        /// Set TextBox and ListBox item with text that is same as the ListBox item.
        /// </summary>
        protected override void ListBoxMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            IValue currentValue = GetCurrentValue();
            ICloneable val = currentValue as ICloneable;
            // Uses the same clone, placeholder and parse steps as SynchronizeDisplayText, then
            // closes the drop-down as Done. If no item is selected or the clone is not an IValue,
            // nothing happens; a non-cloneable value uses the base handler.
            if (currentValue != null && val != null)
            {
                IValue cloned = val.Clone() as IValue;
                if (ListBoxPart.SelectedItem != null && cloned != null)
                {
                    string selectedText = ListBoxPart.SelectedItem.ToString();

                    ITypeNumeric num = currentValue.ChromeleonType as ITypeNumeric;
                    if (num != null && num.Range == null
                        && string.Equals(selectedText, Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase))
                    {
                        selectedText = string.Empty;
                    }

                    cloned.Parse(selectedText, this.DefaultFormat);

                    this.ControlValue = cloned.ToString(DefaultFormat);
                    CurrentCell.CloseDropDown(PopupCloseType.Done);
                }
            }
            else
            {
                base.ListBoxMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Validate value in grid control.
        /// </summary>
        protected override bool OnValidate()
        {
            IValue val = GetCurrentValue();
            if (val != null)
            {
                string text = ControlText;
                ITypeNumeric num = val.ChromeleonType as ITypeNumeric;
                if (num != null && num.Range == null
                    && string.Equals(text, Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase))
                {
                    text = string.Empty;
                }
                // Validation is done by the value itself. On failure its message goes into both
                // ErrorMessage and Exception; on success both are cleared.
                ParseResult pResult = val.Validate(text);
                if (pResult.Success)
                {
                    CurrentCell.Exception = null;
                    CurrentCell.ErrorMessage = string.Empty;
                    return true;
                }
                else
                {
                    CurrentCell.ErrorMessage = pResult.Message;
                    CurrentCell.Exception = new Exception(pResult.Message);
                    return false;
                }
            }
            else
            {
                return base.OnValidate();
            }
        }

        /// <summary>
        /// Change style.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        protected override void OnInitialize(int rowIndex, int colIndex)
        {
            // Setup supposed style
            base.OnInitialize(rowIndex, colIndex);

            // UseListBox runs before either style method because it sets DefaultFormat, which list
            // building and later parsing use.
            if (UseListBox())
            {
                ApplyListBoxStyle();
            }
            else
            {
                ApplyTextBoxStyle();
            }
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            // While the list is open, each wheel event scrolls exactly one item: down for a
            // negative Delta, up otherwise. The event is then consumed; when the list is closed,
            // false leaves it unhandled.
            if (this.IsDroppedDown)
            {
                if (e.Delta < 0)
                {
                    ListBoxPart.TopIndex += 1;
                }
                else
                {
                    ListBoxPart.TopIndex -= 1;
                }
                return true;
            }
            return false;
        }

        #endregion GridComboBox Members
        #endregion GridComboBoxCellRenderer Overrides


        #endregion Methods

        #region Protected Properties

        /// <summary>
        /// Get the default format.
        /// </summary>
        protected FormatInfo DefaultFormat
        {
            get;
            set;
        }
        #endregion Protected Properties

        #region Protected Utility Methods


        /// <summary>
        /// Determine if we should use list box for display.
        /// </summary>
        /// <returns>true if we should use ListBox</returns>
        protected virtual bool UseListBox()
        {
            bool retVal = false;
            IValue val = GetCurrentValue();
            if (val != null)
            {
                // Side effect: replaces DefaultFormat with a culture-sensitive format built from
                // the value's default format info, whether or not a list is used.
                DefaultFormat = new FormatInfo(FormatInfo.From(val.DefaultFormatInfo));
                DefaultFormat.CultureInvariant = false;
                if (val.ChromeleonType != null && val.ChromeleonType.UserInterfaceHelper != null)
                {
                    // List mode needs a type with a user interface helper that asks for a choice
                    // list. Anything else, including a null value, gives text-box mode.
                    if (val.ChromeleonType.UserInterfaceHelper.UseChoiceList)
                    {
                        retVal = true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Setup ComboBox style.
        /// </summary>
        protected virtual void ApplyListBoxStyle()
        {
            IValue val = GetCurrentValue();
            if (val != null)
            {
                // Restores the saved bar size, then removes and re-adds the drop-down button so
                // that it is present once.
                m_Model.ButtonBarSize = m_ButtonBarSize;

                RemoveButton(m_TempButton);
                if (m_TempButton != null)
                    AddButton(m_TempButton);

                ListBoxPart.DataSource = this.CreateListBoxItems();

                // A type that cannot be typed into gives the choose-only Invisible state;
                // otherwise the list is an editable combo box. This dereferences the type and its
                // helper, which UseListBox checks on the OnInitialize path.
                if (!val.ChromeleonType.UserInterfaceHelper.UseTypeInEditor)
                    this.m_State = CellState.Invisible;
                else
                    this.m_State = CellState.ComboBox;
            }
            return;
        }

        /// <summary>
        /// Used to create the list for list box.
        /// </summary>
        /// <returns>A list containing elements to be displayed by list box.</returns>
        protected virtual IList<string> CreateListBoxItems()
        {
            List<string> retVal = new List<string>();
            IValue val = GetCurrentValue();
            if (val != null)
            {
                IList<string> choices = val.ChromeleonType.UserInterfaceHelper.GetChoiceList(DefaultFormat);
                // When there are choices and the type allows null, one empty choice is removed and
                // the placeholder goes first. For example, an empty string, Low, High becomes
                // placeholder, Low, High. The list returned by GetChoiceList is changed in place.
                if (choices.Count > 0 && val.ChromeleonType.AllowNullValue)
                {
                    if (choices.Contains(string.Empty))
                        choices.Remove(string.Empty);

                    choices.Insert(0, Resources.CustomListEmptyField);
                }
                retVal.AddRange(choices);
            }
            return retVal;
        }

        /// <summary>
        /// Setup TextBox style.
        /// </summary>
        protected void ApplyTextBoxStyle()
        {
            // Re-reads the drop-down button before removing it, so list mode can restore it. The
            // text box shrinks to 10 by 10 and the model's bar size becomes zero.
            m_TempButton = DropDownButton;
            if (m_TempButton != null)
                RemoveButton(m_TempButton);
            this.TextBox.Size = new System.Drawing.Size(10, 10);
            this.m_Model.ButtonBarSize = new System.Drawing.Size(0, 0);
            this.m_State = CellState.TextBox;
            return;
        }

        /// <summary>
        /// Gets the value bound to the current cell.
        /// </summary>
        /// <returns></returns>
        protected virtual IValue GetCurrentValue()
        {
            // Uses the same column-to-property mapping as TypedCellModel.GetCurrentValue, but on
            // Grid itself and without catching exceptions. Returns null when the grid is not a
            // GridTableControl or the row has no record.
            GridTableControl grid = Grid as GridTableControl;
            if (grid != null)
            {
                Record record = grid.Table.DisplayElements[this.RowIndex].ParentRecord;
                if (record != null)
                {
                    int field_index = grid.TableDescriptor.ColIndexToField(this.ColIndex);
                    GridVisibleColumnDescriptor desc = grid.TableDescriptor.VisibleColumns[field_index];
                    GridColumnDescriptor column_descriptor = grid.TableDescriptor.Columns[desc.Name];
                    string property_name = column_descriptor.MappingName.Replace(TypedCellModel.BindingExtension, "");
                    return record.GetValue(property_name) as IValue;
                }
            }
            return null;
        }
        #endregion Protected Utility Methods
    }

    #endregion NumericCellRenderer

    #endregion TypedCellRenderer
}
