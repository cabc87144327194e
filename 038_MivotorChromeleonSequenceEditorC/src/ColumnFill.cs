using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Dialogs;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Arguments needed to process columns
    /// </summary>
    internal class ColumnFillProcessingArgs
    {
        #region Properties

        /// <summary>
        /// The result of the column fill argument processor
        /// </summary>
        internal ColumnFillHelper.Result ProcessColumn { get; set; }
        /// <summary>
        /// The column name
        /// </summary>
        internal string ColumnName { get; private set; }
        /// <summary>
        /// If processor the in source column
        /// </summary>
        internal bool IsSourceRow { get; private set; }
        /// <summary>
        /// The source record
        /// </summary>
        internal Record SourceRecord { get; private set; }
        /// <summary>
        /// The destination record
        /// </summary>
        internal Record DestinationRecord { get; private set; }
        #endregion Properties

        /// <summary>
        /// Constructor for fill column
        /// </summary>
        /// <param name="columnName">The column name</param>
        /// <param name="sourceColumn">If processor the in source column</param>
        /// <param name="sourceRecord">The source record</param>
        /// <param name="destinationRecord">The destination record</param>
        internal ColumnFillProcessingArgs(string columnName, bool sourceColumn, Record sourceRecord, Record destinationRecord)
        {
            ColumnName = columnName;
            IsSourceRow = sourceColumn;
            SourceRecord = sourceRecord;
            DestinationRecord = destinationRecord;
        }

        /// <summary>
        /// Constructor for fill column formatted
        /// </summary>
        /// <param name="sourceRecord">The source record</param>
        /// <param name="isSourceRow">If processor the in source column</param>
        internal ColumnFillProcessingArgs(Record sourceRecord, bool isSourceRow)
        {
            DestinationRecord = sourceRecord;
            IsSourceRow = isSourceRow;
        }
    }

    internal class FillColumnBaseEnumerator 
    {
        private readonly string m_Name;
        private int m_Start;
        private bool m_ReadOnly;
        private int m_Position;
        private Action<string> m_RollOverDelegate;

        private IDiscreteValueCollection<double> m_DiscreteValueCollection;

        protected IEnumerable<IDiscreteValue<double>> m_Enumerable;

        protected Action<string> RollOverDelegate
        {
            get { return m_RollOverDelegate; }
            set { m_RollOverDelegate = value; }
        }

        public IDiscreteValueCollection<double> DiscreteValueCollection 
        {
            get { return m_DiscreteValueCollection; }
            set
            {
                m_DiscreteValueCollection = value;
                // Replacing the collection restarts the row position so the next Current is
                // computed from Start again.
                m_Enumerable = m_DiscreteValueCollection;
                m_Position = 0;
            }
        }

        public FillColumnRenumberParameters FillColumnRenumberParameters
        {
            get { return m_FillColumnRenumberParameters; }
        }

        public bool ReadOnly 
        { 
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        protected FillColumnRenumberParameters m_FillColumnRenumberParameters = new FillColumnRenumberParameters();
        protected string Template 
        {
            get { return m_FillColumnRenumberParameters.Template; }
            set { m_FillColumnRenumberParameters.Template = value; }
        }

        protected bool Renumber 
        {
            get { return m_FillColumnRenumberParameters.Renumber; }
            set { m_FillColumnRenumberParameters.Renumber = value;}
        }

        protected int Step 
        {
            get { return m_FillColumnRenumberParameters.Step; }
            set { m_FillColumnRenumberParameters.Step = value; }
        }

        protected int Interval 
        {
            get { return FillColumnRenumberParameters.Interval; }
            set { m_FillColumnRenumberParameters.Interval = value; } 
        }

        public FillColumnBaseEnumerator(int start, FillColumnRenumberParameters fillColumnRenumberParameters)
        {
            // The parameters are copied into this instance's own object, so later edits to the
            // caller's instance do not reach this enumerator.
            m_FillColumnRenumberParameters.CopyFrom(fillColumnRenumberParameters);
            m_Start = start;
        }

        protected FillColumnBaseEnumerator(string name)
        {
            m_Name = name;
        }

        protected string Name 
        {
            get { return m_Name; }
        }

        protected int Start 
        {
            get { return m_Start; }
            // Setting Start resets the row position to zero, so the next Current is the new Start
            // value itself.
            set { m_Position = 0; if (m_Enumerable!=null) m_Enumerable.GetEnumerator().Reset(); m_Start = value;}
        }

        protected bool MoveNext() 
        {
            if (m_Enumerable != null)
            {  
                // The position counts rows, and Current divides it by Interval to decide when to
                // step to the next value.
                m_Position += 1;
                // A fresh enumerator is requested on every call, so this only reports whether the
                // collection has at least one entry. The advance that matters is the m_Position
                // counter above it.
                return m_Enumerable.GetEnumerator().MoveNext();
            }
            else
                return false;
        }

        protected static bool GetIncrementableColumn<T>(T[] fillColumnBaseEnumerator, string name, out T fillColumnEnumerator) where T : FillColumnBaseEnumerator
        {
            // SingleOrDefault throws if two enumerators share a name, so each column name must
            // appear only once in an array.
            fillColumnEnumerator = fillColumnBaseEnumerator.SingleOrDefault(x => x.Name == name);
            return (null != fillColumnEnumerator);
        }

        protected static void IncrementAll(FillColumnBaseEnumerator[] fillColumnBaseEnumerators) 
        {
            foreach (FillColumnBaseEnumerator j in fillColumnBaseEnumerators)
            {
                j.MoveNext();
            }
        }

        protected static void SetReadOnly(FillColumnBaseEnumerator[] fillColumnBaseEnumerators, bool readOnly)
        {
            foreach (FillColumnBaseEnumerator j in fillColumnBaseEnumerators)
            {
                j.ReadOnly = readOnly;
            }
        }

        protected string Current
        {
            get
            {
                if ((null != DiscreteValueCollection) && DiscreteValueCollection.Count > 0)
                {
                    // Index for the current row: Start plus Step for every completed group of
                    // Interval rows. For example, Start 2, Step 3, Interval 2 gives indexes 2, 2,
                    // 5, 5, 8 for positions 0 to 4. An Interval of zero pins the index to the
                    // first entry, so the division by zero is never reached.
                    int index = Interval == 0 ? 0 : Start + Step * (m_Position / Interval);
                    // The rollover callback fires only when the index lands exactly on Count. An
                    // index that jumps past Count because Step is greater than one wraps to zero
                    // without any notification.
                    if (index == DiscreteValueCollection.Count && RollOverDelegate != null)
                        RollOverDelegate(DiscreteValueCollection.First().Name);
                    // Any index at or beyond the end of the list wraps to the first entry. A
                    // negative index from a negative Start or Step is not caught here.
                    index = (index >= DiscreteValueCollection.Count) ? 0 : index;
                    return DiscreteValueCollection.ElementAt(index).Name;
                }
                return string.Empty;  
            }
        }

        /// <summary>
        /// Iterator that yields the current value and then advances, as long as advancing succeeds.
        /// </summary>
        /// <returns>An IEnumerator that enumerates this iterator</returns>
        public IEnumerator GetEnumerator()
        {
            // The current value is yielded before the first advance, so the first item is the
            // value at Start. Iteration ends as soon as MoveNext returns false, which is
            // immediately when no collection is assigned.
            do
            {
                yield return Current;
            }
            while (MoveNext());
        }
    }

    internal class FillColumnEnumerator : FillColumnBaseEnumerator
    {
        private static readonly FillColumnEnumerator[] m_FillColumnEnumerators =
        {
            new FillColumnEnumerator(ColumnsSetupMixin.ColumnNamePosition + ColumnsSetupMixin.SubPropertyAccess),
            new FillColumnEnumerator(ColumnsSetupMixin.ColumnNameCellPosition),
            new FillColumnEnumerator(ColumnsSetupMixin.ColumnNameVialPosition)
        };

        public static FillColumnEnumerator FillPositionEnumerator
        {
            get { return m_FillColumnEnumerators[0]; }
        }

        private FillColumnEnumerator(string name)
            : base(name)
        {}

        private static ColumnFillHelper.Result InvokeFillDialog(string name, FillColumnEnumerator fillColumnEnumerator, int start, Record sourceRecord)
        {
            ColumnFillHelper.Result result = ColumnFillHelper.Result.Process;
            using (FillColumnRenumberDialog fillColumn = new FillColumnRenumberDialog(name.Replace(ColumnsSetupMixin.SubPropertyAccess, string.Empty),
                                                        start, false, fillColumnEnumerator.DiscreteValueCollection))
            {
                if (DialogResult.Cancel == fillColumn.ShowDialog())
                {
                    result = ColumnFillHelper.Result.Cancel;
                }
                else
                {
                    // The dialog result is stored on the enumerator of the column that was clicked.
                    fillColumnEnumerator.m_FillColumnRenumberParameters.CopyFrom(fillColumn.FillColumnRenumberParameters);
                    fillColumnEnumerator.Start = fillColumn.FillColumnRenumberParameters.Start;

                    // The source cell is rewritten only when the chosen start differs from its
                    // current index, or when it is zero. That covers the case where the current
                    // value was not found and start is -1.
                    if (start != fillColumn.Start || 0 == fillColumn.Start)
                    {
                        if (!fillColumnEnumerator.ReadOnly)
                        {
                            // fillColumn.Start is used as an index into the collection, so it must
                            // be between zero and Count minus one. ElementAt throws otherwise.
                            IDiscreteValue<double> discretevalue = (fillColumnEnumerator.DiscreteValueCollection.ElementAt(fillColumn.Start));
                            string sourceName = discretevalue.Name;
                            sourceRecord.SetValue(name, sourceName);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method is the start up call for all fill operations.  This will be shared across
        /// the sequencer editor and wizard.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="sourceRecord">The record that has been doubled clicked on</param>
        /// <returns>If the columns fill operations is processed, or canceled</returns>
        public static ColumnFillHelper.Result ColumnFillDialog(string name, Record sourceRecord)
        {
            ColumnFillHelper.Result result = ColumnFillHelper.Result.DontProcess;
            FillColumnEnumerator fillColumnEnumerator;
            // If column is in FillColumnEnumerators and the collection is valid
            if (GetIncrementableColumn(m_FillColumnEnumerators, name, out fillColumnEnumerator) && null != fillColumnEnumerator.DiscreteValueCollection && fillColumnEnumerator.DiscreteValueCollection.Count > 0)
            {
                // Renumbering stays off until the dialog sets it. ColumnCellFiller does nothing
                // for this column if the dialog is cancelled.
                fillColumnEnumerator.Renumber = false;
                result = ColumnFillHelper.Result.Process;
                // Get the current value for this cell
                object value = sourceRecord.GetValue(name);
                // A null cell leaves the result at Process without showing the dialog.
                if (null != value)
                {
                    // And get the discrete values it is choosing from
                    IDiscreteValue<double> discreteValue = fillColumnEnumerator.DiscreteValueCollection.FindByName(value.ToString());
                    List<IDiscreteValue<double>> discreteValues = fillColumnEnumerator.DiscreteValueCollection.ToList();
                    // find its start location and then call the fill dialog
                    int start = discreteValues.IndexOf(discreteValue);
                    result = InvokeFillDialog(name, fillColumnEnumerator, start, sourceRecord);
                }
            }
            return result;
        }

        /// <summary>
        /// This methid assigns the combo for its enumeration list source
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="enumerator">Enumeration source</param>
        public static void AssignEnumerator(string name, IDiscreteValueCollection<double> enumerator)
        {
            FillColumnEnumerator fillColumnEnumerator;
            if (GetIncrementableColumn(m_FillColumnEnumerators, name, out fillColumnEnumerator))
            {
                fillColumnEnumerator.DiscreteValueCollection = enumerator;
            }
        }

        /// <summary>
        /// This method is supporting notifications of enumerating list rollovers.  Currently the position list
        /// uses this call back to notify sequence editor that position edits need to be turned off.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="rollOverDelegate">Notificaiton delegate</param>
        public static void AssignRollOverDelegate(string name, Action<string> rollOverDelegate)
        {
            FillColumnEnumerator fillColumnEnumerator;
            if (GetIncrementableColumn(m_FillColumnEnumerators, name, out fillColumnEnumerator))
            {
                fillColumnEnumerator.RollOverDelegate = rollOverDelegate;
            }
        }

        /// <summary>
        /// At this point this method filters based on column availability for fill. There are three columns
        /// that can be filled, position, cell position and vial position.  Each of those columns has a separate instance of 
        /// the FillColumnIncrementer.  If the column is contained in that group, it is sent to the enumerator
        /// to be updated.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="destinationRecord">Target record</param>
        /// <returns>If the columns was processed or not</returns>
        public static ColumnFillHelper.Result ColumnCellFiller(string name, Record destinationRecord)
        {
            ColumnFillHelper.Result result = ColumnFillHelper.Result.Process;
            FillColumnEnumerator fillColumnEnumerator;
            if (GetIncrementableColumn(m_FillColumnEnumerators, name, out fillColumnEnumerator))
            {
                // With renumbering on, the enumerator advances before the value is read. Rows
                // after the source row therefore get the entry after the source value. DontProcess
                // tells the caller the cell has already been written.
                if (fillColumnEnumerator.Renumber)
                {
                    result = ColumnFillHelper.Result.DontProcess;
                    fillColumnEnumerator.MoveNext();
                    string value = Convert.ToString(fillColumnEnumerator.Current, CultureInfo.CurrentCulture);
                    destinationRecord.SetValue(name, value);
                }
            }
            return result;
        }

        /// <summary>
        /// This method increments the enumerator source - a list of discrete values sometimes calculated from either
        /// a formula or a sampler rack.  This also rolls over when the list has reached its end.
        /// </summary>
        public static void IncrementAll()
        {
            FillColumnEnumerator.IncrementAll(m_FillColumnEnumerators);
        }

        public static void SetReadOnly(bool readOnly)
        {
            FillColumnEnumerator.SetReadOnly(m_FillColumnEnumerators, readOnly);
        }

    }

    internal class FillColumnFormatTemplateEnumerator : FillColumnBaseEnumerator 
    {
        /// <summary>
        /// This dictionary holds a count per Position value, used for the replicate-number
        /// specifier. It is static and shared, and it is rebuilt for each destination row in
        /// ColumnCellFiller.
        /// </summary>
        private static Dictionary<string, int> m_PositionIndex = new Dictionary<string, int>();
        // The vial name (aka replicate ID), could, and possibly should be formatted form
        //  rather than a combo box list, but it was keeping with standard Chromeleon behavior,
        //   where logic-based columns, such as preparation, are 'locked out'
        private static readonly int m_FormatDelimiterAndSpecifierLength = 2;
        private static readonly FillColumnFormatTemplateEnumerator[] m_FillColumnFormatTemplateEnumerators =
        {
            new FillColumnFormatTemplateEnumerator(ColumnsSetupMixin.ColumnNameInjectionName),
            new FillColumnFormatTemplateEnumerator(ColumnsSetupMixin.ColumnNameReplicateId + ColumnsSetupMixin.SubPropertyAccess)
        };

        protected static FillColumnFormatTemplateEnumerator[] FillColumnFormatTemplateEnumerators 
        {
            get { return m_FillColumnFormatTemplateEnumerators; }
        }

        /// <summary>
        /// Constructor for the fill formatted columns
        /// </summary>
        /// <param name="name">Column name</param>
        protected FillColumnFormatTemplateEnumerator(string name)
            : base(name)
        {}

        /// <summary>
        /// This is the entry point for double click on the column fill formatted columns
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="cellValue">Current cell value</param>
        /// <returns>If the column was processed or not</returns>
        public static ColumnFillHelper.Result ColumnFillDialog(string name, string cellValue)
        {
            ColumnFillHelper.Result result = ColumnFillHelper.Result.Process;
            FillColumnFormatTemplateEnumerator fillColumnFormatTemplateEnumerator = null;
            if (GetIncrementableColumn(m_FillColumnFormatTemplateEnumerators, name, out fillColumnFormatTemplateEnumerator))
            {
                result = ColumnFillHelper.Result.Process;
                using (FillColumnFormattedDialog formattedColumn = new FillColumnFormattedDialog(name.Replace(ColumnsSetupMixin.SubPropertyAccess, string.Empty), cellValue))
                {
                    if (DialogResult.Cancel == formattedColumn.ShowDialog())
                    {
                        result = ColumnFillHelper.Result.Cancel;
                    }
                    else
                    {
                        // Unlike the position fill, the dialog's parameter object is taken by
                        // reference here rather than copied.
                        fillColumnFormatTemplateEnumerator.m_FillColumnRenumberParameters = formattedColumn.FillColumnRenumberParameters;
                        if (fillColumnFormatTemplateEnumerator.Renumber)
                        {
                            fillColumnFormatTemplateEnumerator.Start = formattedColumn.FillColumnRenumberParameters.Start;
                            // Count() throws if no collection has been assigned to this column,
                            // because m_Enumerable would still be null.
                            int enumeratorCount = fillColumnFormatTemplateEnumerator.m_Enumerable.Count();
                            // The start is moved forward by half the number of user-list entries.
                            // For example, a dialog start of 1 with 6 entries gives a start of 4.
                            fillColumnFormatTemplateEnumerator.Start += enumeratorCount / 2;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Common use code for statically invoked 
        /// </summary>
        /// <param name="fillColumnFormatTemplate">Enumerator to update the template values</param>
        /// <param name="fillColumnFormattedText">Contains items that can be used for filling</param>
        /// <param name="delimitedSpecifier">Character span to replace the format specifier</param>
        /// <param name="record">The record that holds the template values</param>
        /// <returns>The formatted specifier</returns>
        private static string ProcessUsingFormatSpecifier(FillColumnFormatTemplateEnumerator fillColumnFormatTemplate, FillFormattedColumnText fillColumnFormattedText, string delimitedSpecifier, Record record)
        {
            string newSpecifier;
            switch (fillColumnFormattedText.ItemFilter)
            {
                case FillFormatsLoader.ItemFilter.SampleNumber:
                    {
                        // Order number
                        int SampleNumber = record.GetSourceIndex() + 1;
                        newSpecifier = SampleNumber.ToString(CultureInfo.CurrentCulture);
                        break;
                    }
                case FillFormatsLoader.ItemFilter.SamplePosition:
                case FillFormatsLoader.ItemFilter.VialNumber:
                case FillFormatsLoader.ItemFilter.InjectVolume:
                case FillFormatsLoader.ItemFilter.DilutionFactor:
                case FillFormatsLoader.ItemFilter.SampleWeight:
                    {
                        // track the columns subject to double click edit
                        object cellValue = record.GetValue(fillColumnFormattedText.ColumnName);
                        // This throws if the named column holds null.
                        newSpecifier = cellValue.ToString();
                        break;
                    }
                case FillFormatsLoader.ItemFilter.UserIndex:
                    {
                        // The user-list value is read before advancing, so two such specifiers in
                        // one template get consecutive entries.
                        newSpecifier = fillColumnFormatTemplate.Current;
                        fillColumnFormatTemplate.MoveNext();
                        break;
                    }
                case FillFormatsLoader.ItemFilter.TrayName:
                    {
                        // ignore the ':' delimiter and capture the desired character
                        newSpecifier = delimitedSpecifier.Substring(1, 1);
                        break;
                    }
                case FillFormatsLoader.ItemFilter.ReplicateNumber:
                    {
                        // unique to replicate id, has no column name suffix
                        string keyPositionValue = UpdatePositionIndex(record);
                        // The count is read after UpdatePositionIndex has added this row. The
                        // first row at a given position therefore gets 1, the second gets 2, and
                        // so on.
                        newSpecifier = m_PositionIndex[keyPositionValue].ToString();
                        break;
                    }
                default:
                    {
                        // This branch should not occur, and if does, merely returns back the original specifier
                        Debug.Assert(false);
                        newSpecifier = delimitedSpecifier.Substring(1, 1);
                        break;
                    }
            }
            return newSpecifier;
        }

        /// <summary>
        /// A common walk method to build out the sub replicate ids
        /// </summary>
        /// <param name="record">Record that holds the position</param>
        /// <returns>The position value for convenient use within fill column formatted</returns>
        private static string UpdatePositionIndex(Record record)
        {
            // The key is the text of the "Position" cell. A null Position value throws here.
            string keyPositionValue = record.GetValue("Position").ToString();
            // One time only action
            if (!m_PositionIndex.ContainsKey(keyPositionValue))
                // Track it only once, subsequent changes of the filled value will not have
                //  the same behavior as the injection position.
                m_PositionIndex[keyPositionValue] = 1;
            else
                ++m_PositionIndex[keyPositionValue];
            return keyPositionValue;
        }

        /// <summary>
        /// Fills the formatted column of the destination record from the current template
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="destinationRecord">Target record</param>
        /// <returns>If the column was processed or not</returns>
        public static ColumnFillHelper.Result ColumnCellFiller(string name, Record destinationRecord)
        {
            ColumnFillHelper.Result result = ColumnFillHelper.Result.Process;
            FillColumnFormatTemplateEnumerator fillColumnFormatTemplateEnumerator;
            if (GetIncrementableColumn(m_FillColumnFormatTemplateEnumerators, name, out fillColumnFormatTemplateEnumerator))
            {
                if (fillColumnFormatTemplateEnumerator.Renumber)
                {
                    // This should be the master array list for tracking specifiers
                    //  no manual routines should be substituted
                    FillFormattedColumnText[] fillColumnFormattedText = FillFormatsLoader.FillFormattedColumnText;

                    // The walk routine will be already moved one prior to update.
                    result = ColumnFillHelper.Result.DontProcess;
                    // Extract the format template string
                    string currentTemplate = fillColumnFormatTemplateEnumerator.Template;
                    // Setup the output string builder
                    StringBuilder templateString = new StringBuilder();
                    // Setup current index of the format template for extraction of a single character
                    int nextTemplateIndex = 0;
                    // only the replicate id and injection name are candidates for fill formatted
                    // so this routine does not map to the completed column mappings, the table below does
                    m_PositionIndex.Clear();

                    if (destinationRecord.GetSourceIndex() != 0)
                    {
                        // Earlier rows are reached by index in the parent's record list, which
                        // assumes source index i matches Records[i].
                        for (int i = 0; i < destinationRecord.GetSourceIndex(); i++)
                        {
                            Record historyRecord = destinationRecord.ParentDetails.Records[i];
                            UpdatePositionIndex(historyRecord);
                        }
                    }

                    // The template is scanned one character at a time. A delimiter followed by one
                    // character forms a two-character specifier.
                    while (nextTemplateIndex < currentTemplate.Length)
                    {
                        // This code implements template substitution
                        if (nextTemplateIndex < currentTemplate.Length - 1  // Last character can be ignored
                            && currentTemplate[nextTemplateIndex] == SequenceColumnFillFormats.FormatSpecifierDelimiter[0])
                        {
                            // The specifier is lower-cased before matching, so an upper-case
                            // letter only matches a format whose second character is lower case.
                            string delimitedSpecifier = currentTemplate.Substring(nextTemplateIndex, m_FormatDelimiterAndSpecifierLength).ToLower(CultureInfo.CurrentCulture);
                            FillFormattedColumnText fillColumnFormattedTextRow =
                                fillColumnFormattedText.SingleOrDefault(x => x.Format[1] == delimitedSpecifier[1]);
                            if (fillColumnFormattedTextRow != null)
                                // Process match, and make it a one liner so this heavy load gets common use paid for
                                templateString.Append(ProcessUsingFormatSpecifier(fillColumnFormatTemplateEnumerator, fillColumnFormattedTextRow, delimitedSpecifier, destinationRecord));
                            else
                                templateString.Append(delimitedSpecifier[1]);
                            nextTemplateIndex += delimitedSpecifier.Length;
                        }
                        else // Insert characters as they come
                        {
                            templateString.Append(currentTemplate[nextTemplateIndex]);
                            nextTemplateIndex++;
                        }
                    }
                    // Add it to the record and notify the change is complete
                    destinationRecord.SetValue(name, templateString.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// This method increments the enumerator source - a list of user provided values that need
        /// template format substitutions, to produce a fill column formatted value.  This only enumerates
        /// the user provided label substitution.
        /// </summary>
        public static void IncrementAll()
        {
            FillColumnFormatTemplateEnumerator.IncrementAll(m_FillColumnFormatTemplateEnumerators);
        }

        /// <summary>
        /// This methis controls enabling the*E* specifier in the inject name fill column enumerators
        /// </summary>
        /// <param name="readOnly">See above method commentary</param>
        public static void SetReadOnly(bool readOnly)
        {
            FillColumnFormatTemplateEnumerator.SetReadOnly(m_FillColumnFormatTemplateEnumerators, readOnly);
        }


        public static void AssignEnumerator(string name, IDiscreteValueCollection<double> enumerator)
        {
            FillColumnFormatTemplateEnumerator fillColumnEnumerator;
            if (GetIncrementableColumn(m_FillColumnFormatTemplateEnumerators, name, out fillColumnEnumerator))
            {
                fillColumnEnumerator.DiscreteValueCollection = enumerator;
            }
        }
    }

    /// <summary>
    /// Supporting fill column formatted static interface to the formatted text, and available
    /// delimiter items that can be substituted for the template.
    /// </summary>
    internal static class FillFormatsLoader
    {
        /// <summary>
        /// The items that can be 'filtered' so that only a desired item matches the supported
        /// format specifier
        /// </summary>
        [Flags]
        internal enum ItemFilter
        {
            None = 0, 
            SampleNumber = 1<<0,
            SamplePosition = 1<<1,
            VialNumber = 1<<2,
            TrayName = 1<<3,
            InjectVolume = 1<<4,
            DilutionFactor = 1<<5,
            ReplicateNumber = 1<<6,
            SampleWeight = 1<<7,
            UserIndex = 1<<8,
            CharacterHashHash = 1<<9,
            /// <summary>
            /// The wizard set leaves out dilution, weight, user list and the hash item. The editor
            /// set adds them.
            /// </summary>
            SequenceWizard = SampleNumber | SamplePosition | VialNumber | TrayName | InjectVolume | ReplicateNumber,
            SequenceEditor = SequenceWizard | DilutionFactor | SampleWeight | UserIndex | CharacterHashHash,
            All = SequenceEditor
        }

        private static readonly string[] m_Delimiter = { SequenceColumnFillFormats.SequenceColumnFillTextDelimiter };
        // NOTE - this list is extensible if more columns are sought
        // These are the format specifiers for fill columns, must mirror the groups in the resource file
        public static FillFormattedColumnText[] FillFormattedColumnText
        {
            get
            {
                return m_FillFormattedColumnText;
            }
        }

        private static FillFormattedColumnText[] m_FillFormattedColumnText =
        {
            new FillFormattedColumnText(SequenceColumnFillFormats.InjectionNumber, m_Delimiter, ItemFilter.SampleNumber),
            new FillFormattedColumnText(SequenceColumnFillFormats.InjectionPosition, m_Delimiter, ItemFilter.SamplePosition),
            new FillFormattedColumnText(SequenceColumnFillFormats.VialNumber, m_Delimiter, ItemFilter.VialNumber),
            new FillFormattedColumnText(SequenceColumnFillFormats.TrayName, m_Delimiter, ItemFilter.TrayName),
            new FillFormattedColumnText(SequenceColumnFillFormats.InjectVolume, m_Delimiter, ItemFilter.InjectVolume),
            new FillFormattedColumnText(SequenceColumnFillFormats.DilutionFactor, m_Delimiter, ItemFilter.DilutionFactor),
            new FillFormattedColumnText(SequenceColumnFillFormats.ReplicateNumber, m_Delimiter, ItemFilter.ReplicateNumber),
            new FillFormattedColumnText(SequenceColumnFillFormats.InjectionWeight, m_Delimiter, ItemFilter.SampleWeight),
            new FillFormattedColumnText(SequenceColumnFillFormats.UserIndex, m_Delimiter, ItemFilter.UserIndex),
            new FillFormattedColumnText(SequenceColumnFillFormats.CharacterHashHash, m_Delimiter, ItemFilter.CharacterHashHash)
        };
    }

    /// <summary>
    /// Supporting column fill formatted, retains the column association
    /// with the short description
    /// </summary>
    internal class FillFormattedColumnText
    {
        private readonly string m_Format;
        private readonly string m_Description;

        private static readonly int m_LengthWithColumnName = 3;
        private static readonly int m_LengthWithoutColumnName = 2;

        private enum Order
        {
            Description = 0,
            Format = 1,
            Column = 2
        };

        private readonly string m_ColumnName = string.Empty;
        private readonly FillFormatsLoader.ItemFilter m_ItemFilter;

        public FillFormatsLoader.ItemFilter ItemFilter
        {
            get
            {
                return m_ItemFilter;
            }
        }
        /// <summary>
        /// This property retrieves the format formatter in 
        /// first element for format, second for description, and 
        /// optionally a third for the column name.  Do not assume 
        /// this property has two or three elements in the array.
        /// </summary>
        public string Format
        {
            get
            {
                return m_Format;
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
        }

        public string ColumnName
        {
            get
            {
                return m_ColumnName;
            }
        }

        private static bool VerifySubstrings(int length, FillFormatsLoader.ItemFilter itemFilter)
        {
            bool result = true;
            switch (itemFilter)
            {
                // SampleNumber
                case FillFormatsLoader.ItemFilter.SampleNumber:
                // SamplePosition
                case FillFormatsLoader.ItemFilter.SamplePosition:
                // VialNumber
                case FillFormatsLoader.ItemFilter.VialNumber:
                // InjectVolume
                case FillFormatsLoader.ItemFilter.InjectVolume:
                // DilutionFactor
                case FillFormatsLoader.ItemFilter.DilutionFactor:
                // SampleWeight
                case FillFormatsLoader.ItemFilter.SampleWeight:
                    {
                        // Column-bound items need three parts: description, format and column
                        // name.
                        if (m_LengthWithColumnName != length)
                        {
                            result = false;
                        }
                    }
                    break;
                // TrayName
                case FillFormatsLoader.ItemFilter.TrayName:
                // ReplicateNumber
                case FillFormatsLoader.ItemFilter.ReplicateNumber:
                // UserIndex
                case FillFormatsLoader.ItemFilter.UserIndex:
                // CharacterHashHash
                case FillFormatsLoader.ItemFilter.CharacterHashHash:
                    {
                        // Items not bound to a column need exactly two parts: description and
                        // format.
                        if (m_LengthWithoutColumnName != length)
                        {
                            result = false;
                        }
                    }
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        public FillFormattedColumnText(string delimited, string[] delimiter, FillFormatsLoader.ItemFilter itemFilter)
        {
            // StringSplitOptions.None keeps empty parts, so an empty part still counts toward the
            // expected length.
            string[] formatAndDescriptionArray = delimited.Split(delimiter, StringSplitOptions.None);
            
            if (!VerifySubstrings(formatAndDescriptionArray.Length, itemFilter))
            {
                string delimiterMismatch = string.Format(CultureInfo.CurrentCulture, SequenceColumnFillFormats.DelimiterMismatchFormat, itemFilter);
                MessageBox.Show(delimiterMismatch, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Show it, and just send back a format
                formatAndDescriptionArray = new string[2] { itemFilter.ToString(), itemFilter.ToString() };
            }
            
            m_Description = formatAndDescriptionArray[(int)Order.Description];
            m_Format = formatAndDescriptionArray[(int)Order.Format];
            m_ItemFilter = itemFilter;

            // The column name is set only for three-part entries. Otherwise it stays empty, which
            // ProcessUsingFormatSpecifier would pass to GetValue.
            if (m_LengthWithColumnName == formatAndDescriptionArray.Length)
            {
                m_ColumnName = formatAndDescriptionArray[(int)Order.Column];
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}: {1} {2}", Description, Format, ColumnName);
        }
    }
}
