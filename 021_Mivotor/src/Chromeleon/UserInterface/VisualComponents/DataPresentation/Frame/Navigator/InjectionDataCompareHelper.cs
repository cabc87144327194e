using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
    /// <summary>
    /// helper for comparing injection data objects, avoid repeated code
    /// </summary>
    internal static class InjectionDataCompareHelper {
        public const int x_smaller_y = -1;
        public const int x_equals_y = 0;
        public const int x_greater_y = 1;

        /// <summary>
        /// return true if not null and within list index bounds 
        /// </summary>
        /// <param name="list"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static bool IsValidListIndex(IList<object> list, int index) {
            if (null == list) {
                return false;
            }

            return 0 <= index && index < list.Count;
        }

        /// <summary>
        /// helper to update result for sort direction, if should reverse sort for this object then return reverse result
        /// </summary>
        /// <param name="result"></param>
        /// <param name="sortDirections"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        static int UpdateResultDirection(int result, IList<bool> sortDirections, int index) {
            if (result == 0) {
                return result;
            }
            if (null == sortDirections) {
                return result;
            }

            // A missing direction for a column means ascending, i.e. the result is kept.
            if (index < 0 || index >= sortDirections.Count) {
                return result;
            }

            // True is ascending; false flips -1 to 1 and anything else to -1.
            if (sortDirections[index]) {
                return result;
            }
            else {
                // Results from string.Compare may be any sign-bearing value, not just -1 or 1; a
                // positive one becomes -1 here.
                if (result == x_smaller_y) {
                    return x_greater_y;
                }
                else {
                    return x_smaller_y;
                }
            }
        }

        /// <summary>
        /// compare objects with individual types
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int CompareObjects(object x, object y, bool ignoreCase) {
            // if any are null
            if (null == x) {
                if (null == y) {
                    return x_equals_y;
                }
                else {
                    return x_smaller_y;
                }
            }
            else if (null == y) {
                // x is not null
                return x_greater_y;
            }

            // check if both are numbers (double, decimal or int)
            double? x_num = GetNumericValue(x);
            double? y_num = GetNumericValue(y);
            // Int, decimal and double are all compared as double, so 2 (int) equals 2.0 (double);
            // large decimals lose precision.
            if (x_num.HasValue || y_num.HasValue) {
                // only one has number
                if (!x_num.HasValue) {
                    return x_smaller_y;
                }
                else if (!y_num.HasValue) {
                    return x_greater_y;
                }

                if (x_num.Value < y_num.Value) {
                    return x_smaller_y;
                }
                else if (x_num.Value > y_num.Value) {
                    return x_greater_y;
                }
                // x_num == y_num
                return x_equals_y;
            }

            // check if both are strings
            string x_string = x as string;
            string y_string = y as string;
            if (null != x_string || null != y_string) {
                // only one is string
                if (null == x_string) {
                    return x_smaller_y;
                }
                else if (null == y_string) {
                    return x_greater_y;
                }

                // Result is culture-dependent and may be any negative or positive value, not only
                // -1 or 1.
                return string.Compare(x_string, y_string, ignoreCase, System.Globalization.CultureInfo.CurrentCulture);
            }

            // no number or string, check if both are dates
            DateTime? x_date = x as DateTime?;
            DateTime? y_date = y as DateTime?;
            if (x_date.HasValue || y_date.HasValue) {
                // only one has date
                if (!x_date.HasValue) {
                    return x_smaller_y;
                }
                else if (!y_date.HasValue) {
                    return x_greater_y;
                }

                return DateTime.Compare(x_date.Value, y_date.Value);
            }

            // at this point both are not null, but we don't have a compare function for them - compare as strings
            x_string = x.ToString();
            y_string = y.ToString();
            return string.Compare(x_string, y_string, ignoreCase, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Lexicographic compare: the first unequal column decides, with that column's direction
        /// applied; null lists count as empty.
        /// </summary>
        public static int CompareLists(IList<object> listX, IList<object> listY, IList<bool> sortDirections /* sort direction per columns in lists */, bool ignoreCase) {
            int countX = 0;
            int countY = 0;
            if (null != listX) {
                countX = listX.Count;
            }

            if (null != listY) {
                countY = listY.Count;
            }

            // Only the shared prefix is compared item by item; e.g. counts 3 and 5 compare indices
            // 0 to 2.
            int countMin = Math.Min(countX, countY); // evaluation results may have null items, so can't equality compare the items, which is probably ok for strictly ""
            for (int i = 0; i < countMin; ++i) {
                object x = listX[i];
                object y = listY[i];
                int result = CompareObjects(x, y, ignoreCase);
                if (result != x_equals_y) {
                    return UpdateResultDirection(result, sortDirections, i);
                }
            }

            // all equal up to count min
            if (countX < countY) {
                return x_smaller_y;
            }
            else if (countX > countY) {
                return x_greater_y;
            }

            return x_equals_y;
        }

        /// <summary>
        /// compare items at the given index in lists, a missing list or an index out of bounds is handled as a null item
        /// </summary>
        /// <param name="listX"></param>
        /// <param name="listY"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int CompareObjects(IList<object> listX, IList<object> listY, int index, bool ignoreCase) {
            object x = null;
            object y = null;
            // An out-of-range index or null list reads as null, which sorts below any value.
            if (IsValidListIndex(listX, index)) {
                x = listX[index];
            }
            if (IsValidListIndex(listY, index)) {
                y = listY[index];
            }

            return CompareObjects(x, y, ignoreCase);
        }


        /// <summary>
        /// Only unboxed double, decimal and int are recognised; float, long and other numeric types
        /// return null and fall to later checks.
        /// </summary>
        static double? GetNumericValue(object x) {
            // check if type is (nullable) double
            double? x_double = x as double?;
            if (x_double.HasValue) {
                return x_double;
            }

            // check if type is (nullable) decimal
            decimal? x_decimal = x as decimal?;
            if (x_decimal.HasValue) {
                // Decimal to double may round, so close decimals can compare equal.
                return (double)x_decimal.Value;
            }

            // check if type is (nullable) int
            int? x_int = x as int?;
            if (x_int.HasValue) {
                return (double)x_int.Value;
            }

            return null;
        }
    }
}
