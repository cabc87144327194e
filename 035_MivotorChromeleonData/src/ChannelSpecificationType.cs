using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Defines the user interface for the SST channel specification
	/// </summary>
	public class ChannelSpecificationType : IType
	{
		private IUserInterfaceHelper m_Helper;
		private bool m_AllowNullValue;
		private bool m_IsValueReadOnly;
		private IChannelSpecification m_Specification;

		/// <summary>
		/// Leaves AllowNullValue and IsValueReadOnly at false.
		/// </summary>
		public ChannelSpecificationType(IChannelSpecification spec)
		{
			m_Helper = new ChannelSpecificationUserInterfaceHelper();
			m_Specification = spec;
		}

		public ChannelSpecificationType(IChannelSpecification spec, bool allowNullvalue, bool isValueReadOnly)
		{
			m_AllowNullValue = allowNullvalue;
			m_IsValueReadOnly = isValueReadOnly;
			m_Helper = new ChannelSpecificationUserInterfaceHelper();
			m_Specification = spec;
		}

		/// <summary>
		/// Copies keep the same specification reference, so they follow later changes to that
		/// channel specification.
		/// </summary>
		protected ChannelSpecificationType(ChannelSpecificationType other)
		{
			m_AllowNullValue = other.AllowNullValue;
			m_IsValueReadOnly = other.IsValueReadOnly;
			m_Helper = new ChannelSpecificationUserInterfaceHelper();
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

		/// <summary>
		/// Validates a given text according to the type.
		/// </summary>
		/// <param name="text">Text to be validated.</param>
		/// <param name="formatInfo">Information used to format the string.</param>
		/// <returns>Object describing if text is valid, and if so what value it has.</returns>
		ParseResult IType.Validate(string text, IFormatProvider formatInfo)
		{
			return Validate(text, FormatInfo.From(formatInfo));
		}

		public ParseResult Validate(string text, FormatInfo formatInfo)
		{
			// Parsing is handed to the type of the channel named in the specification, so the
			// valid text depends on the current channel.
			return m_Specification.Name.ChromeleonType.Validate(text, formatInfo);
		}

		public string Format(string text, FormatInfo formatInfo)
		{
			// While the mode is Off, the text is shown as it is instead of being passed to the
			// channel type's formatter, which shows the "<Off>" entry unchanged.
			if (m_Specification.Mode == ChannelSpecificationMode.Off)
			{
				return text;
			}
			return m_Specification.Name.ChromeleonType.Format(text, formatInfo);
		}

		public IUserInterfaceHelper UserInterfaceHelper
		{
			get { return m_Helper; }
		}

		/// <summary>
		/// Validates a given text according to the type and a possible null value.
		/// </summary>
		/// <param name="text">Text to be validated.</param>
		/// <param name="formatInfo">Information used to format the string.</param>
		/// <param name="allowNullValue">Specifies whether the method should allow a null value (empty string)</param>
		/// <returns>Object describing if text is valid, and if so what value it has.</returns>
		public ParseResult Validate(string text, FormatInfo formatInfo, bool allowNullValue)
		{
			// The allowNullValue argument is passed on as given; this instance's AllowNullValue
			// flag is not applied here.
			return m_Specification.Name.ChromeleonType.Validate(text, formatInfo, allowNullValue);
		}

		/// <summary>
		/// Returns a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public object Clone()
		{
			return new ChannelSpecificationType(this);
		}

		/// <summary>
		/// Occurs when value of a property has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { }
			remove { }
		}
	}
}
