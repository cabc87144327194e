using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the handlers of one event with arguments of type <typeparamref name="T"/>: the name
    /// other parts give <see cref="SafeEvents{T}"/>.
    /// </summary>
    public class GenericEventManager<T> : SafeEvents<T> where T : EventArgs
    {
    }
}
