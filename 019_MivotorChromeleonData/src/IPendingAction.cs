/*
 * Holds an action's creation and send times and the items it sent.
 */
using System;
using System.Collections.Generic;
namespace Mivotor.Chromeleon.Data
{
    public interface IPendingAction
    {
        DateTime Created { get; }
        DateTime Sent { get; }
        IEnumerable<IDataItem> SentItems { get; }
    }
}
