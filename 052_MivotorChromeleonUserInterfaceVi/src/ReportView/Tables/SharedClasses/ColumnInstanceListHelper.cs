using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal static class ColumnInstanceListHelper
    {
        /// <summary>
        /// See the unit tests in <c>ColumnInstanceListHelperTest</c>
        /// for specifications and examples.
        /// </summary>
        internal static List<T> TryLimitNumberOfInstancesGroupwise<T>(List<T> allInstances, int maximumNumberOfColumnInstances)
            where T : IColumnInstance<T>
        {
            // A list exactly at the limit still goes through truncation, which leaves room for an
            // ellipsis column.
            if (allInstances.Count < maximumNumberOfColumnInstances)
                return allInstances;

            // Number of columns that need to be truncated
            var countDownToLimit = allInstances.Count - maximumNumberOfColumnInstances;

            var distinctInstanceLists = allInstances
                .GroupBy(c => c.DescriptionId)
                .ToList();

            var currentNumberToKeep = 1;

            // Example: a maximum of 10 with 6 groups gives 12 > 10, so groups may shrink to only
            // their ellipsis column.
            if ((distinctInstanceLists.Count * 2) > maximumNumberOfColumnInstances)
            {
                // If the number of different groups becomes greater than
                // half of the maximum number, truncate them as far as they
                // all get one column (the ellipsis). They will use this
                // one column as a replacement for the time being.
                currentNumberToKeep = 0;
            }

            IEnumerable<T> result = Enumerable.Empty<T>();

            // Groups are processed from last to first, so later groups lose columns first and
            // earlier groups keep theirs while the removal budget lasts.
            for (int i = distinctInstanceLists.Count - 1; i >= 0; i--)
            {
                var currentInstances = distinctInstanceLists[i].ToList();

                var truncatedList = TruncateList(currentInstances, countDownToLimit, currentNumberToKeep);

                countDownToLimit -= (currentInstances.Count - truncatedList.Count);
                // Each reversed chunk is appended and the whole result reversed at the end,
                // restoring the original group order.
                result = result.Concat(truncatedList.AsEnumerable().Reverse()); // Everything will be reversed again in the end
            }

            return result.Reverse().ToList();
        }

        /// <summary>
        /// See the unit tests in <c>ColumnInstanceListHelperTest</c>
        /// for specifications and examples.
        /// </summary>
        internal static List<T> TruncateList<T>(List<T> instances, int numberOfColumnsToRemove, int minimumNumberToKeep = 1)
           where T : IColumnInstance<T>
        {
            if (numberOfColumnsToRemove < 0)
                throw new ArgumentException("numberOfColumnsToRemove");

            // A list of at most minimum plus one entries cannot drop anything, since the ellipsis
            // itself takes a column.
            if (numberOfColumnsToRemove == 0 || instances.Count <= minimumNumberToKeep + 1)
                return instances;

            // Example: 8 instances, remove 3, minimum 1 gives max(1, 4) = 4 kept plus an ellipsis
            // made from the fifth, 5 columns in all.
            var numKeep = Math.Max(minimumNumberToKeep, instances.Count - numberOfColumnsToRemove - 1);
            var truncatedList = instances.Take(numKeep).ToList();
            truncatedList.Add(instances[numKeep].AsEllipsis());

            return truncatedList;
        }
    }
}
