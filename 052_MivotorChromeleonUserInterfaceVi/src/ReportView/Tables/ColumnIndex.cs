namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    using System;

    /// <summary>
    /// the column info. This type is really just a tagging of the basic integer type
    /// But: It might happen that someone uses an integer value instead of this class
    /// because of an implicit cast.
    /// </summary>
    public struct ColumnIndex : IComparable<ColumnIndex>
    {
        /// <summary>
        /// default(ColumnIndex) holds 0, so an uninitialized field reads as column 0.
        /// </summary>
        private readonly int m_Value;

        /// <summary>
        /// Constructor for the column info.
        /// </summary>
        public ColumnIndex(int value)
        {
            m_Value = value;
        }

        /// <summary>
        /// Returns the value of this index.
        /// </summary>
        public int Value
        {
            get { return m_Value; }
        }

        /// <summary>
        /// Converts the int value to a column info
        /// </summary>
        public static implicit operator ColumnIndex(int index)
        {
            // Both conversions are implicit, so ints and ColumnIndex values mix silently, e.g.
            // ColumnIndex c = 3; int i = c;
            return new ColumnIndex(index);
        }

        /// <summary>
        /// Converts the column info to a int.
        /// </summary>
        public static implicit operator int(ColumnIndex index)
        {
            return index.Value;
        }

        #region IComparable<ColumnIndex> Members

        /// <summary>
        /// Compares this instance with the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        public int CompareTo(ColumnIndex other)
        {
            // Orders by the plain integer, so negative values sort before 0.
            return Value.CompareTo(other.Value);
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"></see> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"></see> to compare with this instance.</param>
        public override bool Equals(object obj)
        {
            var result = false;
            // A boxed int never matches here. Equals((object)3) is false for new ColumnIndex(3),
            // despite the implicit conversion.
            if (obj is ColumnIndex)
            {
                result = ((ColumnIndex)obj).Value == Value;
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified <see cref="ColumnIndex"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ColumnIndex"/> to compare with this instance.</param>
        public bool Equals(ColumnIndex other)
        {
            return other.Value == Value;
        }

        /// <summary>
        /// Compares the two column index cases for a equality
        /// </summary>
        public static bool operator ==(ColumnIndex a, ColumnIndex b)
        {
            // Equality depends on Value alone.
            return (a.Equals(b));
        }

        /// <summary>
        /// Compares the two column index cases for a equality
        /// </summary>
        public static bool operator !=(ColumnIndex a, ColumnIndex b)
        {
            return (!a.Equals(b));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Uses the int's hash, so equal values hash alike, as Equals requires.
            return Value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // For example, value 3 gives "ColumnIndex(3)".
            return string.Format("ColumnIndex({0})", Value);
        }
    }
}
