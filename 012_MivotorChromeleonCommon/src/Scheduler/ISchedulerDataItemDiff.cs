using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the interface of the item state maps
    /// </summary>
    /// <typeparam name="T">type of the main item. Derived class from the <see cref="IUniqueItem&lt;Task&gt;"/> interface</typeparam>
    /// <typeparam name="TI">type of the corresponding item instance info</typeparam>
    /// <typeparam name="TA">type of the unique item identifier</typeparam>
    public interface ISchedulerDataItemDiff<T, TI, TA>
        where T : IComparable<T>, IUniqueItem<TA>, new()
        where TI : IComparable<TI>, IUniqueItem<TA>, new()
        where TA : IComparable
    {
        /// <summary>
        /// Checks whether the task item was modified by a user
        /// </summary>
        /// <param name="redirectedItemUrl">The URL which will be verified.</param>
        /// <param name="instrumentsItemStatus">Item status info of the instrument.</param>
        /// <returns>TRUE if item was modified, FALSE if not.</returns>
        bool HasChangedByUser(Uri redirectedItemUrl, InstrumentsItemStatusInfo instrumentsItemStatus);
    }
}
