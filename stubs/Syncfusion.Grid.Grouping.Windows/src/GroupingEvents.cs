// Stand-in for event arguments and summaries of the Syncfusion grouping engine (Syncfusion.Grid.Grouping.Windows,
// namespace Syncfusion.Grouping): records added, removed or changed in the source list, edits of the current
// record, property changes of descriptors, and the statistics a summary row computes over its records.
using System;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.Grouping
{
    /// <summary>What happened to a record of the source list.</summary>
    public enum RecordChangedType
    {
        Add,
        Remove,
        Change,
        /// <summary>A property of the record's object changed (the source list told which one).</summary>
        PropertyChanged
    }

    public class RecordChangedEventArgs : EventArgs
    {
        public RecordChangedEventArgs(RecordChangedType action, Record record)
        {
            Action = action;
            Record = record;
        }

        public RecordChangedType Action { get; private set; }

        /// <summary>The record (null for a removed one).</summary>
        public Record Record { get; private set; }
    }

    public delegate void RecordChangedEventHandler(object sender, RecordChangedEventArgs e);

    /// <summary>A property of a descriptor changed; a nested descriptor's change is the inner one.</summary>
    public class DescriptorPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public DescriptorPropertyChangedEventArgs(string propertyName, object value, EventArgs inner)
            : base(propertyName)
        {
            Value = value;
            Inner = inner;
        }

        public object Value { get; private set; }

        public EventArgs Inner { get; private set; }
    }

    public delegate void DescriptorPropertyChangedEventHandler(object sender, DescriptorPropertyChangedEventArgs e);

    /// <summary>A summary of a column over records: the field it reads and how it reads a record's value.</summary>
    public class SummaryDescriptor
    {
        public SummaryDescriptor(string name, string mappingName)
        {
            Name = name;
            MappingName = mappingName;
        }

        public string Name { get; set; }

        public string MappingName { get; set; }

        /// <summary>The value of the summary's field in <paramref name="record"/>.</summary>
        public object GetValue(Record record)
        {
            return record == null ? null : record.GetValue(MappingName);
        }
    }

    /// <summary>The statistics of numbers (count, sum, mean, minimum, maximum, standard deviation); summaries combine.</summary>
    public class StatisticsSummary
    {
        private readonly double[] m_Values;

        public StatisticsSummary(double[] values)
        {
            m_Values = values ?? new double[0];
        }

        public int Count
        {
            get { return m_Values.Length; }
        }

        public double Sum
        {
            get { return m_Values.Sum(); }
        }

        public double Average
        {
            get { return m_Values.Length == 0 ? double.NaN : m_Values.Average(); }
        }

        public double Minimum
        {
            get { return m_Values.Length == 0 ? double.NaN : m_Values.Min(); }
        }

        public double Maximum
        {
            get { return m_Values.Length == 0 ? double.NaN : m_Values.Max(); }
        }

        /// <summary>The sample standard deviation (NaN for fewer than two values).</summary>
        public double StdDev
        {
            get
            {
                if (m_Values.Length < 2)
                    return double.NaN;
                double mean = Average;
                return Math.Sqrt(m_Values.Sum(v => (v - mean) * (v - mean)) / (m_Values.Length - 1));
            }
        }

        /// <summary>The statistics of this summary's values and <paramref name="other"/>'s together.</summary>
        public StatisticsSummary Combine(StatisticsSummary other)
        {
            return other == null ? this : new StatisticsSummary(m_Values.Concat(other.m_Values).ToArray());
        }
    }

    /// <summary>What was happening to the current record when its context changed.</summary>
    public enum CurrentRecordAction
    {
        EndEditCalled,
        /// <summary>Another record became the current one.</summary>
        Selected
    }

    /// <summary>The current record's edit state changed (an edit begun, ended or cancelled).</summary>
    public class CurrentRecordContextChangeEventArgs : EventArgs
    {
        public CurrentRecordContextChangeEventArgs(CurrentRecordAction action, Element record)
        {
            Action = action;
            Record = record;
        }

        public CurrentRecordAction Action { get; private set; }

        public Element Record { get; private set; }

        /// <summary>The table of the record.</summary>
        public Table Table
        {
            get { return Record == null ? null : Record.ParentTable; }
        }
    }

    /// <summary>An exception the engine met while it worked on the table.</summary>
    public class ExceptionRaisedEventArgs : EventArgs
    {
        public ExceptionRaisedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        /// <summary>Set by a handler that has dealt with the exception: it is not thrown on.</summary>
        public bool Cancel { get; set; }
    }

    public delegate void ExceptionRaisedEventHandler(object sender, ExceptionRaisedEventArgs e);
    /// <summary>One field of the record being edited: its value before the edit and now, and an error the edit met.</summary>
    public class CurrentRecordProperty
    {
        internal CurrentRecordProperty(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }

        public bool IsModified { get; internal set; }

        public object OriginalValue { get; internal set; }

        public object ModifiedValue { get; internal set; }

        /// <summary>Whether the edit of the field failed (Exception tells why).</summary>
        public bool IsError
        {
            get { return Exception != null; }
        }

        public Exception Exception { get; set; }
    }

    /// <summary>The error of a field of the record being edited (its message is the one shown for the cell).</summary>
    public class CellException : Exception
    {
        public CellException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The fields of the record being edited, by field.</summary>
    public class CurrentRecordPropertyCollection : System.Collections.Generic.IEnumerable<CurrentRecordProperty>
    {
        private readonly System.Collections.Generic.Dictionary<string, CurrentRecordProperty> m_Properties =
            new System.Collections.Generic.Dictionary<string, CurrentRecordProperty>();

        /// <summary>The field's state (unmodified where the edit did not touch it).</summary>
        public CurrentRecordProperty this[FieldDescriptor field]
        {
            get { return this[field.Name]; }
        }

        public CurrentRecordProperty this[string fieldName]
        {
            get
            {
                CurrentRecordProperty property;
                if (!m_Properties.TryGetValue(fieldName, out property))
                {
                    property = new CurrentRecordProperty(fieldName);
                    m_Properties[fieldName] = property;
                }
                return property;
            }
        }

        internal void Clear()
        {
            m_Properties.Clear();
        }

        public System.Collections.Generic.IEnumerator<CurrentRecordProperty> GetEnumerator()
        {
            return m_Properties.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>What the table knows of the edit of its current record: the fields it changed.</summary>
    public class CurrentRecordManager
    {
        public CurrentRecordManager()
        {
            Properties = new CurrentRecordPropertyCollection();
        }

        public CurrentRecordPropertyCollection Properties { get; private set; }

        /// <summary>Notes that the edit changed <paramref name="fieldName"/> from <paramref name="originalValue"/> to <paramref name="modifiedValue"/>.</summary>
        internal void Track(string fieldName, object originalValue, object modifiedValue)
        {
            CurrentRecordProperty property = Properties[fieldName];
            if (!property.IsModified)
            {
                property.OriginalValue = originalValue;
            }
            property.ModifiedValue = modifiedValue;
            property.IsModified = !Equals(property.OriginalValue, modifiedValue);
        }

        internal void Clear()
        {
            Properties.Clear();
        }

        /// <summary>Forgets what is known of the current record's edit (after the columns changed).</summary>
        public void Reinititalize()
        {
            Clear();
        }
    }

    public delegate void CurrentRecordContextChangeEventHandler(object sender, CurrentRecordContextChangeEventArgs e);
}

namespace Syncfusion.GridHelperClasses
{
    /// <summary>Writes a grouping grid into another form (a printed sheet); its options say which rows.</summary>
    public static class GroupingGridConverter
    {
        [Flags]
        public enum ConverterOptions
        {
            None = 0,
            SelectedRowsOnly = 1
        }
    }
}
