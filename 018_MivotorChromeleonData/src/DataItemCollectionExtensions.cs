using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>Checks on several data items at once.</summary>
    public static class DataItemCollectionExtensions
    {
        /// <summary>The items (each once) whose stored state another transaction changed since they were loaded.</summary>
        public static IList<IDataItem> HaveChangedExternally(this IEnumerable<IDataItem> items)
        {
            return items.Where(item => item != null).Distinct().Where(item => item.HasChangedExternally()).ToList();
        }
    }
}
