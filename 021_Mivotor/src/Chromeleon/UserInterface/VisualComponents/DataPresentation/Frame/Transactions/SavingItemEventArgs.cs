/*
 * Carries the data items being saved to event handlers; the sequence is stored as passed and
 * cannot be reassigned from outside.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    internal class SavingItemEventArgs : EventArgs
    {
        public IEnumerable<Mivotor.Chromeleon.Data.IDataItem> DataItems { get; private set; }

        internal SavingItemEventArgs(IEnumerable<Mivotor.Chromeleon.Data.IDataItem> items)
        {
            DataItems = items;
        }
    }
}
