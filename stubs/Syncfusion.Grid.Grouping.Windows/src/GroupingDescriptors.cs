// Stand-in for the descriptors of the Syncfusion grouping engine (Syncfusion.Grouping, from
// Syncfusion.Grouping.Base): fields (bound to a property of the records' data by their mapping name, or
// unbound with values asked for through events), sort and group columns, record filters and the
// event arguments the engine raises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Collections;

namespace Syncfusion.Grouping
{
    public class FieldDescriptor
    {
        public FieldDescriptor()
        {
        }

        public FieldDescriptor(string name)
            : this(name, name)
        {
        }

        public FieldDescriptor(string name, string mappingName)
        {
            Name = name;
            MappingName = mappingName;
        }

        /// <summary>A field of the name whose values are of the type.</summary>
        public FieldDescriptor(string name, Type type)
            : this(name, name)
        {
            FieldPropertyType = type;
        }

        public FieldDescriptor(string name, string mappingName, bool readOnly, string defaultValue)
            : this(name, mappingName)
        {
            ReadOnly = readOnly;
            DefaultValue = defaultValue;
        }

        public string Name { get; set; }

        public string MappingName { get; set; }

        public bool ReadOnly { get; set; }

        public string DefaultValue { get; set; }

        public Type FieldPropertyType { get; set; }

        /// <summary>The type of the field's values (object where it is not known).</summary>
        public Type GetPropertyType()
        {
            return FieldPropertyType ?? typeof(object);
        }

        /// <summary>Values of an unbound field come from the QueryValue event and go to SaveValue.</summary>
        public bool IsUnbound { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class FieldDescriptorCollection : IEnumerable<FieldDescriptor>, IEnumerable
    {
        private readonly List<FieldDescriptor> m_Fields = new List<FieldDescriptor>();
        private readonly bool m_Unbound;

        internal FieldDescriptorCollection(bool unbound)
        {
            m_Unbound = unbound;
        }

        internal event EventHandler Changed;

        public int Count
        {
            get { return m_Fields.Count; }
        }

        public FieldDescriptor this[int index]
        {
            get { return m_Fields[index]; }
        }

        public FieldDescriptor this[string name]
        {
            get { return m_Fields.FirstOrDefault(f => f.Name == name); }
        }

        public int Add(string name)
        {
            return Add(new FieldDescriptor(name));
        }

        public int Add(FieldDescriptor field)
        {
            field.IsUnbound = m_Unbound || field.IsUnbound;
            m_Fields.Add(field);
            OnChanged();
            return m_Fields.Count - 1;
        }

        public void AddRange(FieldDescriptor[] fields)
        {
            foreach (FieldDescriptor field in fields)
            {
                Add(field);
            }
        }

        public void Remove(string name)
        {
            m_Fields.RemoveAll(f => f.Name == name);
            OnChanged();
        }

        public void Clear()
        {
            m_Fields.Clear();
            OnChanged();
        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public int IndexOf(string name)
        {
            return m_Fields.FindIndex(f => f.Name == name);
        }

        public int IndexOf(FieldDescriptor field)
        {
            return m_Fields.IndexOf(field);
        }

        /// <summary>Back to the fields the data gives (an empty collection takes the data's properties).</summary>
        public void Reset()
        {
            Clear();
        }

        internal void SetFrom(IEnumerable<FieldDescriptor> fields)
        {
            m_Fields.Clear();
            m_Fields.AddRange(fields);
        }

        public IEnumerator<FieldDescriptor> GetEnumerator()
        {
            return m_Fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SortColumnDescriptor
    {
        public SortColumnDescriptor()
        {
        }

        public SortColumnDescriptor(string name)
            : this(name, ListSortDirection.Ascending)
        {
        }

        public SortColumnDescriptor(string name, ListSortDirection sortDirection)
        {
            Name = name;
            SortDirection = sortDirection;
        }

        public string Name { get; set; }

        public ListSortDirection SortDirection { get; set; }

        /// <summary>Compares the column's values; without it they compare by their own order or their text.</summary>
        public IComparer Comparer { get; set; }

        /// <summary>Gives the group a record falls in when the table is grouped by the column; without it the column's text does.</summary>
        public IGroupByColumnCategorizer Categorizer { get; set; }

        public SortColumnDescriptor Clone()
        {
            return new SortColumnDescriptor(Name, SortDirection) { Comparer = Comparer, Categorizer = Categorizer };
        }

        public override string ToString()
        {
            return Name + " " + SortDirection;
        }
    }

    /// <summary>The columns a table is sorted (or grouped) by, first the most significant; changes are told before and after.</summary>
    public class SortColumnDescriptorCollection : IEnumerable<SortColumnDescriptor>, IEnumerable, IDisposable
    {
        private readonly List<SortColumnDescriptor> m_Columns = new List<SortColumnDescriptor>();

        public event ListPropertyChangedEventHandler Changing;

        public event ListPropertyChangedEventHandler Changed;

        public int Count
        {
            get { return m_Columns.Count; }
        }

        public SortColumnDescriptor this[int index]
        {
            get { return m_Columns[index]; }
        }

        public SortColumnDescriptor this[string name]
        {
            get { return m_Columns.FirstOrDefault(c => c.Name == name); }
        }

        public int Add(string name)
        {
            return Add(new SortColumnDescriptor(name));
        }

        public int Add(string name, ListSortDirection sortDirection)
        {
            return Add(new SortColumnDescriptor(name, sortDirection));
        }

        public int Add(SortColumnDescriptor column)
        {
            if (!Raise(Changing, ListPropertyChangedType.Add, m_Columns.Count, column))
            {
                return -1;
            }
            m_Columns.Add(column);
            Raise(Changed, ListPropertyChangedType.Add, m_Columns.Count - 1, column);
            return m_Columns.Count - 1;
        }

        public void AddRange(SortColumnDescriptor[] columns)
        {
            foreach (SortColumnDescriptor column in columns)
            {
                Add(column);
            }
        }

        public void Insert(int index, SortColumnDescriptor column)
        {
            if (Raise(Changing, ListPropertyChangedType.Insert, index, column))
            {
                m_Columns.Insert(index, column);
                Raise(Changed, ListPropertyChangedType.Insert, index, column);
            }
        }

        public void Remove(string name)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            SortColumnDescriptor column = m_Columns[index];
            if (Raise(Changing, ListPropertyChangedType.Remove, index, column))
            {
                m_Columns.RemoveAt(index);
                Raise(Changed, ListPropertyChangedType.Remove, index, column);
            }
        }

        public void Clear()
        {
            if (m_Columns.Count > 0 && Raise(Changing, ListPropertyChangedType.Refresh, -1, null))
            {
                m_Columns.Clear();
                Raise(Changed, ListPropertyChangedType.Refresh, -1, null);
            }
        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public int IndexOf(string name)
        {
            return m_Columns.FindIndex(c => c.Name == name);
        }

        public SortColumnDescriptorCollection Clone()
        {
            var clone = new SortColumnDescriptorCollection();
            clone.m_Columns.AddRange(m_Columns.Select(c => c.Clone()));
            return clone;
        }

        public SortColumnDescriptor[] ToArray()
        {
            return m_Columns.ToArray();
        }

        /// <summary>Replaces the columns by copies of the other collection's.</summary>
        public void InitializeFrom(SortColumnDescriptorCollection other)
        {
            Clear();
            foreach (SortColumnDescriptor column in other)
            {
                Add(column.Clone());
            }
        }

        public void Dispose()
        {
            m_Columns.Clear();
        }

        public IEnumerator<SortColumnDescriptor> GetEnumerator()
        {
            return m_Columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool Raise(ListPropertyChangedEventHandler handler, ListPropertyChangedType action, int index, object item)
        {
            if (handler == null)
            {
                return true;
            }
            var e = new ListPropertyChangedEventArgs(action, index, item, null);
            handler(this, e);
            return !e.Cancel;
        }
    }

    public enum FilterCompareOperator
    {
        Equals,
        NotEquals,
        Like,
        LessThan,
        LessThanOrEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
    }

    public class FilterCondition
    {
        public FilterCondition(FilterCompareOperator compareOperator, object compareValue)
        {
            CompareOperator = compareOperator;
            CompareValue = compareValue;
        }

        public FilterCompareOperator CompareOperator { get; set; }

        public object CompareValue { get; set; }

        internal bool Matches(object value)
        {
            string text = Convert.ToString(value);
            string compare = Convert.ToString(CompareValue);
            int order = value is IComparable && CompareValue != null && value.GetType() == CompareValue.GetType()
                ? ((IComparable)value).CompareTo(CompareValue)
                : string.Compare(text, compare, StringComparison.CurrentCultureIgnoreCase);
            switch (CompareOperator)
            {
                case FilterCompareOperator.NotEquals:
                    return order != 0;
                case FilterCompareOperator.Like:
                    // Here only '*' and '%' at the ends of the compare value are dropped, and the
                    // rest is sought as plain text anywhere in the value. So 'ab*' passes 'xaby',
                    // and a '?' or a star in the middle is matched literally. Syncfusion's Like
                    // instead matches the compare value as a wildcard pattern.
                    return text.IndexOf(compare.Trim('*', '%'), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FilterCompareOperator.LessThan:
                    return order < 0;
                case FilterCompareOperator.LessThanOrEqualTo:
                    return order <= 0;
                case FilterCompareOperator.GreaterThan:
                    return order > 0;
                case FilterCompareOperator.GreaterThanOrEqualTo:
                    return order >= 0;
                default:
                    return order == 0;
            }
        }
    }

    /// <summary>A filter on one field: a record passes when any of the conditions holds for its value.</summary>
    public class RecordFilterDescriptor
    {
        public RecordFilterDescriptor(string fieldName, params FilterCondition[] conditions)
        {
            Name = fieldName;
            FieldName = fieldName;
            Conditions = new List<FilterCondition>(conditions);
        }

        public string Name { get; set; }

        public string FieldName { get; set; }

        public List<FilterCondition> Conditions { get; private set; }
    }

    public class RecordFilterDescriptorCollection : IEnumerable<RecordFilterDescriptor>, IEnumerable
    {
        private readonly List<RecordFilterDescriptor> m_Filters = new List<RecordFilterDescriptor>();

        /// <summary>A collection with the same filters.</summary>
        public RecordFilterDescriptorCollection Clone()
        {
            var clone = new RecordFilterDescriptorCollection();
            clone.m_Filters.AddRange(m_Filters);
            return clone;
        }

        internal event EventHandler FiltersChanged;

        /// <summary>Raised after a filter was added or removed, or the filters cleared.</summary>
        public event ListPropertyChangedEventHandler Changed;

        private void OnChanged(ListPropertyChangedType action, int index, object item)
        {
            FiltersChanged?.Invoke(this, EventArgs.Empty);
            Changed?.Invoke(this, new ListPropertyChangedEventArgs(action, index, item, null));
        }

        public int Count
        {
            get { return m_Filters.Count; }
        }

        public RecordFilterDescriptor this[int index]
        {
            get { return m_Filters[index]; }
        }

        public RecordFilterDescriptor this[string name]
        {
            get { return m_Filters.FirstOrDefault(f => f.Name == name); }
        }

        public int Add(RecordFilterDescriptor filter)
        {
            m_Filters.Add(filter);
            OnChanged(ListPropertyChangedType.Add, m_Filters.Count - 1, filter);
            return m_Filters.Count - 1;
        }

        public void Remove(string name)
        {
            m_Filters.RemoveAll(f => f.Name == name);
            OnChanged(ListPropertyChangedType.Remove, -1, name);
        }

        public void Clear()
        {
            m_Filters.Clear();
            OnChanged(ListPropertyChangedType.Refresh, -1, null);
        }

        public IEnumerator<RecordFilterDescriptor> GetEnumerator()
        {
            return m_Filters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class FieldValueEventArgs : EventArgs
    {
        public FieldValueEventArgs(Record record, FieldDescriptor field, object value)
        {
            Record = record;
            Field = field;
            Value = value;
        }

        public Record Record { get; private set; }

        public FieldDescriptor Field { get; private set; }

        public object Value { get; set; }
    }

    public delegate void FieldValueEventHandler(object sender, FieldValueEventArgs e);

    public class RecordValueChangingEventArgs : CancelEventArgs
    {
        public RecordValueChangingEventArgs(Record record, string fieldName, FieldDescriptor fieldDescriptor, object newValue)
        {
            Record = record;
            FieldName = fieldName;
            FieldDescriptor = fieldDescriptor;
            NewValue = newValue;
        }

        public Record Record { get; private set; }

        public string FieldName { get; private set; }

        public FieldDescriptor FieldDescriptor { get; private set; }

        /// <summary>The name of the column whose value changes.</summary>
        public string Column
        {
            get { return FieldName; }
        }

        public object NewValue { get; set; }
    }

    public delegate void RecordValueChangingEventHandler(object sender, RecordValueChangingEventArgs e);

    public class RecordValueChangedEventArgs : EventArgs
    {
        public RecordValueChangedEventArgs(Record record, string fieldName, FieldDescriptor fieldDescriptor)
        {
            Record = record;
            FieldName = fieldName;
            FieldDescriptor = fieldDescriptor;
        }

        public Record Record { get; private set; }

        public string FieldName { get; private set; }

        public FieldDescriptor FieldDescriptor { get; private set; }
    }

    public delegate void RecordValueChangedEventHandler(object sender, RecordValueChangedEventArgs e);

    public enum SelectedRecordsChangedType
    {
        Added,
        Removed,
        RemoveAll,
    }

    public class SelectedRecordsChangedEventArgs : CancelEventArgs
    {
        public SelectedRecordsChangedEventArgs(Table table, SelectedRecordsChangedType action, SelectedRecord selectedRecord)
        {
            Table = table;
            Action = action;
            SelectedRecord = selectedRecord;
        }

        public Table Table { get; private set; }

        public SelectedRecordsChangedType Action { get; private set; }

        /// <summary>The record added or removed; null when the whole selection is cleared.</summary>
        public SelectedRecord SelectedRecord { get; private set; }

        public Record Record
        {
            get { return SelectedRecord == null ? null : SelectedRecord.Record; }
        }
    }

    public delegate void SelectedRecordsChangedEventHandler(object sender, SelectedRecordsChangedEventArgs e);

    public class GroupEventArgs : EventArgs
    {
        public GroupEventArgs(Group group)
        {
            Group = group;
        }

        public Group Group { get; private set; }
    }

    public delegate void GroupEventHandler(object sender, GroupEventArgs e);

    public class TableListChangedEventArgs : EventArgs
    {
        public TableListChangedEventArgs(Table table, ListChangedEventArgs inner)
        {
            Table = table;
            Inner = inner;
        }

        public Table Table { get; private set; }

        public ListChangedEventArgs Inner { get; private set; }

        public ListChangedType ListChangedType
        {
            get { return Inner.ListChangedType; }
        }

        public int NewIndex
        {
            get { return Inner.NewIndex; }
        }

        public int OldIndex
        {
            get { return Inner.OldIndex; }
        }

        /// <summary>The property that changed (for a change of an item's property).</summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return Inner.PropertyDescriptor; }
        }
    }

    public delegate void TableListChangedEventHandler(object sender, TableListChangedEventArgs e);

    /// <summary>Puts the records of a grouped column into groups by a key of its own.</summary>
    public interface IGroupByColumnCategorizer
    {
        /// <summary>The key of the group the record falls in.</summary>
        object GetGroupByCategoryKey(SortColumnDescriptor column, bool isForeignKey, Record record);

        /// <summary>0 when the record belongs to the group of <paramref name="category"/>.</summary>
        int CompareCategoryKey(SortColumnDescriptor column, bool isForeignKey, object category, Record record);
    }
}
