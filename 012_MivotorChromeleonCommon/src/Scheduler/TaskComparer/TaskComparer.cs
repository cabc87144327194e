/*
 * Plain comparer that orders items by the default comparer, which uses T's IComparable<T>
 * implementation.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  class TaskComparer<T> : AbstractComparer<T> where T : IComparable<T>
  {
    public TaskComparer()
    {
    }

    public override int Compare(T x, T y)
    {
      return Comparer<T>.Default.Compare(x, y);
    }
  }
}
