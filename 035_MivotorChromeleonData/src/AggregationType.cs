/*
 * Describes how an aggregation value is edited in the user interface. Format returns text
 * unchanged, and the paired helper offers neither a choice list nor a type-in editor. Every
 * Validate overload ends in the three-argument one, which throws NotSupportedException. The
 * aggregation and both flags are fixed at construction, and Clone shares the same aggregation
 * object but gets its own helper.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	internal class AggregationType : IType
	{
		private IAggregation m_Aggregation;
		private IUserInterfaceHelper m_Helper;
        private bool m_IsValueReadOnly;
		private bool m_AllowNullValue;


		public AggregationType(IAggregation aggregation, bool allowNullValue, bool isValueReadOnly)
		{
			m_AllowNullValue = allowNullValue;
			m_IsValueReadOnly = isValueReadOnly;
			m_Aggregation = aggregation;
			m_Helper = new AggregationUserInterfaceHelper();
		}

		/// <summary>
		/// With this constructor AllowNullValue and IsValueReadOnly keep their default of false.
		/// </summary>
		public AggregationType(IAggregation aggregation)
		{
			m_Aggregation = aggregation;
			m_Helper = new AggregationUserInterfaceHelper();
		}

		/// <summary>
		/// Used by Clone: the aggregation reference is shared with the source rather than copied,
		/// and only the helper is new.
		/// </summary>
		protected AggregationType(AggregationType other)
		{
			m_IsValueReadOnly = other.IsValueReadOnly;
			m_AllowNullValue = other.AllowNullValue;
			m_Aggregation = other.m_Aggregation;
			m_Helper = new AggregationUserInterfaceHelper();
		}

		public bool AllowNullValue
		{
			get { return m_AllowNullValue; }
		}

		public bool IsValueReadOnly
		{
			get { return m_IsValueReadOnly; }
		}

		/// <summary>
		/// The IFormatProvider is converted with FormatInfo.From first; the FormatInfo overload
		/// then adds AllowNullValue as the third argument.
		/// </summary>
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
			return new AggregationType(this);
		}

		/// <summary>
		/// The accessors ignore the handler, so subscribers are never called.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { }
			remove { }
		}
	}

	/// <summary>
	/// Returns a new empty choice collection on each call and reports false for both editor flags.
	/// </summary>
	internal class AggregationUserInterfaceHelper : IUserInterfaceHelper
	{
		public AggregationUserInterfaceHelper()
		{
		}

		public IChoiceCollection GetChoiceList(FormatInfo formatInfo)
		{
			return new ChoiceCollection();
		}

		public bool UseChoiceList
		{
			get { return false; }
		}

		public bool UseTypeInEditor
		{
			get { return false; }
		}
	}
}
