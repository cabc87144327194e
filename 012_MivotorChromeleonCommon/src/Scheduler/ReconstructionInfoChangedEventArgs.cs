/*
 * Event data that carries an item and its instance info, both set freely after construction.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class ReconstructionInfoChangedEventArgs<T, TI> : EventArgs
    {
        public ReconstructionInfoChangedEventArgs()
        {
        }

        public T Item { get; set; }
        public TI ItemInstanceInfo { get; set; }
    }
}
