/*
 * Comparer that passes every comparison to a wrapped comparer, which a derived class supplies or
 * which defaults to a new TaskComparer<T>.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
    public abstract class CompareExtension<T> : AbstractComparer<T> where  T : IComparable<T>
    {
        private readonly AbstractComparer<T> m_AbstractComparer;

        protected CompareExtension()
            : this(new TaskComparer<T>())
        {
        }
        protected CompareExtension(AbstractComparer<T> abstractComparer)
        {
            m_AbstractComparer = abstractComparer;
        }        
        public override int Compare(T x, T y)
        {
            return m_AbstractComparer.Compare(x, y);
        }
    }
}
