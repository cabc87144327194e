/*
 * Internal parent contract adding a string-keyed object cache to IQueryParent.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    internal interface IInjectionQueryParent : IQueryParent
    {
        Dictionary<string, object> CacheData { get; }
    }
}
