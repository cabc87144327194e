// Stand-in for the data model of the Syncfusion grid (Syncfusion.Grid.Windows: GridModel with its sizes,
// hidden rows and columns, selections, cell types and options). The model gives each cell its style: the
// cell's stored style (for a grid that holds its own data) completed by the QueryCellInfo event; a model
// that shows other data (a grouping grid's table) overrides GetCellInfo. The views of a model redraw when
// it changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    /// <summary>The row heights or column widths of a model.</summary>
    public class GridModelRowColSizeIndexer
    {
        private readonly GridModel m_Model;
        private readonly bool m_Rows;
        private readonly Dictionary<int, int> m_Sizes = new Dictionary<int, int>();

        internal GridModelRowColSizeIndexer(GridModel model, bool rows, int defaultSize)
        {
            m_Model = model;
            m_Rows = rows;
            DefaultSize = defaultSize;
        }

        public int DefaultSize { get; set; }

        public int this[int index]
        {
            get
            {
                if (m_Rows ? m_Model.HideRows[index] : m_Model.HideCols[index])
                {
                    return 0;
                }
                int size;
                size = m_Sizes.TryGetValue(index, out size) ? size : DefaultSize;
                return m_Rows ? m_Model.QueryRowHeightOf(index, size) : m_Model.QueryColWidthOf(index, size);
            }
            set
            {
                if (m_Rows)
                {
                    var changing = new GridRowColSizeChangingEventArgs(index, index, new[] { value });
                    m_Model.RaiseRowHeightsChanging(changing);
                    if (changing.Cancel)
                    {
                        return;
                    }
                    value = changing.Values[0];
                }
                m_Sizes[index] = Math.Max(0, value);
                m_Model.OnSizeChanged();
                m_Model.RaiseRowColSizeChanged(m_Rows, index, index);
            }
        }

        /// <summary>The size of the column of the name (of a model that names its columns).</summary>
        public int this[string name]
        {
            get { return this[m_Model.NameToColIndex(name)]; }
            set { this[m_Model.NameToColIndex(name)] = value; }
        }

        public void SetSize(int index, int size)
        {
            this[index] = size;
        }

        public void ResetRange(int from, int to)
        {
            for (int index = from; index <= to; index++)
            {
                m_Sizes.Remove(index);
            }
            m_Model.OnSizeChanged();
            m_Model.RaiseRowColSizeChanged(m_Rows, from, to);
        }

        /// <summary>The summed size from index from to index to.</summary>
        public int GetTotal(int from, int to)
        {
            int total = 0;
            for (int index = from; index <= to; index++)
            {
                total += this[index];
            }
            return total;
        }

        /// <summary>Sizes the rows or columns of the range to their widest or highest content.</summary>
        public void ResizeToFit(GridRangeInfo range)
        {
            ResizeToFit(range, GridResizeToFitOptions.None);
        }

        /// <summary>As ResizeToFit.</summary>
        public void ResizeToFitOptimized(GridRangeInfo range, GridResizeToFitOptions options)
        {
            ResizeToFit(range, options);
        }

        public void ResizeToFit(GridRangeInfo range, GridResizeToFitOptions options)
        {
            GridRangeInfo cells = range.ExpandRange(0, 0, m_Model.RowCount, m_Model.ColCount);
            if ((options & GridResizeToFitOptions.NoColumnHeaders) != 0 && cells.Top < 1 + m_Model.Rows.HeaderCount)
            {
                cells = GridRangeInfo.Cells(1 + m_Model.Rows.HeaderCount, cells.Left, cells.Bottom, cells.Right);
            }
            using (var bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                int first = m_Rows ? cells.Top : cells.Left;
                int last = m_Rows ? cells.Bottom : cells.Right;
                for (int index = first; index <= last; index++)
                {
                    int size = 0;
                    int otherFirst = m_Rows ? cells.Left : cells.Top;
                    int otherLast = m_Rows ? cells.Right : cells.Bottom;
                    for (int other = otherFirst; other <= otherLast; other++)
                    {
                        int row = m_Rows ? index : other;
                        int col = m_Rows ? other : index;
                        GridStyleInfo style = m_Model[row, col];
                        GridCellModelBase cellModel = m_Model.CellModels[style.CellType];
                        Size preferred = cellModel.CalculatePreferredCellSize(graphics, row, col, style,
                            m_Rows ? GridQueryBounds.Height : GridQueryBounds.Width);
                        size = Math.Max(size, m_Rows ? preferred.Height : preferred.Width);
                    }
                    if (size > 0 && ((options & GridResizeToFitOptions.NoShrinkSize) == 0 || size > this[index]))
                    {
                        m_Sizes[index] = size;
                    }
                }
            }
            m_Model.OnSizeChanged();
        }
    }

    /// <summary>Which rows or columns of a model are hidden.</summary>
    public class GridModelHideRowColsIndexer
    {
        private readonly GridModel m_Model;
        private readonly HashSet<int> m_Hidden = new HashSet<int>();
        private readonly bool m_Cols;

        internal GridModelHideRowColsIndexer(GridModel model)
            : this(model, false)
        {
        }

        internal GridModelHideRowColsIndexer(GridModel model, bool cols)
        {
            m_Model = model;
            m_Cols = cols;
        }

        public bool this[int index]
        {
            get { return m_Hidden.Contains(index); }
            set
            {
                // Hiding or showing a column is asked for first (ColsHiding); a cancel keeps it as it is.
                if (m_Cols && value != m_Hidden.Contains(index) && !m_Model.RaiseColsHiding(index, index, value))
                {
                    return;
                }
                if (value)
                {
                    m_Hidden.Add(index);
                }
                else
                {
                    m_Hidden.Remove(index);
                }
                m_Model.OnSizeChanged();
            }
        }

        /// <summary>Whether the column of the name (of a model that names its columns) is hidden.</summary>
        public bool this[string name]
        {
            get { return this[m_Model.NameToColIndex(name)]; }
            set { this[m_Model.NameToColIndex(name)] = value; }
        }

        public void SetRange(int from, int to, bool hide)
        {
            for (int index = from; index <= to; index++)
            {
                this[index] = hide;
            }
        }
    }

    /// <summary>The number of header and frozen rows (or columns) of a model.</summary>
    public class GridModelRowColOperations
    {
        /// <summary>The heights of the rows, or the widths of the columns.</summary>
        public GridModelRowColSizeIndexer Size { get; internal set; }

        public int HeaderCount { get; set; }

        public int FrozenCount { get; set; }

        /// <summary>Freezes the rows (or columns) from <paramref name="from"/> to <paramref name="to"/>: they stay in view when the grid scrolls.</summary>
        public void FreezeRange(int from, int to)
        {
            FrozenCount = Math.Max(0, to);
        }

        /// <summary>Which of the rows (or columns) are hidden.</summary>
        public GridModelHideRowColsIndexer Hidden { get; internal set; }

        internal bool IsRows { get; set; }

        /// <summary>The range of the rows (or columns) from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public GridRangeInfo CreateRangeFromTo(int from, int to)
        {
            return IsRows ? GridRangeInfo.Rows(from, to) : GridRangeInfo.Cols(from, to);
        }
    }

    /// <summary>The selected ranges of a model; each change is asked for (SelectionChanging) and told (SelectionChanged).</summary>
    public class GridModelSelections : IEnumerable<GridRangeInfo>
    {
        private readonly GridModel m_Model;
        private readonly GridRangeInfoList m_Ranges = new GridRangeInfoList();

        internal GridModelSelections(GridModel model)
        {
            m_Model = model;
        }

        public GridRangeInfoList Ranges
        {
            get { return m_Ranges; }
        }

        public int Count
        {
            get { return m_Ranges.Count; }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool notify)
        {
            if (m_Ranges.Count == 0)
            {
                return;
            }
            if (notify && !m_Model.RaiseSelectionChanging(GridRangeInfo.Table(), GridSelectionReason.Clear))
            {
                return;
            }
            m_Ranges.Clear();
            if (notify)
            {
                m_Model.RaiseSelectionChanged(GridRangeInfo.Table(), GridSelectionReason.Clear);
            }
        }

        public void Add(GridRangeInfo range)
        {
            SelectRange(range, true);
        }

        public void Remove(GridRangeInfo range)
        {
            SelectRange(range, false);
        }

        /// <summary>Selects (or unselects) the range, if SelectionChanging allows it.</summary>
        public void SelectRange(GridRangeInfo range, bool select)
        {
            if (range == null || range.IsEmpty || !m_Model.RaiseSelectionChanging(range, GridSelectionReason.SelectRange))
            {
                return;
            }
            if (select)
            {
                if (!m_Ranges.Contains(range))
                {
                    m_Ranges.Add(range);
                }
            }
            else
            {
                foreach (GridRangeInfo selected in m_Ranges.Where(r => range.Contains(r) || r.Equals(range)).ToList())
                {
                    m_Ranges.Remove(selected);
                }
            }
            m_Model.RaiseSelectionChanged(range, GridSelectionReason.SelectRange);
        }

        public bool IsSelected(int rowIndex, int colIndex)
        {
            return m_Ranges.Any(r => r.Contains(rowIndex, colIndex));
        }

        /// <summary>The selected rows, one range a block of rows.</summary>
        /// <summary>The selected ranges (the current cell's, when nothing is selected and <paramref name="considerCurrentCell"/>); true when there are any.</summary>
        public bool GetSelectedRanges(out GridRangeInfoList ranges, bool considerCurrentCell)
        {
            ranges = new GridRangeInfoList();
            foreach (GridRangeInfo range in m_Ranges)
            {
                ranges.Add(range);
            }
            if (considerCurrentCell && ranges.Count == 0 && m_Model.CurrentCellInfo != null)
            {
                ranges.Add(GridRangeInfo.Cell(m_Model.CurrentCellInfo.RowIndex, m_Model.CurrentCellInfo.ColIndex));
            }
            return ranges.Count > 0;
        }

        public GridRangeInfoList GetSelectedRows(bool bRangeRowsOnly, bool considerCurrentCell)
        {
            var rows = new SortedSet<int>();
            foreach (GridRangeInfo range in m_Ranges)
            {
                if (bRangeRowsOnly && !range.IsRows && !range.IsTable)
                {
                    continue;
                }
                for (int row = Math.Max(range.Top, 0); row <= Math.Min(range.Bottom, m_Model.RowCount); row++)
                {
                    rows.Add(row);
                }
            }
            if (considerCurrentCell && rows.Count == 0 && m_Model.CurrentCellInfo != null)
            {
                rows.Add(m_Model.CurrentCellInfo.RowIndex);
            }
            var list = new GridRangeInfoList();
            int start = -1;
            int previous = -1;
            foreach (int row in rows)
            {
                if (start >= 0 && row != previous + 1)
                {
                    list.Add(GridRangeInfo.Rows(start, previous));
                    start = -1;
                }
                if (start < 0)
                {
                    start = row;
                }
                previous = row;
            }
            if (start >= 0)
            {
                list.Add(GridRangeInfo.Rows(start, previous));
            }
            return list;
        }

        public IEnumerator<GridRangeInfo> GetEnumerator()
        {
            return m_Ranges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The cell types known to a model, by name.</summary>
    public class GridCellModelCollection : IEnumerable
    {
        private readonly GridModel m_Model;
        private readonly Dictionary<string, GridCellModelBase> m_Models = new Dictionary<string, GridCellModelBase>(StringComparer.OrdinalIgnoreCase);

        internal GridCellModelCollection(GridModel model)
        {
            m_Model = model;
        }

        /// <summary>The cell model of the type; an unknown name is a text box.</summary>
        public GridCellModelBase this[string name]
        {
            get
            {
                GridCellModelBase cellModel;
                if (name != null && m_Models.TryGetValue(name, out cellModel))
                {
                    return cellModel;
                }
                cellModel = m_Model.CreateCellModel(name);
                if (name != null)
                {
                    m_Models[name] = cellModel;
                }
                return cellModel;
            }
            set { m_Models[name] = value; }
        }

        public int Count
        {
            get { return m_Models.Count; }
        }

        public bool ContainsKey(string name)
        {
            return m_Models.ContainsKey(name);
        }

        public void Add(string name, GridCellModelBase cellModel)
        {
            m_Models[name] = cellModel;
        }

        public void Remove(string name)
        {
            m_Models.Remove(name);
        }

        public void Clear()
        {
            m_Models.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_Models.GetEnumerator();
        }
    }

    public class GridModelOptions
    {
        public GridCellActivateAction ActivateCurrentCellBehavior { get; set; } = GridCellActivateAction.ClickOnCell;

        public GridSelectionFlags AllowSelection { get; set; } = GridSelectionFlags.Any;

        public SelectionMode ListBoxSelectionMode { get; set; } = SelectionMode.None;

        public bool WrapCellBehavior { get; set; }

        public bool ExcelLikeCurrentCell { get; set; }

        public bool ExcelLikeSelectionFrame { get; set; }

        public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; }
    }

    /// <summary>The look of the grid as a whole.</summary>
    public class GridModelProperties
    {
        public Color BackgroundColor { get; set; } = SystemColors.Window;

        public bool ColHeaders { get; set; } = true;

        public bool RowHeaders { get; set; } = true;

        public bool DisplayHorzLines { get; set; } = true;

        public bool DisplayVertLines { get; set; } = true;

        public Color GridLineColor { get; set; } = SystemColors.ControlLight;

        public bool MarkColHeader { get; set; }

        public bool MarkRowHeader { get; set; }

        /// <summary>Whether the grid prints in black and white (kept as set).</summary>
        public bool BlackWhite { get; set; }
    }

    /// <summary>Hands out a graphics surface to measure text on.</summary>
    public interface IGraphicsProvider
    {
        Graphics Graphics { get; }
    }

    public class GridModel : IDisposable
    {
        /// <summary>A surface to measure on: the first shown view's, or one of a bitmap where no view is shown.</summary>
        public IGraphicsProvider GetGraphicsProvider()
        {
            GridControlBase view = m_Views.FirstOrDefault(item => item.IsHandleCreated && !item.IsDisposed);
            return new GraphicsProvider(view == null ? Graphics.FromImage(new Bitmap(1, 1)) : view.CreateGraphics());
        }

        private sealed class GraphicsProvider : IGraphicsProvider
        {
            public GraphicsProvider(Graphics graphics)
            {
                Graphics = graphics;
            }

            public Graphics Graphics { get; private set; }
        }

        private readonly Dictionary<long, GridStyleInfo> m_Data = new Dictionary<long, GridStyleInfo>();
        private readonly List<GridControlBase> m_Views = new List<GridControlBase>();
        private int m_RowCount;
        private int m_ColCount;

        /// <summary>The view of the model the user works in: the one holding the focus, else the first not disposed.</summary>
        public GridControlBase ActiveGridView
        {
            get
            {
                return m_Views.FirstOrDefault(view => !view.IsDisposed && view.ContainsFocus)
                    ?? m_Views.FirstOrDefault(view => !view.IsDisposed);
            }
        }

        public GridModel()
        {
            ColWidths = new GridModelRowColSizeIndexer(this, false, 65);
            RowHeights = new GridModelRowColSizeIndexer(this, true, 20);
            HideRows = new GridModelHideRowColsIndexer(this);
            HideCols = new GridModelHideRowColsIndexer(this, true);
            Rows = new GridModelRowColOperations { Size = RowHeights, Hidden = HideRows, IsRows = true };
            Cols = new GridModelRowColOperations { Size = ColWidths, Hidden = HideCols };
            Selections = new GridModelSelections(this);
            CellModels = new GridCellModelCollection(this);
            Options = new GridModelOptions();
            Properties = new GridModelProperties();
            TableStyle = new GridStyleInfo();
            ColStyles = new Dictionary<int, GridStyleInfo>();
            RowStyles = new Dictionary<int, GridStyleInfo>();
        }

        public event GridQueryCellInfoEventHandler QueryCellInfo;

        /// <summary>Raised before the grid copies its selected cells to the clipboard; a handler may forbid it.</summary>
        public event GridCutPasteEventHandler ClipboardCanCopy;

        /// <summary>Whether the selected cells may be copied to the clipboard (the handlers of ClipboardCanCopy decide).</summary>
        protected internal bool RaiseClipboardCanCopy()
        {
            var e = new GridCutPasteEventArgs();
            ClipboardCanCopy?.Invoke(this, e);
            return !e.Handled || e.Result;
        }

        /// <summary>Asked for the text a cell shows for its value (a handler that sets Handled gives the text).</summary>
        public event GridCellTextEventHandler QueryCellFormattedText;

        /// <summary>Raises <see cref="QueryCellFormattedText"/>; true when a handler gave the text.</summary>
        public bool RaiseQueryCellFormattedText(GridCellTextEventArgs e)
        {
            QueryCellFormattedText?.Invoke(this, e);
            return e.Handled;
        }

        public event GridSaveCellInfoEventHandler SaveCellInfo;

        public event GridSelectionChangingEventHandler SelectionChanging;

        public event GridSelectionChangedEventHandler SelectionChanged;

        public event EventHandler SizeChanged;

        /// <summary>Asks the number of rows, where the data is not the model's (virtual grid).</summary>
        public event GridRowColCountEventHandler QueryRowCount;

        /// <summary>Asks the number of columns, where the data is not the model's (virtual grid).</summary>
        public event GridRowColCountEventHandler QueryColCount;

        /// <summary>Asked for each column's width; a handler that sets Handled gives it (Size).</summary>
        public event GridRowColSizeEventHandler QueryColWidth;

        /// <summary>Asked for each row's height; a handler that sets Handled gives it (Size).</summary>
        public event GridRowColSizeEventHandler QueryRowHeight;

        /// <summary>Raised before row heights are set; a handler may change the heights (Values) or cancel.</summary>
        public event EventHandler<GridRowColSizeChangingEventArgs> RowHeightsChanging;

        internal void RaiseRowHeightsChanging(GridRowColSizeChangingEventArgs e)
        {
            RowHeightsChanging?.Invoke(this, e);
        }

        internal int QueryRowHeightOf(int index, int size)
        {
            var handler = QueryRowHeight;
            if (handler == null)
            {
                return size;
            }
            var e = new GridRowColSizeEventArgs(index, size);
            handler(this, e);
            return e.Handled ? Math.Max(0, e.Size) : size;
        }

        /// <summary>Asked before columns are hidden or shown; cancelling keeps them as they are.</summary>
        public event GridRowColHidingEventHandler ColsHiding;

        public virtual int RowCount
        {
            get { return QueriedCount(QueryRowCount, m_RowCount); }
            set { m_RowCount = value; OnSizeChanged(); }
        }

        public virtual int ColCount
        {
            get { return QueriedCount(QueryColCount, m_ColCount); }
            set { m_ColCount = value; OnSizeChanged(); }
        }

        private int QueriedCount(GridRowColCountEventHandler query, int count)
        {
            if (query == null)
            {
                return count;
            }
            var e = new GridRowColCountEventArgs(count);
            query(this, e);
            return e.Handled ? e.Count : count;
        }

        public GridModelRowColSizeIndexer ColWidths { get; private set; }

        /// <summary>Raised after column widths changed (the columns' range).</summary>
        public event EventHandler<GridRowColSizeChangedEventArgs> ColWidthsChanged;

        /// <summary>Raised after row heights changed (the rows' range).</summary>
        public event EventHandler<GridRowColSizeChangedEventArgs> RowHeightsChanged;

        internal void RaiseRowColSizeChanged(bool rows, int from, int to)
        {
            EventHandler<GridRowColSizeChangedEventArgs> handler = rows ? RowHeightsChanged : ColWidthsChanged;
            if (handler != null)
            {
                handler(this, new GridRowColSizeChangedEventArgs(from, to));
            }
        }

        public GridModelRowColSizeIndexer RowHeights { get; private set; }

        public GridModelHideRowColsIndexer HideRows { get; private set; }

        public GridModelHideRowColsIndexer HideCols { get; private set; }

        public GridModelRowColOperations Rows { get; private set; }

        public GridModelRowColOperations Cols { get; private set; }

        public GridModelSelections Selections { get; private set; }

        public GridCellModelCollection CellModels { get; private set; }

        public GridModelOptions Options { get; private set; }

        public GridModelProperties Properties { get; private set; }

        /// <summary>The style of every cell, beneath the column, row and cell styles.</summary>
        public GridStyleInfo TableStyle { get; private set; }

        public Dictionary<int, GridStyleInfo> ColStyles { get; private set; }

        public Dictionary<int, GridStyleInfo> RowStyles { get; private set; }

        public bool ReadOnly { get; set; }

        /// <summary>The current cell of the first view, for selections that consider it.</summary>
        internal GridCurrentCell CurrentCellInfo
        {
            get { return m_Views.Count > 0 ? m_Views[0].CurrentCell : null; }
        }

        public IList<GridControlBase> Views
        {
            get { return m_Views; }
        }

        /// <summary>The style of a cell; values set on it are kept (or written to where the cell's data lives).</summary>
        public GridStyleInfo this[int rowIndex, int colIndex]
        {
            get
            {
                GridStyleInfo style = GetCellInfo(rowIndex, colIndex);
                style.Changed = (name, value) => SetCellValue(rowIndex, colIndex, name, value);
                return style;
            }
        }

        /// <summary>The cell's composed style: table, column and row styles, the stored cell style, then QueryCellInfo.</summary>
        public virtual GridStyleInfo GetCellInfo(int rowIndex, int colIndex)
        {
            var style = new GridStyleInfo(TableStyle);
            if (rowIndex <= Rows.HeaderCount || colIndex <= Cols.HeaderCount)
            {
                style.CellType = GridCellTypeName.Header;
            }
            GridStyleInfo part;
            if (ColStyles.TryGetValue(colIndex, out part))
            {
                style.ModifyStyle(part);
            }
            if (RowStyles.TryGetValue(rowIndex, out part))
            {
                style.ModifyStyle(part);
            }
            GridStyleInfo stored;
            if (m_Data.TryGetValue(Key(rowIndex, colIndex), out stored))
            {
                style.ModifyStyle(stored);
            }
            var handler = QueryCellInfo;
            if (handler != null)
            {
                handler(this, new GridQueryCellInfoEventArgs(rowIndex, colIndex, style));
            }
            style.CellModel = CellModels.ContainsKey(style.CellType) ? CellModels[style.CellType] : null;
            return style;
        }

        /// <summary>Keeps a value set on a cell's style.</summary>
        protected virtual void SetCellValue(int rowIndex, int colIndex, string name, object value)
        {
            GridStyleInfo stored;
            long key = Key(rowIndex, colIndex);
            if (!m_Data.TryGetValue(key, out stored))
            {
                stored = new GridStyleInfo();
                m_Data[key] = stored;
            }
            typeof(GridStyleInfo).GetProperty(name).SetValue(stored, value, null);
            var handler = SaveCellInfo;
            if (handler != null)
            {
                handler(this, new GridSaveCellInfoEventArgs(rowIndex, colIndex, stored));
            }
            Refresh();
        }

        /// <summary>The space between a cell's bounds and its content: a small padding and the style's margins.</summary>
        public GridMarginsInfo StyleInfoBordersToMargins(GridStyleInfo style)
        {
            GridMarginsInfo margins = style.BorderMargins ?? new GridMarginsInfo();
            return new GridMarginsInfo(margins.Left + 2, margins.Top + 1, margins.Right + 2, margins.Bottom + 1);
        }

        public void ClearCells(GridRangeInfo range, bool clearStyle)
        {
            foreach (long key in m_Data.Keys.ToList())
            {
                if (range.Contains((int)(key >> 32), (int)(key & 0xffffffff)))
                {
                    m_Data.Remove(key);
                }
            }
            Refresh();
        }

        /// <summary>The cell model for a cell type the collection does not hold yet.</summary>
        internal protected virtual GridCellModelBase CreateCellModel(string name)
        {
            switch (name)
            {
                case GridCellTypeName.Static:
                    return new GridStaticCellModel(this);
                case GridCellTypeName.Header:
                case "ColumnHeaderCell":
                case "RowHeaderCell":
                    return new GridHeaderCellModel(this);
                case GridCellTypeName.CheckBox:
                    return new GridCheckBoxCellModel(this);
                case GridCellTypeName.PushButton:
                    return new GridPushButtonCellModel(this);
                case GridCellTypeName.ComboBox:
                    return new GridComboBoxCellModel(this);
                default:
                    return new GridTextBoxCellModel(this);
            }
        }

        public void Refresh()
        {
            foreach (GridControlBase view in m_Views)
            {
                view.Invalidate();
            }
        }

        public virtual void Dispose()
        {
            m_Views.Clear();
        }

        internal void OnSizeChanged()
        {
            var handler = SizeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            foreach (GridControlBase view in m_Views)
            {
                view.UpdateScrollBars();
                view.Invalidate();
            }
        }

        /// <summary>The index of the column of the name, -1 where the model names no columns.</summary>
        protected internal virtual int NameToColIndex(string name)
        {
            return -1;
        }

        internal int QueryColWidthOf(int index, int size)
        {
            var handler = QueryColWidth;
            if (handler == null)
            {
                return size;
            }
            var e = new GridRowColSizeEventArgs(index, size);
            handler(this, e);
            return e.Handled ? Math.Max(0, e.Size) : size;
        }

        internal bool RaiseColsHiding(int from, int to, bool hide)
        {
            var handler = ColsHiding;
            if (handler == null)
            {
                return true;
            }
            var e = new GridRowColHidingEventArgs(from, to, Enumerable.Repeat(hide, to - from + 1).ToArray());
            handler(this, e);
            return !e.Cancel;
        }

        internal bool RaiseSelectionChanging(GridRangeInfo range, GridSelectionReason reason)
        {
            var handler = SelectionChanging;
            if (handler == null)
            {
                return true;
            }
            var e = new GridSelectionChangingEventArgs(range, reason);
            handler(this, e);
            return !e.Cancel;
        }

        internal void RaiseSelectionChanged(GridRangeInfo range, GridSelectionReason reason)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, new GridSelectionChangedEventArgs(range, reason));
            }
            Refresh();
        }

        private static long Key(int rowIndex, int colIndex)
        {
            return ((long)rowIndex << 32) | (uint)colIndex;
        }
    }
}
