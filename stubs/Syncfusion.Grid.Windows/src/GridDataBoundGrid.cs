// Stand-in for the data-bound grid of Syncfusion.Grid.Windows (GridDataBoundGrid with its GridBoundColumns, base
// styles and binder): the rows are the items of the DataSource list (row 0 is the header), the columns the bound
// columns in their order (each shows the item's property its MappingName names, headed by its HeaderText);
// a cell's changed value is written back to the item's property. The grid follows the list's changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridSortBehavior
    {
        None,
        SingleClick,
        DoubleClick,
    }

    /// <summary>A named style the cells of a grid build on.</summary>
    public class GridBaseStyle
    {
        public GridBaseStyle()
        {
            StyleInfo = new GridStyleInfo();
        }

        public string Name { get; set; }

        public GridStyleInfo StyleInfo { get; private set; }
    }

    public class GridBaseStylesMap : List<GridBaseStyle>
    {
        public GridBaseStyle this[string name]
        {
            get { return this.FirstOrDefault(style => style.Name == name); }
        }
    }

    /// <summary>A column of a data-bound grid: the item property it shows.</summary>
    public class GridBoundColumn : Component
    {
        public GridBoundColumn()
        {
            StyleInfo = new GridStyleInfo();
        }

        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public bool ReadOnly { get; set; }

        public GridStyleInfo StyleInfo { get; private set; }
    }

    public class GridBoundColumnsCollection : List<GridBoundColumn>
    {
        public GridBoundColumn this[string mappingName]
        {
            get { return this.FirstOrDefault(column => column.MappingName == mappingName); }
        }
    }

    /// <summary>Maps the grid's rows and columns to the list's positions and fields.</summary>
    public class GridModelDataBinder
    {
        private readonly GridDataBoundGrid m_Grid;

        internal GridModelDataBinder(GridDataBoundGrid grid)
        {
            m_Grid = grid;
        }

        /// <summary>The list position of the row; -1 for the header.</summary>
        public int RowIndexToPosition(int rowIndex)
        {
            return rowIndex - 1;
        }

        public int PositionToRowIndex(int position)
        {
            return position + 1;
        }

        /// <summary>The grid column of the bound column with the mapping name; -1 when none.</summary>
        public int NameToColIndex(string name)
        {
            int index = m_Grid.GridBoundColumns.FindIndex(column => string.Equals(column.MappingName, name, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? -1 : index + 1;
        }

        /// <summary>The field (bound column position) of the grid column; -1 for the row header.</summary>
        public int ColIndexToField(int colIndex)
        {
            return colIndex - 1;
        }

        public int RecordCount
        {
            get { return m_Grid.List == null ? 0 : m_Grid.List.Count; }
        }
    }

    /// <summary>The model of a data-bound grid: its cells come from the list.</summary>
    public class GridDataBoundModel : GridModel
    {
        private readonly GridDataBoundGrid m_Grid;

        internal GridDataBoundModel(GridDataBoundGrid grid)
        {
            m_Grid = grid;
        }

        public override int RowCount
        {
            get { return m_Grid.List == null ? 0 : m_Grid.List.Count; }
            set { }
        }

        public override int ColCount
        {
            get { return m_Grid.GridBoundColumns.Count; }
            set { }
        }

        public override GridStyleInfo GetCellInfo(int rowIndex, int colIndex)
        {
            GridStyleInfo style = base.GetCellInfo(rowIndex, colIndex);
            GridBoundColumn column = colIndex >= 1 && colIndex <= m_Grid.GridBoundColumns.Count ? m_Grid.GridBoundColumns[colIndex - 1] : null;
            if (column == null)
                return style;
            if (rowIndex == 0)
            {
                style.CellValue = column.HeaderText ?? column.MappingName;
                return style;
            }
            style.ModifyStyle(column.StyleInfo);
            if (column.ReadOnly)
                style.ReadOnly = true;
            object item = m_Grid.ItemAt(rowIndex - 1);
            PropertyDescriptor property = m_Grid.PropertyOf(item, column.MappingName);
            if (property != null)
                style.CellValue = property.GetValue(item);
            return style;
        }

        protected override void SetCellValue(int rowIndex, int colIndex, string name, object value)
        {
            GridBoundColumn column = colIndex >= 1 && colIndex <= m_Grid.GridBoundColumns.Count ? m_Grid.GridBoundColumns[colIndex - 1] : null;
            object item = rowIndex >= 1 ? m_Grid.ItemAt(rowIndex - 1) : null;
            PropertyDescriptor property = item == null || column == null ? null : m_Grid.PropertyOf(item, column.MappingName);
            if (name == "CellValue" && property != null && !property.IsReadOnly && !column.ReadOnly)
            {
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object converted = value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, System.Globalization.CultureInfo.CurrentCulture);
                property.SetValue(item, converted);
                Refresh();
                return;
            }
            base.SetCellValue(rowIndex, colIndex, name, value);
        }
    }

    public class GridDataBoundGrid : GridControlBase
    {
        private readonly GridBoundColumnsCollection m_Columns = new GridBoundColumnsCollection();
        private readonly GridBaseStylesMap m_BaseStyles = new GridBaseStylesMap();
        private object m_DataSource;
        private IList m_List;

        public GridDataBoundGrid()
            : base(new GridModel())
        {
            Model = new GridDataBoundModel(this);
            Model.Rows.HeaderCount = 0;
            Model.Cols.HeaderCount = 0;
            Binder = new GridModelDataBinder(this);
        }

        public GridModelDataBinder Binder { get; private set; }

        public GridBoundColumnsCollection GridBoundColumns
        {
            get { return m_Columns; }
        }

        public GridBaseStylesMap BaseStylesMap
        {
            get { return m_BaseStyles; }
        }

        public GridModelProperties Properties
        {
            get { return Model.Properties; }
        }

        /// <summary>The list the rows show (an IList, or an IListSource's list).</summary>
        [DefaultValue(null)]
        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                var before = m_List as IBindingList;
                if (before != null)
                    before.ListChanged -= OnListChanged;
                m_DataSource = value;
                var source = value as IListSource;
                m_List = source != null ? source.GetList() : value as IList;
                var after = m_List as IBindingList;
                if (after != null)
                    after.ListChanged += OnListChanged;
                Model.Refresh();
            }
        }

        public string DataMember { get; set; }

        public bool EnableAddNew { get; set; }

        public bool EnableRemove { get; set; }

        public bool AllowResizeToFit { get; set; }

        public bool AllowDragSelectedCols { get; set; }

        public bool OptimizeInsertRemoveCells { get; set; }

        public GridSortBehavior SortBehavior { get; set; }

        public int DefaultRowHeight
        {
            get { return Model.RowHeights.DefaultSize; }
            set { Model.RowHeights.DefaultSize = value; }
        }

        /// <summary>Raised when the scroll bars appear or disappear.</summary>
        public event EventHandler ScrollbarsVisibleChanged;

        internal IList List
        {
            get { return m_List; }
        }

        internal object ItemAt(int position)
        {
            return m_List != null && position >= 0 && position < m_List.Count ? m_List[position] : null;
        }

        internal PropertyDescriptor PropertyOf(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name))
                return null;
            return TypeDescriptor.GetProperties(item).Find(name, true);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new ListChangedEventHandler(OnListChanged), sender, e);
                return;
            }
            Model.Refresh();
        }

        private bool m_ScrollbarsVisible;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            bool visible = Controls.OfType<ScrollBar>().Any(bar => bar.Visible);
            if (visible != m_ScrollbarsVisible)
            {
                m_ScrollbarsVisible = visible;
                ScrollbarsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
