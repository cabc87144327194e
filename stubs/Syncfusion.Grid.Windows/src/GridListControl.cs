// Stand-in for Syncfusion.Windows.Forms.Grid.GridListControl (Syncfusion.Grid.Windows): a list box drawn as a
// grid. The items come from DataSource (a list); with MultiColumn each public property of the items is a
// column under a header row, otherwise the one column shows DisplayMember (or the item's text). A click
// selects an item.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public class GridListControl : Control, ISupportInitialize
    {
        private readonly GridControl m_Grid = new GridControl { Dock = DockStyle.Fill };
        private object m_DataSource;
        private IList m_Items = new ArrayList();
        private PropertyDescriptorCollection m_Properties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        private bool m_MultiColumn;
        private int m_SelectedIndex = -1;
        private bool m_ShowColumnHeader = true;

        public GridListControl()
        {
            m_Grid.Model.Rows.HeaderCount = 0;
            m_Grid.Model.Cols.HeaderCount = 0;
            m_Grid.Model.ColWidths[0] = 0;
            m_Grid.Model.Options.AllowSelection = GridSelectionFlags.Row;
            m_Grid.Model.QueryCellInfo += OnQueryCellInfo;
            m_Grid.CellClick += (sender, e) => SelectedIndex = e.RowIndex - 1;
            Controls.Add(m_Grid);
            Rebuild();
        }

        public event EventHandler SelectedIndexChanged;

        /// <summary>The grid that shows the list.</summary>
        public GridControl Grid
        {
            get { return m_Grid; }
        }

        public GridModelProperties Properties
        {
            get { return m_Grid.Model.Properties; }
        }

        /// <summary>
        /// AllowResizeColumns, AutoSizeColumns and FillLastColumn are only stored in this stub.
        /// Nothing here reads them, so the grid's columns keep their default widths. Syncfusion's
        /// control, by contrast, sizes its columns to their content and stretches the last one by
        /// these settings.
        /// </summary>
        public bool AllowResizeColumns { get; set; } = true;

        public bool AutoSizeColumns { get; set; } = true;

        public bool FillLastColumn { get; set; }

        /// <summary>The images items show (a cell whose style names an image index draws it).</summary>
        public ImageList ImageList { get; set; }

        /// <summary>The height of an item's row.</summary>
        public int ItemHeight
        {
            get { return m_Grid.Model.RowHeights.DefaultSize; }
            set
            {
                m_Grid.Model.RowHeights.DefaultSize = value;
                Rebuild();
            }
        }

        /// <summary>Whether the header row shows the columns' names (with MultiColumn).</summary>
        public bool ShowColumnHeader
        {
            get { return m_ShowColumnHeader; }
            set
            {
                m_ShowColumnHeader = value;
                Rebuild();
            }
        }

        /// <summary>
        /// ThemesEnabled, GridVisualStyles and BorderStyle are stored but never read here, so they
        /// change nothing in how this stub draws. The real control draws its theme and border by
        /// them.
        /// </summary>
        public bool ThemesEnabled { get; set; }

        public GridVisualStyles GridVisualStyles { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public string DisplayMember { get; set; } = string.Empty;

        public string ValueMember { get; set; } = string.Empty;

        public bool MultiColumn
        {
            get { return m_MultiColumn; }
            set { m_MultiColumn = value; Rebuild(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                m_DataSource = value;
                var source = value as IListSource;
                m_Items = source != null ? source.GetList() : value as IList ?? new ArrayList();
                m_SelectedIndex = -1;
                Rebuild();
            }
        }

        public IList Items
        {
            get { return m_Items; }
        }

        public int TopIndex
        {
            get { return m_Grid.TopRowIndex - 1; }
            set { m_Grid.TopRowIndex = value + 1; }
        }

        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            set
            {
                int index = value >= 0 && value < m_Items.Count ? value : -1;
                if (index == m_SelectedIndex)
                {
                    return;
                }
                m_SelectedIndex = index;
                m_Grid.Model.Selections.Clear(false);
                if (index >= 0)
                {
                    m_Grid.Model.Selections.SelectRange(GridRangeInfo.Row(index + 1), true);
                }
                m_Grid.Invalidate();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get { return m_SelectedIndex >= 0 ? m_Items[m_SelectedIndex] : null; }
        }

        public object SelectedValue
        {
            get { return SelectedItem == null ? null : GetMember(SelectedItem, ValueMember); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUpdate()
        {
            m_Grid.BeginUpdate();
        }

        public void EndUpdate()
        {
            m_Grid.EndUpdate(true);
        }

        private void Rebuild()
        {
            m_Properties = m_Items.Count > 0 ? TypeDescriptor.GetProperties(m_Items[0]) : new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            bool columns = m_MultiColumn && m_Properties.Count > 0;
            m_Grid.Model.Rows.HeaderCount = 0;
            m_Grid.Model.RowCount = m_Items.Count;
            m_Grid.Model.ColCount = columns ? m_Properties.Count : 1;
            m_Grid.Model.RowHeights[0] = columns && m_ShowColumnHeader ? m_Grid.Model.RowHeights.DefaultSize : 0;
            m_Grid.Invalidate();
        }

        private void OnQueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            bool columns = m_MultiColumn && m_Properties.Count > 0;
            if (e.RowIndex == 0)
            {
                e.Style.CellType = GridCellTypeName.Header;
                e.Style.Text = columns && e.ColIndex >= 1 && e.ColIndex <= m_Properties.Count ? m_Properties[e.ColIndex - 1].DisplayName : string.Empty;
                return;
            }
            int index = e.RowIndex - 1;
            if (index < 0 || index >= m_Items.Count || e.ColIndex < 1)
            {
                return;
            }
            object item = m_Items[index];
            e.Style.CellType = GridCellTypeName.Static;
            if (ImageList != null)
            {
                e.Style.ImageList = ImageList;
            }
            e.Style.CellValue = columns ? m_Properties[e.ColIndex - 1].GetValue(item) : GetMember(item, DisplayMember);
        }

        private static object GetMember(object item, string member)
        {
            if (string.IsNullOrEmpty(member))
            {
                return item;
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(item).Find(member, true);
            return property == null ? item : property.GetValue(item);
        }
    }
}
