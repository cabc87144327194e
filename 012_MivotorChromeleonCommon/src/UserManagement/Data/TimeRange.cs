using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

using ProtoBuf;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Data contract for serialization of time ranges.
    /// </summary>
    [CmDataContractAttribute()]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class TimeRange
    {
        #region Serializable members

        /// <summary>
        /// Only the CmData serializer uses these fields. Protobuf goes through the
        /// ProtoSerialization_ properties further down.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "Type")]
        private EnumSerializationAdapter<TimeRangeType> m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Milliseconds);

        [CmDataMemberAttribute(MemberName = "Count")]
        private int m_Count = 1;

        #endregion

        #region Constants

        /// <summary>
        /// A TimeSpan tick is 100 ns, so 1 ms is 10000 ticks; for example, 5 ms gives 50000 ticks.
        /// </summary>
        private const int MILLISECONDS_TO_TICKS_FACTOR = 10000;

        private const int DAYS_PER_WEEK = 7;

        /// <summary>
        /// Months and years become fixed day counts in ToTimeSpan: 2 months gives 60 days and 1
        /// year gives 365 days. AddTo and SubtractFrom use calendar arithmetic instead.
        /// </summary>
        private const int DAYS_PER_MONTH = 30;

        private const int DAYS_PER_YEAR = 365;

        private const int FIRST_MONTH = 1;

        private const int LAST_MONTH = 12;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for an unlimited time period.
        /// </summary>
        public TimeRange()
        {
            m_Count = 1;
            m_Type.Value = TimeRangeType.Unlimited;
        }

        /// <summary>
        /// Constructor for a time period of type.value()*1.
        /// </summary>
        /// <param name="type">time period type.</param>
        public TimeRange(TimeRangeType type)
        {
            if (type == TimeRangeType.UnknownEnumValue)
            {
                throw new ArgumentException();
            }

            m_Count = 1;
            m_Type.Value = type;
        }

        /// <summary>
        /// Constructor for a time period of type.value()*count.
        /// </summary>
        /// <param name="count">Multiplier for the time range type.</param>
        /// <param name="type">The type of time range.</param>
        public TimeRange(int count, TimeRangeType type)
        {
            // A count below 1 is rejected here; TryParseImpl and the protobuf setter do no such
            // check, so zero or negative counts can still arrive by those routes.
            if (count < 1 || type == TimeRangeType.UnknownEnumValue )
            {
                throw new ArgumentException();
            }

            m_Count = count;
            m_Type.Value = type;
        }

        /// <summary>
        /// Constructor for a time period that is identical to another time periods.
        /// </summary>
        /// <param name="sourceRange">The time range to copy.</param>
        public TimeRange(TimeRange sourceRange)
        {
            // A null sourceRange throws NullReferenceException.
            m_Count = sourceRange.Count;
            m_Type.Value = sourceRange.Type;
        }

        /// <summary>
        /// Constructor for a time period that is equivalent to the parsable string.
        /// </summary>
        /// <param name="parsableString">A parsable string. Shall not be null.</param>
        /// <seealso cref="TryParse"/>
        public TimeRange(string parsableString)
        {
            if (!TryParseImpl(parsableString))
            {
                throw new FormatException("Invalid time range format.");
            }
        }
        #endregion

        /// <summary>
        /// Gets the time range type.
        /// </summary>
        public TimeRangeType Type
        {
            get
            {
                return m_Type.Value;
            }
        }

        /// <summary>
        /// Gets the time range count.
        /// </summary>
        public int Count
        {
            get
            {
                return m_Count;
            }
        }

        /// <summary>
        /// IsRequired makes protobuf always write the field, even when it holds the default value.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        private int ProtoSerialization_TimeRangeCount
        {
            get { return m_Count; }
            set { m_Count = value; }
        }

        /// <summary>
        /// The stored number comes from TimeRangeSerializationType, so stored data does not depend
        /// on the TimeRangeType numbering.
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        private int ProtoSerialization_TimeRangeType
        {
            get
            {
                switch (Type)
                {
                    case TimeRangeType.Milliseconds:
                        return (int)TimeRangeSerializationType.Milliseconds;
                    case TimeRangeType.Seconds:
                        return (int)TimeRangeSerializationType.Seconds;
                    case TimeRangeType.Minutes:
                        return (int)TimeRangeSerializationType.Minutes;
                    case TimeRangeType.Hours:
                        return (int)TimeRangeSerializationType.Hours;
                    case TimeRangeType.Days:
                        return (int)TimeRangeSerializationType.Days;
                    case TimeRangeType.Weeks:
                        return (int)TimeRangeSerializationType.Weeks;
                    case TimeRangeType.Months:
                        return (int)TimeRangeSerializationType.Months;
                    case TimeRangeType.Years:
                        return (int)TimeRangeSerializationType.Years;
                    case TimeRangeType.Unlimited:
                        return (int)TimeRangeSerializationType.Unlimited;
                    case TimeRangeType.UnknownEnumValue:
                        return (int)TimeRangeSerializationType.UnknownEnumValue;
                    default:
                        return (int)TimeRangeSerializationType.UnknownEnumValue;
                }
            }

            set
            {
                int eValue = value;
                // Any number that is not recognised reads back as
                // UnknownEnumValue, which makes ToTimeSpan, AddTo and SubtractFrom throw.
                switch ( eValue )
                {
                    case (int)TimeRangeSerializationType.UnknownEnumValue:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.UnknownEnumValue);
                        break;
                    case (int)TimeRangeSerializationType.Milliseconds:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Milliseconds);
                        break;
                    case (int)TimeRangeSerializationType.Seconds:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Seconds);
                        break;
                    case (int)TimeRangeSerializationType.Minutes:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Minutes);
                        break;
                    case (int)TimeRangeSerializationType.Hours:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Hours);
                        break;
                    case (int)TimeRangeSerializationType.Days:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Days);
                        break;
                    case (int)TimeRangeSerializationType.Weeks:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Weeks);
                        break;
                    case (int)TimeRangeSerializationType.Months:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Months);
                        break;
                    case (int)TimeRangeSerializationType.Years:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Years);
                        break;
                    case (int)TimeRangeSerializationType.Unlimited:
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Unlimited);
                        break;
                    default:
                        // In case this is a unkown value stored in an older format
                        m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.UnknownEnumValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Tries to parse a string into the data of this time range object.
        /// </summary>
        /// <param name="parsableString">The string to parse. May be null.</param>
        /// <returns>True if the given string could be parsed with success, false if not.</returns>
        /// <seealso cref="TryParse"/>
        private bool TryParseImpl(string parsableString)
        {
            // Handle default
            if (string.IsNullOrEmpty(parsableString))
            {
                // A null or empty string parses as "unlimited" rather than failing.
                m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Unlimited);
                m_Count = 1;
                return true;
            }

            // Remove leading and trailing white space
            parsableString = parsableString.Trim();

            // Handle unlimited
            if (parsableString.Equals(TimeRangeType.Unlimited.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                m_Type = new EnumSerializationAdapter<TimeRangeType>(TimeRangeType.Unlimited);
                m_Count = 1;
                return true;
            }
            
            // Split the string into two: count and type
            string[] words = parsableString.Split(new char[1] { ' ' });

            if (words.Length != 2)
            {
                return false;
            }

            
            // Parse count
            if (!int.TryParse(words[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out m_Count))
            {
                return false;
            }
            


            // Parse type
            string typeString = words[1];

            // Determine if the cached string is a valid time range type
            FieldInfo[] typeFields = typeof(TimeRangeType).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);


            foreach (FieldInfo fieldInfo in typeFields)
            {
                // Type names match case-insensitively against the enum's field names, so "days"
                // parses as Days.
                if (typeString.Equals(fieldInfo.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_Type = new EnumSerializationAdapter<TimeRangeType>(fieldInfo.Name);
                    return true;
                }
            }

            // An unknown type word still returns true; it is kept as an unknown value and only
            // fails later, when the range is used or shown.
            m_Type = new EnumSerializationAdapter<TimeRangeType>(typeString);
            return true;
        }

        /// <summary>
        /// Constructs a new time range object from a string representation.
        /// </summary>
        /// <param name="parsableString">The string of which to parse the time range object.</param>
        /// <returns>A time range object or <c>null</c> if the string could not be parsed.</returns>
        public static TimeRange TryParse(string parsableString)
        {
            // Starts from an unlimited range, which each successful branch of TryParseImpl
            // overwrites.
            TimeRange timeRange = new TimeRange();

            if (!timeRange.TryParseImpl(parsableString))
            {
                return null;
            }

            return timeRange;
        }

        /// <summary>
        /// Example: 31 January plus 1 month gives 31 April, which does not exist, so this returns 1
        /// May. 29 February plus 1 year gives 1 March. Day 31 in February rolls over to 1 March in
        /// the same way.
        /// </summary>
        private static DateTime MakeDateTimeWithAdaptedDay(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            // Subtracting or adding years or months from a timepoint may lead to situations where the
            // resulting timepoint's month does not contain the resulting timepoint's day any more.
            // In such a case the day contributes to the result's month and the resulting day is set
            // to 1st.
            bool adaptDay = false;

            switch (month)
            {
                case 4:
                case 6:
                case 9:
                case 11:
                    {
                        adaptDay = day > 30;
                        break;
                    }

                case 2:
                    {
                        if (DateTime.IsLeapYear(year))
                        {
                            adaptDay = day > 29;
                        }
                        else
                        {
                            adaptDay = day > 28;
                        }
                        break;
                    }
            }

            // Correct day if nescessary
            if (adaptDay)
            {
                day = 1;
                ++month;
                // Month 12 never needs adapting, so in practice this does not happen; it guards
                // the year rollover.
                if (month > LAST_MONTH)
                {
                    month = 1;
                    ++year;
                }
            }

            return new DateTime(year, month, day, hour, minute, second, millisecond);
        }

        #region Public methods

        /// <summary>
        /// Converts this time period to a time span.
        /// </summary>
        /// <returns>A time span of this time period.</returns>
        public TimeSpan ToTimeSpan()
        {
            TimeSpan timespan;

            switch( m_Type.Value )
            {
                case TimeRangeType.Milliseconds:
                    timespan = new TimeSpan((long)m_Count * MILLISECONDS_TO_TICKS_FACTOR);
                    break;

                case TimeRangeType.Seconds:
                    // Seconds, minutes and hours use the int constructors, so counts large enough
                    // to exceed TimeSpan's range throw ArgumentOutOfRangeException.
                    timespan = new TimeSpan( 0, 0, m_Count );
                    break;

                case TimeRangeType.Minutes:
                    timespan = new TimeSpan( 0, m_Count, 0 );
                    break;

                case TimeRangeType.Hours:
                    timespan = new TimeSpan( m_Count, 0, 0 );
                    break;

                case TimeRangeType.Days:
                    timespan = new TimeSpan( m_Count, 0, 0, 0 );
                    break;

                case TimeRangeType.Weeks:
                    timespan = new TimeSpan( DAYS_PER_WEEK * m_Count, 0, 0, 0);
                    break;
                    
                case TimeRangeType.Months:
                    // Note: We avoid calling AddMonths() or AddYears() because this may produce unintended
                    //       effects. A month has between 28-31 days, thus a simple AddMonths( m_Count ) may
                    //       for example not remove / add enough days.
                    timespan = new TimeSpan( DAYS_PER_MONTH * m_Count, 0, 0, 0 );
                    break;

                case TimeRangeType.Years:
                    timespan = new TimeSpan( DAYS_PER_YEAR * m_Count, 0, 0, 0 );
                    break;

                case TimeRangeType.Unlimited:
                    // Unlimited gives a zero span here, but AddTo and SubtractFrom throw for it
                    // instead of using this value.
                    timespan = new TimeSpan(0);
                    break;

                default:
                    {
                        string message = string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_UNKNWON_TIME_RANGE_1, 
                                                            m_Type.NameOfUnknownValue);

                        throw new UserManagementException( message );
                    }
            }

            return timespan;
        }

        /// <summary>
        /// Adds this time period to a time.
        /// </summary>
        /// <param name="time">The timepoint to which to add this time period.</param>
        /// <returns>The timepoint that results from adding this time period to <paramref name="time"/>.</returns>
        public DateTime AddTo(DateTime time)
        {
            switch (m_Type.Value)
            {
                case TimeRangeType.Milliseconds:
                case TimeRangeType.Seconds:
                case TimeRangeType.Minutes:
                case TimeRangeType.Hours:
                case TimeRangeType.Days:
                case TimeRangeType.Weeks:
                    {
                        return time + ToTimeSpan();
                    }

                case TimeRangeType.Months:
                    {
                        // Example: 14 months is 1 year and 2 months, so November plus 14 months
                        // gives January two years later.
                        int yearOffset = m_Count / LAST_MONTH;
                        int monthOffset = m_Count % LAST_MONTH;

                        int newMonth = time.Month + monthOffset;
                        int newYear = time.Year + yearOffset;

                        // monthOffset is at most 11, so a single wrap of 12 is enough.
                        if (newMonth > LAST_MONTH)
                        {
                            newMonth -= LAST_MONTH;
                            ++newYear;
                        }

                        return MakeDateTimeWithAdaptedDay(newYear, newMonth, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                    }

                case TimeRangeType.Years:
                    {
                        return MakeDateTimeWithAdaptedDay(time.Year + m_Count, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                    }

                case TimeRangeType.Unlimited:
                    {
                        throw new UserManagementException( UserManagementResources.ERR_UNLIMITED_TIME_RANGE );
                    }

                default:
                    {
                        throw new UserManagementException( string.Format(UserManagementResources.ERR_UNKNWON_TIME_RANGE_1, m_Type.NameOfUnknownValue ) );
                    }
            }
        }

        /// <summary>
        /// Subtracts this time period from a time.
        /// </summary>
        /// <param name="time">The timepoint from which to subtract this time period.</param>
        /// <returns>The timepoint that results from subtracting this time period from <paramref name="time"/>.</returns>
        public DateTime SubtractFrom(DateTime time)
        {
            switch (m_Type.Value)
            {
                case TimeRangeType.Milliseconds:
                case TimeRangeType.Seconds:
                case TimeRangeType.Minutes:
                case TimeRangeType.Hours:
                case TimeRangeType.Days:
                case TimeRangeType.Weeks:
                    {
                        return time - ToTimeSpan();
                    }

                case TimeRangeType.Months:
                    {
                        int yearOffset = m_Count / LAST_MONTH;
                        int monthOffset = m_Count % LAST_MONTH;

                        // Example: February minus 3 months is -1, which wraps to November of the
                        // year before.
                        int newMonth = time.Month - monthOffset;
                        int newYear = time.Year - yearOffset;

                        if (newMonth < FIRST_MONTH)
                        {
                            --newYear;
                            newMonth += LAST_MONTH;
                        }

                        return MakeDateTimeWithAdaptedDay(newYear, newMonth, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                    }

                case TimeRangeType.Years:
                    {
                        return MakeDateTimeWithAdaptedDay(time.Year - m_Count, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                    }

                case TimeRangeType.Unlimited:
                    {
                        throw new UserManagementException(UserManagementResources.ERR_UNLIMITED_TIME_RANGE);
                    }

                default:
                    {
                        throw new UserManagementException(string.Format(UserManagementResources.ERR_UNKNWON_TIME_RANGE_1, m_Type.NameOfUnknownValue));
                    }
            }
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Overrides the method: produce a string representation.
        /// </summary>
        /// <returns>A string representation.</returns>
        public override string ToString()
        {
            switch (Type)
            {
                // Unlimited uses the third resource form and has no count.
                case TimeRangeType.Unlimited:
                    {
                        return TimeRangeTypeSingularOrPluralName(Type);
                    }
                case TimeRangeType.Milliseconds:
                case TimeRangeType.Seconds:
                case TimeRangeType.Minutes:
                case TimeRangeType.Hours:
                case TimeRangeType.Days:
                case TimeRangeType.Weeks:
                case TimeRangeType.Months:
                case TimeRangeType.Years:
                    {
                        // A count of 1 takes the singular name; 0 and negative counts take the
                        // plural name.
                        if (Count == 1)
                        {
                            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Count, TimeRangeTypeSingularName(Type));
                        }
                        else
                        {
                            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Count, TimeRangeTypePluralName(Type));
                        }
                    }
                default:
                    {
                        return string.Format(UserManagementResources.ERR_UNKNWON_TIME_RANGE_1,
                                                           m_Type.NameOfUnknownValue);
                    }
            }

        }

        /// <summary>
        /// Produces a parsable string representation.
        /// </summary>
        /// <returns>A parsable string representation.</returns>
        /// <seealso cref="TryParse"/>
        public string ToParsableString()
        {
            // Produces the format TryParseImpl reads, and always uses the invariant culture so the
            // text parses back to the same range.
            if (Type == TimeRangeType.Unlimited)
            {
                return Type.ToString();
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}", Count, Type.ToString());
            }
        }

        /// <summary>
        /// Overrides the method: Compares this object with another object.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True if both objects represent the same time range.</returns>
        public override bool Equals(object obj)
        {
            TimeRange otherTimeRange = obj as TimeRange;

            if (otherTimeRange == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, otherTimeRange))
            {
                return true;
            }

            if (otherTimeRange.Type != Type)
            {
                return false;
            }

            // For Unlimited the count is ignored, matching GetHashCode, which also leaves the
            // count out for Unlimited.
            if (Type == TimeRangeType.Unlimited)
            {
                return true;
            }

            if (otherTimeRange.Count != Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Obtain the hash code for this object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            if (Type == TimeRangeType.Unlimited)
                return Type.GetHashCode();

            return Type.GetHashCode() ^ Count.GetHashCode();

        }
        #endregion

        #region Names
        /// <summary>
        /// Returns a representation of the time range types name in different forms.
        /// The returned array consists of three elements:
        /// - singular name
        /// - plural name
        /// - singular name used for the unlimited time range
        /// </summary>
        public static string[] TimeRangeTypeNames(TimeRangeType type)
        {
            // Each resource is a comma-separated list, read as singular, plural and then the
            // unlimited form. A resource with fewer entries makes the name helpers below throw
            // IndexOutOfRangeException.
            switch (type)
            {
                case TimeRangeType.Milliseconds:
                    return UserManagementResources.NAME_TIMERANGE_MILLISECOND.Split(',');
                case TimeRangeType.Seconds:
                    return UserManagementResources.NAME_TIMERANGE_SECOND.Split(',');
                case TimeRangeType.Minutes:
                    return UserManagementResources.NAME_TIMERANGE_MINUTE.Split(',');
                case TimeRangeType.Hours:
                    return UserManagementResources.NAME_TIMERANGE_HOUR.Split(',');
                case TimeRangeType.Days:
                    return UserManagementResources.NAME_TIMERANGE_DAY.Split(',');
                case TimeRangeType.Weeks:
                    return UserManagementResources.NAME_TIMERANGE_WEEK.Split(',');
                case TimeRangeType.Months:
                    return UserManagementResources.NAME_TIMERANGE_MONTH.Split(',');
                case TimeRangeType.Years:
                    return UserManagementResources.NAME_TIMERANGE_YEAR.Split(',');
                case TimeRangeType.Unlimited:
                    return UserManagementResources.NAME_TIMERANGE_UNLIMITED.Split(',');
                default:
                    throw new ArgumentException();
            }

        }

        public static string TimeRangeTypeSingularName(TimeRangeType type)
        {
            return TimeRangeTypeNames(type)[0];
        }

        public static string TimeRangeTypePluralName(TimeRangeType type)
        {
            return TimeRangeTypeNames(type)[1];
        }

        public static string TimeRangeTypeSingularOrPluralName(TimeRangeType type)
        {
            return TimeRangeTypeNames(type)[2];
        }
        #endregion
    }
}
