/*
 * List whose items can also be fetched and tested for by key; the key indexer is get-only.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    public interface IReadOnlyKeyedCollection<TKey, TItem> : IList<TItem>
    {
        TItem this[ TKey key ] { get; }
        bool Contains( TKey key );
    }
}
