/*
 * Event arguments carrying one value of type T, set once when constructed.
 */
using System;

namespace Mivotor.Common.Utilities
{
    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
