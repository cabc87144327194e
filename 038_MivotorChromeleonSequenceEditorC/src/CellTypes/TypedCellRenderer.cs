/*
 * Drives the editing of grid cells whose record value is an IValue. On each initialise it looks up
 * that value and switches between a plain text box and a drop-down of the value type's choices,
 * keeping the choice in m_State. In text mode, typed input is checked with IValue.Validate and
 * saved by formatting the text through the value's type. In list mode, a picked item is parsed
 * into a clone of the current value and its binding value is confirmed. The key, click and wheel
 * overrides adapt navigation to the active mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
	internal class TypedCellRenderer : GridComboBoxCellRenderer
	{
		/// <summary>
		/// Holds the current editing mode, which ApplyStyle resets on each initialise; the TextBox
		/// state changes how clicks and Delete/Backspace are handled.
		/// </summary>
		protected CellState m_State = CellState.TextBox;
		/// <summary>
		/// Keeps the drop-down button that text mode removes, so list mode can put the same button
		/// back.
		/// </summary>
		protected GridCellButton m_TempButton;
		/// <summary>
		/// Holds the model's button-bar size captured at construction; list mode restores it
		/// because text mode sets it to zero.
		/// </summary>
		protected System.Drawing.Size m_ButtonBarSize = Size.Empty;
		/// <summary>
		/// Set when Return is released; the next key press outside edit mode clears the cell before
		/// editing starts.
		/// </summary>
		private bool m_ValueEntered;

		protected IValue CurrentTypedValue
		{
			// Walks from the display element at RowIndex to its record, then from ColIndex to the
			// field, the visible column and the column descriptor, and reads that column's value.
			// Returns null when the row has no parent record or when the value is not an IValue.
			get
			{
				var gridTableControl = Grid as GridTableControl;
				var rec = gridTableControl.Table.DisplayElements[RowIndex].ParentRecord;
				if (rec != null)
				{
					var @field = gridTableControl.TableDescriptor.ColIndexToField(ColIndex);
					var column = gridTableControl.TableDescriptor.VisibleColumns[@field];
					var desc = gridTableControl.TableDescriptor.Columns[column.Name];
					return rec.GetValue(desc.Name) as IValue;
				}
				return null;
			}
		}

		public TypedCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
		{
			// Saves the original button and bar size before ApplyStyle can remove or zero them.
			m_TempButton = DropDownButton;
			m_ButtonBarSize = cellModel.ButtonBarSize;
			AlwaysRaiseCellClick = true;
		}

		// ReSharper disable once CyclomaticComplexity
        protected override bool OnSaveChanges()
		{
			var typedVal = CurrentTypedValue;
			if (typedVal != null && typedVal.ChromeleonType != null)
			{
				var type = typedVal.ChromeleonType;
                if(CurrentCell.NotifyChanging())
                {
				    // The edited text is formatted by the value's type with a copy of its default
				    // format info and written straight to the model cell. If NotifyChanging
				    // refuses, or the value has no type, the base save runs instead.
				    Grid.Model[RowIndex, ColIndex].CellValue = type.Format(ControlText, new FormatInfo(FormatInfo.From(typedVal.DefaultFormatInfo)));
				    CurrentCell.NotifyChanged();
    				return true;
                }
			}
            return base.OnSaveChanges();
		}

        protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
		{
			// Clicks on text-mode cells are dropped, so the base combo-box click handling never
			// runs for them.
			if (m_State != CellState.TextBox)
				base.OnClick(rowIndex, colIndex, e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
				m_ValueEntered = true;
            base.OnKeyUp(e);
		}

        protected override void OnKeyDown(KeyEventArgs e)
		{
			// Delete and Backspace are flagged as handled in text mode, but the event still
			// reaches the base handler below.
			if (m_State == CellState.TextBox && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back))
			{
                e.Handled = true;
			}
			// While the text box has focus and no edit is active, Left and Right move to the
			// neighbouring cell and return before the base handler sees the key.
			if (TextBox.Focused && !IsEditing)
			{
				switch (e.KeyCode)
				{
					case Keys.Right:
                        e.Handled = true;
                        e.SuppressKeyPress = true;
						CurrentCell.MoveRight();
						return;
					case Keys.Left:
						e.Handled = true;
						e.SuppressKeyPress = true;
						CurrentCell.MoveLeft();
						return;
				}
			}
			base.OnKeyDown(e);
		}

		protected override void OnBeginEdit()
		{
			base.OnBeginEdit();
			// Caret placement is posted with BeginInvoke so that it runs after the base begin-edit
			// has finished, leaving the caret after the last character.
			if(m_State == CellState.TextBox || m_State == CellState.EditableComboBox)
				Grid.BeginInvoke(new Action(() => TextBox.SelectionStart = TextBox.Text.Length));
		}

        protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// After Return, the next typed character starts a fresh edit: the control value is
			// cleared first, so the key replaces the old content.
			if (m_ValueEntered && !IsEditing)
			{
                Grid.CurrentCell.Renderer.ControlValue = null;
                CurrentCell.BeginEdit();
				m_ValueEntered = false;
			}
			base.OnKeyPress(e);
		}

		protected override void SynchronizeDisplayText(int index)
		{
            var typedValue = CurrentTypedValue;
			// When the binding value is one of the list items, the selected item is parsed and its
			// binding value is written back; while the list is open, confirming waits for it to
			// close. Otherwise, empty text skips the base synchronisation.
			if (typedValue != null && ListBoxPartItemsContains(typedValue.BindingValue))
			{
				IValue listBoxValue;
				if (ListBoxPart.SelectedItem != null
					&& TryCreateTypedValue(GetListBoxPartSelectedItemString(), out listBoxValue))
				{
					ControlValue = listBoxValue.BindingValue;
					if (IsDroppedDown)
						return;
					CurrentCell.ConfirmChanges();
				}
			}
			else
			{
				if (string.IsNullOrEmpty(ControlText))
					return;
			    base.SynchronizeDisplayText(index);
			}
		}

        // ReSharper disable once CyclomaticComplexity
		protected override void ListBoxMouseUp(object sender, MouseEventArgs e)
		{
			IValue listBoxValue;
			// A mouse-up on a parsable item commits it at once; other cases fall back to the base
			// list handling.
			if (ListBoxPart.SelectedItem != null
				&& TryCreateTypedValue(GetListBoxPartSelectedItemString(), out listBoxValue))
			{
				ControlValue = listBoxValue.BindingValue;
				CurrentCell.ConfirmChanges();
			}
			else
				base.ListBoxMouseUp(sender, e);
		}

		/// <summary>
		/// Overridable hooks for item lookup and item text, used by SynchronizeDisplayText and
		/// ListBoxMouseUp.
		/// </summary>
		protected virtual bool ListBoxPartItemsContains(string value)
		{
			return ListBoxPart.Items.Contains(value);
		}

		protected virtual string GetListBoxPartSelectedItemString()
		{
			return ListBoxPart.SelectedItem?.ToString();
		}

        protected override bool OnValidate()
		{
			var typedValue = CurrentTypedValue;
			if (typedValue != null)
			{
				// Validation uses the value's own parser. Success clears any earlier error;
				// failure stores the message both as ErrorMessage and as an Exception and rejects
				// the edit.
				var parseResult = typedValue.Validate(ControlText);
				if (parseResult.Success)
				{
					CurrentCell.Exception = null;
					CurrentCell.ErrorMessage = null;
					return true;
				}
				CurrentCell.ErrorMessage = parseResult.Message;
				CurrentCell.Exception = new Exception(parseResult.Message);
				return false;
			}
			return base.OnValidate();
		}

		protected override void OnInitialize(int rowIndex, int colIndex)
		{
			base.OnInitialize(rowIndex, colIndex);
			// ApplyStyle runs after the base setup on every initialise, so the mode follows the
			// current cell's value and read-only state.
			ApplyStyle();
		}

		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			if (IsDroppedDown)
			{
				// While the list is open, each wheel event scrolls it by one row whatever the
				// delta; returning false lets the grid handle the wheel when the list is closed.
				if (e.Delta < 0)
					ListBoxPart.TopIndex += 1;
				else
					ListBoxPart.TopIndex -= 1;
				return true;
			}
            return false;
		}

		protected virtual void ApplyStyle()
		{
			var gridTableStyleInfo = CurrentTypedValue;
			if (gridTableStyleInfo != null)
			{
				// The choice list is null when the value has no type or no UserInterfaceHelper.
				var choiceList = gridTableStyleInfo.ChromeleonType?.UserInterfaceHelper?.GetChoiceList(FormatInfo.DefaultFormat);
                // List mode needs more than one choice and a writable grid and cell; a single
                // choice, a missing helper or a read-only cell gives a text box.
                if (choiceList != null 
                    && choiceList.Count > 1 
                    && !Grid.Model.ReadOnly 
                    && !CurrentStyle.ReadOnly)
				{
					ApplyListBoxStyle(gridTableStyleInfo);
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

		protected virtual void ApplyListBoxStyle(IValue typedValue)
		{
            // recreate the dropdown button from a backup, or the dropdown wont work:
            Model.ButtonBarSize = m_ButtonBarSize;
            // The saved button is removed and then added, so it is attached once.
            RemoveButton(m_TempButton);
            if (m_TempButton != null)
                AddButton(m_TempButton);

			var gridComboBoxListBoxPart = ListBoxPart as GridComboBoxListBoxPart;
			if (gridComboBoxListBoxPart != null)
			{
				System.Collections.Generic.IList<string> stringList = typedValue.ChromeleonType.UserInterfaceHelper.GetChoiceList(typedValue.DefaultFormatInfo);
				// For nullable types, a placeholder from the resources becomes the first entry and
				// an empty string is removed, e.g. ["A", "", "B"] becomes [placeholder, "A", "B"];
				// TryCreateTypedValue maps the placeholder back to empty.
				if (stringList.Count > 0 && typedValue.ChromeleonType.AllowNullValue)
				{
					if (stringList.Contains(string.Empty))
						stringList.Remove(string.Empty);
					stringList.Insert(0, Properties.Resources.CustomListEmptyField);
				}
				gridComboBoxListBoxPart.DataSource = stringList;
				// The drop-down shows at most 20 rows: 5 choices give 5 rows, and 35 give 20 with
				// scrolling.
				gridComboBoxListBoxPart.DropDownRows = stringList.Count < 20 ? stringList.Count : 20;
			}

			// UseTypeInEditor chooses between a fixed list and a list that also accepts typed
			// text.
			if (!typedValue.ChromeleonType.UserInterfaceHelper.UseTypeInEditor)
				m_State = CellState.ComboBox;
			else
				m_State = CellState.EditableComboBox;
		}

		protected void ApplyTextBoxStyle()
		{
			// The current button is saved before removal so that ApplyListBoxStyle can restore it.
			m_TempButton = DropDownButton;
			if (m_TempButton != null)
			{
				RemoveButton(m_TempButton);
			}
            // Shrinking the text box and zeroing the button bar leaves text mode without a
            // drop-down button.
            TextBox.Size = new System.Drawing.Size(10, 10);
			Model.ButtonBarSize = new Size(0, 0);
            m_State = CellState.TextBox;
		}

		protected bool TryCreateTypedValue(string valueText, out IValue typedValue)
		{
			typedValue = null;
			// Parsing works on a clone, so the record keeps its value until the caller writes
			// BindingValue back. The placeholder, compared case-insensitively, becomes an empty
			// string first. The result is true whenever the current value could be cloned.
			var oldValue = CurrentTypedValue as ICloneable;
			if (oldValue != null)
			{
				typedValue = oldValue.Clone() as IValue;
				if (string.Equals(valueText, Properties.Resources.CustomListEmptyField, StringComparison.OrdinalIgnoreCase))
					valueText = string.Empty;
				typedValue.Parse(valueText, typedValue.DefaultFormatInfo);
			}
			return typedValue != null;
		}
	}
}
