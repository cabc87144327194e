/*
 * Exposes read-only access state as four flags, the time of the last update and the last
 * exception.
 */
using System;

namespace Mivotor.Chromeleon.Data.Cache
{
    public interface IAccessInfo
    {
        bool IsAccessed { get; }
        bool IsAvailable { get; }
        bool IsLegacy { get; }
        bool IsSqlExpressBased { get; }
        DateTime LastUpdate { get; }
        Exception LastException { get; }
    }
}
