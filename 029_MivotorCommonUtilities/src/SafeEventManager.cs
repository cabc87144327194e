using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the handlers of one event whose delegate type is <typeparamref name="TDelegate"/> and whose
    /// arguments are <typeparamref name="TArgs"/>; <see cref="EventManager"/> is the one for plain
    /// <see cref="EventHandler"/> events.
    /// </summary>
    public abstract class SafeEventManager<TDelegate, TArgs> where TDelegate : class where TArgs : EventArgs
    {
        public abstract void Add(TDelegate handler);

        public abstract void Remove(TDelegate handler);
    }
}
