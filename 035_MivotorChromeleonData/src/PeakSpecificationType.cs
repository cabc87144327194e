/*
 * Describes how a peak specification is edited in the user interface. Text is formatted unchanged,
 * and the helper offers neither a choice list nor typed entry. Each Validate overload ends in the
 * three-argument one, which throws NotSupportedException. The specification and both flags are set
 * only by the constructors.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Defines the user interface for the SST peak specification.
	/// </summary>
	public class PeakSpecificationType : IType
	{
		private IUserInterfaceHelper m_Helper;
        private bool m_IsValueReadOnly;
		private bool m_AllowNullValue;
		private IPeakSpecification m_Specification;

		public PeakSpecificationType(IPeakSpecification specification, bool allowNullValue, bool isValueReadOnly)
		{
			m_AllowNullValue = allowNullValue;
			m_IsValueReadOnly = isValueReadOnly;
			m_Specification = specification;
			m_Helper = new PeakSpecificationUserInterfaceHelper();
		}

		/// <summary>
		/// AllowNullValue and IsValueReadOnly remain false here.
		/// </summary>
		public PeakSpecificationType(IPeakSpecification specification)
		{
			m_Specification = specification;
			m_Helper = new PeakSpecificationUserInterfaceHelper();
		}

		/// <summary>
		/// Public, so callers can copy directly as well as through Clone; the specification
		/// reference is shared and the helper is new.
		/// </summary>
		public PeakSpecificationType(PeakSpecificationType other)
		{
			m_IsValueReadOnly = other.IsValueReadOnly;
			m_AllowNullValue = other.AllowNullValue;
			m_Specification = other.m_Specification;
			m_Helper = new PeakSpecificationUserInterfaceHelper();
		}

		/// <summary>
		/// Gets a value indicating whether a null value is allowed.
		/// </summary>
		public bool AllowNullValue
		{
			get { return m_AllowNullValue; }
		}

		/// <summary>
		/// Gets a value indicating whether value is changeable in the user interface.
		/// </summary>
		public bool IsValueReadOnly
		{
			get { return m_IsValueReadOnly; }
		}

		ParseResult IType.Validate(string text, IFormatProvider formatInfo)
		{
			return Validate(text, FormatInfo.From(formatInfo));
		}

		public ParseResult Validate(string text, FormatInfo formatInfo)
		{
			return Validate(text, formatInfo, AllowNullValue);
		}

		public string Format(string text, FormatInfo formatInfo)
		{
			return text;
		}

		public IUserInterfaceHelper UserInterfaceHelper
		{
			get { return m_Helper; }
		}

		public ParseResult Validate(string text, FormatInfo formatInfo, bool allowNullValue)
		{
			throw new NotSupportedException();
		}

		public object Clone()
		{
			return new PeakSpecificationType(this);
		}

		/// <summary>
		/// The empty accessors discard every subscription.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { }
			remove { }
		}
	}
}
