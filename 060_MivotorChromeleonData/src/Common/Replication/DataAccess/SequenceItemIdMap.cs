using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// The item id map of one sequence: pairs added to <see cref="ToDictionary"/> (the live map) and
    /// pairs the service cache already knows for the sequence, fetched on first look-up.
    /// </summary>
    internal class SequenceItemIdMap : ISequenceItemIdMap
    {
        private readonly ITxpServiceCache m_Cache;
        private readonly Guid m_SequenceItemId;
        private readonly IDictionary<Guid, Guid> m_Map = new Dictionary<Guid, Guid>();

        public SequenceItemIdMap(ITxpServiceCache cache, Guid sequenceItemId)
        {
            if (cache == null)
                throw new ArgumentNullException("cache");

            m_Cache = cache;
            m_SequenceItemId = sequenceItemId;
        }

        public IDictionary<Guid, Guid> ToDictionary()
        {
            return m_Map;
        }

        public bool ContainsKey(Guid itemId)
        {
            if (m_Map.ContainsKey(itemId))
                return true;

            Guid mappedId;
            if (!m_Cache.TryGetCachedMappedItemId(m_SequenceItemId, itemId, out mappedId))
                return false;

            m_Map[itemId] = mappedId;
            return true;
        }
    }
}
