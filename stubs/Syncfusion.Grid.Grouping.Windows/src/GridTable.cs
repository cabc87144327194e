// Stand-in for the table and table model of the Syncfusion grouping grid (Syncfusion.Grid.Grouping.Windows:
// GridTable, GridTableModel). The table shows, before its records, a caption, the column headers, the
// filter bar and a row for new records, as its group options say, and after them another new-record row.
// The model turns each row (a display element) and column (a shown column; column 0 is the row header)
// into a cell style: the appearance of the cell's kind, the column's appearance, the record's value, then
// the grouping control's QueryCellStyleInfo. A value set on a record's cell is written to the record; one
// set on the new-record row adds a record to the source list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Grouping;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    public class GridTable : Table
    {
        public GridTable(GridTableDescriptor tableDescriptor)
            : base(tableDescriptor)
        {
        }

        /// <summary>A table of <paramref name="tableDescriptor"/>; nested under <paramref name="relationParentTable"/> when that is given.</summary>
        public GridTable(GridTableDescriptor tableDescriptor, GridTable relationParentTable)
            : base(tableDescriptor)
        {
            RelationParentTable = relationParentTable;
        }

        public GridTable RelationParentTable { get; private set; }

        /// <summary>The height of the record rows (the model's default row height).</summary>
        public int DefaultRecordRowHeight
        {
            get { return TableModel != null ? TableModel.RowHeights.DefaultSize : TableDescriptor.TableOptions.RecordRowHeight; }
            set
            {
                TableDescriptor.TableOptions.RecordRowHeight = value;
                if (TableModel != null)
                {
                    TableModel.RowHeights.DefaultSize = value;
                }
            }
        }

        /// <summary>The height of the column header rows.</summary>
        public int DefaultColumnHeaderRowHeight
        {
            get { return TableDescriptor.TableOptions.ColumnHeaderRowHeight > 0 ? TableDescriptor.TableOptions.ColumnHeaderRowHeight : DefaultRecordRowHeight; }
            set
            {
                TableDescriptor.TableOptions.ColumnHeaderRowHeight = value;
                if (TableModel != null)
                {
                    for (int row = 0; row < DisplayElements.Count; row++)
                    {
                        if (DisplayElements[row].Kind == DisplayElementKind.ColumnHeader)
                        {
                            TableModel.RowHeights[row] = value;
                        }
                    }
                }
            }
        }

        /// <summary>The rows the table shows, with those of nested tables (none are shown inside it here).</summary>
        public DisplayElementsCollection NestedDisplayElements
        {
            get { return DisplayElements; }
        }

        /// <summary>The rows an element takes in the table's view (one row here), across its columns.</summary>
        public GridRangeInfo GetElementRangeInfo(Element element)
        {
            int row = DisplayElements.IndexOf(element);
            return row < 0 ? GridRangeInfo.Empty : GridRangeInfo.Cells(row, 0, row, TableDescriptor.ShownColumns.Length);
        }

        /// <summary>Removes the record's data from the source list.</summary>
        public void DeleteRecord(Record record)
        {
            record.Delete();
        }

        /// <summary>The column shown at the cell (a record row's field column), or null.</summary>
        public GridColumnDescriptor GetColumnDescriptorAt(int rowIndex, int colIndex)
        {
            return TableDescriptor.ColIndexToColumn(colIndex);
        }

        public new GridTableDescriptor TableDescriptor
        {
            get { return (GridTableDescriptor)base.TableDescriptor; }
        }

        public GridTableDescriptorAppearance Appearance
        {
            get { return TableDescriptor.Appearance; }
        }

        /// <summary>The composed style of a cell of the table (a row of DisplayElements, a shown column).</summary>
        public GridTableCellStyleInfo GetTableCellStyle(Element element, GridColumnDescriptor column)
        {
            return TableModel == null ? null : TableModel.GetTableCellStyle(DisplayElements.IndexOf(element), TableDescriptor.ColumnToColIndex(column));
        }

        /// <summary>The composed style of a cell of the table by its row and column index.</summary>
        public GridTableCellStyleInfo GetTableCellStyle(Element element, string fieldName)
        {
            return GetTableCellStyle(element, TableDescriptor.GetColumnDescriptor(fieldName));
        }

        /// <summary>Commits the edit of the current record (its data's IEditableObject.EndEdit).</summary>
        public bool EndEdit()
        {
            return CurrentRecord == null || CurrentRecord.EndEdit();
        }

        public GridTableCellStyleInfo GetTableCellStyle(int rowIndex, int colIndex)
        {
            return TableModel == null ? null : TableModel.GetTableCellStyle(rowIndex, colIndex);
        }

        public GridTableModel TableModel { get; internal set; }

        /// <summary>The grouping engine of the grid that shows the table (null where none does).</summary>
        public GridEngine Engine
        {
            get { return TableModel == null ? null : TableModel.Grid.Engine; }
        }

        /// <summary>The current cell of the control that shows the table (null where none does).</summary>
        public GridCurrentCell CurrentCell
        {
            get { return TableModel == null ? null : TableModel.Views.Select(view => view.CurrentCell).FirstOrDefault(); }
        }

        protected override Record CreateRecord(object item)
        {
            return new GridRecordRow(this, item);
        }

        /// <summary>The row before the records where a new record is typed (null when not shown).</summary>
        public Element AddNewRecord { get; private set; }

        protected override void AddElementsBefore(List<Element> display)
        {
            GridGroupOptionsStore options = TableDescriptor.TopLevelGroupOptions;
            if (options.ShowCaption)
            {
                display.Add(CreateElement(DisplayElementKind.Caption));
            }
            if (options.ShowColumnHeaders)
            {
                display.Add(CreateElement(DisplayElementKind.ColumnHeader));
            }
            if (options.ShowFilterBar)
            {
                display.Add(CreateElement(DisplayElementKind.TopLevelFilterBar));
            }
            AddNewRecord = null;
            if (options.ShowAddNewRecordBeforeDetails && TableDescriptor.AllowNew)
            {
                AddNewRecord = CreateElement(DisplayElementKind.AddNewRecord);
                display.Add(AddNewRecord);
            }
        }

        protected override void AddElementsAfter(List<Element> display)
        {
            GridGroupOptionsStore options = TableDescriptor.TopLevelGroupOptions;
            if (options.ShowAddNewRecordAfterDetails && TableDescriptor.AllowNew)
            {
                AddNewRecord = AddNewRecord ?? CreateElement(DisplayElementKind.AddNewRecord);
                display.Add(AddNewRecord);
            }
            m_SummaryRows.Clear();
            foreach (GridSummaryRowDescriptor summaryRow in TableDescriptor.SummaryRows.Where(row => row.Visible))
            {
                Element element = CreateElement(DisplayElementKind.Summary);
                m_SummaryRows[element] = summaryRow;
                display.Add(element);
            }
        }

        private readonly Dictionary<Element, GridSummaryRowDescriptor> m_SummaryRows = new Dictionary<Element, GridSummaryRowDescriptor>();

        /// <summary>The summary row a row of the table shows, or null.</summary>
        public GridSummaryRowDescriptor SummaryRowOf(Element element)
        {
            GridSummaryRowDescriptor summaryRow;
            return element != null && m_SummaryRows.TryGetValue(element, out summaryRow) ? summaryRow : null;
        }

        /// <summary>The number of rows before the first record or group.</summary>
        internal int HeaderRowCount
        {
            get
            {
                int count = 0;
                foreach (Element element in DisplayElements)
                {
                    if (element.Kind == DisplayElementKind.Record || element.Kind == DisplayElementKind.AddNewRecord
                        || element.ParentGroup != null && !element.ParentGroup.IsTopLevelGroup)
                    {
                        break;
                    }
                    count++;
                }
                return count;
            }
        }

        /// <summary>Adds a new item (of the list's item type) to the source list and gives its record.</summary>
        public Record AddNew()
        {
            IList list = SourceList;
            if (list == null || list.IsReadOnly || list.IsFixedSize)
            {
                return null;
            }
            object item;
            var bindingList = list as IBindingList;
            if (bindingList != null && bindingList.AllowNew)
            {
                item = bindingList.AddNew();
                (bindingList as ICancelAddNew)?.EndNew(list.IndexOf(item));
            }
            else
            {
                Type itemType = ItemType(list);
                if (itemType == null || itemType.GetConstructor(Type.EmptyTypes) == null)
                {
                    return null;
                }
                item = Activator.CreateInstance(itemType);
                list.Add(item);
            }
            TableDirty = true;
            Record record = UnsortedRecords.FirstOrDefault(r => ReferenceEquals(r.GetData(), item));
            CurrentRecord = record;
            return record;
        }

        private List<GridTable> m_RelatedTables;

        /// <summary>
        /// The tables of the relations: a table each list property of the records' type (but
        /// strings) has, whose descriptor is shared by the records' nested tables of that relation.
        /// </summary>
        public override IList RelatedTables
        {
            get
            {
                if (m_RelatedTables == null)
                {
                    m_RelatedTables = new List<GridTable>();
                    foreach (PropertyDescriptor relation in TableDescriptor.RelationProperties())
                    {
                        var descriptor = new GridTableDescriptor { Name = relation.Name, ItemType = ElementType(relation.PropertyType) };
                        m_RelatedTables.Add(new GridTable(descriptor) { RelationName = relation.Name });
                    }
                }
                return m_RelatedTables;
            }
        }

        /// <summary>The relation (list property of the parent's records) the table shows.</summary>
        internal string RelationName { get; private set; }

        internal override List<NestedTable> CreateNestedTables(Record record)
        {
            var nested = new List<NestedTable>();
            object data = record.GetData();
            foreach (GridTable related in RelatedTables)
            {
                PropertyDescriptor property = data == null ? null : TypeDescriptor.GetProperties(data).Find(related.RelationName, false);
                var child = new GridTable(related.TableDescriptor) { RelationName = related.RelationName, TableModel = TableModel };
                child.SourceList = property == null ? null : AsList(property.GetValue(data));
                nested.Add(new GridNestedTable(record, child));
            }
            return nested;
        }

        private static IList AsList(object value)
        {
            var list = value as IList;
            if (list == null && value is IEnumerable)
            {
                list = ((IEnumerable)value).Cast<object>().ToList();
            }
            return list;
        }

        internal static Type ElementType(Type listType)
        {
            if (listType.IsArray)
            {
                return listType.GetElementType();
            }
            foreach (Type face in new[] { listType }.Concat(listType.GetInterfaces()))
            {
                if (face.IsGenericType && (face.GetGenericTypeDefinition() == typeof(IList<>) || face.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                {
                    return face.GetGenericArguments()[0];
                }
            }
            return typeof(object);
        }

        internal static Type ItemType(IList list)
        {
            if (list == null)
            {
                return null;
            }
            Type type = list.GetType();
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    return face.GetGenericArguments()[0];
                }
            }
            return list.Count > 0 && list[0] != null ? list[0].GetType() : null;
        }
    }

    /// <summary>The nested table of a record of a grid table: the grid table of one of the record's related lists.</summary>
    public class GridNestedTable : NestedTable
    {
        internal GridNestedTable(Record parentRecord, GridTable childTable)
            : base(parentRecord, childTable)
        {
        }

        public new GridTable ChildTable
        {
            get { return (GridTable)base.ChildTable; }
        }
    }

    /// <summary>The row of a grid's table that shows a record (the record itself here).</summary>
    public class GridRecordRow : RecordRow
    {
        private GridTableDescriptorAppearance m_Appearance;

        internal GridRecordRow(Table table, object data)
            : base(table, data, DisplayElementKind.Record)
        {
        }

        /// <summary>The look of this row's cells alone, laid over the table's and the columns'.</summary>
        public GridTableDescriptorAppearance Appearance
        {
            get { return m_Appearance ?? (m_Appearance = new GridTableDescriptorAppearance()); }
        }

        internal bool HasAppearance
        {
            get { return m_Appearance != null; }
        }
    }

    public class GridTableModel : GridModel
    {
        private readonly GridGroupingControl m_Grid;

        internal GridTableModel(GridGroupingControl grid)
        {
            m_Grid = grid;
        }

        /// <summary>The style of a cell of the table (its identity tells the record and column); values set on it are kept.</summary>
        public new GridTableCellStyleInfo this[int rowIndex, int colIndex]
        {
            get { return (GridTableCellStyleInfo)base[rowIndex, colIndex]; }
        }

        /// <summary>Asked before the selection is copied (Ctrl+C); Result false refuses the copy.</summary>
        public event GridCutPasteEventHandler ClipboardCanCopy;

        /// <summary>Raised to copy the selection (Ctrl+C); a handler that copies sets Handled.</summary>
        public event GridCutPasteEventHandler ClipboardCopy;

        /// <summary>Raises <see cref="ClipboardCanCopy"/> and, where the copy is allowed, <see cref="ClipboardCopy"/>.</summary>
        internal bool CopyToClipboard()
        {
            var canCopy = new GridCutPasteEventArgs();
            ClipboardCanCopy?.Invoke(this, canCopy);
            if (canCopy.Handled && !canCopy.Result)
                return false;
            var copy = new GridCutPasteEventArgs();
            ClipboardCopy?.Invoke(this, copy);
            return copy.Handled;
        }

        /// <summary>Asked before the selection is cut (Ctrl+X); Result false refuses the cut.</summary>
        public event GridCutPasteEventHandler ClipboardCanCut;

        /// <summary>
        /// Raises <see cref="ClipboardCanCut"/> with the selected ranges and, where the cut is allowed, copies the
        /// selection (<see cref="CopyToClipboard"/>); the stand-in leaves the cut cells' values as they are.
        /// </summary>
        internal bool CutToClipboard()
        {
            var canCut = new GridCutPasteEventArgs(new GridRangeInfoList(Selections.Ranges));
            ClipboardCanCut?.Invoke(this, canCut);
            if (canCut.Handled && !canCut.Result)
                return false;
            return CopyToClipboard();
        }

        /// <summary>The grid that shows this model.</summary>
        internal GridGroupingControl Grid
        {
            get { return m_Grid; }
        }

        /// <summary>The renderer of the current cell (null when no cell is current).</summary>
        public GridCellRendererBase CurrentCellRenderer
        {
            get { return m_Grid.TableControl.CurrentCell.Renderer; }
        }

        /// <summary>The column shown at the cell (a record row's field column), or null.</summary>
        public GridColumnDescriptor GetColumnDescriptorAt(int rowIndex, int colIndex)
        {
            return Table.GetColumnDescriptorAt(rowIndex, colIndex);
        }

        /// <summary>Asked before the clipboard is pasted (Ctrl+V); Result false refuses the paste.</summary>
        public event GridCutPasteEventHandler ClipboardCanPaste;

        /// <summary>Raised to paste the clipboard (Ctrl+V); a handler that pastes sets Handled.</summary>
        public event GridCutPasteEventHandler ClipboardPaste;

        /// <summary>Raises <see cref="ClipboardCanPaste"/> and, where the paste is allowed, <see cref="ClipboardPaste"/>.</summary>
        internal bool PasteFromClipboard()
        {
            var canPaste = new GridCutPasteEventArgs();
            ClipboardCanPaste?.Invoke(this, canPaste);
            if (canPaste.Handled && !canPaste.Result)
                return false;
            var paste = new GridCutPasteEventArgs();
            ClipboardPaste?.Invoke(this, paste);
            return paste.Handled;
        }

        /// <summary>The clipboard operations of the grid (copy and paste, as Ctrl+C and Ctrl+V do).</summary>
        public GridTableModelCutPaste CutPaste
        {
            get { return new GridTableModelCutPaste(this); }
        }

        public GridTable Table
        {
            get { return m_Grid.Table; }
        }

        /// <summary>The view showing this model.</summary>
        public new GridTableControl ActiveGridView
        {
            get { return m_Grid.TableControl; }
        }

        public override int RowCount
        {
            get { return Table.DisplayElements.Count - 1; }
            set { }
        }

        public override int ColCount
        {
            get { return Table.TableDescriptor.ShownColumns.Length; }
            set { }
        }

        public int GetRowCount()
        {
            return RowCount + 1;
        }

        protected override int NameToColIndex(string name)
        {
            return Table.TableDescriptor.NameToColIndex(name);
        }

        public int GetColCount()
        {
            return ColCount + 1;
        }

        public override GridStyleInfo GetCellInfo(int rowIndex, int colIndex)
        {
            GridTableCellStyleInfo style = GetTableCellStyle(rowIndex, colIndex);
            style.CellModel = CellModels.ContainsKey(style.CellType) ? CellModels[style.CellType] : null;
            return style;
        }

        /// <summary>The composed style of a table cell; see the file's head.</summary>
        public GridTableCellStyleInfo GetTableCellStyle(int rowIndex, int colIndex)
        {
            GridTable table = Table;
            GridTableDescriptor descriptor = table.TableDescriptor;
            GridTableDescriptorAppearance appearance = descriptor.Appearance;
            Element element = rowIndex >= 0 && rowIndex < table.DisplayElements.Count ? table.DisplayElements[rowIndex] : null;
            GridColumnDescriptor column = descriptor.ColIndexToColumn(colIndex);
            // a column index past the shown columns (the Option column of a setup grid that shows only conditions, or one a
            // handler hid while the grid paints) holds no cell of the table: nothing in it can be entered
            bool outside = column == null && colIndex != 0;
            GridTableCellType type = outside ? GridTableCellType.None : CellType(element, colIndex, rowIndex);
            var style = new GridTableCellStyleInfo(new GridTableCellStyleInfoIdentity(table, element, column, type, rowIndex, colIndex));
            if (outside)
            {
                style.Enabled = false;
            }
            style.ModifyStyle(TableStyle);
            style.ModifyStyle(appearance.AnyCell);
            if (element == null)
            {
                return style;
            }
            bool header = colIndex == 0;
            switch (element.Kind)
            {
                case DisplayElementKind.Caption:
                    style.CellType = GridCellTypeName.Static;
                    style.ModifyStyle(appearance.GroupCaptionCell);
                    style.Text = colIndex == (descriptor.TableOptions.ShowRowHeader ? 0 : 1) ? CaptionText(element) : string.Empty;
                    style.Font.Bold = true;
                    break;
                case DisplayElementKind.ColumnHeader:
                    style.CellType = GridCellTypeName.Header;
                    style.ModifyStyle(appearance.AnyHeaderCell);
                    if (header)
                    {
                        style.ModifyStyle(appearance.TopLeftHeaderCell);
                    }
                    else if (column != null)
                    {
                        style.ModifyStyle(appearance.ColumnHeaderCell);
                        style.ModifyStyle(column.Appearance.ColumnHeaderCell);
                        SortColumnDescriptor sort = descriptor.SortedColumns[column.Name];
                        style.Text = column.HeaderText + (sort == null ? string.Empty : sort.SortDirection == ListSortDirection.Ascending ? " \u25B2" : " \u25BC");
                    }
                    break;
                case DisplayElementKind.TopLevelFilterBar:
                case DisplayElementKind.FilterBar:
                    if (header)
                    {
                        style.CellType = GridCellTypeName.Header;
                        style.ModifyStyle(appearance.RowHeaderCell);
                    }
                    else
                    {
                        style.CellType = GridCellTypeName.Static;
                        style.ModifyStyle(appearance.FilterBarCell);
                        style.ModifyStyle(column == null ? null : column.Appearance.FilterBarCell);
                        RecordFilterDescriptor filter = column == null ? null : descriptor.RecordFilters[column.MappingName];
                        style.Text = filter == null ? string.Empty : string.Join(", ", filter.Conditions.Select(c => Convert.ToString(c.CompareValue)));
                    }
                    break;
                case DisplayElementKind.AddNewRecord:
                    if (header)
                    {
                        style.CellType = GridCellTypeName.Header;
                        style.ModifyStyle(appearance.RowHeaderCell);
                        style.ModifyStyle(appearance.AddNewRecordRowHeaderCell);
                    }
                    else
                    {
                        style.ModifyStyle(appearance.AnyRecordFieldCell);
                        style.ModifyStyle(appearance.AddNewRecordFieldCell);
                        if (column != null)
                        {
                            style.ModifyStyle(column.Appearance.AnyRecordFieldCell);
                            style.ModifyStyle(column.Appearance.AddNewRecordFieldCell);
                        }
                    }
                    break;
                case DisplayElementKind.Summary:
                    GridSummaryRowDescriptor summaryRow = table.SummaryRowOf(element);
                    if (header)
                    {
                        style.CellType = GridCellTypeName.Header;
                        style.ModifyStyle(appearance.RowHeaderCell);
                    }
                    else
                    {
                        style.CellType = GridCellTypeName.Static;
                        style.ModifyStyle(appearance.AnySummaryCell);
                        if (summaryRow != null)
                        {
                            style.ModifyStyle(summaryRow.Appearance.AnySummaryCell);
                            // The title stands in the first column.
                            style.Text = colIndex == 1 ? summaryRow.Title ?? string.Empty : string.Empty;
                        }
                    }
                    break;
                case DisplayElementKind.Record:
                    Record record = element.GetRecord();
                    bool alternate = table.Records.IndexOf(record) % 2 == 1;
                    if (header)
                    {
                        style.CellType = GridCellTypeName.Header;
                        style.ModifyStyle(appearance.RowHeaderCell);
                        style.ModifyStyle(appearance.RecordRowHeaderCell);
                        if (alternate)
                        {
                            style.ModifyStyle(appearance.AlternateRecordRowHeaderCell);
                        }
                        if (table.CurrentRecord == record && string.IsNullOrEmpty(style.Text))
                        {
                            style.Text = "\u25BA";
                        }
                    }
                    else if (column != null)
                    {
                        style.ModifyStyle(appearance.AnyRecordFieldCell);
                        style.ModifyStyle(alternate ? appearance.AlternateRecordFieldCell : appearance.RecordFieldCell);
                        style.ModifyStyle(column.Appearance.AnyRecordFieldCell);
                        style.ModifyStyle(alternate ? column.Appearance.AlternateRecordFieldCell : column.Appearance.RecordFieldCell);
                        var recordRow = record as GridRecordRow;
                        if (recordRow != null && recordRow.HasAppearance)
                        {
                            style.ModifyStyle(recordRow.Appearance.AnyRecordFieldCell);
                        }
                        if (!descriptor.AllowEdit || column.ReadOnly)
                        {
                            style.ReadOnly = true;
                        }
                        style.CellValue = record.GetValue(column.MappingName ?? column.Name);
                    }
                    break;
            }
            m_Grid.RaiseQueryCellStyleInfo(new GridTableCellStyleInfoEventArgs(m_Grid.TableControl, style));
            return style;
        }

        /// <summary>A value set on a record's cell goes to the record; on the new-record row it adds a record first.</summary>
        protected override void SetCellValue(int rowIndex, int colIndex, string name, object value)
        {
            if (name != "CellValue" && name != "Text")
            {
                return;
            }
            GridTable table = Table;
            Element element = rowIndex >= 0 && rowIndex < table.DisplayElements.Count ? table.DisplayElements[rowIndex] : null;
            GridColumnDescriptor column = table.TableDescriptor.ColIndexToColumn(colIndex);
            if (element == null || column == null)
            {
                return;
            }
            Record record = element.GetRecord();
            if (element.Kind == DisplayElementKind.AddNewRecord)
            {
                record = table.AddNew();
            }
            if (record == null)
            {
                return;
            }
            string field = column.MappingName ?? column.Name;
            var changing = new RecordValueChangingEventArgs(record, column.Name, column.FieldDescriptor, value);
            table.RaiseRecordValueChanging(changing);
            if (changing.Cancel)
            {
                return;
            }
            object originalValue = record.GetValue(field);
            record.SetValue(field, changing.NewValue);
            table.RaiseRecordValueChanged(new RecordValueChangedEventArgs(record, column.Name, column.FieldDescriptor));
            // The cell's edit ends here: the listeners see the field it changed, then the edit is forgotten.
            table.CurrentRecordManager.Track(column.FieldDescriptor != null ? column.FieldDescriptor.Name : field, originalValue, record.GetValue(field));
            table.RaiseCurrentRecordContextChange(new CurrentRecordContextChangeEventArgs(CurrentRecordAction.EndEditCalled, record));
            table.CurrentRecordManager.Clear();
        }

        private GridTableCellType CellType(Element element, int colIndex, int rowIndex)
        {
            if (element == null)
            {
                return GridTableCellType.None;
            }
            bool header = colIndex == 0;
            switch (element.Kind)
            {
                case DisplayElementKind.Caption:
                    return GridTableCellType.GroupCaptionCell;
                case DisplayElementKind.ColumnHeader:
                    return header ? GridTableCellType.TopLeftHeaderCell : GridTableCellType.ColumnHeaderCell;
                case DisplayElementKind.TopLevelFilterBar:
                case DisplayElementKind.FilterBar:
                    return header ? GridTableCellType.HeaderCell : GridTableCellType.FilterBarCell;
                case DisplayElementKind.AddNewRecord:
                    return header ? GridTableCellType.AddNewRecordRowHeaderCell : GridTableCellType.AddNewRecordFieldCell;
                case DisplayElementKind.Summary:
                    return header ? GridTableCellType.SummaryCell : colIndex == 1 ? GridTableCellType.SummaryTitleCell : GridTableCellType.SummaryFieldCell;
                case DisplayElementKind.Record:
                    bool alternate = Table.Records.IndexOf(element.GetRecord()) % 2 == 1;
                    return header
                        ? (alternate ? GridTableCellType.AlternateRecordRowHeaderCell : GridTableCellType.RecordRowHeaderCell)
                        : (alternate ? GridTableCellType.AlternateRecordFieldCell : GridTableCellType.RecordFieldCell);
                default:
                    return GridTableCellType.Cell;
            }
        }

        private static string CaptionText(Element element)
        {
            Group group = element.ParentGroup;
            if (group == null || group.IsTopLevelGroup)
            {
                int count = element.ParentTable.Records.Count;
                return count + (count == 1 ? " Item" : " Items");
            }
            int records = group.GetRecordCount();
            return (group.IsExpanded ? "\u25BC " : "\u25BA ") + group.Name + ": " + Convert.ToString(group.Category) + " - " + records + (records == 1 ? " Item" : " Items");
        }
    }

    /// <summary>The clipboard operations of a grouping grid's model.</summary>
    public class GridTableModelCutPaste
    {
        private readonly GridTableModel m_Model;

        internal GridTableModelCutPaste(GridTableModel model)
        {
            m_Model = model;
        }

        /// <summary>Copies the selection (through the model's copy events); true when a handler copied.</summary>
        public bool Copy()
        {
            return m_Model.CopyToClipboard();
        }

        /// <summary>Pastes the clipboard (through the model's paste events); true when a handler pasted.</summary>
        public bool Paste()
        {
            return m_Model.PasteFromClipboard();
        }
    }
}
