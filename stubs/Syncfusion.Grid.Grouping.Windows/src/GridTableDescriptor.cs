// Stand-in for the table descriptor of the Syncfusion grouping grid (Syncfusion.Grid.Grouping.Windows:
// GridTableDescriptor, GridColumnDescriptor and their collections, the appearance styles of the table's
// kinds of cells, and the table and group options). A column shows one field (its MappingName); the
// shown columns are VisibleColumns when set, else all Columns, else (unless ForceEmptyColumns) one column
// per field or per public property of the records' data; Columns read before any is added holds those.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Grouping;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    /// <summary>The styles of each kind of cell of a table (or of one column).</summary>
    public class GridTableDescriptorAppearance
    {
        public GridTableCellStyleInfo AnyCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AnyHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo ColumnHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo TopLeftHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo RowHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo RecordRowHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AlternateRecordRowHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AnyRecordFieldCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo RecordFieldCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AlternateRecordFieldCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AddNewRecordFieldCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AddNewRecordRowHeaderCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo FilterBarCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo GroupCaptionCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo GroupIndentCell { get; } = new GridTableCellStyleInfo();

        public GridTableCellStyleInfo AnySummaryCell { get; } = new GridTableCellStyleInfo();
    }

    public class GridColumnDescriptor
    {
        private string m_HeaderText;

        public bool AllowDropDownCell { get; set; } = true;

        public GridColumnDescriptor()
        {
            Appearance = new GridTableDescriptorAppearance();
            Width = -1;
            AllowSort = true;
        }

        public GridColumnDescriptor(string name)
            : this(name, name, name)
        {
        }

        /// <summary>A column showing the field (named as the field).</summary>
        public GridColumnDescriptor(FieldDescriptor field)
            : this(field.Name, field.Name, field.Name)
        {
        }

        public GridColumnDescriptor(string name, string mappingName)
            : this(name, mappingName, name)
        {
        }

        public GridColumnDescriptor(string name, string mappingName, string headerText)
            : this()
        {
            Name = name;
            MappingName = mappingName;
            m_HeaderText = headerText;
        }

        public GridColumnDescriptor(string name, string mappingName, string headerText, bool readOnly)
            : this(name, mappingName, headerText)
        {
            ReadOnly = readOnly;
        }

        public GridColumnDescriptor(string name, string mappingName, string headerText, bool readOnly, int width)
            : this(name, mappingName, headerText, readOnly)
        {
            Width = width;
        }

        public string Name { get; set; }

        public string MappingName { get; set; }

        public string HeaderText
        {
            get { return m_HeaderText ?? Name; }
            set { m_HeaderText = value; }
        }

        public string HeaderImageKey { get; set; }

        /// <summary>The width in pixels; -1 for the default.</summary>
        public int Width { get; set; }

        public bool ReadOnly { get; set; }

        public bool AllowFilter { get; set; }

        public bool AllowSort { get; set; }

        public bool AllowGroupByColumn { get; set; } = true;

        /// <summary>The column's index among the shown columns (0 the first); below minus the indent count where it is not shown.</summary>
        public int GetRelativeColumnIndex()
        {
            int colIndex = TableDescriptor == null ? -1 : TableDescriptor.ColumnToColIndex(this);
            return colIndex < 0 ? -1 - (TableDescriptor == null ? 0 : TableDescriptor.GetColumnIndentCount()) : colIndex - TableDescriptor.GetColumnIndentCount();
        }

        /// <summary>Back to the default width.</summary>
        public void ResetWidth()
        {
            Width = -1;
        }

        public GridTableDescriptorAppearance Appearance { get; private set; }

        /// <summary>The table descriptor the column belongs to.</summary>
        public GridTableDescriptor TableDescriptor { get; internal set; }

        /// <summary>The field the column shows: the records' field named by the column's mapping name.</summary>
        public FieldDescriptor FieldDescriptor
        {
            get
            {
                return TableDescriptor == null ? null : TableDescriptor.FindField(MappingName)
                    ?? new FieldDescriptor(MappingName ?? Name) { FieldPropertyType = TableDescriptor.PropertyTypeOf(MappingName) };
            }
        }

        public GridColumnDescriptor Clone()
        {
            var clone = new GridColumnDescriptor(Name, MappingName, m_HeaderText, ReadOnly, Width)
            {
                AllowFilter = AllowFilter,
                AllowSort = AllowSort,
            };
            clone.Appearance.AnyRecordFieldCell.ModifyStyle(Appearance.AnyRecordFieldCell);
            return clone;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class GridColumnDescriptorCollection : IEnumerable<GridColumnDescriptor>, IEnumerable
    {
        private readonly GridTableDescriptor m_Owner;
        private readonly List<GridColumnDescriptor> m_Columns = new List<GridColumnDescriptor>();
        private bool m_Loaded;

        internal GridColumnDescriptorCollection(GridTableDescriptor owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// The columns; read before any was added, cleared or loaded, it holds the data's default columns (unless
        /// ForceEmptyColumns) once the data is known.
        /// </summary>
        private List<GridColumnDescriptor> Loaded
        {
            get
            {
                if (!m_Loaded && !m_Owner.ForceEmptyColumns)
                {
                    m_Columns.AddRange(m_Owner.DefaultColumns());
                    m_Loaded = m_Columns.Count > 0;
                    if (m_Loaded)
                        m_Owner.OnColumnsChanged();
                }
                return m_Columns;
            }
        }

        public int Count
        {
            get { return Loaded.Count; }
        }

        public GridColumnDescriptor this[int index]
        {
            get { return Loaded[index]; }
        }

        public GridColumnDescriptor this[string name]
        {
            get { return Loaded.FirstOrDefault(c => c.Name == name); }
        }

        /// <summary>The column that shows the field; null where none does.</summary>
        public GridColumnDescriptor FindByMappingName(string mappingName)
        {
            return Loaded.FirstOrDefault(c => (c.MappingName ?? c.Name) == mappingName);
        }

        /// <summary>The column that shows the field (its mapping name is the field's name); null where none does.</summary>
        public GridColumnDescriptor FindByField(FieldDescriptor field)
        {
            return field == null ? null : FindByMappingName(field.Name);
        }

        public int Add(string name)
        {
            return Add(new GridColumnDescriptor(name));
        }

        public int Add(GridColumnDescriptor column)
        {
            column.TableDescriptor = m_Owner;
            m_Loaded = true;
            m_Columns.Add(column);
            m_Owner.OnColumnsChanged();
            return m_Columns.Count - 1;
        }

        public void AddRange(GridColumnDescriptor[] columns)
        {
            foreach (GridColumnDescriptor column in columns)
            {
                column.TableDescriptor = m_Owner;
                m_Columns.Add(column);
                m_Loaded = true;
            }
            m_Owner.OnColumnsChanged();
        }

        public void Insert(int index, GridColumnDescriptor column)
        {
            column.TableDescriptor = m_Owner;
            m_Loaded = true;
            m_Columns.Insert(index, column);
            m_Owner.OnColumnsChanged();
        }

        public void Remove(string name)
        {
            Loaded.RemoveAll(c => c.Name == name);
            m_Owner.OnColumnsChanged();
        }

        public void Remove(GridColumnDescriptor column)
        {
            Loaded.Remove(column);
            m_Owner.OnColumnsChanged();
        }

        public void Clear()
        {
            m_Columns.Clear();
            m_Loaded = true;
            m_Owner.OnColumnsChanged();
        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public int IndexOf(string name)
        {
            return Loaded.FindIndex(c => c.Name == name);
        }

        public int IndexOf(GridColumnDescriptor column)
        {
            return Loaded.IndexOf(column);
        }

        public void LoadDefault()
        {
            m_Columns.Clear();
            m_Loaded = true;
            m_Columns.AddRange(m_Owner.DefaultColumns());
            m_Owner.OnColumnsChanged();
        }

        public IEnumerator<GridColumnDescriptor> GetEnumerator()
        {
            return Loaded.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GridVisibleColumnDescriptor
    {
        public GridVisibleColumnDescriptor()
        {
        }

        public GridVisibleColumnDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The names of the shown columns, in the order shown.</summary>
    public class GridVisibleColumnDescriptorCollection : IEnumerable<GridVisibleColumnDescriptor>, IEnumerable, IDisposable
    {
        private readonly GridTableDescriptor m_Owner;
        private readonly List<GridVisibleColumnDescriptor> m_Columns = new List<GridVisibleColumnDescriptor>();

        /// <summary>The width the shown columns take together in the grid.</summary>
        public int TotalWidth
        {
            get
            {
                if (m_Owner == null || m_Owner.TableModel == null)
                {
                    return 0;
                }
                return m_Owner.TableModel.ColWidths.GetTotal(1, m_Owner.ShownColumns.Length);
            }
        }

        public GridVisibleColumnDescriptorCollection()
        {
        }

        internal GridVisibleColumnDescriptorCollection(GridTableDescriptor owner)
        {
            m_Owner = owner;
        }

        /// <summary>The names shown: while none are set, those of all the table's columns (the grid shows them all then).</summary>
        private List<GridVisibleColumnDescriptor> Shown
        {
            get { return m_Columns.Count > 0 || m_Owner == null ? m_Columns : m_Owner.Columns.Select(c => new GridVisibleColumnDescriptor(c.Name)).ToList(); }
        }

        /// <summary>Before a name is removed, inserted or moved, the names shown while none were set become the set ones.</summary>
        private void SetShown()
        {
            if (m_Columns.Count == 0)
            {
                m_Columns.AddRange(Shown);
            }
        }

        public int Count
        {
            get { return Shown.Count; }
        }

        public GridVisibleColumnDescriptor this[int index]
        {
            get { return Shown[index]; }
        }

        public GridVisibleColumnDescriptor this[string name]
        {
            get { return Shown.FirstOrDefault(c => c.Name == name); }
        }

        public int Add(string name)
        {
            return Add(new GridVisibleColumnDescriptor(name));
        }

        public int Add(GridVisibleColumnDescriptor column)
        {
            m_Columns.Add(column);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Add, m_Columns.Count - 1, column);
            return m_Columns.Count - 1;
        }

        public void AddRange(GridVisibleColumnDescriptor[] columns)
        {
            m_Columns.AddRange(columns);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Refresh, -1, null);
        }

        public void Insert(int index, GridVisibleColumnDescriptor column)
        {
            SetShown();
            m_Columns.Insert(index, column);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Insert, index, column);
        }

        public void Insert(int index, string name)
        {
            Insert(index, new GridVisibleColumnDescriptor(name));
        }

        public void Remove(GridVisibleColumnDescriptor column)
        {
            SetShown();
            int index = m_Columns.IndexOf(column);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void Remove(string name)
        {
            SetShown();
            int index = IndexOf(name);
            m_Columns.RemoveAll(c => c.Name == name);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Remove, index, name);
        }

        public void RemoveAt(int index)
        {
            SetShown();
            GridVisibleColumnDescriptor column = m_Columns[index];
            m_Columns.RemoveAt(index);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Remove, index, column);
        }

        public void Clear()
        {
            m_Columns.Clear();
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Refresh, -1, null);
        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public int IndexOf(GridVisibleColumnDescriptor column)
        {
            return m_Columns.IndexOf(column);
        }

        public int IndexOf(string name)
        {
            return Shown.FindIndex(c => c.Name == name);
        }

        public void Move(int from, int to)
        {
            SetShown();
            GridVisibleColumnDescriptor column = m_Columns[from];
            m_Columns.RemoveAt(from);
            m_Columns.Insert(Math.Min(to, m_Columns.Count), column);
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Move, to, column);
        }

        /// <summary>Replaces the names by those of the other collection.</summary>
        public void InitializeFrom(GridVisibleColumnDescriptorCollection other)
        {
            m_Columns.Clear();
            m_Columns.AddRange(other.Select(c => new GridVisibleColumnDescriptor(c.Name)));
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Refresh, -1, null);
        }

        public void LoadDefault()
        {
            m_Columns.Clear();
            NotifyChanged(Syncfusion.Collections.ListPropertyChangedType.Refresh, -1, null);
        }

        public void Dispose()
        {
            m_Columns.Clear();
        }

        public IEnumerator<GridVisibleColumnDescriptor> GetEnumerator()
        {
            return Shown.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Raised after the shown columns changed: what was done, at which index, to which column.</summary>
        public event Syncfusion.Collections.ListPropertyChangedEventHandler Changed;

        private void NotifyChanged(Syncfusion.Collections.ListPropertyChangedType action, int index, object item)
        {
            if (m_Owner != null)
            {
                m_Owner.OnColumnsChanged();
            }
            Changed?.Invoke(this, new Syncfusion.Collections.ListPropertyChangedEventArgs(action, index, item, null));
        }
    }

    public class GridSummaryRowDescriptor
    {
        public GridSummaryRowDescriptor()
        {
        }

        public GridSummaryRowDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;

        public GridTableDescriptorAppearance Appearance { get; } = new GridTableDescriptorAppearance();

        public int TitleColumnCount { get; set; }
    }

    public class GridSummaryRowDescriptorCollection : List<GridSummaryRowDescriptor>
    {
    }

    public enum GridListBoxSelectionColorOptions
    {
        None,
        ApplySelectionColor,
        InvertSelectionColor,
        Focused,
        AlwaysBlueSelectionColor,
        IgnoreCurrentCellStyle,
        OnlyCurrentField,
        FullRowSelect,
        FullRowSelectWithText,
        UseTableGridSystemView,
        UseTableGridSystemInactiveView,
        ColorsTakenFromGridControlStyleInfo,
        /// <summary>Selected records are drawn in the colors of the table's current cell.</summary>
        UseTableCurrentCellColorOptions,
    }

    public enum GridListBoxSelectionCurrentCellOptions
    {
        None,
        WhiteCurrentCell,
        HideCurrentCell,
        MoveCurrentCellWithMouse,
        ShowCurrentCellBackground,
        HighlightColorForEntireRow,
    }

    public class GridTableOptionsStore
    {
        public SelectionMode ListBoxSelectionMode { get; set; } = SelectionMode.None;

        public GridListBoxSelectionCurrentCellOptions ListBoxSelectionCurrentCellOptions { get; set; }

        public GridListBoxSelectionColorOptions ListBoxSelectionColorOptions { get; set; } = GridListBoxSelectionColorOptions.ApplySelectionColor;

        public GridSelectionFlags AllowSelection { get; set; } = GridSelectionFlags.Any;

        public bool AllowSortColumns { get; set; } = true;

        public bool AllowMultiColumnSort { get; set; }

        public bool AllowDragColumns { get; set; } = true;

        public bool AllowDropDownCell { get; set; } = true;

        public bool ShowRowHeader { get; set; } = true;

        /// <summary>The border drawn between the cells of the table.</summary>
        public GridBorder GridLineBorder { get; set; } = new GridBorder(GridBorderStyle.Solid, SystemColors.ControlLight);

        /// <summary>Whether a record shows a preview row below it (no preview rows here).</summary>
        public bool ShowRecordPreviewRow { get; set; }

        public int RowHeaderWidth { get; set; } = 17;

        public int ColumnHeaderRowHeight { get; set; } = -1;

        public int RecordRowHeight { get; set; } = -1;

        public Color SelectionBackColor { get; set; } = SystemColors.Highlight;

        public Color SelectionTextColor { get; set; } = SystemColors.HighlightText;

        public bool ShowTreeLines { get; set; }

        public bool ShowTableIndent { get; set; }

        /// <summary>Whether a record with nested rows shows a plus/minus button (kept as set; no nested rows here).</summary>
        public bool ShowRecordPlusMinus { get; set; } = true;

        /// <summary>Whether the table's indent is drawn as one covered cell (kept as set).</summary>
        public bool ShowTableIndentAsCoveredRange { get; set; }

        /// <summary>What column widths are measured from (kept as set; the stand-in sizes columns itself).</summary>
        public GridColumnsMaxLengthStrategy ColumnsMaxLengthStrategy { get; set; }

        public int ColumnsMaxLengthFirstNRecords { get; set; } = 100;
    }

    public enum GridColumnsMaxLengthStrategy
    {
        ColumnHeader,
        FirstNRecords,
        MaxLength,
    }

    /// <summary>Which rows a table (or a group) shows around its records.</summary>
    public class GridGroupOptionsStore
    {
        public bool ShowCaption { get; set; } = true;

        public string CaptionText { get; set; }

        public bool ShowColumnHeaders { get; set; } = true;

        public bool ShowFilterBar { get; set; }

        public bool ShowAddNewRecordBeforeDetails { get; set; } = true;

        public bool ShowAddNewRecordAfterDetails { get; set; }

        public bool ShowSummaries { get; set; } = true;

        public bool ShowStackedHeaders { get; set; }

        /// <summary>The group rows shown around a group's records (kept as set; the stand-in shows the caption only).</summary>
        public bool ShowGroupHeader { get; set; }

        public bool ShowGroupFooter { get; set; }

        public bool ShowEmptyGroups { get; set; }

        public bool ShowCaptionPlusMinus { get; set; } = true;

        /// <summary>Whether groups start expanded when they first show.</summary>
        public bool IsExpandedInitialValue { get; set; }
    }

    /// <summary>The relations of a table by name (the list properties of its records while it is not cleared).</summary>
    public class GridRelationDescriptorCollection : System.Collections.ObjectModel.Collection<string>
    {
        internal bool IsCleared { get; private set; }

        protected override void ClearItems()
        {
            base.ClearItems();
            IsCleared = true;
        }
    }

    /// <summary>The descriptor of a grouping grid's table: its columns, their look and the options of its rows.</summary>
    public class GridTableDescriptor : TableDescriptor
    {
        private GridColumnDescriptor[] m_Shown;

        public GridTableDescriptor()
        {
            Columns = new GridColumnDescriptorCollection(this);
            VisibleColumns = new GridVisibleColumnDescriptorCollection(this);
            Appearance = new GridTableDescriptorAppearance();
            TableOptions = new GridTableOptionsStore();
            TopLevelGroupOptions = new GridGroupOptionsStore();
            ChildGroupOptions = new GridGroupOptionsStore { ShowCaption = true, ShowAddNewRecordBeforeDetails = false };
            NestedTableGroupOptions = new GridGroupOptionsStore();
            SummaryRows = new GridSummaryRowDescriptorCollection();
            Relations = new GridRelationDescriptorCollection();
            Changed += (sender, e) => m_Shown = null;
        }

        public GridColumnDescriptorCollection Columns { get; private set; }

        public GridVisibleColumnDescriptorCollection VisibleColumns { get; private set; }

        public GridTableDescriptorAppearance Appearance { get; private set; }

        public GridTableOptionsStore TableOptions { get; private set; }

        public GridGroupOptionsStore TopLevelGroupOptions { get; private set; }

        public GridGroupOptionsStore ChildGroupOptions { get; private set; }

        public GridGroupOptionsStore NestedTableGroupOptions { get; private set; }

        /// <summary>The summary rows shown after the records (null shows none).</summary>
        public GridSummaryRowDescriptorCollection SummaryRows
        {
            get { return m_SummaryRows; }
            set
            {
                m_SummaryRows = value ?? new GridSummaryRowDescriptorCollection();
                OnChanged();
            }
        }

        private GridSummaryRowDescriptorCollection m_SummaryRows;

        /// <summary>No columns are made from the fields when none are given.</summary>
        public bool ForceEmptyColumns { get; set; }

        public bool ForceEmptyVisibleColumns { get; set; }

        public bool ForceEmptyRelations { get; set; }

        /// <summary>The relations of the table; cleared, the table shows no nested tables.</summary>
        public GridRelationDescriptorCollection Relations { get; private set; }

        /// <summary>Back to the columns, sorting, grouping and relations made from the data.</summary>
        public void Reset()
        {
            Columns.Clear();
            VisibleColumns.Clear();
            SortedColumns.Clear();
            GroupedColumns.Clear();
            Relations = new GridRelationDescriptorCollection();
            OnColumnsChanged();
        }

        public bool ShowNestedPropertiesFields { get; set; }

        /// <summary>The type of the records' data, for columns made from it when the list is empty.</summary>
        internal Type ItemType { get; set; }

        /// <summary>The data of the first record, for columns made from its properties.</summary>
        internal Func<object> FirstItem { get; set; }

        public event EventHandler ColumnsChanged;

        /// <summary>The shown columns, in order: table column 1 is the first.</summary>
        public GridColumnDescriptor[] ShownColumns
        {
            get
            {
                if (m_Shown == null)
                {
                    List<GridColumnDescriptor> columns = Columns.Count > 0 || ForceEmptyColumns ? Columns.ToList() : DefaultColumns();
                    if (VisibleColumns.Count > 0)
                    {
                        columns = VisibleColumns.Select(v => columns.FirstOrDefault(c => c.Name == v.Name)).Where(c => c != null).ToList();
                    }
                    m_Shown = columns.ToArray();
                }
                return m_Shown;
            }
        }

        public GridColumnDescriptor GetColumnDescriptor(string name)
        {
            return Columns[name] ?? ShownColumns.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>The column at a table column index (1 is the first shown column), or null.</summary>
        public GridColumnDescriptor ColIndexToColumn(int colIndex)
        {
            GridColumnDescriptor[] shown = ShownColumns;
            return colIndex >= 1 && colIndex <= shown.Length ? shown[colIndex - 1] : null;
        }

        /// <summary>The index among the shown columns of a table column index, or -1.</summary>
        public int ColIndexToField(int colIndex)
        {
            return ColIndexToColumn(colIndex) == null ? -1 : colIndex - 1;
        }

        /// <summary>The model of the grid showing the table (its column widths).</summary>
        internal GridTableModel TableModel { get; set; }

        /// <summary>The table column index of a column, or -1.</summary>
        public int ColumnToColIndex(GridColumnDescriptor column)
        {
            int index = Array.IndexOf(ShownColumns, column);
            return index < 0 ? -1 : index + 1;
        }

        /// <summary>The columns before the first field column (the row header; no group indent columns are laid out here).</summary>
        public int GetColumnIndentCount()
        {
            return 1;
        }

        /// <summary>The name of the last frozen column (empty: none); the columns up to it stay when the grid scrolls sideways.</summary>
        public string FrozenColumn
        {
            get { return m_FrozenColumn; }
            set
            {
                m_FrozenColumn = value ?? string.Empty;
                if (TableModel != null)
                {
                    int colIndex = NameToColIndex(m_FrozenColumn);
                    TableModel.Cols.FrozenCount = colIndex < 0 ? 0 : colIndex;
                }
            }
        }

        private string m_FrozenColumn = string.Empty;

        /// <summary>Takes the fields of the records from the item properties of <paramref name="list"/>.</summary>
        public void SetItemProperties(IList list)
        {
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list);
            Fields.Clear();
            foreach (PropertyDescriptor property in properties)
            {
                Fields.Add(property.Name);
            }
            OnColumnsChanged();
        }

        public int NameToColIndex(string name)
        {
            int index = Array.FindIndex(ShownColumns, c => c.Name == name);
            return index < 0 ? -1 : index + 1;
        }

        public SortColumnDescriptorCollection CreateSortColumnDescriptorCollection()
        {
            return new SortColumnDescriptorCollection();
        }

        /// <summary>The properties of the records' type that are lists (but strings): the relations of the table.</summary>
        internal IEnumerable<PropertyDescriptor> RelationProperties()
        {
            if (ForceEmptyRelations || Relations.IsCleared || ItemType == null)
            {
                return Enumerable.Empty<PropertyDescriptor>();
            }
            return TypeDescriptor.GetProperties(ItemType).Cast<PropertyDescriptor>().Where(IsRelation).ToList();
        }

        private static bool IsRelation(PropertyDescriptor property)
        {
            return property.PropertyType != typeof(string) && property.PropertyType != typeof(byte[])
                && typeof(IEnumerable).IsAssignableFrom(property.PropertyType);
        }

        /// <summary>The type of a property of the records (null where it is not known).</summary>
        internal Type PropertyTypeOf(string name)
        {
            object first = FirstItem == null ? null : FirstItem();
            PropertyDescriptorCollection properties = first != null ? TypeDescriptor.GetProperties(first)
                : ItemType != null ? TypeDescriptor.GetProperties(ItemType) : null;
            PropertyDescriptor property = properties == null || string.IsNullOrEmpty(name) ? null : properties.Find(name, false);
            return property == null ? null : property.PropertyType;
        }

        public SortColumnDescriptorCollection CreateSortColumnDescriptorCollection(params SortColumnDescriptor[] columns)
        {
            var collection = new SortColumnDescriptorCollection();
            foreach (SortColumnDescriptor column in columns)
            {
                collection.Add(column);
            }
            return collection;
        }

        internal List<GridColumnDescriptor> DefaultColumns()
        {
            var names = new List<string>();
            if (Fields.Count > 0 || UnboundFields.Count > 0)
            {
                names.AddRange(Fields.Concat(UnboundFields).Select(f => f.Name));
            }
            else
            {
                object first = FirstItem == null ? null : FirstItem();
                PropertyDescriptorCollection properties = first != null ? TypeDescriptor.GetProperties(first)
                    : ItemType != null ? TypeDescriptor.GetProperties(ItemType) : null;
                if (properties != null)
                {
                    names.AddRange(properties.Cast<PropertyDescriptor>().Where(p => p.IsBrowsable && !IsRelation(p)).Select(p => p.Name));
                }
            }
            return names.Select(n => new GridColumnDescriptor(n) { TableDescriptor = this }).ToList();
        }

        internal void OnColumnsChanged()
        {
            m_Shown = null;
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void ResetShownColumns()
        {
            m_Shown = null;
        }
    }
}
