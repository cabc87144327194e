using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Arguments for INotifyPropertyChanged.PropertyChanged
    /// </summary>
    /// <typeparam name="TKey">Type of the key of the modified dictionary Key-Value pair. </typeparam>
    /// <typeparam name="TValue">Type of the the dictionary Value</typeparam>
    class DictionaryPropertyChangedEventArgs<TKey, TValue> : PropertyChangedEventArgs
    {

        /// <summary>
        /// Dictionary Key-Value pair that was modified.
        /// </summary>
        private KeyValuePair<TKey, TValue> m_AffectedItem;

        /// <summary>
        /// Creates a new instance of the INotifyPropertyChanged.PropertyChanged EventArgs
        /// </summary>
        /// <param name="affectedItem">The Key-Value pair of the dictionary that was modified.</param>
        public DictionaryPropertyChangedEventArgs(KeyValuePair<TKey, TValue> affectedItem) : base(string.Empty)
        {
            // The base property name is empty, which PropertyChanged listeners commonly read as
            // "the whole object changed"; the specific pair travels in AffectedItem instead.
            m_AffectedItem = affectedItem;
        }

        /// <summary>
        /// The Key-Value pair of the dictionary that was modified.
        /// </summary>
        public KeyValuePair<TKey, TValue> AffectedItem
        {
            get { return m_AffectedItem; }
        }

    }
}
