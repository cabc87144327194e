using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Represents a date and time as seconds from 1970-01-01T00:00:00.0000000.
  /// Since DateTimes are timezone aware, this object should be timzone neutral.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{DateTime}")]
  public struct UnixDateTime :
    IComparable, IFormattable, IConvertible, ISerializable,
    IComparable<UnixDateTime>, IEquatable<UnixDateTime>,
    IEquatable<DateTime>, IEquatable<double>
  {
    #region Private fields

    /// <summary>
    /// This is the span from BaseTime. The default struct value has a zero offset and so stands for
    /// 1970-01-01T00:00:00 UTC.
    /// </summary>
    private readonly TimeSpan m_Offset;

    #endregion


    #region Constructors and destructor

    /// <summary>
    /// Creates a <see cref="UnixDateTime"/> object that represents a date and time
    /// as number of seconds since 1970-01-01T00:00:00.0000000.
    /// </summary>
    /// <param name="seconds">
    /// The number of seconds since 1970-01-01T00:00:00.0000000.
    /// </param>
    public UnixDateTime(double seconds)
    {
      // params
      if (seconds < MinValue.Seconds || seconds > MaxValue.Seconds)
        throw new ArgumentOutOfRangeException("seconds");

      // TimeSpan.FromSeconds keeps only whole milliseconds, so 1.0004 becomes 1.000 seconds. NaN
      // passes the range check, because every comparison with NaN is false, and FromSeconds then
      // throws ArgumentException.
      m_Offset = TimeSpan.FromSeconds(seconds);
    }


    /// <summary>
    /// Creates a <see cref="UnixDateTime"/> object that represents a date and time
    /// as a <see cref="TimeSpan"/> from 1970-01-01T00:00:00.0000000.
    /// </summary>
    /// <param name="offset">
    /// The time span since 1970-01-01T00:00:00.0000000.
    /// </param>
    public UnixDateTime(TimeSpan offset)
    {
      // params
      if (offset < MinValue.Offset || offset > MaxValue.Offset)
        throw new ArgumentOutOfRangeException("offset");

      m_Offset = offset;
    }


    /// <summary>
    /// Creates a <see cref="UnixDateTime"/> object that represents a date and time from 
    /// the specified <paramref name="dateTime"/>.
    /// </summary>
    /// <param name="dateTime">
    /// A DateTime object that represents the a date and time.
    /// </param>
    public UnixDateTime(DateTime dateTime)
    {
      // ToUniversalTime treats Kind Unspecified as local time and shifts it by the machine's
      // offset, while Kind Utc passes through unchanged. Example: 1970-01-01 02:00 Unspecified on
      // a UTC+2 machine gives a zero offset.
      DateTime utcDateTime = dateTime.ToUniversalTime();
      m_Offset = utcDateTime - BaseTime;
    }


    /// <summary>
    /// Creates a <see cref="UnixDateTime"/> object that represents a date and time from 
    /// the specified <paramref name="dateTimeOffset"/>.
    /// </summary>
    /// <param name="dateTimeOffset">
    /// A DateTimeOffset object that represents the a date and time.
    /// </param>
    public UnixDateTime(DateTimeOffset dateTimeOffset)
      : this(dateTimeOffset.UtcDateTime)
    {
    }


    /// <summary>
    /// Copy constructor.
    /// </summary>
    public UnixDateTime(UnixDateTime other)
    {
      m_Offset = other.m_Offset;
    }


    /// <summary>
    /// Deserializing constructor.
    /// </summary>
    public UnixDateTime(
      SerializationInfo info,
      StreamingContext context)
    {
      // params check
      if (info == null)
        throw new ArgumentNullException("info");

      // This reads the key written by GetObjectData, and renaming it on either side breaks data
      // serialized earlier.
      m_Offset = (TimeSpan)info.GetValue("Offset", typeof(TimeSpan));
    }

    #endregion


    #region Public static members

    /// <summary>
    /// Static initializers run in textual order, so this must stay above MinValue and MaxValue. If
    /// it moved below them, their DateTime constructor would subtract a default BaseTime of year 1
    /// instead of 1970.
    /// </summary>
    public static readonly DateTime BaseTime =
      new DateTime(
        1970, 1, 1, 0, 0, 0,
        DateTimeKind.Utc
        );


    /// <summary>
    /// <see cref="UnixDateTime"/> minimal value.
    /// </summary>
    public static readonly UnixDateTime MinValue =
      new UnixDateTime(DateTime.MinValue);


    /// <summary>
    /// Both bounds are built from Unspecified DateTime values, so they go through ToUniversalTime
    /// and can move with the machine's time zone offset. They bypass the range checks of the other
    /// constructors.
    /// </summary>
    public static readonly UnixDateTime MaxValue =
      new UnixDateTime(DateTime.MaxValue);

    #endregion


    #region Public properties

    /// <summary>
    /// Gets the difference betwenn <see cref="UnixDateTime"/> and <see cref="BaseTime"/>.
    /// </summary>
    public TimeSpan Offset
    {
      get
      {
        return m_Offset;
      }
    }


    /// <summary>
    /// Gets the <see cref="UnixDateTime"/> as a <see cref="DateTime"/> object.
    /// </summary>
    public DateTime DateTime
    {
      get
      {
        // Adding a TimeSpan keeps BaseTime's Kind, so this is always Kind Utc. Comparison, hashing
        // and formatting all work on this UTC value.
        return BaseTime + m_Offset;
      }
    }


    /// <summary>
    /// Gets the number of seconds that represents the current <see cref="UnixDateTime"/> object.
    /// </summary>
    public double Seconds
    {
      get
      {
        return m_Offset.TotalSeconds;
      }
    }


    /// <summary>
    /// Gets a UnixDateTime object that represents the current local date and time on a computer.
    /// </summary>
    public static UnixDateTime Now
    {
      get
      {
        // The constructor converts to UTC, so Now and UtcNow yield the same instant.
        return new UnixDateTime(DateTime.Now);
      }
    }


    /// <summary>
    /// Gets a UnixDateTime object that represents the current local date and time on a computer
    /// expressed as the UTC time.
    /// </summary>
    public static UnixDateTime UtcNow
    {
      get
      {
        return new UnixDateTime(DateTime.UtcNow);
      }
    }


    /// <summary>
    /// Gets the current local date on a computer.
    /// </summary>
    public static UnixDateTime Today
    {
      get
      {
        // DateTime.Today is local midnight, so this is that instant in UTC, not 00:00 UTC.
        return new UnixDateTime(DateTime.Today);
      }
    }

    #endregion


    #region Public methods

    /// <summary>
    /// Indicates whether the value of this UnixDateTime object is equal to the 
    /// DateTime object.
    /// </summary>
    public bool Equals(DateTime other)
    {
      // DateTime.Equals compares ticks only and ignores Kind, so the other value is converted to
      // UTC first, the same way the DateTime constructor does.
      return DateTime.Equals(other.ToUniversalTime());
    }


    /// <summary>
    /// Indicates whether the value of this UnixDateTime object is equal to the 
    /// double precision floating point number.
    /// </summary>
    public bool Equals(double other)
    {
      return Seconds.Equals(other);
    }

    #endregion


    #region Overloaded operators

    /// <summary>
    /// Computes the number of seconds that represents the specified <see cref="UnixDateTime"/> object. 
    /// </summary>
    /// <param name="d">A <see cref="UnixDateTime"/> object.</param>
    /// <returns>A double precision floating point number.</returns>
    public static explicit operator double(UnixDateTime d)
    {
      // Going to double and back through the double constructor keeps only whole milliseconds of
      // the offset.
      return d.Seconds;
    }


    /// <summary>
    /// Converts a double precision floating point number into a corresponding <see cref="UnixDateTime"/> object.
    /// </summary>
    /// <param name="d">A double precision floating point number.</param>
    /// <returns>A <see cref="UnixDateTime"/> object.</returns>
    public static explicit operator UnixDateTime(double d)
    {
      return new UnixDateTime(d);
    }


    /// <summary>
    /// Converts a <see cref="UnixDateTime"/> object into a corresponding DateTime object.
    /// </summary>
    /// <param name="d">A <see cref="UnixDateTime"/> object.</param>
    /// <returns>A DateTime object that represents the specified <see cref="UnixDateTime"/>object.</returns>
    public static explicit operator DateTime(UnixDateTime d)
    {
      return d.DateTime;
    }


    /// <summary>
    /// Converts a DateTime object into a corresponding <see cref="UnixDateTime"/> object.
    /// </summary>
    /// <param name="d">
    /// A DateTime object that represents a date and time.
    /// </param>
    /// <returns>
    /// A <see cref="UnixDateTime"/> object that represents the specified DateTime.
    /// </returns>
    public static explicit operator UnixDateTime(DateTime d)
    {
      return new UnixDateTime(d);
    }


    /// <summary>
    /// Computes a new <see cref="UnixDateTime"/> that equals to the sum of the specified <paramref name="d"/> 
    /// and <paramref name="t"/>.
    /// </summary>
    public static UnixDateTime operator +(UnixDateTime d, TimeSpan t)
    {
      // d.DateTime is Kind Utc, so the constructor's ToUniversalTime leaves the sum unchanged.
      // DateTime addition throws ArgumentOutOfRangeException if the sum leaves the DateTime range.
      return new UnixDateTime(d.DateTime + t);
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for equality.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if the two values are equal; otherwise, false.
    /// </returns>
    public static bool operator ==(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.Equals(d2);
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for inequality.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if the two values are not equal; otherwise, false.
    /// </returns>
    public static bool operator !=(UnixDateTime d1, UnixDateTime d2)
    {
      return !(d1 == d2);
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for greater than.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if d1 is greater than d2; otherwise, false.
    /// </returns>
    public static bool operator >(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.DateTime > d2.DateTime;
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for greater than or equal to.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if d1 is greater than or equal to d2; otherwise, false.
    /// </returns>
    public static bool operator >=(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.DateTime >= d2.DateTime;
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for less than.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if d1 is less than d2; otherwise, false.
    /// </returns>
    public static bool operator <(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.DateTime < d2.DateTime;
    }


    /// <summary>
    /// Compares two UnixDateTime <see cref="UnixDateTime"/> for less than or equal to.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// true if d1 is less than or equal to d2; otherwise, false.
    /// </returns>
    public static bool operator <=(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.DateTime <= d2.DateTime;
    }


    /// <summary>
    /// Computes the difference between two UnixDateTime <see cref="UnixDateTime"/>.
    /// </summary>
    /// <param name="d1">The first <see cref="UnixDateTime"/>.</param>
    /// <param name="d2">In the second <see cref="UnixDateTime"/>.</param>
    /// <returns>
    /// The difference between d1 and d2.
    /// </returns>
    public static TimeSpan operator -(UnixDateTime d1, UnixDateTime d2)
    {
      return d1.DateTime - d2.DateTime;
    }


    /// <summary>
    /// Computes the difference between <paramref name="d"/> and the specified <paramref name="t"/>.
    /// </summary>
    /// <returns>An UnixDateTime object.</returns>
    public static UnixDateTime operator -(UnixDateTime d, TimeSpan t)
    {
      // As with +, the result stays in UTC, and a result before DateTime.MinValue throws
      // ArgumentOutOfRangeException.
      return new UnixDateTime(d.DateTime - t);
    }

    #endregion


    #region Overloaded methods

    /// <summary>
    /// Returns a System.String that represents the current <see cref="UnixDateTime"/>.
    /// </summary>
    public override string ToString()
    {
      // This formats the UTC value with no zone marker, so the text never shows local time.
      return DateTime.ToString(CultureInfo.CurrentCulture);
    }


    /// <summary>
    /// Indicates whether this instance and a specified <see cref="Object"/> (<paramref name="obj"/>) 
    /// are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is UnixDateTime)
        return Equals((UnixDateTime)obj);
      if (obj is DateTime)
        return Equals((DateTime)obj);

      // Any other value is compared as seconds, and a string is parsed with the current culture.
      // Values that cannot convert make Convert throw, which is reported as not equal.
      try
      {
        // Try convert into double
        var d = Convert.ToDouble(obj);
        return Equals(d);
      }
      catch
      {
        return false;
      }
    }


    /// <summary>
    /// Returns the hash code for this UnixDateTime.
    /// </summary>
    public override int GetHashCode()
    {
      // This uses the same basis as Equals(UnixDateTime), so equal UnixDateTime values share a
      // hash code.
      return DateTime.GetHashCode();
    }

    #endregion


    #region IComparable implementation

    int IComparable.CompareTo(object obj)
    {
      if (obj is UnixDateTime)
        return DateTime.CompareTo(((UnixDateTime)obj).DateTime);

      // DateTime.CompareTo(object) returns 1 for null and throws ArgumentException for anything
      // that is not a DateTime.
      return DateTime.CompareTo(obj);
    }

    #endregion


    #region IFormattable implementation

    string IFormattable.ToString(string format, IFormatProvider formatProvider)
    {
      return DateTime.ToString(format, formatProvider);
    }

    #endregion


    #region IConvertible implementation

    TypeCode IConvertible.GetTypeCode()
    {
      // This reports TypeCode.DateTime, although the numeric conversions below all work on
      // Seconds.
      return DateTime.GetTypeCode();
    }

    bool IConvertible.ToBoolean(IFormatProvider provider)
    {
      // Nonzero seconds give true, and only the epoch itself gives false.
      return Convert.ToBoolean(Seconds, provider);
    }

    char IConvertible.ToChar(IFormatProvider provider)
    {
      // Convert.ToChar(double) always throws InvalidCastException.
      return Convert.ToChar(Seconds, provider);
    }

    sbyte IConvertible.ToSByte(IFormatProvider provider)
    {
      return Convert.ToSByte(Seconds, provider);
    }

    byte IConvertible.ToByte(IFormatProvider provider)
    {
      return Convert.ToByte(Seconds, provider);
    }

    short IConvertible.ToInt16(IFormatProvider provider)
    {
      return Convert.ToInt16(Seconds, provider);
    }

    ushort IConvertible.ToUInt16(IFormatProvider provider)
    {
      return Convert.ToUInt16(Seconds, provider);
    }

    int IConvertible.ToInt32(IFormatProvider provider)
    {
      // Convert rounds a double to the nearest integer with halves going to even, so 2.5 becomes 2
      // and 3.5 becomes 4. It throws OverflowException outside the target range, and the other
      // integer conversions behave the same way.
      return Convert.ToInt32(Seconds, provider);
    }

    uint IConvertible.ToUInt32(IFormatProvider provider)
    {
      return Convert.ToUInt32(Seconds, provider);
    }

    long IConvertible.ToInt64(IFormatProvider provider)
    {
      return Convert.ToInt64(Seconds, provider);
    }

    ulong IConvertible.ToUInt64(IFormatProvider provider)
    {
      return Convert.ToUInt64(Seconds, provider);
    }

    float IConvertible.ToSingle(IFormatProvider provider)
    {
      return Convert.ToSingle(Seconds, provider);
    }

    double IConvertible.ToDouble(IFormatProvider provider)
    {
      return Convert.ToDouble(Seconds, provider);
    }

    decimal IConvertible.ToDecimal(IFormatProvider provider)
    {
      return Convert.ToDecimal(Seconds, provider);
    }

    DateTime IConvertible.ToDateTime(IFormatProvider provider)
    {
      return Convert.ToDateTime(DateTime, provider);
    }

    public string ToString(IFormatProvider provider)
    {
      return Convert.ToString(DateTime, provider);
    }

    object IConvertible.ToType(Type conversionType, IFormatProvider provider)
    {
      if (conversionType != null && conversionType.IsInstanceOfType(this))
        return this;
      if (conversionType != null && (conversionType.IsEnum || Type.GetTypeCode(conversionType) == TypeCode.Object))
        throw new InvalidCastException();

      // For the built-in target types ChangeType dispatches to the matching IConvertible methods
      // above.
      object result = Convert.ChangeType(this, conversionType, provider);

      if (result == null)
        throw new InvalidCastException();

      return result;
    }

    #endregion


    #region ISerializable implementation
    /// <summary>
    /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
    /// <param name="context">The destination for this serialization.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="info"/> is a null reference  
    /// (<see langword="Nothing"/> in Visual Basic).
    /// </exception>
    [
    SecurityPermission(
      SecurityAction.LinkDemand,
      Flags = SecurityPermissionFlag.SerializationFormatter
      )
    ]
    void ISerializable.GetObjectData(
      SerializationInfo info,
      StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      // The key "Offset" must match the one read by the deserializing constructor.
      info.AddValue("Offset", m_Offset, typeof(TimeSpan));
    }

    #endregion

    #region 	IComparable<UnixDateTime> Members

    int IComparable<UnixDateTime>.CompareTo(UnixDateTime other)
    {
      return DateTime.CompareTo(other.DateTime);
    }

    #endregion

    #region IEquatable<UnixDateTime> Members

    public bool Equals(UnixDateTime other)
    {
      return DateTime.Equals(other.DateTime);
    }

    #endregion
  }
} // end of the namespace Brimerel.DataImport.Utilities
