/*
 * Event argument that carries a cache key, its value and a CacheEventType describing the change.
 * All three are set once in the constructor and exposed through read-only properties.
 */
using System;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Common
{
    public class CacheEvent<TKey, TValue> : EventArgs
    {
        private readonly TKey m_Key;
        private readonly TValue m_Value;
        private readonly CacheEventType m_Type;

        public CacheEvent(TKey key, TValue value, CacheEventType type)
        {
            m_Key = key;
            m_Value = value;
            m_Type = type;
        }

        public TKey Key
        {
            get { return m_Key; }
        }

        public TValue Value
        {
            get { return m_Value; }
        }

        public CacheEventType Type
        {
            get { return m_Type; }
        }
    }
}
