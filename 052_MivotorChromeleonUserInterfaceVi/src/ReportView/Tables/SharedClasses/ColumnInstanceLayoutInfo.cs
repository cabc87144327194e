using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// The order in which a table shows the instances of its column descriptions: the description id
    /// of each shown column, from left to right (a description expanded into several instances
    /// stands there as often). Tables store it with their settings.
    /// </summary>
    public class ColumnInstanceLayoutInfo : IEnumerable<Guid>, ICmSerializable
    {
        private const string ColumnIdsId = "ColumnIds";

        private List<Guid> m_ColumnIds;

        private ColumnInstanceLayoutInfo()
        {
            m_ColumnIds = new List<Guid>();
        }

        public ColumnInstanceLayoutInfo(IEnumerable<Guid> columnIds)
        {
            if (columnIds == null)
            {
                throw new ArgumentNullException("columnIds");
            }
            m_ColumnIds = new List<Guid>(columnIds);
        }

        public int Count
        {
            get { return m_ColumnIds.Count; }
        }

        public Guid this[int index]
        {
            get { return m_ColumnIds[index]; }
        }

        /// <summary>
        /// One instance of each description, in the descriptions' order.
        /// </summary>
        public static ColumnInstanceLayoutInfo CreateSingleInstancePerDescriptionLayoutInfo<T>(ColumnDescriptionList<T> descriptions) where T : ReportTableColumnHeader
        {
            return new ColumnInstanceLayoutInfo(descriptions.Select(d => d.ColumnId));
        }

        /// <summary>
        /// The layout of a table whose columns have no descriptions: one id for each column index,
        /// the same for the same index each time.
        /// </summary>
        public static ColumnInstanceLayoutInfo CreateDefaultInfo(int numberOfColumns)
        {
            return new ColumnInstanceLayoutInfo(Enumerable.Range(0, Math.Max(0, numberOfColumns)).Select(i => new Guid(i, 0, 0, new byte[8])));
        }

        /// <summary>
        /// A layout fits the descriptions when it shows each of them and nothing else.
        /// </summary>
        public static bool IsValid<T>(ColumnDescriptionList<T> descriptions, ColumnInstanceLayoutInfo layoutInfo) where T : ReportTableColumnHeader
        {
            if (layoutInfo == null || descriptions == null)
            {
                return false;
            }
            var descriptionIds = new HashSet<Guid>(descriptions.Select(d => d.ColumnId));
            return descriptionIds.SetEquals(layoutInfo.m_ColumnIds);
        }

        /// <summary>
        /// The ids of the descriptions that are shown in a different number of instances in the two layouts.
        /// </summary>
        public static HashSet<Guid> GetIdsOfColumnsWithChangedExpansions(ColumnInstanceLayoutInfo oldInfo, ColumnInstanceLayoutInfo newInfo)
        {
            Dictionary<Guid, int> oldCounts = oldInfo.CountInstances();
            Dictionary<Guid, int> newCounts = newInfo.CountInstances();
            var result = new HashSet<Guid>();
            foreach (Guid id in oldCounts.Keys.Union(newCounts.Keys))
            {
                int oldCount, newCount;
                oldCounts.TryGetValue(id, out oldCount);
                newCounts.TryGetValue(id, out newCount);
                if (oldCount != newCount)
                {
                    result.Add(id);
                }
            }
            return result;
        }

        /// <summary>
        /// The ids of the descriptions shown in more than one instance.
        /// </summary>
        public HashSet<Guid> GetIdsOfRepeatedColumns()
        {
            return new HashSet<Guid>(CountInstances().Where(p => p.Value > 1).Select(p => p.Key));
        }

        /// <summary>
        /// The layout as runs of neighbouring instances of one description.
        /// </summary>
        public List<ColumnExpansionInfo> ToColumnExpansionInfos()
        {
            var result = new List<ColumnExpansionInfo>();
            foreach (Guid id in m_ColumnIds)
            {
                if (result.Count > 0 && result[result.Count - 1].ColumnId == id)
                {
                    result[result.Count - 1].Count++;
                }
                else
                {
                    result.Add(new ColumnExpansionInfo(id));
                }
            }
            return result;
        }

        private Dictionary<Guid, int> CountInstances()
        {
            var counts = new Dictionary<Guid, int>();
            foreach (Guid id in m_ColumnIds)
            {
                int count;
                counts.TryGetValue(id, out count);
                counts[id] = count + 1;
            }
            return counts;
        }

        public IEnumerator<Guid> GetEnumerator()
        {
            return m_ColumnIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            m_ColumnIds = source.ReadKnownObject<List<Guid>>(ColumnIdsId, false) ?? new List<Guid>();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(ColumnIdsId, m_ColumnIds);
        }

        /// <summary>
        /// A description and the number of its neighbouring instances.
        /// </summary>
        public class ColumnExpansionInfo
        {
            public ColumnExpansionInfo(Guid columnId)
            {
                ColumnId = columnId;
                Count = 1;
            }

            public Guid ColumnId { get; private set; }

            public int Count { get; set; }
        }
    }
}
