/*
 * Binds one DateTimeOffset property, reached through a property-name chain, to up to three
 * database columns: a UTC time, a local clock time, and an offset in minutes. On write,
 * GetValuesForColumns splits the value into three parts, and GetUsedColumns keeps only the columns
 * the given schema version uses. On read, TryGetValueFromDataSet rebuilds the value from whichever
 * columns are filled. Values pass between object and row wrapped in DateTimeOffsetEx, whose
 * OffsetIsUnknown flag drops the UTC part on write. PropertyInfos is resolved lazily on the first
 * get or set.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Mivotor.Chromeleon.Data
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	class DateTimeOffsetBinding : ColumnBinding
	{
		/// <summary>
		/// Any of these may be null, within the pairs checked by the constructor.
		/// </summary>
		private readonly DataColumn m_DateTimeUtcColumn;
		private readonly DataColumn m_DateTimeLocalColumn;
		private readonly DataColumn m_OffsetColumn;

		public DateTimeOffsetBinding(DataColumn dateTimeUtcColumn, DataColumn dateTimeLocalColumn,
			DataColumn offsetColumn, string propertyNameChain)
			: this(dateTimeUtcColumn, dateTimeLocalColumn, offsetColumn, propertyNameChain, StatementTypes.All) { }


		public DateTimeOffsetBinding(DataColumn dateTimeUtcColumn, DataColumn dateTimeLocalColumn,
			DataColumn offsetColumn, string propertyNameChain, StatementTypes statementTypes)
			: base(propertyNameChain, statementTypes)
		{
			// The instant must be placeable: there must be a UTC column, or else a local column
			// together with an offset column.
			if ((dateTimeUtcColumn == null) && (dateTimeLocalColumn == null))
				throw new ArgumentException();

			if ((dateTimeUtcColumn == null) && (offsetColumn == null))
				throw new ArgumentException();

			m_DateTimeUtcColumn = dateTimeUtcColumn;
			m_DateTimeLocalColumn = dateTimeLocalColumn;
			m_OffsetColumn = offsetColumn;
		}

		private DataColumn DateTimeUtcColumn
		{
			get { return m_DateTimeUtcColumn; }
		}

		private DataColumn DateTimeLocalColumn
		{
			get { return m_DateTimeLocalColumn; }
		}

		private DataColumn OffsetColumn
		{
			get { return m_OffsetColumn; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		public override IEnumerable<DataColumn> GetColumns(Version schemaVersion)
		{
			// Returns the schema-filtered set, so the reported columns are the ones
			// SetValueToDataRow writes for the same version.
			return GetUsedColumns(schemaVersion);
		}

		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		public override IEnumerable<object> GetColumnValuesFromObject(object item, Version schemaVersion)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			object value = GetValueFromObject(item);

			// The three values always come in UTC, local, offset order; they are filtered by the
			// schema below, so the yielded values follow the used columns in that same order.
			var values = GetValuesForColumns(value, schemaVersion).ToList();
			object dateTimeUtcValue = values[0];
			object dateTimeLocalValue = values[1];
			object offsetValue = values[2];

			HashSet<DataColumn> usedColumns = GetUsedColumns(schemaVersion);
			if (usedColumns.Contains(DateTimeUtcColumn))
				yield return dateTimeUtcValue;
			if (usedColumns.Contains(DateTimeLocalColumn))
				yield return dateTimeLocalValue;
			// Example: 14:30 at +02:00, with both the local and offset columns in use, yields
			// 14:30 and 0 rather than 14:30 and 120.
			if ((OffsetColumn != null) && usedColumns.Contains(OffsetColumn))
			{
				if (usedColumns.Contains(DateTimeLocalColumn) && (dateTimeLocalValue != null))
					offsetValue = (int?)0; // Local time is stored, so the offset is written as zero

				yield return offsetValue;
			}
		}


		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		protected override object GetValueFromObject(object item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// The chain is resolved against the first item seen and reused for every later call.
			if (PropertyInfos == null)
				PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);

			object value = item;
			string path = string.Empty;
			foreach (PropertyInfo propertyInfo in PropertyInfos)
			{
				// A null intermediate object stops the walk; path holds only the previous
				// property's name, not the whole chain.
				if (value == null)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
						Common.ErrorMessages.PropertyValueIsNull, propertyInfo.Name, path));

				value = propertyInfo.GetValue(value, null);
				path = propertyInfo.Name;
			}

			// Only a raw DateTimeOffset is wrapped; null or an existing DateTimeOffsetEx is
			// returned unchanged, and any other type is returned unchanged and then rejected in
			// GetValuesForColumns.
			if ((value != null) && value is DateTimeOffset)
			{
				var offset = (DateTimeOffset)value;
				return new DateTimeOffsetEx(offset, false);
			}

			return value;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected override void SetValueToObject(object item, object value)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (value == null)
				throw new ArgumentNullException("value");

			// Only wrapped values are accepted, so null cannot be set through this binding, even
			// for a nullable property.
			if (!(value is DateTimeOffsetEx))
				throw new ArgumentException();

			if (PropertyInfos == null)
				PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);

			string path = String.Empty;
			// Walks every property except the last to reach the object that owns the target
			// property.
			for (int i = 0; i < PropertyInfos.Length - 1; ++i)
			{
				if (item == null)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
						Common.ErrorMessages.PropertyValueIsNull, PropertyInfos[i].Name, path));

				item = PropertyInfos[i].GetValue(item, null);
				path = PropertyInfos[i].Name;
			}

			PropertyInfo propertyInfo = PropertyInfos[PropertyInfos.Length - 1];
			// The wrapper is unwrapped only for DateTimeOffset or DateTimeOffset? properties; a
			// property of any other type receives the DateTimeOffsetEx itself.
			if ((propertyInfo.PropertyType == typeof(DateTimeOffset)) || (propertyInfo.PropertyType == typeof(DateTimeOffset?)))
				value = ((DateTimeOffsetEx)value).DateTimeOffset;

			propertyInfo.SetValue(item, value, null);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		protected override bool TryGetValueFromDataSet(IDictionary<DataColumn, object> row, out object value)
		{
			if (row == null)
				throw new ArgumentNullException("row");

			if (row.ContainsKey(DateTimeLocalColumn) && (row[DateTimeLocalColumn] != null))
			{
				if (row.ContainsKey(DateTimeUtcColumn) && (row[DateTimeUtcColumn] != null))
				{
					// Have both utc and local
					var utc = (DateTime)row[DateTimeUtcColumn];
					var local = (DateTime)row[DateTimeLocalColumn];

					// Kinds are reset to Unspecified because the DateTimeOffset constructor throws
					// for a Utc-kind time with a nonzero offset, or for a Local-kind time whose
					// offset differs from the machine's. Example: local 14:30 and UTC 12:30 give
					// +02:00. The difference must be whole minutes within fourteen hours, or the
					// constructor throws.
					if (local.Kind != DateTimeKind.Unspecified)
						local = new DateTime(local.Ticks, DateTimeKind.Unspecified);

					if (utc.Kind != DateTimeKind.Unspecified)
						utc = new DateTime(utc.Ticks, DateTimeKind.Unspecified);

					var offset = local - utc;
					var dateTimeOffset = new DateTimeOffset(local, offset);

					value = new DateTimeOffsetEx(dateTimeOffset, false);
					return true;
				}

				// Have only local time
				var localTime = (DateTime)row[DateTimeLocalColumn];
				localTime = new DateTime(localTime.Ticks, DateTimeKind.Local);
				var localOffset = new DateTimeOffset(localTime);

				value = new DateTimeOffsetEx(localOffset, true);
				return true;
			}
			
			// The offset column must hold a boxed int of minutes. Example: UTC 12:30 with 120
			// gives local 14:30 at +02:00.
			if (row.ContainsKey(DateTimeUtcColumn) && row.ContainsKey(OffsetColumn) && (row[DateTimeUtcColumn] != null) &&
				(row[OffsetColumn] != null))
			{
				// Value saved to db was DateTimeOffset so there's no local value saved in columns
				var utc = (DateTime)row[DateTimeUtcColumn];
				var offsetInMinutes = (int)row[OffsetColumn];
				var offset = TimeSpan.FromMinutes(offsetInMinutes);

				var local = utc + offset;
				// A UTC value may come back with Utc kind, which adding the offset keeps;
				// resetting it to Unspecified lets the constructor accept a nonzero offset.
				if (local.Kind != DateTimeKind.Unspecified)
					local = new DateTime(local.Ticks, DateTimeKind.Unspecified);

				var dateTimeOffset = new DateTimeOffset(local, offset);

				value = new DateTimeOffsetEx(dateTimeOffset, false);
				return true;
			}

			// Neither combination is filled, as when a null property was stored as all-null
			// columns.
			value = null;
			return false;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		[SuppressMessage("Microsoft.Performance", "CA1818:DoNotConcatenateStringsInsideLoops")]
		protected override void SetValueToDataRow(object value, IDictionary<DataColumn, object> row,
			Version schemaVersion)
		{
			if (row == null)
				throw new ArgumentNullException("row");

			// The row must not already hold any of this binding's columns, since each is added
			// exactly once below.
			if (row.ContainsKey(DateTimeUtcColumn))
				throw new ArgumentException();

			if (row.ContainsKey(DateTimeLocalColumn))
				throw new ArgumentException();

			if ((OffsetColumn != null) && row.ContainsKey(OffsetColumn))
				throw new ArgumentException();

			if ((value != null) && !(value is DateTimeOffsetEx))
				throw new ArgumentException();


			// A null value is allowed here and writes null into each used column.
			var values = GetValuesForColumns(value, schemaVersion).ToList();
			object dateTimeUtcValue = values[0];
			object dateTimeLocalValue = values[1];
			object offsetValue = values[2];

			HashSet<DataColumn> usedColumns = GetUsedColumns(schemaVersion);
			if (usedColumns.Contains(DateTimeUtcColumn))
				row.Add(DateTimeUtcColumn, dateTimeUtcValue);

			if (usedColumns.Contains(DateTimeLocalColumn))
				row.Add(DateTimeLocalColumn, dateTimeLocalValue);

			if ((OffsetColumn != null) && usedColumns.Contains(OffsetColumn))
			{
				if (usedColumns.Contains(DateTimeLocalColumn) && (dateTimeLocalValue != null))
					offsetValue = (int?)0; // Local time is stored, so the offset is written as zero

				row.Add(OffsetColumn, offsetValue);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		private IEnumerable<object> GetValuesForColumns(object value, Version schemaVersion)
		{
			if ((value != null) && !(value is DateTimeOffsetEx))
				throw new ArgumentException();

			object dateTimeUtcValue = null;
			object dateTimeLocalValue = null;
			object offsetValue = null;

			if (value != null)
			{
				var offset = (DateTimeOffsetEx)value;
				DateTimeOffset dateTimeOffset = offset.DateTimeOffset;
				bool isOffsetUnknown = offset.OffsetIsUnknown;
				// Example: 14:30 at +02:00 yields UTC 12:30, local 14:30 and offset 120; when
				// OffsetIsUnknown is set, UTC becomes null, but local and offset are still
				// produced.
				var local = dateTimeOffset.DateTime;
				dateTimeLocalValue = local;
				offsetValue = (int?)dateTimeOffset.Offset.TotalMinutes;

				var utc = dateTimeOffset.UtcDateTime;
				dateTimeUtcValue = utc;

				if (isOffsetUnknown)
					dateTimeUtcValue = null;
			}

			// Always exactly three values, in this order, because callers index them as 0, 1 and
			// 2.
			yield return dateTimeUtcValue;
			yield return dateTimeLocalValue;
			yield return offsetValue;
		}

		/// <summary>
		/// Keeps each of this binding's columns that the schema version uses; a null offset column
		/// is never included.
		/// </summary>
		private HashSet<DataColumn> GetUsedColumns(Version schemaVersion)
		{
			var set = new HashSet<DataColumn>();

			if (Server.DatabaseSchema.IsUsedBySchema(DateTimeUtcColumn, schemaVersion))
				set.Add(DateTimeUtcColumn);

			if (Server.DatabaseSchema.IsUsedBySchema(DateTimeLocalColumn, schemaVersion))
				set.Add(DateTimeLocalColumn);

			if ((OffsetColumn != null) && Server.DatabaseSchema.IsUsedBySchema(OffsetColumn, schemaVersion))
				set.Add(OffsetColumn);

			return set;
		}

		public override string ToString()
		{
			// Null columns format as empty text.
			return string.Format(@"{{{0}, {1}, {2}}}, ""{3}""",
				DateTimeUtcColumn, DateTimeLocalColumn, OffsetColumn, PropertyNameChain);
		}
	}
}
