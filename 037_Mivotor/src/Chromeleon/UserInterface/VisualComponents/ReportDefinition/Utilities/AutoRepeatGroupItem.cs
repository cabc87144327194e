using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Class of used for grouping the repeated items into groups of constant size which then used to do
    /// the report building. In the normal mode we except each autorepeat group to consist of a group 
    /// of channels which has been grouped by injection, while abnormally it is a group of injections
    /// grouped by channel. 
    /// E.g. Let us say we have report with autorepeat on a report region. Suppose that we have 3 injections
    /// each with 4 channels. Then the normal autorepeat group size is channel count i.e. 4, while the abnormal 
    /// group size is Injection count i.e 3
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class AutorepeatGroupItem<T>
    {
        public IEnumerable<T> Items
        {
            get;
            private set;
        }

        public AutorepeatGroupItem(IEnumerable<T> items)
        {
            this.Items = items;
        }

        /// <summary>
        /// Groups the items into item groups of constant group size
        /// </summary>
        /// <param name="ungroupedItems">The unrefined raw ungroupped items which is normally a flat tabular array</param>
        /// <param name="groupSize">Preferred group size</param>
        /// <returns></returns>
        public static IList<AutorepeatGroupItem<T>> GroupItems(IEnumerable<T> ungroupedItems, int groupSize)
        {
            IList<AutorepeatGroupItem<T>> result = new List<AutorepeatGroupItem<T>>();
            int counter = 0;
            List<T> group = new List<T>();

            // The input is enumerated only once, and it is materialised first unless it already is
            // a list, so a lazy query is not re-run. Null input throws here.
            IEnumerable<T> ungroupedList = ungroupedItems as IList<T> ?? ungroupedItems.ToList();
            foreach (T item in ungroupedList)
            {
                group.Add(item);
                counter++;

                // A groupSize of zero or less never matches, so every item ends up in one group.
                // Example: 10 items with size 4 give groups of 4, 4 and 2.
                if (counter == groupSize)
                {
                    result.Add(new AutorepeatGroupItem<T>(group));
                    // A new list is needed because the finished group keeps a reference to the old
                    // one.
                    group = new List<T>();
                    counter = 0;
                }
            }

            // The last group may be short. Empty input gives an empty result, never an empty
            // group.
            if (group.Count > 0)
                result.Add(new AutorepeatGroupItem<T>(group));

            return result;
        }
    }
}
