/*
 * Two null references count as equal, exactly one null as unequal, and instanceComparer runs only
 * when both values are non-null.
 */
using System;

namespace Mivotor.Common.Utilities
{
    public static class EquatableHelper
    {
        public static bool AreEqual<T>(T x, T y, Func<T, T, bool> instanceComparer)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }

            return ((!ReferenceEquals(x, null)) && (!ReferenceEquals(y, null)) && instanceComparer(x, y));
        }
    }
}
