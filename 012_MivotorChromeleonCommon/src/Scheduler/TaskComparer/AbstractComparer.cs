/*
 * Base for comparers of T; each ordering strategy must define Compare.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
    public abstract class AbstractComparer<T> : IComparer<T> where T : IComparable<T>
    {
        #region IComparer<T> Members

        public abstract int Compare(T x, T y);

        #endregion
    }
}
