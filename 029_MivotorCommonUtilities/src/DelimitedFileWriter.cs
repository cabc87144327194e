/*
 * Writes a delimited text file with a fixed column count, one record per WriteRow. A caller may
 * write a header first, then for each record calls AddRow, fills columns with the typed setters by
 * name or 0-based index, and calls WriteRow. Every column starts typed as string; the setters used
 * on the first data record fix each column's type, and later records must use the matching setter.
 * Values are formatted with the FormatProvider given at construction, and the StreamWriter opened
 * in the constructor is released only by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivotor.Common.Utilities
{
    public class DelimitedFileWriter : DelimitedFileBase
    {
        private StreamWriter m_StreamWriter;

        /// <summary>
        /// Holds one entry per column, recording which setter type that column accepts. Its count
        /// is the column count that AddRow and WriteHeaderRow rely on.
        /// </summary>
        private readonly List<Type> m_ColumnTypes;

        public DelimitedFileWriter(string filePath, string delimiter, int columnCount, IFormatProvider formatProvider)
            : base(delimiter, formatProvider)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            else if (columnCount <= 0)
            {
                // This must be set at construction time so that we can ensure the data
                // provided later with SetXYZ methods aligns to the columns correctly.

                throw new ArgumentException("columnCount must be greater than 0");
            }

            // The file is created, or overwritten, as soon as the writer is constructed.
            m_StreamWriter = new StreamWriter(filePath);
            m_ColumnTypes = new List<Type>();

            // Since we don't force the user to always set specific types we must use
            // the string type as the default.

            for (var i = 0; i < columnCount; i++)
            {
                m_ColumnTypes.Add(typeof(string));
            }
        }

        /// <summary>
        /// Allowed only while RowNumber is still 0, and only with exactly columnCount names. The
        /// header is written at once, and RowNumber becomes 1; IsFirstDataRow uses that to spot the
        /// first data record.
        /// </summary>
        public void WriteHeaderRow(DelimitedFileRow headerRow)
        {
            if (headerRow == null)
            {
                throw new ArgumentNullException("headerRow");
            }
            else if (headerRow.Count != m_ColumnTypes.Count)
            {
                throw new ArgumentException(Properties.Resources.InvalidHeaderRow);
            }
            else if (RowNumber > 0)
            {
                throw new InvalidOperationException(Properties.Resources.HeaderRowExists);
            }

            HeaderRow = headerRow;

            // Set the header row as the current row so that later calls to
            // SetXYZ writes values after the header row.

            CurrentRow = headerRow;

            HasHeaderRow = true;

            WriteRow();
        }

        /// <summary>
        /// The current row stays set after writing, so AddRow is what starts a new record. Calling
        /// WriteRow twice writes the same values twice.
        /// </summary>
        public void WriteRow()
        {
            if (CurrentRow == null)
            {
                throw new ArgumentNullException(Properties.Resources.UninitializedRow);
            }

            var rowToWrite = new StringBuilder();

            var columnIndex = 0;
            foreach (string value in CurrentRow)
            {
                // An empty or null value is refused only for columns typed int or double; nullable
                // and string columns write nothing between delimiters. For example, a column fixed
                // as double by SetDouble and left unset after a later AddRow throws here, and the
                // message gives its 0-based index.
                if ((string.IsNullOrEmpty(value))
                    && (m_ColumnTypes[columnIndex] != typeof(double?))
                    && (m_ColumnTypes[columnIndex] != typeof(int?))
                    && (m_ColumnTypes[columnIndex] != typeof(string)))
                {
                    throw new InvalidDataException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.NullDataWrite,
                            columnIndex,
                            m_ColumnTypes[columnIndex].Name));
                }

                if (columnIndex > 0)
                {
                    rowToWrite.Append(Delimiter);
                }

                // A value containing the delimiter is wrapped in DoubleQuoteChar so it stays one
                // field; with delimiter "," the value a,b is written quoted. Quotes already inside
                // a value are written unchanged.
                if (!string.IsNullOrEmpty(value) && value.Contains(Delimiter))
                {
                    rowToWrite.AppendFormat("{0}{1}{0}", DoubleQuoteChar, value);
                }
                else
                {
                    rowToWrite.Append(value);
                }

                ++columnIndex;
            }

            m_StreamWriter.WriteLine(rowToWrite.ToString());

            // RowNumber is counted only after a successful write, so a row that throws part way
            // does not advance it.
            ++RowNumber;
        }

        /// <summary>
        /// Each column starts as an empty string so the setters have a slot to assign by index.
        /// Columns left unset are written as empty fields.
        /// </summary>
        public void AddRow()
        {
            CurrentRow = new DelimitedFileRow();

            // add empty columns - so that a later call to SetXYZ sets the correct column
            // values, since setting values only has a destination once a column exists.

            for (var i = 0; i < m_ColumnTypes.Count; i++)
            {
                CurrentRow.Add(string.Empty);
            }
        }

        public void SetInt(string columnName, int value)
        {
            SetValueByName(columnName, value);
        }

        public void SetInt(int columnIndex, int value)
        {
            SetValueByIndex(columnIndex, value);
        }

        public void SetNullableInt(string columnName, int? value)
        {
            SetValueByName(columnName, value);
        }

        public void SetNullableInt(int columnIndex, int? value)
        {
            SetValueByIndex(columnIndex, value);
        }

        public void SetDouble(string columnName, double value)
        {
            SetValueByName(columnName, value);
        }

        public void SetDouble(int columnIndex, double value)
        {
            SetValueByIndex(columnIndex, value);
        }

        public void SetNullableDouble(string columnName, double? value)
        {
            SetValueByName(columnName, value);
        }

        public void SetNullableDouble(int columnIndex, double? value)
        {
            SetValueByIndex(columnIndex, value);
        }

        public void SetString(string columnName, string value)
        {
            SetValueByName(columnName, value);
        }

        public void SetString(int columnIndex, string value)
        {
            SetValueByIndex(columnIndex, value);
        }

        /// <summary>
        /// Disposing the StreamWriter flushes buffered rows to the file. The field is then nulled
        /// so that repeat calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_StreamWriter != null)
            {
                m_StreamWriter.Dispose();
                m_StreamWriter = null;
            }
        }

        /// <summary>
        /// Compares exact Type objects, so int and int? count as different column types.
        /// </summary>
        private void ValidateType(int columnIndex, Type type)
        {
            if (m_ColumnTypes[columnIndex] != type)
            {
                throw new InvalidDataException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Properties.Resources.InvalidDataWrite,
                        columnIndex,
                        type.Name));
            }
        }

        /// <summary>
        /// With a header, RowNumber 1 means only the header has been written; without one, 0 means
        /// nothing has been written. In either case the row being filled is the first data record.
        /// </summary>
        private bool IsFirstDataRow()
        {
            return ((HasHeaderRow && RowNumber == 1) || (!HasHeaderRow && RowNumber == 0));
        }

        // In this situation column types don't match:
        // If its first time calling then we're setting types based on first data record.
        // If its any other time then we're validating the type as we continue through 
        // the file.

        private void SetOrValidateType(int columnIndex, Type type)
        {
            // On the first data record each setter call records its type, and the last call for a
            // column wins; columns never set there stay string. For example, SetInt on column 0 in
            // the first record makes it int, and SetNullableInt on column 0 in a later record then
            // throws InvalidDataException.
            if (IsFirstDataRow())
            {
                m_ColumnTypes[columnIndex] = type;
            }
            else
            {
                ValidateType(columnIndex, type);
            }
        }
        
        private void SetValueByName(string columnName, int value)
        {
            // Names are resolved against HeaderRow, which this class sets only in WriteHeaderRow.
            ValidateColumnName(columnName);

            SetValueByIndex(HeaderRow.IndexOf(columnName), value);
        }

        private void SetValueByName(string columnName, int? value)
        {
            ValidateColumnName(columnName);

            SetValueByIndex(HeaderRow.IndexOf(columnName), value);
        }

        private void SetValueByName(string columnName, double value)
        {
            ValidateColumnName(columnName);

            SetValueByIndex(HeaderRow.IndexOf(columnName), value);
        }

        private void SetValueByName(string columnName, double? value)
        {
            ValidateColumnName(columnName);

            SetValueByIndex(HeaderRow.IndexOf(columnName), value);
        }

        private void SetValueByName(string columnName, string value)
        {
            ValidateColumnName(columnName);

            SetValueByIndex(HeaderRow.IndexOf(columnName), value);
        }

        private void SetValueByIndex(int columnIndex, int value)
        {
            ValidateIndex(columnIndex);
            // The type check runs before the value is stored, so a rejected call leaves the
            // current row unchanged.
            SetOrValidateType(columnIndex, typeof(int));

            // Formatted with FormatProvider, so a reader built with the same provider can parse
            // the text back.
            CurrentRow[columnIndex] = value.ToString(FormatProvider);
        }

        private void SetValueByIndex(int columnIndex, int? value)
        {
            ValidateIndex(columnIndex);
            SetOrValidateType(columnIndex, typeof(int?));

            // Set no value so that the CSV file contains nothing at this element.

            CurrentRow[columnIndex] = value.HasValue ? value.Value.ToString(FormatProvider) : null;
        }

        private void SetValueByIndex(int columnIndex, double value)
        {
            ValidateIndex(columnIndex);
            SetOrValidateType(columnIndex, typeof(double));

            CurrentRow[columnIndex] = value.ToString(FormatProvider);
        }

        private void SetValueByIndex(int columnIndex, double? value)
        {
            ValidateIndex(columnIndex);
            SetOrValidateType(columnIndex, typeof(double?));

            // Set no value so that the CSV file contains nothing at this element.

            CurrentRow[columnIndex] = value.HasValue ? value.Value.ToString(FormatProvider) : null;
        }

        private void SetValueByIndex(int columnIndex, string value)
        {
            ValidateIndex(columnIndex);
            SetOrValidateType(columnIndex, typeof(string));

            // A null string is stored as is and written as an empty field, which WriteRow accepts
            // for string columns.
            CurrentRow[columnIndex] = value;
        }
    }
}
