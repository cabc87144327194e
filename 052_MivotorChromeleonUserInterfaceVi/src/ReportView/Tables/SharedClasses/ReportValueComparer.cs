using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Compares two <see cref="ReportValue"/> objects.
    /// </summary>
    public class ReportValueComparer : IComparer<ReportValue>
    {
        #region Private Members

        /// <summary>
        /// Equal in ordinality
        /// </summary>
        protected const int Equal = 0;

        /// <summary>
        /// Less in ordinality
        /// </summary>
        protected const int Less = -1;

        /// <summary>
        /// Greater in ordinality
        /// </summary>
        protected const int Greater = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportValueComparer"/> class.
        /// </summary>
        public ReportValueComparer()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to ignore case when comparing strings.
        /// </summary>
        public bool IgnoreCase { get; set; }

        /// <summary>
        /// Gets or sets a value defining if the Cm6 way shoudl be used to sort strings
        /// </summary>
        public bool Cm6SortOrder { get; set; }

        #endregion

        #region IComparer<ReportValue> Members

        /// <summary>
        /// Compares the two specified report value to determine their sort order.
        /// </summary>
        /// <param name="x">First <see cref="ReportValue"/> to compare.</param>
        /// <param name="y">Second <see cref="ReportValue"/> to compare.</param>
        /// <returns>
        /// 0, if the two objects are equal.<br/>
        /// -1, if the <paramref name="x"/> argument comes before the <paramref name="y"/> argument.<br/>
        ///  1, if the <paramref name="x"/> argument comes after the <paramref name="y"/> argument.
        /// </returns>
        /// <remarks>
        /// This method sorts the objects in this order:
        /// <list type="number">
        /// <item>Boolean values</item>
        /// <item>Numeric values</item>
        /// <item>Time values</item>
        /// <item>String values</item>
        /// <item>"Not Supported"</item>
        /// <item>"Not Calculated"</item>
        /// <item>"Component missing"</item>
        /// </list>
        /// </remarks>
        public int Compare(ReportValue x, ReportValue y)
        {
            // Null sorts before every non-null value, and two nulls compare as equal, so a table
            // with empty cells still sorts without throwing.
            if (y == null)
            {
                if (x == null)
                {
                    // the same object (i.e. both null), that implies the same ordinality
                    return 0;
                }
                //x is not null, so it's greater that void value
                return 1;
            }
            if (x == null)
            {
                //y is not null, so it's greater that void value, so x is less
                return -1;
            }

            // Values of different kinds never get compared by content; only the fixed kind order
            // decides, so a boolean always comes before any number and any string.
            if (x.Type != y.Type)
            {
                int xIndex = SortTypeIndex(x.Type);
                int yIndex = SortTypeIndex(y.Type);

                // SortTypeIndex gives distinct indexes to all known kinds, so two different kinds
                // never tie here; two unknown kinds would both get 1000 and x would come out
                // greater either way.
                return xIndex < yIndex
                           ? Less
                           : Greater;
            }

            switch (x.Type)
            {
                case ReportValue.ValueType.Bool:
                    // False sorts before true, matching the usual ordering of Boolean.
                    if (x.IsTrue == y.IsTrue)
                    {
                        return Equal;
                    }

                    if (x.IsTrue)
                    {
                        return Greater;
                    }

                    return Less;

                case ReportValue.ValueType.Numeric:
                    // CompareTo gives -1, 0 or 1 and orders NaN before every other number, with
                    // two NaN values comparing as equal. Infinities compare without a subtraction.
                    return x.NumericValue.CompareTo(y.NumericValue);

                case ReportValue.ValueType.Time:
                    return DateTime.Compare(x.TimeValue, y.TimeValue);

                case ReportValue.ValueType.String:
                    string string1 = x.StringValue;
                    string string2 = y.StringValue;
                    // The legacy ordering compares raw character codes and ignores the current
                    // culture. For example "B" sorts before "a" when case is kept, while the
                    // culture-aware branch below would put "a" first.
                    if (Cm6SortOrder)
                    {
                        return Cm6CompatibleStringCompare(string1, string2, IgnoreCase);
                    }

                    return string.Compare(string1, string2, IgnoreCase, CultureInfo.CurrentCulture); 

                // Values of these placeholder kinds carry no content to rank, so any two of the
                // same kind tie and keep whatever order a stable sort gives them.
                case ReportValue.ValueType.NotSupported:
                    // They're both sorted as "Not Supported" for this version
                    return Equal;

                case ReportValue.ValueType.NotCalculated:
                    // They're both sorted as "Not Calculated" for this version
                    return Equal;

                case ReportValue.ValueType.ComponentMissing:
                    // They're both sorted as "Component missing" for this version
                    return Equal;

                // Kinds that are not listed all compare as equal to each other.
                default:
                    return Equal;
            }
        }

        /// <summary>
        /// Gets the sort for the specified ReportValue type.  Type index value that defines the sort order for a
        /// given type of value in a ReportTable
        /// </summary>
        /// <param name="type"><see cref="ReportValue">ReportValue's</see> that has a preconfigured sort order
        /// amongst all ReportValues, determined by the ReportValue's ValueType.</param>
        /// <returns>An int which is the configured sort order
        /// for the corrisponding report value.</returns>
        private static int SortTypeIndex(ReportValue.ValueType type)
        {
            switch (type)
            {
                case ReportValue.ValueType.Bool:
                    // Boolean values are sorted first
                    return 0;
                case ReportValue.ValueType.Numeric:
                    // Numeric values are sorted second
                    return 1;
                case ReportValue.ValueType.Time:
                    // Time values are sorted third
                    return 2;
                case ReportValue.ValueType.String:
                    // String values are sorted fourth
                    return 3;
                case ReportValue.ValueType.NotSupported:
                    // "Not Supported" values are sorted fifth
                    return 4;
                case ReportValue.ValueType.NotCalculated:
                    // "Not Calculated" values are sorted sixth
                    return 5;
                case ReportValue.ValueType.ComponentMissing:
                    // "Component missing" values are sorted last
                    return 6;
                default:
                    // Unknown kinds sort after every known kind, including "Component missing".
                    return 1000;
            }
        }

        /// <summary>
        /// Implementation of String comparison algorithm. Upper/Lower char ordering is ignore (like Cm6), same
        /// lengths are always sorted first to match Cm6. Mostly done for fixing IntegralUI string comparison
        /// behaviour
        /// </summary>
        /// <param name="s1">string 1</param>
        /// <param name="s2">string 2</param>
        /// <param name="ignoreCase">true if character case should be ignored</param>
        /// <returns></returns>
        private static int Cm6CompatibleStringCompare(string s1, string s2, bool ignoreCase)
        {
            // The result stays 0 until the first differing character is found.
            var result = 0; // Equal

            // The lengths are taken before the case change. This assumes that ToUpper keeps the
            // length, which holds for most text but not for every culture and character.
            var l1 = s1.Length;
            var l2 = s2.Length;

            if (ignoreCase)
            {
                // Both sides are upper-cased in the current culture, so "abc" and "ABC" compare as
                // equal when case is ignored.
                s1 = s1.ToUpper(CultureInfo.CurrentCulture);
                s2 = s2.ToUpper(CultureInfo.CurrentCulture);
            }

            // compare char per char for both strings until we reach shortest
            var count = Math.Min(l1, l2);
            for (var i = 0; i < count; i++)
            {
                var c1 = s1[i];
                var c2 = s2[i];
                // Characters are compared by their UTF-16 code values with no culture rules, so
                // "Z" (90) sorts before "a" (97).
                if (c1 < c2)
                {
                    result = Less;
                    break;
                }
                if (c1 > c2)
                {
                    result = Greater;
                    break;
                }
            }

            // if all chars are equal
            if (result == 0)
            {
                // When one string is a prefix of the other, the shorter one comes first: "ab"
                // sorts before "abc".
                if (l1 < l2)
                {
                    result = Less;
                }
                else if (l1 > l2)
                {
                    result = Greater;
                }
            }

            return result;
        }

        #endregion
    }
}
