// Stand-in for the Syncfusion grouping engine (Syncfusion.Grouping, from Syncfusion.Grouping.Base): a table
// over a list (its data source). Each item of the list is a Record; the records pass the table's filters,
// are sorted by its sort columns, and are grouped by its group columns into groups that expand and
// collapse. The table lists what is shown, row by row, in DisplayElements (headers, captions, records),
// keeps the selected records and the current record, and reads and writes the records' field values
// (bound fields through the properties of the items, as the list names them where it is an ITypedList,
// unbound fields through the QueryValue and SaveValue events).
// A record whose data has lists (relations) has a nested table over each, which expands and collapses with
// the record; the nested tables are kept as tables of their own and are not listed in DisplayElements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.Grouping
{
    public enum ShowRelationFields
    {
        Hide,
        ShowDisplayFields,
        ShowAllRelatedFields,
    }

    public enum DisplayElementKind
    {
        None,
        Caption,
        ColumnHeader,
        FilterBar,
        TopLevelFilterBar,
        Record,
        AddNewRecord,
        NewRecord,
        Summary,
        Other,
        /// <summary>A record not yet loaded (the stand-in loads all records, so no row is of this kind).</summary>
        VirtualRecord,
    }

    /// <summary>One row of what a table shows.</summary>
    public class Element
    {
        private readonly DisplayElementKind m_Kind;

        internal Element(Table table, Group group, DisplayElementKind kind)
        {
            ParentTable = table;
            ParentGroup = group;
            m_Kind = kind;
        }

        public virtual DisplayElementKind Kind
        {
            get { return m_Kind; }
        }

        public Table ParentTable { get; private set; }

        public Group ParentGroup { get; internal set; }

        /// <summary>How deep the row's group lies below the table's top group (0 at the top level).</summary>
        public int GroupLevel
        {
            get
            {
                int level = 0;
                for (Group group = ParentGroup; group != null && !group.IsTopLevelGroup; group = group.ParentGroup)
                {
                    level++;
                }
                return level;
            }
        }

        /// <summary>The row that shows this element (each element is its own row here).</summary>
        public Element ParentDisplayElement
        {
            get { return this; }
        }

        /// <summary>The record this row belongs to, if any.</summary>
        public virtual Record ParentRecord
        {
            get { return null; }
        }

        public Record GetRecord()
        {
            return ParentRecord;
        }

        /// <summary>The data of the record this row belongs to, if any.</summary>
        public object GetData()
        {
            return ParentRecord == null ? null : ParentRecord.GetData();
        }

        public bool IsRecord()
        {
            return Kind == DisplayElementKind.Record;
        }

        /// <summary>The row of this element in the table's shown rows (-1 when not shown).</summary>
        public int GetRowIndex()
        {
            return ParentTable.DisplayElements.IndexOf(this);
        }
    }

    /// <summary>A table of a record's related list (a relation of the parent table).</summary>
    public class NestedTable : Element
    {
        private readonly Record m_ParentRecord;

        internal NestedTable(Record parentRecord, Table childTable)
            : base(parentRecord.ParentTable, parentRecord.ParentGroup, DisplayElementKind.Other)
        {
            m_ParentRecord = parentRecord;
            ChildTable = childTable;
        }

        public override Record ParentRecord
        {
            get { return m_ParentRecord; }
        }

        public Table ChildTable { get; private set; }
    }

    /// <summary>A row that shows a record (here the record itself).</summary>
    public abstract class RecordRow : Record
    {
        protected RecordRow(Table table, object data, DisplayElementKind kind)
            : base(table, data, kind)
        {
        }
    }

    /// <summary>An item of the table's source list.</summary>
    public class Record : Element
    {
        /// <summary>The rows that show the record: the record itself when it is its own row.</summary>
        public System.Collections.Generic.IList<RecordRow> RecordRows
        {
            get { return this is RecordRow row ? new[] { row } : new RecordRow[0]; }
        }

        private readonly object m_Data;
        private bool m_Editing;
        private bool m_Expanded;
        private List<NestedTable> m_NestedTables;

        /// <summary>Whether the record's nested tables are shown.</summary>
        public bool IsExpanded
        {
            get { return m_Expanded; }
        }

        /// <summary>Expands or collapses the record (with <paramref name="recursive"/> the records of its nested tables too).</summary>
        public void SetExpanded(bool expanded, bool recursive, bool notify)
        {
            m_Expanded = expanded && NestedTables.Count > 0;
            if (recursive)
            {
                foreach (NestedTable nested in NestedTables)
                {
                    foreach (Record child in nested.ChildTable.Records)
                    {
                        child.SetExpanded(expanded, true, notify);
                    }
                }
            }
            if (notify)
            {
                ParentTable.Refresh();
            }
        }

        /// <summary>The tables of the record's related lists, one a relation of its table.</summary>
        public IList<NestedTable> NestedTables
        {
            get
            {
                if (m_NestedTables == null)
                {
                    m_NestedTables = ParentTable.CreateNestedTables(this);
                }
                return m_NestedTables;
            }
        }

        internal Record(Table table, object data)
            : this(table, data, DisplayElementKind.Record)
        {
        }

        protected internal Record(Table table, object data, DisplayElementKind kind)
            : base(table, null, kind)
        {
            m_Data = data;
        }

        public override Record ParentRecord
        {
            get { return this; }
        }

        /// <summary>The row that shows the record (the record itself here).</summary>
        public Element ParentElement
        {
            get { return this; }
        }

        /// <summary>The group whose records list holds this record (the table's top-level group where it is not grouped).</summary>
        public Group ParentDetails
        {
            get { return ParentGroup ?? ParentTable.TopLevelGroup; }
        }

        /// <summary>The row that shows the record.</summary>
        public Element GetRecordDisplayElement()
        {
            return this;
        }

        public object GetData()
        {
            return m_Data;
        }

        public object GetValue(string fieldName)
        {
            return ParentTable.GetFieldValue(this, fieldName);
        }

        /// <summary>The value of a field of the record.</summary>
        public object this[string fieldName]
        {
            get { return GetValue(fieldName); }
            set { SetValue(fieldName, value); }
        }

        public object GetValue(FieldDescriptor field)
        {
            return GetValue(field.Name);
        }

        public void SetValue(string fieldName, object value)
        {
            ParentTable.SetFieldValue(this, fieldName, value);
        }

        public void SetValue(FieldDescriptor field, object value)
        {
            SetValue(field.Name, value);
        }

        /// <summary>The index of the record's data in the source list.</summary>
        public int GetSourceIndex()
        {
            return ParentTable.SourceList == null ? -1 : ParentTable.SourceList.IndexOf(m_Data);
        }

        public bool IsSelected()
        {
            return ParentTable.SelectedRecords.Contains(this);
        }

        public void SetSelected(bool selected)
        {
            if (selected)
            {
                ParentTable.SelectedRecords.Add(this);
            }
            else
            {
                ParentTable.SelectedRecords.Remove(this);
            }
        }

        public bool SetCurrent()
        {
            ParentTable.CurrentRecord = this;
            return true;
        }

        public bool IsCurrent
        {
            get { return ParentTable.CurrentRecord == this; }
        }

        public bool IsEditing
        {
            get { return m_Editing; }
        }

        public void BeginEdit()
        {
            m_Editing = true;
            (m_Data as IEditableObject)?.BeginEdit();
        }

        public bool EndEdit()
        {
            if (m_Editing)
            {
                (m_Data as IEditableObject)?.EndEdit();
            }
            m_Editing = false;
            ParentTable.Refresh();
            return true;
        }

        public void CancelEdit()
        {
            (m_Data as IEditableObject)?.CancelEdit();
            m_Editing = false;
        }

        /// <summary>Removes the record's data from the source list.</summary>
        public void Delete()
        {
            if (ParentTable.SourceList != null && !ParentTable.SourceList.IsReadOnly && !ParentTable.SourceList.IsFixedSize)
            {
                ParentTable.SourceList.Remove(m_Data);
                ParentTable.TableDirty = true;
            }
        }

        public override string ToString()
        {
            return Convert.ToString(m_Data);
        }
    }

    public class SelectedRecord
    {
        public SelectedRecord(Record record)
        {
            Record = record;
        }

        public Record Record { get; private set; }

        /// <summary>The index of the record's data in the source list.</summary>
        public int GetSourcePosition()
        {
            return Record.GetSourceIndex();
        }
    }

    /// <summary>The selected records of a table; each change is asked for (SelectedRecordsChanging) and told (SelectedRecordsChanged).</summary>
    public class SelectedRecordsCollection : IEnumerable<SelectedRecord>, IEnumerable
    {
        private readonly Table m_Table;
        private readonly List<SelectedRecord> m_Selected = new List<SelectedRecord>();

        internal SelectedRecordsCollection(Table table)
        {
            m_Table = table;
        }

        public int Count
        {
            get { return m_Selected.Count; }
        }

        public SelectedRecord this[int index]
        {
            get { return m_Selected[index]; }
        }

        public bool Contains(Record record)
        {
            return m_Selected.Any(s => s.Record == record);
        }

        public bool Add(Record record)
        {
            if (record == null || Contains(record))
            {
                return false;
            }
            var selected = new SelectedRecord(record);
            if (!m_Table.RaiseSelectedRecordsChanging(SelectedRecordsChangedType.Added, selected))
            {
                return false;
            }
            m_Selected.Add(selected);
            m_Table.RaiseSelectedRecordsChanged(SelectedRecordsChangedType.Added, selected);
            return true;
        }

        public bool Remove(Record record)
        {
            SelectedRecord selected = m_Selected.FirstOrDefault(s => s.Record == record);
            if (selected == null || !m_Table.RaiseSelectedRecordsChanging(SelectedRecordsChangedType.Removed, selected))
            {
                return false;
            }
            m_Selected.Remove(selected);
            m_Table.RaiseSelectedRecordsChanged(SelectedRecordsChangedType.Removed, selected);
            return true;
        }

        public void Clear()
        {
            if (m_Selected.Count == 0 || !m_Table.RaiseSelectedRecordsChanging(SelectedRecordsChangedType.RemoveAll, null))
            {
                return;
            }
            m_Selected.Clear();
            m_Table.RaiseSelectedRecordsChanged(SelectedRecordsChangedType.RemoveAll, null);
        }

        public Record[] GetRecords()
        {
            return m_Selected.Select(s => s.Record).ToArray();
        }

        /// <summary>Drops records that are no longer in the table.</summary>
        internal void Keep(ICollection<Record> records)
        {
            m_Selected.RemoveAll(s => !records.Contains(s.Record));
        }

        public IEnumerator<SelectedRecord> GetEnumerator()
        {
            return m_Selected.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A read-only list of records or rows of a table.</summary>
    public class ElementList<T> : IEnumerable<T>, IEnumerable
        where T : Element
    {
        private readonly Func<List<T>> m_Items;

        internal ElementList(Func<List<T>> items)
        {
            m_Items = items;
        }

        public int Count
        {
            get { return m_Items().Count; }
        }

        public T this[int index]
        {
            get { return m_Items()[index]; }
        }

        public int IndexOf(T item)
        {
            return m_Items().IndexOf(item);
        }

        public bool Contains(T item)
        {
            return m_Items().Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RecordsCollection : ElementList<Record>
    {
        internal RecordsCollection(Func<List<Record>> items)
            : base(items)
        {
        }
    }

    public class DisplayElementsCollection : ElementList<Element>
    {
        internal DisplayElementsCollection(Func<List<Element>> items)
            : base(items)
        {
        }

        /// <summary>The row at the index; null where the table shows no row (the row -1 of a current cell the grid has not).</summary>
        public new Element this[int index]
        {
            get { return index >= 0 && index < Count ? base[index] : null; }
        }
    }

    public class GroupsInDetailsCollection : IEnumerable<Group>, IEnumerable
    {
        private readonly List<Group> m_Groups = new List<Group>();

        public int Count
        {
            get { return m_Groups.Count; }
        }

        public Group this[int index]
        {
            get { return m_Groups[index]; }
        }

        internal void Add(Group group)
        {
            m_Groups.Add(group);
        }

        public IEnumerator<Group> GetEnumerator()
        {
            return m_Groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The records with one value of a group column (the top-level group holds all).</summary>
    public class Group
    {
        private bool m_Expanded;

        internal Group(Table table, Group parent, string columnName, object category)
        {
            ParentTable = table;
            ParentGroup = parent;
            Name = columnName;
            Category = category;
            Groups = new GroupsInDetailsCollection();
            Records = new List<Record>();
            m_Expanded = parent == null;
        }

        public Table ParentTable { get; private set; }

        public Group ParentGroup { get; private set; }

        /// <summary>The group column's name.</summary>
        public string Name { get; private set; }

        /// <summary>The group column's value shared by the records of the group.</summary>
        public object Category { get; private set; }

        public bool IsTopLevelGroup
        {
            get { return ParentGroup == null; }
        }

        public GroupsInDetailsCollection Groups { get; private set; }

        public List<Record> Records { get; private set; }

        /// <summary>The elements the group holds: its caption, its groups and its records.</summary>
        public int GetChildCount()
        {
            return 1 + Groups.Count + Records.Count;
        }

        public bool IsExpanded
        {
            get { return m_Expanded; }
            set { SetExpanded(value, false, true); }
        }

        public void SetExpanded(bool expanded, bool raiseEvents, bool updateDisplay)
        {
            if (m_Expanded == expanded)
            {
                return;
            }
            m_Expanded = expanded;
            if (raiseEvents)
            {
                ParentTable.RaiseGroupExpandedOrCollapsed(this, expanded);
            }
            if (updateDisplay)
            {
                ParentTable.UpdateDisplayElements();
            }
        }

        /// <summary>The categories from the top-level group down to this one, as text.</summary>
        public string UniqueGroupIdsToString()
        {
            var ids = new List<string>();
            for (Group group = this; group != null && !group.IsTopLevelGroup; group = group.ParentGroup)
            {
                ids.Insert(0, group.Name + "=" + Convert.ToString(group.Category));
            }
            return string.Join("/", ids);
        }

        public int GetRecordCount()
        {
            return Records.Count + Groups.Sum(g => g.GetRecordCount());
        }

        public override string ToString()
        {
            return Convert.ToString(Category);
        }
    }

    /// <summary>What a table shows and how: its fields, sort, group and filter columns and what may be changed.</summary>
    public class TableDescriptor
    {
        public TableDescriptor()
        {
            Fields = new FieldDescriptorCollection(false);
            UnboundFields = new FieldDescriptorCollection(true);
            SortedColumns = new SortColumnDescriptorCollection();
            GroupedColumns = new SortColumnDescriptorCollection();
            m_RecordFilters = new RecordFilterDescriptorCollection();
            SortedColumns.Changed += (sender, e) => OnChanged();
            GroupedColumns.Changed += (sender, e) => OnChanged();
            m_RecordFilters.FiltersChanged += OnRecordFiltersChanged;
            Fields.Changed += (sender, e) => OnChanged();
            UnboundFields.Changed += (sender, e) => OnChanged();
        }

        internal event EventHandler Changed;

        public string Name { get; set; }

        public FieldDescriptorCollection Fields { get; private set; }

        public FieldDescriptorCollection UnboundFields { get; private set; }

        /// <summary>The columns the records are sorted by; setting it takes the columns of another collection.</summary>
        public SortColumnDescriptorCollection SortedColumns
        {
            get { return m_SortedColumns; }
            set
            {
                if (m_SortedColumns == null)
                {
                    m_SortedColumns = value;
                    return;
                }
                m_SortedColumns.Clear();
                if (value != null && value != m_SortedColumns)
                {
                    foreach (SortColumnDescriptor column in value.ToList())
                    {
                        m_SortedColumns.Add(column);
                    }
                }
            }
        }

        private SortColumnDescriptorCollection m_SortedColumns;

        public SortColumnDescriptorCollection GroupedColumns { get; private set; }

        private RecordFilterDescriptorCollection m_RecordFilters;

        private void OnRecordFiltersChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>The filters the records pass; setting them replaces the filters.</summary>
        public RecordFilterDescriptorCollection RecordFilters
        {
            get { return m_RecordFilters; }
            set
            {
                m_RecordFilters.Changed -= OnRecordFiltersChanged;
                m_RecordFilters = value ?? new RecordFilterDescriptorCollection();
                m_RecordFilters.Changed += OnRecordFiltersChanged;
                OnChanged();
            }
        }

        public bool AllowEdit { get; set; } = true;

        public bool AllowNew { get; set; } = true;

        public bool AllowRemove { get; set; } = true;

        /// <summary>The field of the name (bound or unbound), or null.</summary>
        public FieldDescriptor FindField(string name)
        {
            return Fields[name] ?? UnboundFields[name];
        }

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The records of a source list as a table; see the file's head.</summary>
    public class Table
    {
        private readonly List<Record> m_Records = new List<Record>();
        private List<Record> m_Filtered = new List<Record>();
        private List<Element> m_Display = new List<Element>();
        private IList m_SourceList;
        private bool m_Dirty = true;
        private Record m_CurrentRecord;
        private Group m_TopLevelGroup;

        public Table(TableDescriptor tableDescriptor)
        {
            TableDescriptor = tableDescriptor;
            tableDescriptor.Changed += (sender, e) => TableDirty = true;
            SelectedRecords = new SelectedRecordsCollection(this);
            Records = new RecordsCollection(() => { EnsureInitialized(); return m_Filtered; });
            UnsortedRecords = new RecordsCollection(() => { EnsureInitialized(); return m_Records; });
            FilteredRecords = Records;
            DisplayElements = new DisplayElementsCollection(() => { EnsureInitialized(); return m_Display; });
        }

        public event SelectedRecordsChangedEventHandler SelectedRecordsChanging;

        public event SelectedRecordsChangedEventHandler SelectedRecordsChanged;

        public event RecordValueChangingEventHandler RecordValueChanging;

        public event RecordValueChangedEventHandler RecordValueChanged;

        public event FieldValueEventHandler QueryValue;

        public event FieldValueEventHandler SaveValue;

        public event GroupEventHandler GroupExpanded;

        public event GroupEventHandler GroupCollapsed;

        public event TableListChangedEventHandler SourceListListChanged;

        public event TableListChangedEventHandler SourceListListChangedCompleted;

        public event EventHandler CurrentRecordChanged;

        /// <summary>What the table knows of the edit of its current record.</summary>
        public CurrentRecordManager CurrentRecordManager { get; } = new CurrentRecordManager();

        /// <summary>Raised when an edit of a record ends (the fields it changed are in CurrentRecordManager).</summary>
        public event CurrentRecordContextChangeEventHandler CurrentRecordContextChange;

        internal void RaiseCurrentRecordContextChange(CurrentRecordContextChangeEventArgs e)
        {
            CurrentRecordContextChange?.Invoke(this, e);
        }

        /// <summary>Raised when what the table shows changed.</summary>
        public event EventHandler DisplayElementsChanged;

        public TableDescriptor TableDescriptor { get; private set; }

        public IList SourceList
        {
            get { return m_SourceList; }
            set
            {
                var old = m_SourceList as IBindingList;
                if (old != null)
                {
                    old.ListChanged -= OnSourceListChanged;
                }
                m_SourceList = value;
                var bindingList = m_SourceList as IBindingList;
                if (bindingList != null)
                {
                    bindingList.ListChanged += OnSourceListChanged;
                }
                m_Records.Clear();
                m_CurrentRecord = null;
                TableDirty = true;
            }
        }

        /// <summary>The records that pass the filters, in sort order.</summary>
        public RecordsCollection Records { get; private set; }

        public RecordsCollection FilteredRecords { get; private set; }

        /// <summary>All records, in the order of the source list.</summary>
        public RecordsCollection UnsortedRecords { get; private set; }

        public DisplayElementsCollection DisplayElements { get; private set; }

        public SelectedRecordsCollection SelectedRecords { get; private set; }

        public Group TopLevelGroup
        {
            get { EnsureInitialized(); return m_TopLevelGroup; }
        }

        public Record CurrentRecord
        {
            get { return m_CurrentRecord; }
            set
            {
                if (m_CurrentRecord != value)
                {
                    m_CurrentRecord = value;
                    CurrentRecordChanged?.Invoke(this, EventArgs.Empty);
                    if (value != null)
                    {
                        RaiseCurrentRecordContextChange(new CurrentRecordContextChangeEventArgs(CurrentRecordAction.Selected, value));
                    }
                    Refresh();
                }
            }
        }

        /// <summary>Set when the records must be read again from the source list (done when next asked for).</summary>
        public bool TableDirty
        {
            get { return m_Dirty; }
            set
            {
                m_Dirty = value;
                if (value)
                {
                    Refresh();
                }
            }
        }

        public int GetRecordCount()
        {
            return Records.Count;
        }

        public void Reload()
        {
            TableDirty = true;
            EnsureInitialized();
        }

        public void ResetCurrentRecord()
        {
            CurrentRecord = null;
        }

        public void RaiseRecordValueChanging(RecordValueChangingEventArgs e)
        {
            RecordValueChanging?.Invoke(this, e);
        }

        public void RaiseRecordValueChanged(RecordValueChangedEventArgs e)
        {
            RecordValueChanged?.Invoke(this, e);
        }

        /// <summary>The value of a record's field: an unbound field asks QueryValue; a bound one reads the data's property.</summary>
        public object GetFieldValue(Record record, string fieldName)
        {
            FieldDescriptor field = TableDescriptor.FindField(fieldName);
            object data = record.GetData();
            string mapping = field == null ? fieldName : field.MappingName ?? field.Name;
            PropertyDescriptor property = field != null && field.IsUnbound || data == null ? null : FindProperty(data, mapping);
            if (property != null)
            {
                return property.GetValue(data);
            }
            var e = new FieldValueEventArgs(record, field ?? new FieldDescriptor(fieldName), null);
            QueryValue?.Invoke(this, e);
            return e.Value;
        }

        /// <summary>Writes a record's field: an unbound field goes to SaveValue; a bound one to the data's property.</summary>
        public void SetFieldValue(Record record, string fieldName, object value)
        {
            FieldDescriptor field = TableDescriptor.FindField(fieldName);
            object data = record.GetData();
            string mapping = field == null ? fieldName : field.MappingName ?? field.Name;
            PropertyDescriptor property = field != null && field.IsUnbound || data == null ? null : FindProperty(data, mapping);
            if (property != null)
            {
                if (property.IsReadOnly)
                {
                    return;
                }
                property.SetValue(data, ConvertTo(value, property.PropertyType));
            }
            else
            {
                SaveValue?.Invoke(this, new FieldValueEventArgs(record, field ?? new FieldDescriptor(fieldName), value));
            }
            Refresh();
        }

        /// <summary>Reads the records again if the table is dirty.</summary>
        public void EnsureInitialized()
        {
            if (!m_Dirty)
            {
                return;
            }
            m_Dirty = false;
            var old = new Dictionary<object, Record>(ReferenceComparer.Instance);
            foreach (Record record in m_Records)
            {
                if (record.GetData() != null)
                {
                    old[record.GetData()] = record;
                }
            }
            m_Records.Clear();
            if (m_SourceList != null)
            {
                // The list is read through its indexer (some sources bound to a grid give no plain enumerator).
                for (int index = 0; index < m_SourceList.Count; index++)
                {
                    object item = m_SourceList[index];
                    Record record;
                    if (item != null && old.TryGetValue(item, out record))
                    {
                        old.Remove(item);
                    }
                    else
                    {
                        record = CreateRecord(item);
                    }
                    m_Records.Add(record);
                }
            }
            SelectedRecords.Keep(new HashSet<Record>(m_Records));
            if (m_CurrentRecord != null && !m_Records.Contains(m_CurrentRecord) && m_CurrentRecord.Kind == DisplayElementKind.Record)
            {
                m_CurrentRecord = null;
            }
            m_Filtered = m_Records.Where(PassesFilters).ToList();
            var sortColumns = TableDescriptor.GroupedColumns.Concat(TableDescriptor.SortedColumns).ToList();
            if (sortColumns.Count > 0)
            {
                var order = m_Filtered.Select((r, i) => new KeyValuePair<Record, int>(r, i)).ToList();
                order.Sort((a, b) =>
                {
                    foreach (SortColumnDescriptor column in sortColumns)
                    {
                        int compared = CompareValues(column, GetFieldValue(a.Key, column.Name), GetFieldValue(b.Key, column.Name));
                        if (compared != 0)
                        {
                            return column.SortDirection == ListSortDirection.Descending ? -compared : compared;
                        }
                    }
                    return a.Value.CompareTo(b.Value);
                });
                m_Filtered = order.Select(x => x.Key).ToList();
            }
            m_TopLevelGroup = BuildGroups();
            BuildDisplayElements();
        }

        internal void UpdateDisplayElements()
        {
            BuildDisplayElements();
        }

        /// <summary>Lists the shown rows: the rows before the records (AddElementsBefore), the groups, the rows after.</summary>
        private void BuildDisplayElements()
        {
            var display = new List<Element>();
            AddElementsBefore(display);
            AddGroup(display, m_TopLevelGroup);
            AddElementsAfter(display);
            m_Display = display;
            DisplayElementsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void AddElementsBefore(List<Element> display)
        {
        }

        protected virtual void AddElementsAfter(List<Element> display)
        {
        }

        /// <summary>The record of an item of the source list.</summary>
        protected virtual Record CreateRecord(object item)
        {
            return new Record(this, item);
        }

        protected Element CreateElement(DisplayElementKind kind)
        {
            return new Element(this, m_TopLevelGroup, kind);
        }

        private void AddGroup(List<Element> display, Group group)
        {
            if (!group.IsTopLevelGroup)
            {
                display.Add(new GroupCaption(this, group));
                if (!group.IsExpanded)
                {
                    return;
                }
            }
            foreach (Group child in group.Groups)
            {
                AddGroup(display, child);
            }
            foreach (Record record in group.Records)
            {
                record.ParentGroup = group;
                display.Add(record);
            }
        }

        private Group BuildGroups()
        {
            var expanded = new HashSet<string>();
            var known = new HashSet<string>();
            if (m_TopLevelGroup != null)
            {
                CollectExpanded(m_TopLevelGroup, expanded, known);
            }
            var top = new Group(this, null, null, null);
            Fill(top, m_Filtered, 0, expanded, known);
            return top;
        }

        /// <summary>Whether a group that was not shown before starts expanded.</summary>
        protected virtual bool NewGroupsExpanded
        {
            get { return false; }
        }

        private void Fill(Group group, List<Record> records, int level, HashSet<string> expanded, HashSet<string> known)
        {
            if (level >= TableDescriptor.GroupedColumns.Count)
            {
                group.Records.AddRange(records);
                return;
            }
            SortColumnDescriptor grouped = TableDescriptor.GroupedColumns[level];
            string column = grouped.Name;
            IGroupByColumnCategorizer categorizer = grouped.Categorizer;
            foreach (var part in records.GroupBy(r => categorizer != null ? categorizer.GetGroupByCategoryKey(grouped, false, r) : Convert.ToString(GetFieldValue(r, column))))
            {
                var child = new Group(this, group, column, categorizer != null ? part.Key : GetFieldValue(part.First(), column));
                string id = child.UniqueGroupIdsToString();
                if (expanded.Contains(id) || (NewGroupsExpanded && !known.Contains(id)))
                {
                    child.SetExpanded(true, false, false);
                }
                group.Groups.Add(child);
                Fill(child, part.ToList(), level + 1, expanded, known);
            }
        }

        private static void CollectExpanded(Group group, HashSet<string> expanded, HashSet<string> known)
        {
            foreach (Group child in group.Groups)
            {
                known.Add(child.UniqueGroupIdsToString());
                if (child.IsExpanded)
                {
                    expanded.Add(child.UniqueGroupIdsToString());
                }
                CollectExpanded(child, expanded, known);
            }
        }

        private bool PassesFilters(Record record)
        {
            foreach (RecordFilterDescriptor filter in TableDescriptor.RecordFilters)
            {
                object value = GetFieldValue(record, filter.FieldName);
                if (filter.Conditions.Count > 0 && !filter.Conditions.Any(c => c.Matches(value)))
                {
                    return false;
                }
            }
            return true;
        }

        private static int CompareValues(SortColumnDescriptor column, object x, object y)
        {
            if (column.Comparer != null)
            {
                return column.Comparer.Compare(x, y);
            }
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }
            if (x is IComparable && x.GetType() == y.GetType())
            {
                return ((IComparable)x).CompareTo(y);
            }
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>The property of the records named <paramref name="mapping"/>: of the source list's item properties where it is a typed list, else of the data.</summary>
        private PropertyDescriptor FindProperty(object data, string mapping)
        {
            if (string.IsNullOrEmpty(mapping))
            {
                return null;
            }
            var typedList = m_SourceList as ITypedList;
            return (typedList == null ? null : typedList.GetItemProperties(null).Find(mapping, false))
                ?? TypeDescriptor.GetProperties(data).Find(mapping, false);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string && string.IsNullOrEmpty((string)value) && target != type)
            {
                return null;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentCulture, value);
            }
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
        }

        internal bool RaiseSelectedRecordsChanging(SelectedRecordsChangedType action, SelectedRecord record)
        {
            var handler = SelectedRecordsChanging;
            if (handler == null)
            {
                return true;
            }
            var e = new SelectedRecordsChangedEventArgs(this, action, record);
            handler(this, e);
            return !e.Cancel;
        }

        internal void RaiseSelectedRecordsChanged(SelectedRecordsChangedType action, SelectedRecord record)
        {
            SelectedRecordsChanged?.Invoke(this, new SelectedRecordsChangedEventArgs(this, action, record));
            Refresh();
        }

        internal void RaiseGroupExpandedOrCollapsed(Group group, bool expanded)
        {
            (expanded ? GroupExpanded : GroupCollapsed)?.Invoke(this, new GroupEventArgs(group));
        }

        /// <summary>The tables of the relations of the records (a table each; their descriptors describe the nested tables).</summary>
        public virtual IList RelatedTables
        {
            get { return new List<Table>(); }
        }

        internal virtual List<NestedTable> CreateNestedTables(Record record)
        {
            return new List<NestedTable>();
        }

        /// <summary>The current element: the current record.</summary>
        public Element CurrentElement
        {
            get { return CurrentRecord; }
        }

        public void ExpandAllGroups()
        {
            SetAllGroupsExpanded(TopLevelGroup, true);
            UpdateDisplayElements();
        }

        public void CollapseAllGroups()
        {
            SetAllGroupsExpanded(TopLevelGroup, false);
            UpdateDisplayElements();
        }

        private static void SetAllGroupsExpanded(Group group, bool expanded)
        {
            foreach (Group child in group.Groups)
            {
                child.SetExpanded(expanded, false, false);
                SetAllGroupsExpanded(child, expanded);
            }
        }

        /// <summary>Collapses every record (its nested tables).</summary>
        public void CollapseAllRecords()
        {
            foreach (Record record in Records)
            {
                record.SetExpanded(false, true, false);
            }
            Refresh();
        }

        /// <summary>Tells the views that what the table shows may have changed.</summary>
        public virtual void Refresh()
        {
            DisplayElementsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            var args = new TableListChangedEventArgs(this, e);
            SourceListListChanged?.Invoke(this, args);
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                OnSourceListItemChanged(sender, e, args);
            }
            else
            {
                TableDirty = true;
            }
            SourceListListChangedCompleted?.Invoke(this, args);
        }

        /// <summary>An item of the source list changed: the table is built anew when next shown.</summary>
        protected virtual void OnSourceListItemChanged(object sender, ListChangedEventArgs e, TableListChangedEventArgs te)
        {
            TableDirty = true;
        }

        private sealed class GroupCaption : Element
        {
            internal GroupCaption(Table table, Group group)
                : base(table, group, DisplayElementKind.Caption)
            {
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
