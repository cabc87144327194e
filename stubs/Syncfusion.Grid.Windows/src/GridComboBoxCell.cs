// Stand-in for the combo box cell of the Syncfusion grid (Syncfusion.Grid.Windows: GridComboBoxCellModel and
// its renderer): the cell is edited in a Windows Forms ComboBox that lists the style's ChoiceList, or the
// items of its DataSource shown by DisplayMember (the value kept is the ValueMember's); an Exclusive drop
// down takes only listed values. Opening and closing the list are told to the grid.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    [Serializable]
    public class GridComboBoxCellModel : GridTextBoxCellModel
    {
        public GridComboBoxCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridComboBoxCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>Whether a double click on a cell selects the next choice (kept as set: the stand-in's cells change their choice only through the list).</summary>
        public bool AllowDoubleClickChangeSelectedIndex { get; set; } = true;

        /// <summary>Fills <paramref name="listBox"/> with the cell's choices (its style's choice list).</summary>
        public virtual void FillWithChoices(ListBox listBox, GridStyleInfo style, out bool exclusive)
        {
            exclusive = style.DropDownStyle == GridDropDownStyle.Exclusive;
            listBox.Items.Clear();
            if (style.ChoiceList != null)
            {
                foreach (string choice in style.ChoiceList)
                {
                    listBox.Items.Add(choice);
                }
            }
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridComboBoxCellRenderer(control, this);
        }
    }

    /// <summary>The list a combo box cell drops down: the items from its DataSource.</summary>
    public class GridComboBoxListBoxPart : ComboBox
    {
        /// <summary>How many items show at most without scrolling.</summary>
        public int DropDownRows
        {
            get { return MaxDropDownItems; }
            set { MaxDropDownItems = Math.Max(1, Math.Min(100, value)); }
        }

        /// <summary>The item the dropped list scrolls to (here the list's selected item, kept within the items).</summary>
        public int TopIndex
        {
            get { return Math.Max(0, SelectedIndex); }
            set
            {
                if (Items.Count > 0)
                {
                    SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, value));
                }
            }
        }
    }

    public class GridComboBoxCellRenderer : GridCellRendererBase
    {
        private GridComboBoxListBoxPart m_ComboBox;
        private GridStyleInfo m_Style;

        private TextBox m_TextBox;

        public GridComboBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            DropDownButton = new GridCellButton(this);
            AddButton(DropDownButton);
        }

        /// <summary>A click on the drop-down button edits the cell and drops its list down.</summary>
        protected override void OnButtonClicked(int rowIndex, int colIndex, int button)
        {
            base.OnButtonClicked(rowIndex, colIndex, button);
            if (!ShowsList || button != Buttons.IndexOf(DropDownButton))
            {
                return;
            }
            if (!IsEditing)
            {
                CurrentCell.BeginEdit();
            }
            if (m_ComboBox != null && m_ComboBox.Visible)
            {
                m_ComboBox.DroppedDown = true;
            }
        }

        /// <summary>The button that drops the list down; while a renderer has removed it, the cell is edited in a plain text box.</summary>
        public GridCellButton DropDownButton { get; private set; }

        /// <summary>The text box the cell is edited in while it shows no drop-down button.</summary>
        public TextBox TextBox
        {
            get
            {
                if (m_TextBox == null)
                {
                    m_TextBox = new TextBox { BorderStyle = BorderStyle.None, Visible = false };
                    m_TextBox.TextChanged += (sender, e) => CurrentCell.IsModified = true;
                    m_TextBox.KeyDown += OnComboBoxKeyDown;
                    Grid.Controls.Add(m_TextBox);
                }
                return m_TextBox;
            }
        }

        private bool ShowsList
        {
            get { return Buttons.Contains(DropDownButton); }
        }

        public GridComboBoxListBoxPart ListBoxPart
        {
            get
            {
                EnsureListBoxPart();
                return m_ComboBox;
            }
        }

        /// <summary>Creates the list box part (hidden, in the grid) the first time it is needed.</summary>
        private void EnsureListBoxPart()
        {
            if (m_ComboBox != null)
            {
                return;
            }
            m_ComboBox = new GridComboBoxListBoxPart { Visible = false };
            m_ComboBox.DropDown += (sender, e) =>
            {
                if (!Grid.RaiseCurrentCellShowingDropDown(new Size(m_ComboBox.DropDownWidth, m_ComboBox.DropDownHeight)))
                {
                    m_ComboBox.DroppedDown = false;
                    return;
                }
                OnShowDropDown();
            };
            m_ComboBox.DropDownClosed += (sender, e) =>
            {
                OnCloseDropDown(PopupCloseType.Done);
                Grid.RaiseCurrentCellCloseDropDown(PopupCloseType.Done);
            };
            m_ComboBox.SelectedIndexChanged += (sender, e) =>
            {
                CurrentCell.IsModified = true;
                SynchronizeDisplayText(m_ComboBox.SelectedIndex);
            };
            m_ComboBox.SelectionChangeCommitted += (sender, e) => ListBoxMouseUp(m_ComboBox, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            m_ComboBox.TextChanged += (sender, e) => CurrentCell.IsModified = true;
            m_ComboBox.KeyDown += OnComboBoxKeyDown;
            Grid.Controls.Add(m_ComboBox);
        }

        public override string ControlText
        {
            get
            {
                if (m_TextBox != null && m_TextBox.Visible)
                {
                    return m_TextBox.Text;
                }
                return m_ComboBox != null && m_ComboBox.Visible ? m_ComboBox.Text : base.ControlText;
            }
            set { base.ControlText = value; }
        }

        protected override void OnShowEditor(Rectangle clientRectangle)
        {
            if (!ShowsList)
            {
                m_Style = StyleInfo;
                TextBox.Bounds = clientRectangle;
                TextBox.Text = base.ControlText;
                TextBox.Visible = true;
                CurrentCell.IsModified = false;
                TextBox.Focus();
                TextBox.SelectAll();
                return;
            }
            EnsureListBoxPart();
            m_Style = StyleInfo;
            m_ComboBox.DataSource = null;
            m_ComboBox.Items.Clear();
            m_ComboBox.DropDownStyle = m_Style.DropDownStyle == GridDropDownStyle.Exclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            GridComboSelectionOptions completion = m_Style.AutoCompleteInEditMode;
            m_ComboBox.AutoCompleteMode = (completion & GridComboSelectionOptions.AutoComplete) != 0
                ? ((completion & GridComboSelectionOptions.AutoSuggest) != 0 ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.Append)
                : ((completion & GridComboSelectionOptions.AutoSuggest) != 0 ? AutoCompleteMode.Suggest : AutoCompleteMode.None);
            if (m_ComboBox.AutoCompleteMode != AutoCompleteMode.None)
            {
                m_ComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            }
            if (m_Style.DataSource != null)
            {
                m_ComboBox.DisplayMember = m_Style.DisplayMember;
                m_ComboBox.ValueMember = m_Style.ValueMember;
                m_ComboBox.DataSource = m_Style.DataSource;
            }
            else
            {
                var comboModel = Model as GridComboBoxCellModel;
                if (comboModel != null)
                {
                    using (var choices = new ListBox())
                    {
                        bool exclusive;
                        comboModel.FillWithChoices(choices, m_Style, out exclusive);
                        foreach (object choice in choices.Items)
                        {
                            m_ComboBox.Items.Add(choice);
                        }
                    }
                }
            }
            m_ComboBox.Bounds = clientRectangle;
            m_ComboBox.Visible = true;
            int index = m_ComboBox.FindStringExact(base.ControlText);
            if (m_Style.DataSource != null && !string.IsNullOrEmpty(m_Style.ValueMember) && m_Style.CellValue != null)
            {
                m_ComboBox.SelectedValue = m_Style.CellValue;
            }
            else if (index >= 0)
            {
                m_ComboBox.SelectedIndex = index;
            }
            else if (m_ComboBox.DropDownStyle == ComboBoxStyle.DropDown)
            {
                m_ComboBox.Text = base.ControlText;
            }
            CurrentCell.IsModified = false;
            m_ComboBox.Focus();
        }

        protected override void OnHideEditor()
        {
            if (m_TextBox != null && m_TextBox.Visible)
            {
                base.ControlText = m_TextBox.Text;
                ControlValue = null;
                m_TextBox.Visible = false;
            }
            if (m_ComboBox != null && m_ComboBox.Visible)
            {
                base.ControlText = m_ComboBox.Text;
                ControlValue = m_Style != null && m_Style.DataSource != null && !string.IsNullOrEmpty(m_Style.ValueMember)
                    ? m_ComboBox.SelectedValue
                    : null;
                m_ComboBox.Visible = false;
            }
        }

        /// <summary>Whether the list of the current cell is dropped down.</summary>
        public bool IsDroppedDown
        {
            get { return m_ComboBox != null && m_ComboBox.Visible && m_ComboBox.DroppedDown; }
        }

        /// <summary>The text of the cell's editor.</summary>
        protected virtual string TextBoxText
        {
            get { return ControlText; }
            set
            {
                base.ControlText = value;
                if (m_ComboBox != null && m_ComboBox.Visible && m_ComboBox.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    m_ComboBox.Text = value;
                }
            }
        }

        /// <summary>The list is about to drop down.</summary>
        protected virtual void OnShowDropDown()
        {
        }

        /// <summary>The list closed up.</summary>
        protected virtual void OnCloseDropDown(PopupCloseType reason)
        {
        }

        /// <summary>The list's item <paramref name="index"/> was selected: its text becomes the editor's.</summary>
        protected virtual void SynchronizeDisplayText(int index)
        {
            if (index >= 0 && index < m_ComboBox.Items.Count)
            {
                base.ControlText = m_ComboBox.GetItemText(m_ComboBox.Items[index]);
            }
        }

        /// <summary>The user picked an item of the list.</summary>
        protected virtual void ListBoxMouseUp(object sender, MouseEventArgs e)
        {
            SynchronizeDisplayText(m_ComboBox.SelectedIndex);
        }

        private void OnComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            bool droppedDown = m_ComboBox != null && m_ComboBox.Visible && m_ComboBox.DroppedDown;
            if (e.KeyCode == Keys.Enter && !droppedDown)
            {
                e.Handled = true;
                CurrentCell.EndEdit();
                Grid.Focus();
            }
            else if (e.KeyCode == Keys.Escape && !droppedDown)
            {
                e.Handled = true;
                CurrentCell.CancelEdit();
                Grid.Focus();
            }
        }
    }
}
