using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Globalization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;

using DatabaseSchema = Mivotor.Chromeleon.Data.Server.DatabaseSchema;
using SchemaVersions = Mivotor.Chromeleon.Data.Common.SchemaVersions;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Maps a <see cref="INumericRange"/> to two columns containing the minimum and maximum values
	/// of the number range.
	/// </summary>
	/// <seealso cref="Mivotor.Chromeleon.Common.DataTypes.INumericRange"/>
	internal class NumericRangeBinding : ColumnBinding
	{
		private readonly DataColumn m_MinColumn;
		private readonly DataColumn m_MaxColumn;

		/// <summary>
        /// Constructor that automatically uses <see cref="StatementTypes.All"/>
        /// for <see cref="ColumnBinding.StatementTypes"/>.
        /// </summary>
        /// <param name="minColumn">
		/// The non-null <c>DataColumn</c> corresponding to the minimum value of the numeric range.
		/// </param>
		/// <param name="maxColumn">
        /// The non-null <c>DataColumn</c> corresponding to the maximum value of the numeric range.
        /// </param>
        /// <param name="propertyNameChain">
        /// A string specifying the name of the property (or a chained sequence of nested properties 
        /// separated by dot ('.') characters) to be mapped to the two data table columns.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Raised when <paramref name="minColumn"/> or <paramref name="maxColumn"/> is null.
        /// </exception>
        public NumericRangeBinding(DataColumn minColumn, DataColumn maxColumn, string propertyNameChain) :
			this(minColumn, maxColumn, propertyNameChain, StatementTypes.All)
		{
		}

		/// <summary>
		/// Constructor that maps a numeric range property to the given minimum and maximum columns.
		/// </summary>
		/// <param name="minColumn">
		/// The non-null <c>DataColumn</c> corresponding to the minimum value of the numeric range.
		/// </param>
		/// <param name="maxColumn">
        /// The non-null <c>DataColumn</c> corresponding to the maximum value of the numeric range.
        /// </param>
        /// <param name="propertyNameChain">
        /// A string specifying the name of the property (or a chained sequence of nested properties 
        /// separated by dot ('.') characters) to be mapped to the two data table columns.
        /// </param>
        /// <param name="statementTypes">
        /// Specifies the type of statements to be used to access the existing table columns.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Raised when <paramref name="minColumn"/> or <paramref name="maxColumn"/> is null.
        /// </exception>
        public NumericRangeBinding(DataColumn minColumn, DataColumn maxColumn, string propertyNameChain, StatementTypes statementTypes)
            : base(propertyNameChain, statementTypes)
		{
			if (minColumn == null)
			{
				throw new ArgumentNullException("minColumn");
			}
			if (maxColumn == null)
			{
				throw new ArgumentNullException("maxColumn");
			}
			
			m_MinColumn = minColumn;
			m_MaxColumn = maxColumn;
		}

		/// <summary>
		/// Always yields two columns, minimum first and maximum second, whatever the schema
		/// version; GetColumnValuesFromObject yields its values in the same order, so callers can
		/// pair them by position.
		/// </summary>
		public override IEnumerable<DataColumn> GetColumns(Version schemaVersion)
		{
			yield return MinColumn;
			yield return MaxColumn;
		}

		public override IEnumerable<object> GetColumnValuesFromObject(object item, Version schemaVersion)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			object value = GetValueFromObject(item);
			// GetValueFromObject always returns a ValuePair<double?>, so this cast holds unless a
			// derived class overrides it.
			var range = (ValuePair<double?>)value;
			ValuePair<object> columnValues = GetValuesForColumns(range);

			yield return columnValues.First;
			yield return columnValues.Second;
		}

		protected override object GetValueFromObject(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// The property chain is resolved once, from the first item seen, and cached; later
			// items are assumed to have the same type along the chain.
			if (PropertyInfos == null)
			{
				PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);
			}
			
			object obj = item;
			string mappedPropName = string.Empty;
			
			// Walks the dotted chain one property at a time; mappedPropName keeps the previous
			// step's name so the error can say which owner was null.
			foreach (PropertyInfo propInfo in PropertyInfos)
			{
				if (obj == null)
				{
					throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyValueIsNull, propInfo.Name, mappedPropName));
				}
				obj = propInfo.GetValue(obj, null);
				mappedPropName = propInfo.Name;
			}

			// Reading accepts any INumericRange, while SetValueToObject needs the concrete
			// NumericRange, so a property can be readable here yet fail on write.
			var numericRange = obj as INumericRange;
			if (numericRange == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedPropertyType, typeof(INumericRange), PropertyNameChain));
			}
			
			// A missing bound stays null in the pair; nulls are passed on, not replaced with
			// defaults.
			ValuePair<double?> range = new ValuePair<double?>()
			{
				First = numericRange.MinimumValue,
				Second = numericRange.MaximumValue
			};

			return range;
		}

		protected override void SetValueToObject(object item, object value)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// Only a ValuePair<double?> is accepted, the same shape that TryGetValueFromDataSet
			// produces.
			if (!(value is ValuePair<double?>))
			{
				throw new ArgumentException();
			}

			if (PropertyInfos == null)
			{
				PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);
			}
			
			var range = (ValuePair<double?>)value;
			double? min = range.First;
			double? max = range.Second;

			object propOwnerObj = item;
			string mappedPropName = string.Empty;
			
			foreach (PropertyInfo propInfo in PropertyInfos)
			{
				if (propOwnerObj == null)
				{
					throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyValueIsNull, propInfo.Name, mappedPropName));
				}
				propOwnerObj = propInfo.GetValue(propOwnerObj, null);
				mappedPropName = propInfo.Name;
			}

			var numericRange = propOwnerObj as NumericRange;
			if (numericRange == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedPropertyType, typeof(NumericRange), PropertyNameChain));
			}
			
			// The unchecked setter is used, so a stored range is loaded as is, even if the minimum
			// exceeds the maximum.
			numericRange.SetUncheckedRange(min, max);
		}

		protected override bool TryGetValueFromDataSet(IDictionary<DataColumn, object> row, out object value)
		{
			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			// Both columns must be present; if only one was loaded, the range counts as absent and
			// the object is left unchanged.
			if (row.ContainsKey(MinColumn) && row.ContainsKey(MaxColumn))
			{
				object minValue = row[MinColumn];
				object maxValue = row[MaxColumn];
				// A direct unbox cast: a null entry becomes a null bound, but a DBNull or a
				// non-double value such as a float or decimal throws InvalidCastException.
				double? min = (double?)minValue;
				double? max = (double?)maxValue;

				value = new ValuePair<double?>()
				{
					First = min,
					Second = max
				};
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}

		protected override void SetValueToDataRow(object value, IDictionary<DataColumn, object> row, Version schemaVersion)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (row == null)
			{
				throw new ArgumentNullException("row");
			}
			// Each column may be written only once per row; a column already present means another
			// binding maps it too.
			if (row.ContainsKey(MinColumn))
			{
				throw new ArgumentException();
			}
			if (row.ContainsKey(MaxColumn))
			{
				throw new ArgumentException();
			}
			else if (!(value is ValuePair<double?>))
			{
				throw new ArgumentException();
			}	
			var range = (ValuePair<double?>)value;
			ValuePair<object> columnValues = GetValuesForColumns(range);

			// Row entries use plain null for a missing bound, never DBNull.
			row.Add(MinColumn, columnValues.First);
			row.Add(MaxColumn, columnValues.Second);
		}

		private DataColumn MinColumn
		{
			get
			{
				return m_MinColumn;
			}
		}

		private DataColumn MaxColumn
		{
			get
			{
				return m_MaxColumn;
			}
		}

		/// <summary>
		/// This method converts the minimum and maximum of the range to column values,
		/// using null for a missing minimum or maximum.
		/// </summary>
		private ValuePair<object> GetValuesForColumns(ValuePair<double?> range)
		{
			double? min = range.First;
			double? max = range.Second;

			object minObject;
			if (min == null)
			{
				minObject = null;
			}
			else
			{
				minObject = min.Value;
			}

			object maxObject;
			if (max == null)
			{
				maxObject = null;
			}
			else
			{
				maxObject = max.Value;
			}

			return new ValuePair<object>(minObject, maxObject);
		}
	}
}
