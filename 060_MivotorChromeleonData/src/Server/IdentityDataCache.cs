/*
 * Caches IdentityData by Id with one partition per connection id, and all of these caches share
 * the 200-entry limit.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class IdentityDataCache : KeyedObjectCache<Guid, IdentityData>
	{
		public IdentityDataCache(string connectionId) : base(connectionId, 200)
		{
		}

		protected override Guid GetKeyFromValue(IdentityData value)
		{
			return value.Id;
		}

		private const int MaxCount = 200;
	}
}
