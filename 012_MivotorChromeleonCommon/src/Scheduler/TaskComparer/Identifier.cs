/*
 * Orders TaskMetaData, Task and TaskInstanceInfo values by their string Identifier, while other T
 * use the default comparer. Each of the three is passed as IUniqueItem<string> to one shared
 * helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class Identifier<T> : AbstractComparer<T> where T : IComparable<T>
  {
    #region Constructor

    public Identifier() { }

    #endregion

    #region methods

    public override int Compare(T obj1, T obj2)
    {
      if (typeof(T) == typeof(TaskMetaData))
        return CompareIdentifiers(obj1 as TaskMetaData, obj2 as TaskMetaData);
      if (typeof(T) == typeof(Task))
        return CompareIdentifiers(obj1 as Task, obj2 as Task);
      if (typeof(T) == typeof(TaskInstanceInfo))
        return CompareIdentifiers(obj1 as TaskInstanceInfo, obj2 as TaskInstanceInfo);
      return Comparer<T>.Default.Compare(obj1, obj2);
    }

    /// <summary>
    /// Checks run in order: first item, its identifier, second item, its identifier; a null item
    /// throws ArgumentNullException and a null identifier MissingTaskIdentifierException.
    /// </summary>
    private static int CompareIdentifiers(IUniqueItem<string> uniqueItem1, IUniqueItem<string> uniqueItem2)
    {
      if (uniqueItem1 == null)
        throw new ArgumentNullException("uniqueItem1");
      if (uniqueItem1.Identifier == null)
        throw new MissingTaskIdentifierException();
      if (uniqueItem2 == null)
        throw new ArgumentNullException("uniqueItem2");
      if (uniqueItem2.Identifier == null)
        throw new MissingTaskIdentifierException();

      // String.CompareTo uses the current culture's rules, not ordinal order.
      return uniqueItem1.Identifier.CompareTo(uniqueItem2.Identifier);
    }
    #endregion
  }
}
