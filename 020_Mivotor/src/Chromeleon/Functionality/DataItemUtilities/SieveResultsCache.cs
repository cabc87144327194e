/*
 * Deserialised Sieve results are kept in the process-wide MemoryCache.Default, keyed by injection
 * id, so that repeated reads skip decoding. Injections with no parent are neither read from nor
 * written to the cache.
 */
using System.Runtime.Caching;
using Mivotor.Chromeleon.Data;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	static class SieveResultsCache
	{
		/// <summary>
		/// A default policy sets no expiration, so an entry stays until it is removed or trimmed by
		/// the cache.
		/// </summary>
		readonly static CacheItemPolicy s_DefaultCacheItemPolicy = new CacheItemPolicy();

		public static SieveResults Get(IInjection injection)
		{
			if (injection != null && injection.Parent != null)
			{
				var cache = MemoryCache.Default;
				var cacheKey = CreateCacheKey(injection);
				var results = cache.Get(cacheKey) as SieveResults;
				return results;
			}

			return null;
		}

		public static void Set(IInjection injection, SieveResults results)
		{
			if (injection != null && injection.Parent != null && results != null)
			{
				var cache = MemoryCache.Default;
				var cacheKey = CreateCacheKey(injection);
				cache.Set(cacheKey, results, s_DefaultCacheItemPolicy);
			}
		}

		public static void Clear(ISequence sequence)
		{
			var cache = MemoryCache.Default;
			foreach (var injection in sequence.Injections)
			{
				var cacheKey = CreateCacheKey(injection);
				cache.Remove(cacheKey);
			}
		}

		static string CreateCacheKey(IInjection injection)
		{
			// The key is the id as 32 hex digits plus a suffix.
			return injection.Id.ToString("N") + "_SieveResults";
		}
	}
}
