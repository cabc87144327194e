using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Common.Utilities.Properties;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// This class provides a row of delimited file data. This row may be of any length.
	/// </summary>
	public class DelimitedFileRow : List<string>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DelimitedFileRow"/> class.
		/// </summary>
		public DelimitedFileRow() { }

		/// <summary>
		/// Gets a count of the columns contained in this row
		/// </summary>
		public int ColumnCount { get { return Count; } }
	}

	/// <summary>
	/// <para>Defines a base class for reading/writing a delimited file. All delimited file readers must derive from
	/// this. <see cref="System.IDisposable"/> must be implemented as a file must be closed whether it be opened for reading
	/// or writing.
	/// </para>
	/// <para>If changes are required to the same
	/// physical file, it is recommended that two distinct objects be instantiated. One for the read operations and one
	/// for the write operations.</para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// Error Handling:<br />
	/// The semantics of error handling are expected to constitute a failure
	/// or not. For instance, inability to connect to a file on deserialization
	/// is failure and expected to throw an exception. Whereas, inability to
	/// read the next record in a file may just signal normal termination
	/// instead of throwing an exception.
	/// </para>
	/// </remarks>
	public abstract class DelimitedFileBase : IDisposable
	{
		#region Protected Members

		/// <summary>
		/// Keeps track of whether this object has already been freed.
		/// </summary>
		private bool m_Disposed;

		/// <summary>
		/// <para>This value is used for parsing delimited files. When adjacent values are added to a row using this
		/// character, these text values are assumed to be already separated. When formatting text for output, this character
		/// within a text string triggers a subsequent, adjacent delimiter to be regarded as text instead of a value separator.</para>
		/// <para>Adjacent text strings requiring a delimiter to be inserted, through use of this character will result in the
		/// modification of the text string using this character. The one exception is the literal string "".</para>
		/// </summary>
		protected static readonly char DoubleQuoteChar = '"';

		/// <summary>
		/// Initializes an instance of the <see cref="DelimitedFileBase"/> class.
		/// </summary>
		/// <param name="delimiter">String to be used to delimit individual items on a single line of a delimited file.</param>
		/// <param name="formatProvider">Format provider to use when locale specific information is required
		/// <para>If your culture is invariant and does not change for
		/// the lifetime of your application then it is recommended that you manually specify
		/// the <see cref="CultureInfo.InvariantCulture"/>.</para></param>
		protected DelimitedFileBase(string delimiter, IFormatProvider formatProvider)
		{
			// Both arguments are required because parsing and formatting depend on them.
			if (formatProvider == null)
				throw new ArgumentNullException(nameof(formatProvider));

			if (delimiter == null)
				throw new ArgumentNullException(nameof(delimiter));

			FormatProvider = formatProvider;
			Delimiter = delimiter;
			// Starts out empty, so ValidateColumnName rejects every name until a header has been
			// read.
			HeaderRow = new DelimitedFileRow();
		}

		#endregion


		#region Protected Properties

		/// <summary>
		/// Gets the delimiter currently in use.
		/// </summary>
		public string Delimiter { get; protected set; }

		/// <summary>
		/// Gets the current row.
		/// </summary>
		public DelimitedFileRow CurrentRow { get; protected set; }

		/// <summary>
		/// Gets the header row of the file.
		/// </summary>
		public DelimitedFileRow HeaderRow { get; protected set; }

		/// <summary>
		/// Gets or sets a flag for header row. Designates whether parsing or formatting of a delimited file assumes a header
		/// row as the first row in the file. If true, the header row will be parsed out as a header and not returned as
		/// data. If false, the header row is simply assumed to be the first row of data. If true, and writing a header
		/// row is desired, it is the responsiblity of the implementing class to override CreateDelimitedString and include
		/// special case handling of the first row of the file.
		/// </summary>
		protected bool HasHeaderRow { get; set; }

		/// <summary>
		/// Gets the current row number.
		/// </summary>
		public int RowNumber { get; protected set; }

		/// <summary>
		/// Gets the format provider currently in use.
		/// </summary>
		/// <value>Format provider currently in use.</value>
		public IFormatProvider FormatProvider { get; protected set; }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Performs IDisposable operations.
		/// </summary>
		public void Dispose()
		{
			// Locking on the instance serializes concurrent Dispose calls, so Dispose(true) runs
			// only once.
			lock (this)
			{
				if(!m_Disposed)
				{
					// The flag is set only after Dispose(true) returns; if the override throws, a
					// later Dispose call will run it again.
					Dispose(true);
					m_Disposed = true;
					// SuppressFinalize is called even though the base class declares no finalizer;
					// a derived class that adds one relies on it.
					GC.SuppressFinalize(this);
				}
			}
		}

		/// <summary>
		/// Dispose resources if any.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion


		#region Protected Methods

		/// <summary>
		/// Tests for the existence of a column name in the header of the file. Throws exception if not exists.
		/// </summary>
		/// <param name="columnName">The name of the column to search for.</param>
		protected void ValidateColumnName(string columnName)
		{
			// Matching uses List.Contains, so it is exact and case-sensitive; "ID" does not match
			// "Id".
			if(HeaderRow.Count == 0 || !HeaderRow.Contains(columnName))
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidColumnName, columnName));
		}

		/// <summary>
		/// Tests for the valid range for an index into the "values". Throws exception if out of range.
		/// </summary>
		/// <param name="columnIndex">The index into values to test for.</param>
		protected void ValidateIndex(int columnIndex)
		{
			// Valid indices run from 0 to ColumnCount - 1; for a row of 3 columns, index 3 throws.
			// A null current row rejects every index.
			if(CurrentRow == null || columnIndex < 0 || columnIndex >= CurrentRow.ColumnCount)
				throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, Resources.ColumnIndexOutOfRange, columnIndex));
		}
		#endregion
	}
}
