using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// Comparison of values (by their values, and deep also by their types) and the repair of named
    /// values stored under their localized texts.
    /// </summary>
    public static partial class TypeSystemUtilities
    {
        /// <summary>Both missing, or the same number (deep: of the same type as well).</summary>
        public static bool CompareNumericValue(INumericValue valueA, INumericValue valueB, bool compareDeep)
        {
            if (valueA == null || valueB == null)
                return valueA == null && valueB == null;
            return valueA.Value == valueB.Value && (!compareDeep || CompareType(valueA.ChromeleonType, valueB.ChromeleonType));
        }

        /// <summary>Both missing, or the same text (deep: of the same type as well).</summary>
        public static bool CompareStringValue(IStringValue valueA, IStringValue valueB, bool compareDeep)
        {
            if (valueA == null || valueB == null)
                return valueA == null && valueB == null;
            return string.Equals(valueA.Value, valueB.Value, StringComparison.Ordinal) && (!compareDeep || CompareType(valueA.ChromeleonType, valueB.ChromeleonType));
        }

        /// <summary>Both missing, or the same ends (deep: of the same type as well).</summary>
        public static bool CompareNumericRange(INumericRange rangeA, INumericRange rangeB, bool compareDeep)
        {
            if (rangeA == null || rangeB == null)
                return rangeA == null && rangeB == null;
            return rangeA.MinimumValue == rangeB.MinimumValue && rangeA.MaximumValue == rangeB.MaximumValue
                   && (!compareDeep || CompareType(rangeA.ChromeleonType, rangeB.ChromeleonType));
        }

        /// <summary>Both missing, or values of the same kind holding the same (numbers, texts, ranges; others by their bound text); deep: of the same type as well.</summary>
        public static bool CompareValue(IValue valueA, IValue valueB, bool compareDeep)
        {
            if (valueA == null || valueB == null)
                return valueA == null && valueB == null;
            if (valueA is INumericValue && valueB is INumericValue)
                return CompareNumericValue((INumericValue)valueA, (INumericValue)valueB, compareDeep);
            if (valueA is IStringValue && valueB is IStringValue)
                return CompareStringValue((IStringValue)valueA, (IStringValue)valueB, compareDeep);
            if (valueA is INumericRange && valueB is INumericRange)
                return CompareNumericRange((INumericRange)valueA, (INumericRange)valueB, compareDeep);
            return valueA.GetType() == valueB.GetType() && string.Equals(valueA.BindingValue, valueB.BindingValue, StringComparison.Ordinal)
                   && (!compareDeep || CompareType(valueA.ChromeleonType, valueB.ChromeleonType));
        }

        /// <summary>Types of the same kind that allow the same values and show them alike.</summary>
        private static bool CompareType(IType typeA, IType typeB)
        {
            if (ReferenceEquals(typeA, typeB))
                return true;
            if (typeA == null || typeB == null || typeA.GetType() != typeB.GetType() || typeA.AllowNullValue != typeB.AllowNullValue)
                return false;
            var numericA = typeA as ITypeNumeric;
            if (numericA != null)
            {
                var numericB = (ITypeNumeric)typeB;
                return numericA.Default == numericB.Default && numericA.Digits == numericB.Digits
                       && string.Equals(numericA.DefaultUnit, numericB.DefaultUnit, StringComparison.Ordinal)
                       && Equals(numericA.Range, numericB.Range) && SameNames(numericA.DiscreteValues, numericB.DiscreteValues);
            }
            var stringA = typeA as ITypeString;
            if (stringA != null)
            {
                var stringB = (ITypeString)typeB;
                return string.Equals(stringA.Default, stringB.Default, StringComparison.Ordinal) && stringA.MaxLength == stringB.MaxLength;
            }
            return true;
        }

        private static bool SameNames(DiscreteValueCollection<double> valuesA, DiscreteValueCollection<double> valuesB)
        {
            if (valuesA.Count != valuesB.Count)
                return false;
            for (int i = 0; i < valuesA.Count; i++)
            {
                if (valuesA[i].Value != valuesB[i].Value || !string.Equals(valuesA[i].Name, valuesB[i].Name, StringComparison.Ordinal))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the named values of a type (or of the type of a value) that are stored under a
        /// localized text their invariant names again: the names are looked up in lower case.
        /// </summary>
        public static void FixLocalization(object typeOrValue, IDictionary<string, string> invariantNames)
        {
            var value = typeOrValue as IValue;
            var numericType = (value != null ? value.ChromeleonType : typeOrValue) as ITypeNumeric;
            if (numericType == null || invariantNames == null)
                return;
            DiscreteValueCollection<double> discreteValues = numericType.DiscreteValues;
            for (int i = 0; i < discreteValues.Count; i++)
            {
                string name = discreteValues[i].Name;
                string invariantName;
                if (name != null && invariantNames.TryGetValue(name.ToLower(CultureInfo.InvariantCulture), out invariantName))
                    discreteValues[i] = new DiscreteValue<double>(discreteValues[i].Value, invariantName);
            }
        }
    }

    public static partial class TypeNumericHelper
    {
        /// <summary>Whether the number is one the type allows.</summary>
        public static ParseResult CheckRange(ITypeNumeric type, double value)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            return type.ValidateValue(value);
        }
    }
}
