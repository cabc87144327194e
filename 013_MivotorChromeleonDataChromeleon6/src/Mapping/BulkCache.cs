/*
 * Caches values per data item and key, so repeated requests within one bulk operation reuse the
 * first result instead of calling the constructor delegate again. Each entry records how it must
 * be released, and Dispose releases the COM objects in enumerable entries through
 * MappingHelper.SafeReleaseComObject.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class BulkCache : IDisposable
    {
        /// <summary>
        /// Use this for sequences of COM objects; every element is released when the cache is
        /// disposed.
        /// </summary>
        public IEnumerable<T> GetOrCreateEnumerable<T>(IDataItem scope, object key, Func<IEnumerable<T>> constructor)
        {
            return GetOrCreate(DisposeType.EnumerableOfComObjects, scope, key, constructor);
        }

        /// <summary>
        /// Use this for values that need no COM release; Dispose leaves them alone.
        /// </summary>
        public T GetOrCreateNonComObject<T>(IDataItem scope, object key, Func<T> constructor)
        {
            return GetOrCreate(DisposeType.None, scope, key, constructor);
        }

        private T GetOrCreate<T>(DisposeType disposeType, IDataItem scope, object key, Func<T> constructor)
        {
            // Tuple equality is structural, so a request with the same scope Id and an equal key
            // finds the existing entry.
            Tuple<Guid, object> totalKey = Tuple.Create(scope.Id, key);

            Tuple<DisposeType, object> cachedEntry;
            if (!m_CachedObjects.TryGetValue(totalKey, out cachedEntry))
            {
                // If the constructor throws, nothing is stored and the next request tries again.
                T newValue = constructor();

                cachedEntry = Tuple.Create(disposeType, (object)newValue);
                m_CachedObjects[totalKey] = cachedEntry;
            }

            // The same scope and key requested with a different T fails here with
            // InvalidCastException.
            return (T)cachedEntry.Item2;
        }


        public void Dispose()
        {
            foreach (var entry in m_CachedObjects.Values)
            {
                if (entry.Item1 == DisposeType.EnumerableOfComObjects)
                {
                    foreach (var comObject in (System.Collections.IEnumerable)entry.Item2)
                    {
                        MappingHelper.SafeReleaseComObject(comObject);
                    }
                }
                else if (entry.Item1 == DisposeType.ComObject)
                {
                    MappingHelper.SafeReleaseComObject(entry.Item2);
                }
            }
        }

        private readonly Dictionary<object, Tuple<DisposeType, object>> m_CachedObjects
            = new Dictionary<object, Tuple<DisposeType, object>>();

        private enum DisposeType
        {
            None = 0,
            ComObject = 1,
            EnumerableOfComObjects = 2,
        }
    }
}
