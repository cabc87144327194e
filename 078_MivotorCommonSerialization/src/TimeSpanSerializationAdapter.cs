/*
 * Writes a TimeSpan as one string under the key "Value", in XmlConvert's duration format, and
 * parses it back on read. A string that is not a duration is turned into a
 * CmSerializationException.
 */
using System;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Stores a <see cref="System.TimeSpan"/> as an ISO 8601 duration (e.g. "PT1H30M").
	/// </summary>
	public class TimeSpanSerializationAdapter : ICmSerializable
	{
		private const string ValueId = "Value";

		public TimeSpanSerializationAdapter()
		{
		}

		public TimeSpanSerializationAdapter(TimeSpan timeSpan)
		{
			TimeSpan = timeSpan;
		}

		public TimeSpan TimeSpan { get; set; }

		public void ReadFrom(ICmSerializationSource source)
		{
			string value;
			source.ReadString(ValueId, out value, true);
			try
			{
				TimeSpan = XmlConvert.ToTimeSpan(value);
			}
			catch (FormatException e)
			{
				// A string in TimeSpan.ToString form, such as "01:30:00", is not a duration;
				// XmlConvert throws FormatException for it, which is wrapped here.
				throw new CmSerializationException("'" + value + "' is no time span.", e);
			}
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			// XmlConvert writes the duration culture-invariantly, which the read above expects.
			target.WriteString(ValueId, XmlConvert.ToString(TimeSpan));
		}
	}
}
