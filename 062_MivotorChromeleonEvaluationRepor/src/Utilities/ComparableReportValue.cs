/*
 * Gives report values a sort order for IComparable-based sorting. A null ReportValue sorts before
 * any value. Values of different kinds follow the kind order Boolean, Double, Time, String, Image,
 * Chromatogram, Error, then any other type. Within a kind the content decides, and whenever two
 * values are equal the derived class's CompareObjects breaks the tie. The IgnoreCase and
 * Cm6SortOrder flags given at construction affect only string comparison.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public abstract class ComparableReportValue: IComparable
    {
        public ComparableReportValue(ReportValue value, bool ignoreCase, bool cm6SortOrder)
        {
            Value = value;
            IgnoreCase = ignoreCase;
            Cm6SortOrder = cm6SortOrder;
        }

        public ReportValue Value { get; private set; }

        public bool IgnoreCase { get; private set; }

        public bool Cm6SortOrder { get; private set; }

        public int CompareTo(object obj)
        {
            var other = obj as ComparableReportValue;
            // Comparing against anything that is not a ComparableReportValue, including null,
            // throws ArgumentException.
            if (other == null)
                throw new ArgumentException("wrong type: obj");

            if (other.Value == null)
            {
                if (Value == null)
                    return 0;
                return +1;
            }
            if (Value == null)
                return -1;
            // Values of different kinds are ordered by SortTypeIndex alone, so any Boolean sorts
            // before any number.
            if (Value.Type != other.Value.Type)
            {
                int typeIndex = SortTypeIndex(Value.Type);
                int otherIndex = SortTypeIndex(other.Value.Type);
                if (typeIndex < otherIndex)
                    return -1;
                return +1;
            }

            switch (Value.Type)
            {
                case ReportValue.ValueType.Boolean:
                    if (Value.IsTrue == other.Value.IsTrue)
                        return CompareObjects(other);
                    // false sorts before true.
                    if (Value.IsTrue)
                        return +1;
                    return -1;
                case ReportValue.ValueType.Double:
                    double n1 = Value.NumericValue;
                    double n2 = other.Value.NumericValue;
                    // NaN sorts below every number, and two NaNs fall through to the tie-breaker.
                    if (n1 == n2 || (double.IsNaN(n1) && double.IsNaN(n2)))
                        return CompareObjects(other);
                    if (n1 > n2 || double.IsNaN(n2))
                        return +1;
                    return -1;
                case ReportValue.ValueType.Time:
                    ReportDateTimeOffset t1 = Value.TimeValueAdv;
                    ReportDateTimeOffset t2 = other.Value.TimeValueAdv;
                    int c = t1.CompareTo(t2);
                    if (c == 0)
                        return CompareObjects(other);
                    return c;
                case ReportValue.ValueType.String:
                    {
                        var s1 = Value.StringValue;
                        var s2 = other.Value.StringValue;
                        int c2;
                        // Cm6SortOrder selects a plain character-code comparison. Otherwise the
                        // current culture's rules apply, and these can order characters such as
                        // accented letters differently.
                        if (Cm6SortOrder)
                            c2 = OwnStringCompare(s1, s2, IgnoreCase);
                        else
                            c2 = String.Compare(s1, s2, IgnoreCase, System.Globalization.CultureInfo.CurrentCulture);
                        if (c2 == 0)
                            return CompareObjects(other);
                        return c2;
                    }
                // Images, chromatograms and errors have no content order, so only the tie-breaker
                // decides.
                case ReportValue.ValueType.Image:
                    return CompareObjects(other);
                case ReportValue.ValueType.Chromatogram:
                    return CompareObjects(other);
                case ReportValue.ValueType.Error:
                    return CompareObjects(other);
                default:
                    return CompareObjects(other);
            }
        }

        private static int SortTypeIndex(ReportValue.ValueType type)
        {
            var t = type;
            switch (t)
            {
                case ReportValue.ValueType.Boolean:
                    return 0;
                case ReportValue.ValueType.Double:
                    return 1;
                case ReportValue.ValueType.Time:
                    return 2;
                case ReportValue.ValueType.String:
                    return 3;
                case ReportValue.ValueType.Image:
                    return 4;
                case ReportValue.ValueType.Chromatogram:
                    return 5;
                case ReportValue.ValueType.Error:
                    return 6;
            }
            // Types not listed above sort after all listed ones.
            return 1000;
        }

        /// <summary>
        /// Called for every tie within a kind. Derived classes compare the objects the values
        /// belong to, such as chromatogram names.
        /// </summary>
        protected abstract int CompareObjects(ComparableReportValue other);

        /// <summary>
        /// Compares character codes one by one, after optional uppercasing in the current culture.
        /// At the first difference the lower code sorts first, and if one string is a prefix of the
        /// other, the shorter one sorts first. For example, with ignoreCase false, "B" sorts before
        /// "a" because 'B' is 66 and 'a' is 97, and "ab" sorts before "abc".
        /// </summary>
        private static int OwnStringCompare(string s1, string s2, bool ignoreCase)
        {
            int result = 0;
            int l1 = s1.Length;
            int l2 = s2.Length;
            if (ignoreCase)
            {
                s1 = s1.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                s2 = s2.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            }
            int l = Math.Min(l1, l2);
            for (int i = 0; i < l; ++i)
            {
                char c1 = s1[i];
                char c2 = s2[i];
                if (c1 < c2)
                {
                    result = -1;
                    break;
                }
                if (c1 > c2)
                {
                    result = +1;
                    break;
                }
            }
            if (result == 0)
            {
                if (l1 < l2)
                    result = -1;
                else if (l1 > l2)
                    result = +1;
            }
            return result;
        }
    }
}
