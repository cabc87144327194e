/*
 * Event arguments pairing each data item with its GetInfoResultItem. Only this assembly can create
 * them, and the dictionary passed in is exposed by reference.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Locking
{
    public class AfterGetInfoReturnedEventArgs : EventArgs
    {
        private readonly IDictionary<IDataItem, GetInfoResultItem> m_Items;

        internal AfterGetInfoReturnedEventArgs(IDictionary<IDataItem, GetInfoResultItem> items)
        {
            m_Items = items;
        }

        public IDictionary<IDataItem, GetInfoResultItem> Items
        {
            get { return m_Items; }
        }
    }
}
