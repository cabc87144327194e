using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    /// <summary>
    /// Keeps blocks of bytes under string keys in memory, for as long as the cache lives; a caller
    /// gets a copy of what it stored.
    /// </summary>
    public class BinaryDataCache : IDisposable
    {
        private readonly Dictionary<string, byte[]> m_Data = new Dictionary<string, byte[]>(StringComparer.Ordinal);

        /// <summary>The bytes stored under the key, or null.</summary>
        public byte[] Get(string key)
        {
            lock (m_Data)
            {
                byte[] data;
                return m_Data.TryGetValue(key, out data) ? (byte[])data.Clone() : null;
            }
        }

        public void Set(string key, byte[] data)
        {
            lock (m_Data)
                m_Data[key] = (byte[])data.Clone();
        }

        public void Remove(string key)
        {
            lock (m_Data)
                m_Data.Remove(key);
        }

        public void Remove(IEnumerable<string> keys)
        {
            lock (m_Data)
            {
                foreach (string key in keys)
                    m_Data.Remove(key);
            }
        }

        public void Dispose()
        {
            lock (m_Data)
                m_Data.Clear();
        }
    }
}
