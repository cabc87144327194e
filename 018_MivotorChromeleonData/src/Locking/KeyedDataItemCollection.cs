/*
 * Groups DataItem objects by their Id, so items that share a Guid sit in one list under that key.
 * Enumeration flattens every list back into one sequence of items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Locking
{
    internal class KeyedDataItemCollection : IEnumerable<DataItem>
    {
        private Dictionary<System.Guid, List<DataItem>> m_Dict = new Dictionary<System.Guid, List<DataItem>>();

        public KeyedDataItemCollection()
        {
        }

        public KeyedDataItemCollection(IEnumerable<DataItem> items)
        {
            foreach (var item in items) {
                Add(item);
            }
        }

        /// <summary>
        /// The list handed out is the stored one, so adding to it changes the collection.
        /// </summary>
        public bool TryGetValues(System.Guid key, out List<DataItem> value)
        {
            return m_Dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Duplicates are kept: adding the same item twice stores it twice, and enumeration then
        /// yields it twice.
        /// </summary>
        public void Add(DataItem item)
        {
            List<DataItem> list;
            var found = TryGetValues(item.Id, out list);
            if (found) {
                list.Add(item);
                return;
            }
            m_Dict.Add(item.Id, new List<DataItem>() {item});
        }

        public IEnumerable<System.Guid> Keys
        {
            get { return m_Dict.Keys; }
        }

        public IEnumerator<DataItem> GetEnumerator()
        {
            return m_Dict.Values.SelectMany(l => l).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
