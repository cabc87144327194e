/*
 * Describes how an injection specification is edited in the user interface. Format returns the
 * text as given, and the helper turns off both the choice list and the type-in editor. Validation
 * runs from the IFormatProvider overload through the two-argument one, which supplies
 * AllowNullValue, into the three-argument one that throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Defines the user interface for the SST injection specification
	/// </summary>
	public class InjectionSpecificationType : IType
	{
		private IInjectionSpecification m_Specification;
		private IUserInterfaceHelper m_Helper;
        private bool m_IsValueReadOnly;
		private bool m_AllowNullValue;

		public InjectionSpecificationType(IInjectionSpecification spec, bool allowNullValue, bool isValueReadOnly)
		{
			m_AllowNullValue = allowNullValue;
			m_IsValueReadOnly = isValueReadOnly;
			m_Helper = new InjectionSpecificationUserInterfaceHelper();
			m_Specification = spec;
		}

		/// <summary>
		/// Leaves AllowNullValue and IsValueReadOnly at false.
		/// </summary>
		public InjectionSpecificationType(IInjectionSpecification spec)
		{
			m_Helper = new InjectionSpecificationUserInterfaceHelper();
			m_Specification = spec;
		}

		/// <summary>
		/// Copy used by Clone; the specification object is shared with the source, and only the
		/// helper is created anew.
		/// </summary>
		protected InjectionSpecificationType(InjectionSpecificationType other)
		{
			m_AllowNullValue = other.AllowNullValue;
			m_IsValueReadOnly = other.IsValueReadOnly;
			m_Helper = new InjectionSpecificationUserInterfaceHelper();
			m_Specification = other.m_Specification;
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
			// The flag chosen at construction is what reaches the three-argument overload on this
			// path.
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
			return new InjectionSpecificationType(this);
		}

		/// <summary>
		/// Handlers passed to add or remove are dropped, so this type raises no PropertyChanged
		/// notifications.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { }
			remove { }
		}
	}
}
