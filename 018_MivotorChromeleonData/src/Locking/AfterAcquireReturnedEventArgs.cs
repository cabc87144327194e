/*
 * Event arguments carrying a sequence of data items, passed in at construction and replaceable
 * through the public setter.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Locking
{
    internal class AfterAcquireReturnedEventArgs : EventArgs
    {
        public AfterAcquireReturnedEventArgs(IEnumerable<IDataItem> items)
        {
            DataItems = items;
        }

        public IEnumerable<IDataItem> DataItems { get; set; }
    }
}
