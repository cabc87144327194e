/*
 * Factory for the Schedule and Identifier comparers of T; each call returns a new instance.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
    public static class CompareStrategy<T> where T: IComparable<T>
    {
        #region public methods

        public static IComparer<T> BySchedule()
        {
            return new Schedule<T>();
        }
        public static IComparer<T> ByIdentifier()
        {
            return new Identifier<T>();
        }

        /// <summary>
        /// Returns a new comparer of the same kind as the one given; any other comparer, including
        /// null, throws InvalidOperationException.
        /// </summary>
        public static IComparer<T> GetTypeOf(IComparer<T> priorityComparer)
        {
            if (priorityComparer is Identifier<T>)
            {
                return new Identifier<T>();
            }
            if (priorityComparer is Schedule<T>)
            {
                return new Schedule<T>();
            }

            throw new InvalidOperationException("Unknown priority comparer");
        }

        #endregion
    }    
}
