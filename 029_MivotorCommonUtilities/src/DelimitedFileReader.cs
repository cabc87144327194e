/*
 * Reads a delimited text file one line at a time and exposes the fields of the current line
 * through typed getters, by column name or by 0-based index. ReadRow must be called before any
 * getter. It advances RowNumber and parses the next line into CurrentRow through ParseRow. On the
 * first call it also fills HeaderRow, either from the file's first line or with one empty name per
 * column. The by-name getters turn the name into an index through HeaderRow and then use the
 * by-index parsing, which applies the FormatProvider given at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Mivotor.Common.Utilities
{
    public class DelimitedFileReader : DelimitedFileBase
    {
        private StreamReader m_StreamReader;

        /// <summary>
        /// The file is opened at once, so a missing or locked file fails here rather than on the
        /// first ReadRow. An empty path throws ArgumentNullException.
        /// </summary>
        public DelimitedFileReader(string filePath, string delimiter, bool hasHeaderRow, IFormatProvider formatProvider)
            : base(delimiter, formatProvider)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            HasHeaderRow = hasHeaderRow;

            m_StreamReader = new StreamReader(filePath);
        }

        /// <summary>
        /// Returns false at end of file and also at an empty line, since a null and an empty
        /// ReadLine result are treated alike. A caller that loops until false therefore stops at
        /// the first blank line.
        /// </summary>
        public bool ReadRow()
        {
            ++RowNumber;

            string rowReadFromFile = m_StreamReader.ReadLine();
            if (string.IsNullOrEmpty(rowReadFromFile))
            {
                return false;
            }

            ParseRow(rowReadFromFile);

            // Only the first call takes this branch. With a header, the line just parsed becomes
            // the column names and another line is read as the first data row. That call consumes
            // two lines, while RowNumber only rises to 1.
            if (RowNumber == 1)
            {
                if (HasHeaderRow)
                {
                    for (var i = 0; i < CurrentRow.ColumnCount; i++)
                    {
                        HeaderRow.Add(CurrentRow[i]);
                    }

                    rowReadFromFile = m_StreamReader.ReadLine();
                    if (string.IsNullOrEmpty(rowReadFromFile))
                    {
                        return false;
                    }

                    ParseRow(rowReadFromFile);
                }
                else
                {
                    // Without a header, one empty name per column is stored. HeaderRow.Count then
                    // matches the data rows for the column-count check in ParseRow.
                    for (var i = 0; i < CurrentRow.ColumnCount; i++)
                    {
                        HeaderRow.Add(string.Empty);
                    }
                }
            }

            return true;
        }

        public int GetInt(string columnName)
        {
            int value;
            GetValueByName(columnName, out value);
            return value;
        }

        public int GetInt(int columnIndex)
        {
            int value;
            GetValueByIndex(columnIndex, out value);
            return value;
        }

        public int? GetNullableInt(string columnName)
        {
            int? value;
            GetValueByName(columnName, out value);
            return value;
        }

        public int? GetNullableInt(int columnIndex)
        {
            int? value;
            GetValueByIndex(columnIndex, out value);
            return value;
        }

        public double GetDouble(string columnName)
        {
            double value;
            GetValueByName(columnName, out value);
            return value;
        }

        public double GetDouble(int columnIndex)
        {
            double value;
            GetValueByIndex(columnIndex, out value);
            return value;
        }

        public double? GetNullableDouble(string columnName)
        {
            double? value;
            GetValueByName(columnName, out value);
            return value;
        }

        public double? GetNullableDouble(int columnIndex)
        {
            double? value;
            GetValueByIndex(columnIndex, out value);
            return value;
        }

        public string GetString(string columnName)
        {
            string value;
            GetValueByName(columnName, out value);
            return value;
        }

        public string GetString(int columnIndex)
        {
            string value;
            GetValueByIndex(columnIndex, out value);
            return value;
        }

        /// <summary>
        /// Returns the header text for a 0-based index. For a file read without a header row, this
        /// is an empty string.
        /// </summary>
        public string GetColumnName(int columnIndex)
        {
            ValidateIndex(columnIndex);

            return HeaderRow[columnIndex];
        }

        /// <summary>
        /// Nulling the field makes a second Dispose call do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_StreamReader != null)
            {
                m_StreamReader.Dispose();
                m_StreamReader = null;
            }
        }

        /// <summary>
        /// Converts to the 1-based number used in error messages, so index 2 is reported as column
        /// 3.
        /// </summary>
        private static int GetColumnNumber(int columnIndex)
        {
            // The row we use is 0-based, but column's aren't.

            return columnIndex + 1;
        }

        private void ParseRow(string textRow)
        {
            if (string.IsNullOrEmpty(textRow))
            {
                return;
            }

            // Each parse replaces CurrentRow; values from the previous line are not kept.
            CurrentRow = new DelimitedFileRow();

            IEnumerable<string> columnTextValues = textRow.DelimitedSplit(Delimiter, StringSplitOptions.None);
            foreach (var textValue in columnTextValues)
            {
                // Every DoubleQuoteChar is removed, including any inside the value, and
                // surrounding whitespace is trimmed. A quoted field therefore comes back without
                // its quotes.
                var cleanedTextValue = textValue.Replace(DoubleQuoteChar.ToString(CultureInfo.InvariantCulture), string.Empty);
                CurrentRow.Add(cleanedTextValue.Trim());
            }

            // Ensure we always have the same number of columns in every record.

            if ((HeaderRow.Count > 1) && (CurrentRow.ColumnCount != HeaderRow.Count))
            {
                // Too few fields raises MissingDataError and too many raises ExtraDataError, both
                // as ArgumentException carrying RowNumber. No check is made while HeaderRow holds
                // one name or none, so single-column files are never checked.
                if (CurrentRow.ColumnCount < HeaderRow.Count)
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.MissingDataError, RowNumber));
                }

                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ExtraDataError, RowNumber));
            }
        }


        // Parameters below are "out" and not "ref" because we don't care about any existing value its just initialized to anyway.

        private void GetValueByName(string columnName, out int value)
        {
            ValidateColumnName(columnName);

            // The index is found by IndexOf on HeaderRow. From there it goes through the same
            // by-index path as an index passed in by the caller.
            GetValueByIndex(HeaderRow.IndexOf(columnName), out value);
        }

        private void GetValueByName(string columnName, out int? value)
        {
            ValidateColumnName(columnName);

            GetValueByIndex(HeaderRow.IndexOf(columnName), out value);
        }

        private void GetValueByName(string columnName, out double value)
        {
            ValidateColumnName(columnName);

            GetValueByIndex(HeaderRow.IndexOf(columnName), out value);
        }

        private void GetValueByName(string columnName, out double? value)
        {
            ValidateColumnName(columnName);

            GetValueByIndex(HeaderRow.IndexOf(columnName), out value);
        }

        private void GetValueByName(string columnName, out string value)
        {
            ValidateColumnName(columnName);

            GetValueByIndex(HeaderRow.IndexOf(columnName), out value);
        }

        // Parameters below are "out" and not "ref" because we don't care about any existing value its just initialized to anyway.

        private void GetValueByIndex(int columnIndex, out int value)
        {
            ValidateIndex(columnIndex);

            var localValue = 0;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, but no
            // thousands separator or decimal point. So "1,000", "2.5" and an empty field all throw
            // InvalidDataException with the row and 1-based column.
            if (!int.TryParse(CurrentRow[columnIndex], NumberStyles.Integer, FormatProvider, out localValue))
            {
                throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidIntDataRead, RowNumber, GetColumnNumber(columnIndex)));
            }

            value = localValue;
        }

        private void GetValueByIndex(int columnIndex, out int? value)
        {
            ValidateIndex(columnIndex);

            // An empty field maps to null. Anything else must parse as an int, or the same
            // exception as the non-nullable getter is thrown.
            if (string.IsNullOrEmpty(CurrentRow[columnIndex]))
            {
                value = null;
            }
            else
            {
                var localValue = 0;
                if (!int.TryParse(CurrentRow[columnIndex], NumberStyles.Integer, FormatProvider, out localValue))
                {
                    throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidIntDataRead, RowNumber, GetColumnNumber(columnIndex)));
                }
                
                value = localValue;
            }
        }

        private void GetValueByIndex(int columnIndex, out double value)
        {
            var localValue = 0.0;
            // NumberStyles.Float accepts a decimal point and an exponent but no thousands
            // separator. The decimal separator comes from FormatProvider, so "1,5" parses as 1.5
            // only with a provider whose separator is a comma.
            if (!double.TryParse(CurrentRow[columnIndex], NumberStyles.Float, FormatProvider, out localValue))
            {
                throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidDoubleDataRead, RowNumber, GetColumnNumber(columnIndex)));
            }

            value = localValue;
        }

        private void GetValueByIndex(int columnIndex, out double? value)
        {
            // Same empty-to-null rule as the nullable int getter.
            if (string.IsNullOrEmpty(CurrentRow[columnIndex]))
            {
                value = null;
            }
            else
            {
                var localValue = 0.0;
                if (!double.TryParse(CurrentRow[columnIndex], NumberStyles.Float, FormatProvider, out localValue))
                {
                    throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidDoubleDataRead, RowNumber, GetColumnNumber(columnIndex)));
                }
                
                value = localValue;
            }
        }

        private void GetValueByIndex(int columnIndex, out string value)
        {
            // Returns the field text after quote removal and trimming. An empty field gives an
            // empty string, not null.
            value = CurrentRow[columnIndex];
        }
    }
}
