using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// An object which implements IEquatable should already have operator == and operator != overloads 
    /// (with appropriate null checks), I've had to add the same code here but its the only way.  This
    /// compiler would be nice if this was a bit more flexible.
    /// </summary>
    public abstract class Equatable<T> : IEquatable<T>, IEqualityComparer<T>
        where T : Equatable<T>
    {
        protected Equatable()
        {
        }

        public bool Equals(T other)
        {
            return Equatable<T>.AreEqual(this as T, other);
        }

        // IEqualityComparer implementation

        public bool Equals(T left, T right)
        {
            return Equatable<T>.AreEqual(left, right);
        }

        public int GetHashCode(T obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return 0;
            }

            return obj.GetHashCode();
        }

        // Overrides for object

        public override bool Equals(object other)
        {
            // An object of another type casts to null, so it compares unequal unless this is also
            // null, which cannot happen for an instance.
            return Equatable<T>.AreEqual(this as T, other as T);
        }

        public override int GetHashCode()
        {
            // subclasses must override and provide a useful hash code
            return GetHashCodeCore();
        }

        // Statics

        /// <summary>
        /// Determine if 'this' object is equal to the 'other', but only if the generic types are the same.
        /// </summary>
        public static bool operator ==(Equatable<T> left, T right)
        {
            return Equatable<T>.AreEqual(left as T, right);
        }
        public static bool operator !=(Equatable<T> left, T right)
        {
            return !Equatable<T>.AreEqual(left as T, right);
        }
        protected static bool AreEqual(T left, T right)
        {
            return EquatableHelper.AreEqual(left, right, (x, y) =>
                {
                    // instances of T can only compare themselves to other instances of T
                    return x.IsEqualTo(y);
                });
        }

        protected abstract bool IsEqualTo(T other);
        protected abstract int GetHashCodeCore();
    }
}
