using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
	/// <summary>
	/// Strong Type Description Index
	/// </summary>
	internal struct DescriptionIndex
	{
		/// <summary>
		/// The index is just this integer, so equality, hashing and text all depend on it alone.
		/// </summary>
		private readonly int m_Value;

		/// <summary>
		/// Creates an instance of DescriptionIndex
		/// </summary>
		/// <param name="value">initial value</param>
		public DescriptionIndex(int value)
		{
			m_Value = value;
		}
		/// <summary>
		/// Number representing the Description
		/// </summary>
		public int Value
		{
			get { return m_Value; }
		}


		/// <summary>
		/// Explicit conversion from integer to DescriptionIndex
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public static explicit operator DescriptionIndex(int index)
		{
			return new DescriptionIndex(index);
		}
		/// <summary>
		/// Explicit conversion from DescriptionIndex to integer
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public static explicit operator int(DescriptionIndex index)
		{
			return index.Value;
		}

		/// <summary>
		/// Determine whether this instance of DescriptionIndex is equal to an object
		/// </summary>
		/// <param name="obj">the object</param>
		/// <returns>true if they are equal</returns>
		public override bool Equals(object obj)
		{
			var result = false;
			// Only a boxed DescriptionIndex can match; a plain int with the same value compares
			// unequal because the conversion is explicit.
			if (obj is DescriptionIndex) {
				result = ((DescriptionIndex)obj).Value == Value;
			}
			return result;
		}
		/// <summary>
		/// Determine whether this instance of DescriptionIndex is equal to another instance of DescriptionIndex
		/// </summary>
		/// <param name="other">the other instance</param>
		/// <returns>true if they are equal</returns>
		public bool Equals(DescriptionIndex other)
		{
			// Equality by value, so two indexes built from the same integer are interchangeable as
			// dictionary keys.
			return other.Value == Value;
		}
		/// <summary>
		/// Determine whether an instance of DescriptionIndex is equal to another instance of DescriptionIndex
		/// </summary>
		/// <param name="a">an instance of DescriptionIndex</param>
		/// <param name="b">the other instance of DescriptionIndex</param>
		/// <returns>true if they are equal</returns>
		public static bool operator ==(DescriptionIndex a, DescriptionIndex b)
		{
			return a.Equals(b);
		}
		/// <summary>
		/// Determine whether an instance of DescriptionIndex is distinct from another instance of DescriptionIndex
		/// </summary>
		/// <param name="a">an instance of DescriptionIndex</param>
		/// <param name="b">the other instance of DescriptionIndex</param>
		/// <returns>true if they are not equal</returns>
		public static bool operator !=(DescriptionIndex a, DescriptionIndex b)
		{
			return !a.Equals(b);
		}

		/// <summary>
		/// Returns the hash code for this DescriptionIndex.
		/// </summary>
		/// <returns>the hash code</returns>
		public override int GetHashCode()
		{
			// Hash follows the wrapped integer so it stays consistent with Equals.
			return Value.GetHashCode();
		}

		/// <summary>
		/// Transforms the object into a string
		/// </summary>
		/// <returns>a string in the format: DescriptionIndex(Value)</returns>
		public override string ToString()
		{
			// For example, an index of 3 prints as DescriptionIndex(3).
			return string.Format("DescriptionIndex({0})", Value);
		}
	}
}
