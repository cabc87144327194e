using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// QueueChange event argument.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class QueueChangedEventArg<T> : EventArgs
        where T : IComparable<T>
    {
        /// <summary>
        /// Carries the affected item along with the kind of queue change.
        /// </summary>
        public QueueChangedEventArg(T item, QueueChange queueChange)
        {
            Item = item;
            QueueChange = queueChange;
        }
        /// <summary>
        /// For changes that concern no single item; Item keeps the default of T.
        /// </summary>
        public QueueChangedEventArg(QueueChange queueChange)
        {
            QueueChange = queueChange;
        }
        #region properties

        /// <summary>
        /// Gets the item linked to the event.
        /// </summary>
        /// <value>The item.</value>
        public T Item { get; private set; }

        /// <summary>
        /// Gets the <see cref="QueueChange">queue change</see> linked to the event.
        /// </summary>
        /// <value>The queue change.</value>
        public QueueChange QueueChange { get; private set; }

        #endregion
    }
}
