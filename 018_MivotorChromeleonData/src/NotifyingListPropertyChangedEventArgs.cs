using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Arguments for INotifyPropertyChanged.PropertyChanged
    /// </summary>
    /// <typeparam name="T">Type of the modified List value.</typeparam>
    class NotifyingListPropertyChangedEventArgs<T> :  PropertyChangedEventArgs
    {

        #region Private fields
        /// <summary>
        /// List value that was modified
        /// </summary>
        private T m_AffectedItem;
        /// <summary>
        /// Index of the item that raised the arguments.
        /// </summary>
        private int m_AffectedIndex;
        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Creates a new instance of the INotifyPropertyChanged.PropertyChanged EventArgs
        /// </summary>
        /// <param name="affectedItem">The list value that was modified.</param>
        /// <param name="affectedIndex">The index of the item that was modified.</param>
        /// <remarks>Both notifying list and dictionary event args use this class as 
        /// the generic type will be a Key-Value pair.</remarks>
        public NotifyingListPropertyChangedEventArgs(T affectedItem, int affectedIndex) : base(string.Empty)
        {
            // Carries both the item and its position, so a listener can locate the change without
            // searching the list.
            m_AffectedItem = affectedItem;
            m_AffectedIndex = affectedIndex;
        }

        #endregion Constructor

        #region Public properties
        /// <summary>
        /// The value of the List that was modified.
        /// </summary>
        public T AffectedItem
        {
            get { return m_AffectedItem; }
        }

        /// <summary>
        /// The index of the list value that was modified.
        /// </summary>
        public int AffectedIndex
        {
            get { return m_AffectedIndex; }
        }
        #endregion
    }
}
