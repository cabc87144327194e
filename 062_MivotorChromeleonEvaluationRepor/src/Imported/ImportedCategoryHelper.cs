using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Imported
{
    /// <summary>
    /// Helpers of the report objects of imported results: which variables the data system answers
    /// itself, the keys and the report values of the imported values.
    /// </summary>
    public static class ImportedCategoryHelper
    {
        /// <summary>
        /// Whether the variable is answered by the data system's own logic: it is no imported variable,
        /// or the imported variable stands for the data system's variable of the same name with the
        /// same arguments. Otherwise its value is one of the imported values.
        /// </summary>
        public static bool CheckIfVariableMapsToCM(string identifier, IReportVariableArguments arguments, IEnumerable<IAdditionalValueMetaData> metaData)
        {
            if (metaData == null)
            {
                return true;
            }
            var item = metaData.FirstOrDefault(m => string.Equals(m.FormulaId, identifier, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                return true;
            }
            if (!string.Equals(item.CmFormulaId, identifier, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var cmArguments = item.CmArguments ?? new string[0];
            return cmArguments.Length == 0 ||
                   cmArguments.SequenceEqual(ConvertArgumentsToInvariantArgs(arguments), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The arguments as the keys of imported values hold them: numbers in the invariant culture, other values as text.</summary>
        public static string[] ConvertArgumentsToInvariantArgs(IReportVariableArguments arguments)
        {
            var result = new string[arguments == null ? 0 : arguments.Count];
            for (int i = 0; i < result.Length; i++)
            {
                ReportValue argument = arguments[i];
                result[i] = argument.IsNumeric
                    ? argument.NumericValue.ToString(CultureInfo.InvariantCulture)
                    : argument.StringValue;
            }
            return result;
        }

        /// <summary>
        /// The report value of an imported value: text, a number, a truth value or a time; false (and no
        /// value) for null and for values of other types.
        /// </summary>
        public static bool CreateReportValueFromObject(object value, out ReportValue reportValue)
        {
            reportValue = null;
            if (value == null)
            {
                return false;
            }
            if (value is string)
            {
                reportValue = new ReportValue((string)value);
            }
            else if (value is bool)
            {
                reportValue = new ReportValue((bool)value);
            }
            else if (value is DateTime)
            {
                reportValue = new ReportValue((DateTime)value);
            }
            else if (value is DateTimeOffset)
            {
                reportValue = new ReportValue((DateTimeOffset)value);
            }
            else if (value is double || value is float || value is decimal || value is int || value is long || value is short || value is byte)
            {
                reportValue = new ReportValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return reportValue != null;
        }

        /// <summary>The report value type of an imported value's type.</summary>
        public static ReportValue.ValueType ToValueType(DataType dataType)
        {
            return dataType == DataType.String ? ReportValue.ValueType.String : ReportValue.ValueType.Number;
        }
    }
}
