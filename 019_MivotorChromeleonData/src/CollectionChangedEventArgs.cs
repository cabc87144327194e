using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides information about a change of a dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys of the changed dictionary.</typeparam>
    /// <typeparam name="TValue">The type of the values of the changed dictionary.</typeparam>
    public class DictionaryChangedEventArgs<TKey,TValue> : EventArgs
    {
        /// <summary>
        /// The fields are set once in the constructor and exposed read-only, so handlers cannot
        /// alter what other handlers see.
        /// </summary>
        private CollectionChanged m_ChangedType;
        private KeyValuePair<TKey,TValue> m_AffectedItem;

        /// <summary>
        /// Creates a new <see cref="T:DictionaryChangedEventArgs&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        /// <param name="changedType">The type of change.</param>
        /// <param name="affectedItem">The item that was changed.</param>
        public DictionaryChangedEventArgs(CollectionChanged changedType, KeyValuePair<TKey,TValue> affectedItem)
        {
            // The key-value pair is a struct and is stored by value; the key and value objects
            // inside it are the same references that were passed in.
            m_ChangedType = changedType;
            m_AffectedItem = affectedItem;
        }

        /// <summary>
        /// The kind of change.
        /// </summary>
        public CollectionChanged ChangeType
        {
            // Read-only so that every subscriber of the same event sees the same change type.
            get  { return m_ChangedType; }
        }

        /// <summary>
        /// The item that was changed
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        // needed by CM API compatibility analysis
        public KeyValuePair<TKey,TValue> AffectedItem
        {
            // Kept as public API for compatibility even when no caller reads it.
            get  { return m_AffectedItem; }
        }
    }

    /// <summary>
    /// Provides information about a change of a list.
    /// </summary>
	/// <typeparam name="T">The type of the items of the changed list.</typeparam>
    public class NotifyingListChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Index and item are stored side by side; the constructor does not check that the item
        /// really sits at that index.
        /// </summary>
        private CollectionChanged m_ChangedType;
        private T m_AffectedItem;
        private int m_AffectedIndex;

        /// <summary>
        /// Creates a new <see cref="NotifyingListChangedEventArgs&lt;T&gt;"/> instance.
        /// </summary>
        /// <param name="changedType">The type of change.</param>
        /// <param name="affectedItem">The item that was changed.</param>
        /// <param name="affectedIndex">The index of the item that was changed.</param>
        public NotifyingListChangedEventArgs(CollectionChanged changedType, T affectedItem, int affectedIndex)
        {
            // No validation is done: the index may be negative or out of range, depending on the
            // caller.
            m_ChangedType = changedType;
            m_AffectedItem = affectedItem;
            m_AffectedIndex = affectedIndex;
        }

        /// <summary>
        /// The kind of change.
        /// </summary>
        public CollectionChanged ChangeType
        {
            get  { return m_ChangedType; }
        }

        /// <summary>
        /// The item that was changed
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        // needed by CM API compatibility analysis
        public T AffectedItem
        {
            // Kept public for compatibility analysis, like AffectedIndex.
            get  { return m_AffectedItem; }
        }

        /// <summary>
        /// The index of the item that was changed
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        // needed by CM API compatibility analysis
        public int AffectedIndex
        {
            get  { return m_AffectedIndex; }
        }
    }
}
