using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the handlers of one event whose arguments carry a value of type <typeparamref name="T"/>;
    /// raising wraps the value in <see cref="DataEventArgs{T}"/>.
    /// </summary>
    public class DataEventManager<T> : SafeEvents<DataEventArgs<T>>
    {
        /// <summary>Raises the event from <paramref name="sender"/> with <paramref name="data"/>.</summary>
        public void RaiseEvent(T data, object sender)
        {
            RaiseEvent(new DataEventArgs<T>(data), sender);
        }
    }
}
