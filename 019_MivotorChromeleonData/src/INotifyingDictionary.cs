/*
 * Dictionary that also declares events for clearing and for changes, plus a RaiseEvents flag.
 */
using System;
using System.Collections.Generic;
namespace Mivotor.Chromeleon.Data
{
    public interface INotifyingDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        event EventHandler DictionaryCleared;
        event EventHandler<DictionaryChangedEventArgs<TKey, TValue>> DictionaryChanged;

        bool RaiseEvents { get; set; }

    }
}
