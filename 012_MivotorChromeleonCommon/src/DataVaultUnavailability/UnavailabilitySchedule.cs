using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataVaultUnavailability
{
	/// <summary>
	/// A weekly maintenance window for a data store server: on each listed day it starts at
	/// StartTime in TimeZone and lasts Duration.
	/// </summary>
	[CmDataContract]
	public sealed class UnavailabilitySchedule : ICmExtensibleDataObject, ICmSerializable
	{
		public const string UnavailabilityTableName = "UNAVAILABILITY";
		public const string UnavailabilityColumnName = "UnavailabilityColumn";
		public const string UnavailabilityScheduleName = "UnavailabilitySchedule";
		public const string SerializeTimeZoneInfo = "SerializeTimeZoneInfo";

		internal const string StartTimePropertyName = "StartTime";
		internal const string DurationPropertyName = "Duration";
		internal const string DaysPropertyName = "Days";
		internal const string TimeZonePropertyName = "TimeZone";

		/// <summary>
		/// Template holding a single string column; each ToDataTable call clones its schema.
		/// </summary>
		private static readonly DataTable s_TemplateDataTable;

		static UnavailabilitySchedule()
		{
			s_TemplateDataTable = new DataTable(UnavailabilityTableName);
			s_TemplateDataTable.Columns.Add(new DataColumn(UnavailabilityColumnName, typeof(string)));
		}

		/// <summary>
		/// Duplicate days collapse in the set. The time zone defaults to the local machine's time
		/// zone through this().
		/// </summary>
		public UnavailabilitySchedule(IEnumerable<DayOfWeek> days, TimeSpan startTime, TimeSpan duration)
			: this()
		{
			if (days == null)
			{
				throw new ArgumentNullException("days");
			}

			foreach (var aDay in days)
			{
				m_Days.Add(aDay);
			}

			StartTime = startTime;
			Duration = duration;
		}

		private readonly HashSet<DayOfWeek> m_Days = new HashSet<DayOfWeek>();
		private TimeSpan m_StartTime = TimeSpan.Zero;
		private TimeSpan m_Duration = TimeSpan.Zero;


		private UnavailabilitySchedule()
		{
			// Local time zone until ReadFrom or the unit-test constructor sets another.
			TimeZone = TimeZoneInfo.Local;
		}

		private UnavailabilitySchedule(TimeZoneInfo timeZoneInfo, IEnumerable<DayOfWeek> daysOfWeek)
		{
			if (timeZoneInfo == null)
			{
				throw new ArgumentNullException("timeZoneInfo");
			}

			if (daysOfWeek == null)
			{
				throw new ArgumentNullException("daysOfWeek");
			}

			TimeZone = timeZoneInfo;

			foreach (var day in daysOfWeek)
			{
				m_Days.Add(day);
			}
		}

		/// <summary>
		/// Creates an empty <see cref="UnavailabilitySchedule"/>, which is always available.
		/// </summary>
		/// <returns></returns>
		public static UnavailabilitySchedule CreateEmptySchedule()
		{
			// Sending no days means the schedule is empty, times should not matter.
			return new UnavailabilitySchedule(Enumerable.Empty<DayOfWeek>(), TimeSpan.Zero, TimeSpan.Zero);
		}

		/// <summary>
		/// Enumerates the days of week on which this maintenance period occurs.
		/// </summary>
		public IEnumerable<DayOfWeek> Days
		{
			get
			{
				foreach (var day in m_Days)
				{
					yield return day;
				}
			}
		}

		/// <summary>
		/// The time of day at which the daily maintenance starts, based on the locale of the server.
		/// </summary>
		public TimeSpan StartTime
		{
			get
			{
				return m_StartTime;
			}
			private set
			{
				// Zero is allowed; only negative values are rejected.
				if (value < TimeSpan.Zero)
				{
					throw new ArgumentOutOfRangeException("value", Resources.UnavailabilitySchedule_StartTime_StartTime_must_be_greater_than_0_);
				}
				m_StartTime = value;
			}
		}

		/// <summary>
		/// The duration of the daily maintenance window, starting at the specified start time.
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				return m_Duration;
			}
			private set
			{
				// A zero duration is accepted and leaves a window of a single instant.
				if (value < TimeSpan.Zero)
				{
					throw new ArgumentOutOfRangeException("value", Resources.UnavailabilitySchedule_Duration_The_value_of_the__Duration__property_must_be_greater_than_0_);
				}
				m_Duration = value;
			}
		}

		/// <summary>
		/// Gets the Time zone of this server.
		/// </summary>
		public TimeZoneInfo TimeZone { get; private set; }

		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

		public void ReadFrom(ICmSerializationSource source)
		{
			var startTime = source.ReadKnownObject<TimeSpanSerializationAdapter>(StartTimePropertyName, true);
			StartTime = startTime.TimeSpan;

			var duration = source.ReadKnownObject<TimeSpanSerializationAdapter>(DurationPropertyName, true);
			Duration = duration.TimeSpan;

			// By default set the time zone to be the machine time zone this api is being called against.
			if (source.Conditions.GetDefinedValue(SerializeTimeZoneInfo) == null)
			{
				TimeZone = TimeZoneInfo.Local;
			}
			else
			{
				string timeZone;
				source.ReadString(TimeZonePropertyName, out timeZone, true);
				TimeZone = TimeZoneInfo.FromSerializedString(timeZone);
			}


			var datesString = source.ReadKnownObject<List<string>>(DaysPropertyName, true);
			// Replaces any days already held instead of merging with them.
			m_Days.Clear();
			foreach (var dayOfWeek in datesString)
			{
				// Day names are written by Enum.GetName in WriteTo; an unknown name throws.
				var day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), dayOfWeek);
				m_Days.Add(day);
			}

			// Lets remember if I was serialized or created by somebody else.
			IsDeserialized = true;
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			var start = new TimeSpanSerializationAdapter { TimeSpan = StartTime };
			target.WriteObject(StartTimePropertyName, start);
			var duration = new TimeSpanSerializationAdapter { TimeSpan = Duration };
			target.WriteObject(DurationPropertyName, duration);
			
			// Written only under the same condition that ReadFrom checks, so both sides must
			// agree.
			if (target.Conditions.GetDefinedValue(SerializeTimeZoneInfo) != null)
			{
				target.WriteString(TimeZonePropertyName, TimeZone == null ? null : TimeZone.ToSerializedString());
			}

			var string_days = m_Days.Select(d => Enum.GetName(typeof(DayOfWeek), d)).ToList();
			target.WriteObject(DaysPropertyName, string_days);
		}

		/// <summary>
		/// Gets whether this scheduele is empty, meaning the server is never down. <seealso cref="CreateEmptySchedule"/>.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return !Days.Any();
			}
		}

		/// <summary>
		/// Checks whether this target server is unavailable at the specified time.
		/// </summary>
		/// <param name="pointInTime">The time at which to check for unavailability.</param>
		/// <returns>true</returns>
		public bool IsUnavailable(DateTimeOffset pointInTime)
		{
			DateTimeOffset nextAvailable;
			return IsUnavailable(pointInTime, out nextAvailable);
		}

		/// <summary>
		/// Checks whether this target server is unavailable at the specified time.
		/// </summary>
		/// <param name="pointInTime">The time at which to check for unavailability.</param>
		/// <param name="nextAvailable">The time being searched</param>
		/// <returns>true</returns>
		public bool IsUnavailable(DateTimeOffset pointInTime, out DateTimeOffset nextAvailable)
		{
			//Convert the unavailability offset into the checkTime offset, so we both calc against the same time zone.
			//I used to use the ToUniversalTime method but going to a unified time zone this way seems more reasonable.
			var convertedTime = TimeZoneInfo.ConvertTime(pointInTime, TimeZone);
			// An empty schedule is never unavailable, even if it was not deserialized.
			if (IsEmpty)
			{
				nextAvailable = convertedTime;
				return false;
			}
			// Only schedules restored through ReadFrom are checked, so a locally built non-empty
			// schedule throws here.
			if (!IsDeserialized)
			{
				throw new InvalidOperationException("UnavailabilitySchedule object was not created by the data vault service");
			}
			//Check to see if the next available date is in the set of times that are unavailable.
			//Work backwards and work forwards in time to figure out if the time we are being asked about in unavailable.
			foreach (var atThisDay in m_Days)
			{
				//Going backwards in time
				var thisDay = convertedTime.GetPreviousDateForDay(atThisDay);
				// Rebuilds the start from the calendar date in the converted offset, which drops
				// the time of day before adding StartTime.
				var reboot = new DateTimeOffset(thisDay.Date, convertedTime.Offset) + StartTime;
				var rebootEnd = reboot + Duration;
				//Check first
				if (reboot <= convertedTime && convertedTime <= rebootEnd)
				{
					// One tick past the end is the first instant the server is available again.
					nextAvailable = rebootEnd.AddTicks(1);
					return true;
				}

				//Going forwards in time
				var nextDay = convertedTime.GetSameOrNextDateForDay(atThisDay);
				var rebootForward = new DateTimeOffset(nextDay.Date, convertedTime.Offset) + StartTime;
				var rebootForwardEnd = rebootForward + Duration;
				if (rebootForward <= convertedTime && convertedTime <= rebootForwardEnd)
				{
					nextAvailable = rebootForwardEnd.AddTicks(1);
					return true;
				}
			}
			// Not inside any window, so the queried time itself counts as available.
			nextAvailable = convertedTime;
			return false;
		}

		public DataTable ToDataTable()
		{
			var result = s_TemplateDataTable.Clone();
			var row = result.NewRow();
			var writer = new CmDataWriter();
			// Defines the condition so the time zone is written into the XML.
			writer.Conditions.AddDefine(SerializeTimeZoneInfo, SerializeTimeZoneInfo);
			writer.Target.WriteObject(UnavailabilityScheduleName, this);
			var document = writer.XmlDocument;
			// The whole schedule is stored as one XML string in the single row.
			row[UnavailabilityColumnName] = document.OuterXml;
			result.Rows.Add(row);
			return result;
		}

		public static UnavailabilitySchedule FromDataTable(DataTable table)
		{
			// A null table yields null instead of throwing.
			if(table == null)
			{
				return null;
			}
			if (table.TableName != UnavailabilityTableName)
			{
				throw new ArgumentException();
			}
			// Exactly one row is required, as ToDataTable produces.
			if (table.Rows.Count != 1)
			{
				throw new ArgumentException();
			}
			var columns = table.Columns;
			if (!columns.Contains(UnavailabilityColumnName) || columns[UnavailabilityColumnName].DataType != typeof(string))
			{
				throw new ArgumentException();
			}

			var row = table.Rows[0];
			var document = new XmlDocument();
			document.LoadXml((string) row[UnavailabilityColumnName]);
			var reader = new CmDataReader(document, new[] { typeof(UnavailabilitySchedule) });
			// Must match the define set in ToDataTable, or the stored time zone is ignored and the
			// local zone is used.
			reader.Conditions.AddDefine(SerializeTimeZoneInfo, SerializeTimeZoneInfo);
			// Reading through ReadFrom marks the result as deserialized, which IsUnavailable
			// requires.
			var result = reader.Source.ReadKnownObject<UnavailabilitySchedule>(UnavailabilityScheduleName, true);
			return result;
		}

		#region Helpers

		/// <summary>
		/// For unit testing, simulates what would happen on a different machine with a different time zone calling the api.
		/// </summary>
		/// <param name="serverTimeZoneInfo"></param>
		/// <param name="daysOfWeek"></param>
		/// <param name="startTime"></param>>
		/// <param name="duration"></param>
		/// <returns></returns>
		internal static UnavailabilitySchedule CreateUnitTestInstance(TimeZoneInfo serverTimeZoneInfo, IEnumerable<DayOfWeek> daysOfWeek, TimeSpan startTime, TimeSpan duration)
		{
			//Ok so because this is byte for byte a black box, we just mimic what a server would do and send it back to the SDK.
			if (serverTimeZoneInfo == null)
			{
				throw new ArgumentNullException("serverTimeZoneInfo");
			}

			if (daysOfWeek == null)
			{
				throw new ArgumentNullException("daysOfWeek");
			}
			// The object initializer runs the validating setters, so negative times throw;
			// IsDeserialized stays false.
			var result = new UnavailabilitySchedule(serverTimeZoneInfo, daysOfWeek)
			{
				StartTime = startTime,
				Duration = duration
			};
			return result;
		}

		private bool IsDeserialized { get; set; }

		#endregion

		public static bool TryLoadViaDiscovery(IDiscoveryAccessProvider discoveryAccessProvider, Uri dataItemUrl, out UnavailabilitySchedule unavailabilitySchedule, out Exception innerException)
		{
			var success = false;
			innerException = null;
			unavailabilitySchedule = null;

			try
			{
				if (discoveryAccessProvider != null)
				{
					// A null return counts as failure without an exception; a thrown exception is
					// returned through innerException instead of propagating.
					unavailabilitySchedule = discoveryAccessProvider.GetUnavailability(dataItemUrl);

					if (unavailabilitySchedule != null)
					{
						success = true;
					}
				}
			}
			catch (Exception ex)
			{
				innerException = ex;
			}

			return success;
		}
	}
	public static class UnavailabilityScheduleExtensions
		{
			/// <summary>
			/// Gets the unavailability time in local time.
			/// </summary>
			/// <param name="unavailability">The unavailability.</param>
			/// <param name="currentLocalTime">The current local time.</param>
			public static DateTime GetUnavailabilityTimeInLocalTime(this UnavailabilitySchedule unavailability, DateTime currentLocalTime)
			{
				var dbTimeZone = unavailability.TimeZone;
				var localTimeZone = TimeZoneInfo.Local;

				// September 30, 2013, at 10:00 P.M. P.S.T 
				// PST: UTC-08:00 + 1 hour for DST = September 30, 2013, at 10:00 P.M. P.D.T 
				var now = new DateTime(currentLocalTime.Year, currentLocalTime.Month, currentLocalTime.Day, 0, 0, 0, 0, DateTimeKind.Unspecified);
				now = now.Add(unavailability.StartTime);
				// Converts the server-zone start on that date into local clock time; DST
				// differences on that date are applied.
				var ofsServerTime = TimeZoneInfo.ConvertTime(now, dbTimeZone, localTimeZone);
				return ofsServerTime;
			}

			/// <summary>
			/// Gets whether this unavailability schedule contains a down time matching the local time of the current machine.
			/// If unavailability.TimeZone is null, this returns false, as the start time is in local time.
			/// </summary>
			/// <param name="unavailability">The unavailability.</param>
			/// <param name="currentLocalTime">The current local time.</param>
			/// <returns></returns>
			public static bool IsCurrentlyDown(this UnavailabilitySchedule unavailability, DateTime currentLocalTime)
			{
				if (unavailability.TimeZone != null)
				{
					var serverNow = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(currentLocalTime, DateTimeKind.Unspecified), TimeZoneInfo.Local, unavailability.TimeZone);
					// The day check uses the server weekday of each window start, and both bounds are
					// exclusive. Windows started on earlier days that still run are matched too.
					for (var daysBack = 0; daysBack <= (unavailability.StartTime + unavailability.Duration).Days; daysBack++)
					{
						var ofsServerStartingTime = serverNow.Date.AddDays(-daysBack).Add(unavailability.StartTime);
						var ofsServerEndingTime = ofsServerStartingTime.Add(unavailability.Duration);
						if (unavailability.Days.Contains(serverNow.Date.AddDays(-daysBack).DayOfWeek) &&
						    serverNow > ofsServerStartingTime &&
						    serverNow < ofsServerEndingTime)
						{
							return true;
						}
					}
				}
				return false;
			}
		}
}
