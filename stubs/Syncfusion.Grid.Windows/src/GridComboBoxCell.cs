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
    }

    public class GridComboBoxCellRenderer : GridCellRendererBase
    {
        private GridComboBoxListBoxPart m_ComboBox;
        private GridStyleInfo m_Style;

        public GridComboBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        public GridComboBoxListBoxPart ListBoxPart
        {
            get { return m_ComboBox; }
        }

        public override string ControlText
        {
            get { return m_ComboBox != null && m_ComboBox.Visible ? m_ComboBox.Text : base.ControlText; }
            set { base.ControlText = value; }
        }

        protected override void OnShowEditor(Rectangle clientRectangle)
        {
            if (m_ComboBox == null)
            {
                m_ComboBox = new GridComboBoxListBoxPart { Visible = false };
                m_ComboBox.DropDown += (sender, e) =>
                {
                    if (!Grid.RaiseCurrentCellShowingDropDown(new Size(m_ComboBox.DropDownWidth, m_ComboBox.DropDownHeight)))
                    {
                        m_ComboBox.DroppedDown = false;
                    }
                };
                m_ComboBox.DropDownClosed += (sender, e) => Grid.RaiseCurrentCellCloseDropDown(PopupCloseType.Done);
                m_ComboBox.SelectedIndexChanged += (sender, e) => CurrentCell.IsModified = true;
                m_ComboBox.TextChanged += (sender, e) => CurrentCell.IsModified = true;
                m_ComboBox.KeyDown += OnComboBoxKeyDown;
                Grid.Controls.Add(m_ComboBox);
            }
            m_Style = StyleInfo;
            m_ComboBox.DataSource = null;
            m_ComboBox.Items.Clear();
            m_ComboBox.DropDownStyle = m_Style.DropDownStyle == GridDropDownStyle.Exclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            if (m_Style.DataSource != null)
            {
                m_ComboBox.DisplayMember = m_Style.DisplayMember;
                m_ComboBox.ValueMember = m_Style.ValueMember;
                m_ComboBox.DataSource = m_Style.DataSource;
            }
            else if (m_Style.ChoiceList != null)
            {
                foreach (string choice in m_Style.ChoiceList)
                {
                    m_ComboBox.Items.Add(choice);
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
            if (m_ComboBox != null && m_ComboBox.Visible)
            {
                base.ControlText = m_ComboBox.Text;
                ControlValue = m_Style != null && m_Style.DataSource != null && !string.IsNullOrEmpty(m_Style.ValueMember)
                    ? m_ComboBox.SelectedValue
                    : null;
                m_ComboBox.Visible = false;
            }
        }

        private void OnComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !m_ComboBox.DroppedDown)
            {
                e.Handled = true;
                CurrentCell.EndEdit();
                Grid.Focus();
            }
            else if (e.KeyCode == Keys.Escape && !m_ComboBox.DroppedDown)
            {
                e.Handled = true;
                CurrentCell.CancelEdit();
                Grid.Focus();
            }
        }
    }
}
