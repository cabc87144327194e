/*
 * Holds one audit trail event (type, device, retention time, short and detailed text), set once in
 * the constructor through private setters. It formats the event for display as the retention time
 * in minutes followed by the detailed text.
 */
using System.Globalization;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
	public class EventDescription
	{
		#region Private fields

		private EventTypes	m_EventType;
		private string		m_Device;
		private double		m_RetentionTime;
		private string		m_ShortDescription;
		private string		m_DetailedDescription;

		#endregion

		#region Public properties

		public EventTypes EventType
		{
			get { return m_EventType; }
			private set { m_EventType = value; }
		}

		public double RetentionTime
		{
			get { return m_RetentionTime; }
			private set { m_RetentionTime = value; }
		}

		public string Device
		{
			get { return m_Device; }
			private set { m_Device = value; }
		}

		public string ShortDescription
		{
			get { return m_ShortDescription; }
			private set { m_ShortDescription = value; }
		}

		public string DetailedDescription
		{
			get { return m_DetailedDescription; }
			private set { m_DetailedDescription = value; }
		}

		/// <summary>
		/// Returns the event description formatted by its retention time [presented to the Audit Trail client]
		/// </summary>
		public string EventFullDescription
		{
			get
			{
				// The current culture's NumberFormat can be read-only, so setting
				// NumberDecimalDigits on it would throw InvalidOperationException; the clone is
				// writable and leaves the culture unchanged.
				var format = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
				format.NumberDecimalDigits = 3;

				// "N" uses the clone's 3 decimals plus group separators: 1234.5 becomes "1,234.500
				// [min]" in an English culture and "1.234,500 [min]" in a German one.
				var eventTime = string.Format(format, "{0:N} [min]", RetentionTime);
				return string.Format(CultureInfo.CurrentCulture, "{0}: {1}", eventTime, m_DetailedDescription);
			}
		}

		#endregion

		public EventDescription(EventTypes type, double retentionTime, string device, string shortDescription, string detailedDescription)
		{
			EventType = type;
			RetentionTime = retentionTime;
			Device = device;
			ShortDescription = shortDescription;
			DetailedDescription = detailedDescription;
		}
	}
}
