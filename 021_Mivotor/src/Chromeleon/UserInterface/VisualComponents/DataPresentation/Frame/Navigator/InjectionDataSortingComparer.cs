using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
    /// <summary>
    /// injection data comparer for grouping and sorting
    /// </summary>
    class InjectionDataSortingComparer : IComparer<InjectionData> {
        // direction for each group column, true is ascending (smaller at top), false is descending (smaller at bottom)
        IList<bool> m_GroupDirections;

        // direction for each sort column, true is ascending (smaller at top), false is descending (smaller at bottom)
        IList<bool> m_SortDirections;

        bool m_IgnoreCase; // true to compare strings case-insensitively

        /// <summary>
        /// group and sort using two sets of directions, for ascending/descending sorting in grouping and sorting
        /// </summary>
        /// <param name="groupDirections">true is ascending (smaller at top), false is descending (smaller at bottom)</param>
        /// <param name="sortDirections">true is ascending (smaller at top), false is descending (smaller at bottom)</param>
        public InjectionDataSortingComparer(IList<bool> groupDirections, IList<bool> sortDirections, bool ignoreCase) {
            m_GroupDirections = groupDirections;
            m_SortDirections = sortDirections;
            m_IgnoreCase = ignoreCase;
        }

        /// <summary>
        /// standard comparer
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public virtual int Compare(InjectionData x, InjectionData y) {
            // Assumes x and y are non-null; a null argument throws on the first property access.
            int result = 0;

            // first compare group values, since grouping is group column is primary sorting, then sort column is secondary sorting within the group
            if (!x.AreGroupValueResultsEmpty || !y.AreGroupValueResultsEmpty) {
                result = InjectionDataCompareHelper.CompareLists(x.GroupValueResults, y.GroupValueResults, m_GroupDirections, m_IgnoreCase);
                if (result != 0) {
                    return result;
                }
            }

            // compare sort value results
            result = InjectionDataCompareHelper.CompareLists(x.SortValueResults, y.SortValueResults, m_SortDirections, m_IgnoreCase);
            // The index tiebreak also runs when both sort lists are empty, even though
            // CompareLists already returned 0 then.
            if (result == 0 || (x.AreSortValueResultsEmpty && y.AreSortValueResultsEmpty)) {
                // sort values are equal or none of the values mattered, sort by default index
                int xIndex = x.InjectionIndex;
                int yIndex = y.InjectionIndex;
                // if both injections found in their data method, compare indexes
                if (xIndex < yIndex) {
                    return InjectionDataCompareHelper.x_smaller_y;
                }
                else if (xIndex > yIndex) {
                    return InjectionDataCompareHelper.x_greater_y;
                }
                else /* if (xIndex == yIndex)*/ {
                    // sequences or injections must not exist anymore, or both not found in data method, peculiarity in the old code checks the sequence Url
                    string x_parent_url = string.Empty;
                    string y_parent_url = string.Empty;
                    var x_parent = x.ParentSequence;
                    var y_parent = y.ParentSequence;
                    if (x_parent != null) {
                        x_parent_url = x_parent.Url.ToString();
                    }

                    if (y_parent != null) {
                        y_parent_url = y_parent.Url.ToString();
                    }

                    // Equal URLs return 0, so injections with the same index in the same sequence
                    // still compare equal.
                    return String.Compare(x_parent_url, y_parent_url, true, System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            return result;
        }
    }
}
