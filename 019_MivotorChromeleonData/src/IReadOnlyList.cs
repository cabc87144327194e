/*
 * Indexed sequence with a count, a get-only indexer and position lookup of an item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    public interface IReadOnlyList<T> : IEnumerable<T>
    {
        int IndexOf ( T peak );
        int Count { get; }
        T this[ int index ] { get; }
    }
}
