using System;
using System.Linq;
using ProtoBuf;
using System.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Data-Transfer-Object of a single named policy value.
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class PoliciesRecord
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        private PoliciesRecord()
        {
        }   // private PoliciesRecord()
        /// <summary>
        /// Copy Constructor.
        /// </summary>
        /// <param name="otherRecord">Record to copy.</param>
        public PoliciesRecord(PoliciesRecord otherRecord)
        {
            // All constructors reject a null name, so Name is never null for an instance built
            // through a constructor. The serializer's path skips the constructor and can leave it
            // null.
            if (otherRecord == null)
            {
                throw new ArgumentNullException("otherRecord");
            }
            // Both values are strings, so the copy shares no mutable state with the source record.
            m_Name = otherRecord.Name;
            m_Value = otherRecord.Value;
        }
        /// <summary>
        /// Construct a record without value.
        /// </summary>
        public PoliciesRecord(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // The value stays null. Every typed getter then returns its default, and ToString
            // prints "name=null".
            m_Name = name;
        }
        /// <summary>
        /// Construct a record with any string value.
        /// </summary>
        public PoliciesRecord(string name, string value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            m_Value = value;
        }
        /// <summary>
        /// Construct a record with an integer value.
        /// </summary>
        public PoliciesRecord(string name, int value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // Invariant culture makes the text independent of the machine locale, so
            // GetValueAsInteger reads it back exactly. Example: -12 becomes "-12".
            m_Value = value.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Construct a record with an GUID value.
        /// </summary>
        public PoliciesRecord(string name, Guid value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // Default "D" format, such as 8-4-4-4-12 hex digits with hyphens. Guid.TryParse
            // accepts it back.
            m_Value = value.ToString();
        }
        /// <summary>
        /// Construct a record with a floating-point value.
        /// </summary>
        public PoliciesRecord(string name, double value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // Invariant culture always uses '.' as the decimal separator, so 1.5 is written as
            // "1.5" and not "1,5". The text is read back with the same culture.
            m_Value = value.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Construct a record with a boolean value.
        /// </summary>
        public PoliciesRecord(string name, bool value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // Stored as "Yes" or "No". GetValueAsBool compares after lowering the case, so both
            // read back correctly.
            m_Value = (value ? "Yes" : "No");
        }
        /// <summary>
        /// Construct a record with a URI value.
        /// </summary>
        public PoliciesRecord(string name, Uri value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // A null Uri is stored as a null value, so reading it back returns the caller's
            // default.
            m_Value = (value == null) ? null : value.ToString();
        }
        /// <summary>
        /// Construct a record with a DateTime value.
        /// </summary>
        public PoliciesRecord(string name, DateTimeOffset value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // "o" is the round-trip format and keeps the offset and fractional seconds, for
            // example 2000-01-02T03:04:05.0000000+01:00. GetValueAsDateTime parses it with
            // RoundtripKind.
            m_Value = value.ToString("o");
        }
        /// <summary>
        /// Construct a record with a TimeRange value.
        /// </summary>
        public PoliciesRecord(string name, TimeRange value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            m_Name = name;
            // Written with ToParsableString so that TimeRange.TryParse in the getters can read it
            // back. A null range is stored as null.
            m_Value = (value == null) ? null : value.ToParsableString();
        }
        /// <summary>
        /// Gets the name of the policy.
        /// </summary>
        public string Name { get { return m_Name; } }
        /// <summary>
        /// Gets the raw value of the policy.
        /// </summary>
        public string Value { get { return m_Value; } }
        /// <summary>
        /// Gets the value of the policy, as integer.
        /// </summary>
        /// <returns>Value as integer.
        /// Returns zero if no value was present.</returns>
        public int ValueAsInteger
        {
            get
            {
                // Zero is returned both for a missing value and for text that is not an integer,
                // so callers cannot tell these apart from a stored "0".
                return GetValueAsInteger(0);
            }
        }
        /// <summary>
        /// Gets the value of the policy, as floating point.
        /// </summary>
        /// <returns>Value as floating point; or zero if no value was present.</returns>
        public double ValueAsDouble
        {
            get
            {
                // As with ValueAsInteger, 0.0 is returned for both missing and unparsable text.
                return GetValueAsDouble(0.0);
            }
        }
        /// <summary>
        /// Gets the value of the policy as GUID.
        /// </summary>
        /// <returns>Value as GUID.
        /// Returns zero-GUID if no value was present.</returns>
        public Guid ValueAsGuid
        {
            get
            {
                // Guid.Empty is returned for both missing and unparsable text.
                return GetValueAsGuid(Guid.Empty);
            }
        }
        /// <summary>
        /// Gets the value of the policy, as boolean.
        /// </summary>
        /// <returns>Value as boolean:
        /// Strings interpreted as <c>true</c> boolean value are "yes", "y" or "on",
        /// case-insensitive; or a non-zero number.
        /// <para>Strings interpreted as <c>false</c> boolean value are "no", "n" or "off"
        /// case-insensitive; or a zero number.</para>
        /// <para>Returns <c>false</c> if no value was present.</para></returns>
        public bool ValueAsBool
        {
            get
            {
                // Unrecognized text such as "maybe" also yields false, the same as a missing
                // value.
                return GetValueAsBool(false);
            }
        }
        /// <summary>
        /// Gets the value of the policy, as URI.
        /// </summary>
        /// <value>Value of the policy as URI.
        /// Returns <c>null</c> if no value was present, or the value was
        /// not a validly-formatted URI string.</value>
        public Uri ValueAsUri
        {
            get
            {
                // Empty text is treated the same as null, so a record holding "" yields null here.
                if (string.IsNullOrEmpty(m_Value))
                {
                    return null;
                }
                // Any exception from the Uri constructor, such as for relative or malformed text,
                // is turned into null.
                try
                {
                    return new Uri(m_Value);
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Gets the value of the policy, as TimeRange.
        /// </summary>
        /// <value>Value of the policy as TimeRange.</value>
        /// <remarks>Returns <c>null</c> if either no value was present, or if the
        /// string value could not be parsed as a TimeRange.</remarks>
        public TimeRange ValueAsTimeRange
        {
            get
            {
                // Unlike the other getters there is no empty check here, so TimeRange.TryParse
                // gets null or "" directly. It must handle both and return null.
                return TimeRange.TryParse(m_Value);
            }
        }
        /// <summary>
        /// Get a string representation useful for logging.
        /// </summary>
        /// <returns>Description of name and value.</returns>
        public override string ToString()
        {
            if (m_Value == null)
            {
                // Null is printed without quotes to tell it apart from a value that is the literal
                // text "null".
                return m_Name + "=null";
            }
            return m_Name + "=\"" + m_Value + "\"";
        }   // public override string ToString()

        /// <summary>
        /// The hash code for this record.
        /// </summary>
        public override int GetHashCode()
        {
           // Matches Equals, which compares name and value. Null counts as hash 0 and empty text
           // as its normal string hash, so null and "" differ.
           int result = (m_Name == null) ? 0 : m_Name.GetHashCode();
           int rvhc = (m_Value == null) ? 0 : m_Value.GetHashCode();
           // XOR makes the hash symmetric. A record named "a" with value "b" hashes the same as
           // one named "b" with value "a"; Equals still tells them apart.
           return result ^ rvhc;
        }

        /// <summary>
        /// Checks the input object for equality.
        /// </summary>
        public override bool Equals(object obj)
        {
           PoliciesRecord otherRecord = obj as PoliciesRecord;
           if (otherRecord == null) return false;
           // String == is ordinal and case-sensitive, so "Yes" and "yes" are different values
           // here, even though both read as true.
           return (otherRecord.Name == m_Name)
               && (otherRecord.Value == m_Value);
        }
        #region Methods
        /// <summary>
        /// Gets the value of the policy, as integer.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if the value cannot be translated into an integer.</param>
        /// <returns>Value as integer.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public int GetValueAsInteger(int defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            int rvValue;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " +7 "
            // reads as 7. Decimals such as "7.0" and out-of-range values such as "3000000000" fall
            // back to the default.
            if (!Int32.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out rvValue))
            {
                return defaultValue;
            }
            return rvValue;
        }
        /// <summary>
        /// Gets the value of the policy, as floating point.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if the value cannot be translated into a floating point number.</param>
        /// <returns>Value as floating point.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public double GetValueAsDouble(double defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            double rvValue;
            // NumberStyles.Any also accepts thousands separators, exponents and parentheses.
            // Example: "1,234.5" reads as 1234.5 and "1e3" as 1000.
            if (!Double.TryParse(m_Value, NumberStyles.Any, CultureInfo.InvariantCulture, out rvValue))
            {
                return defaultValue;
            }
            return rvValue;
        }
        /// <summary>
        /// Gets the value of the policy, as Guid.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if the value cannot be translated into a GUID.</param>
        /// <returns>Value as GUID.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public Guid GetValueAsGuid(Guid defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            Guid rvValue;
            // Accepts the usual GUID text formats. Anything else returns the default instead of
            // throwing.
            if (!Guid.TryParse(m_Value, out rvValue))
            {
                return defaultValue;
            }
            return rvValue;
        }
        /// <summary>
        /// Gets the value of the policy, as boolean.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value
        /// present in the policy or if the string value cannot be interpreted
        /// as a boolean value.</param>
        /// <returns>Value as boolean:
        /// Strings interpreted as <c>true</c> boolean value are "yes", "y" or "on",
        /// case-insensitive; or a non-zero number.
        /// <para>Strings interpreted as <c>false</c> boolean value are "no", "n" or "off"
        /// case-insensitive; or a zero number.</para>
        /// <para>Returns <paramref name="defaultValue"/> if no value was present.</para></returns>
        public bool GetValueAsBool(bool defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            // Lowering with the invariant culture makes "YES", "Yes" and "yes" compare equal on
            // every locale.
            string value = m_Value.ToLowerInvariant();
            // The words are checked before numbers, so "y" never reaches the integer parse.
            if ((value == "yes") || (value == "y") || (value == "on"))
            {
                return true;
            }
            if ((value == "no") || (value == "n") || (value == "off"))
            {
                return false;
            }
            int intValue;
            // Parses the original text, not the lowered copy. For digits this makes no difference.
            if (!Int32.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                return defaultValue;
            }
            // Any non-zero number is true. Example: "2" and "-1" both give true, and "0" gives
            // false.
            return (0 != intValue);
        }
        /// <summary>
        /// Gets the value of the policy, as URI.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if the value cannot be translated into a URI.</param>
        /// <returns>Value as URI.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public Uri GetValueAsUri(Uri defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            // Only text that is an absolute URI succeeds. Anything that makes the constructor
            // throw returns the default.
            try
            {
                return new Uri(m_Value);
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Gets the value of the policy, as DateTime.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if no valid DateTime value could not be parsed from the string.</param>
        /// <returns>Value as DateTime.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public DateTimeOffset GetValueAsDateTime(DateTimeOffset defaultValue)
        {
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            // TryParse reports failure by its result; the surrounding catch means that any
            // exception also ends in the default.
            try
            {
                DateTimeOffset dateVal;
                // A null provider means the current culture is used for formats other than the
                // round-trip one. Text written with "o" parses the same way on every locale.
                if (DateTimeOffset.TryParse(m_Value, null, DateTimeStyles.RoundtripKind, out dateVal))
                {
                    return dateVal;
                }
            }
            catch
            {
            }
            return defaultValue;
        }
        /// <summary>
        /// Gets the value of the policy, as TimeRange.
        /// </summary>
        /// <param name="defaultValue">Value to return if there is no value present
        /// in the policy or if no valid TimeRange text could be parsed from the string.</param>
        /// <returns>Value as TimeRange.
        /// Returns <paramref name="defaultValue"/> if no value was present.</returns>
        public TimeRange GetValueAsTimeRange(TimeRange defaultValue)
        {
            // The TryParse result is null both for missing text and for unparsable text, and
            // either case returns the default.
            TimeRange rvVal = TimeRange.TryParse(m_Value);
            if (rvVal == null)
            {
                return defaultValue;
            }
            return rvVal;
        }
        /// <summary>
        /// Gets the value of the policy, as enum.
        /// </summary>
        /// <typeparam name="T">Specific enum type to translate into.</typeparam>
        /// <param name="defaultValue">Value to return if there is no value
        /// present in the policy or if the string value cannot be translated
        /// into that enum.</param>
        /// <param name="ignoreCase">Flag whether to ignore case differences
        /// when comparing the value.
        /// Usually this is 'true' for GUI contexts, otherwise 'false'.</param>
        /// <param name="culture">The culture context to use when comparing
        /// the string value.</param>
        /// <returns>Value as enum.
        /// Returns <paramref name="defaultValue"/>
        /// if no valid value was present.</returns>
        public T GetValueAsEnum<T>(T defaultValue, bool ignoreCase, CultureInfo culture) where T: struct
        {
            Type enumType = typeof(T);
            // The struct constraint cannot limit T to enums, so this is checked at run time. For
            // example, int throws here.
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("T must be an enum type (is " + enumType.Name +")");
            }
            // The type check comes first, so a non-enum T throws even when no value is stored.
            if (string.IsNullOrEmpty(m_Value))
            {
                return defaultValue;
            }
            // Only member names are matched. Numeric text such as "1" matches no name and returns
            // the default. For a flags enum, a combined name such as "A, B" matches only if it is
            // a defined member.
            foreach (T enumValue in Enum.GetValues(enumType))
            {
                // With ignoreCase true, "mostrecentuser" matches MostRecentUser. If two members
                // share a numeric value, ToString may give the same name for both.
                if (0 == string.Compare(enumValue.ToString(), m_Value, ignoreCase, culture))
                {
                    return enumValue;
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Gets the value of the policy, as enum.
        /// </summary>
        /// <typeparam name="T">Specific enum type to translate into.</typeparam>
        /// <param name="defaultValue">Value to return if there is no value
        /// present in the policy or if the string value cannot be translated
        /// into that enum.</param>
        /// <returns>Value as enum.
        /// Returns <paramref name="defaultValue"/>
        /// if no valid value was present.</returns>
        public T GetValueAsEnum<T>(T defaultValue) where T: struct
        {
            // Defaults to a case-insensitive, invariant-culture compare.
            return GetValueAsEnum(defaultValue, true, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Get the value as enum while serializing the enum with constant value.
        /// </summary>
        /// <typeparam name="T">Specific enum type to translate into.</typeparam>
        /// <returns>Value as enum wrapped into <see cref="EnumSerializationAdapter" />.
        ///</returns>
        public EnumSerializationAdapter<T> GetValueAsEnumWithRoundTrip<T>()
        {
            // The adapter is built from the stored text. A null value is passed through to the
            // adapter unchanged.
            return new EnumSerializationAdapter<T>(m_Value);
        }
        /// <summary>
        /// Create an instance with construction by enum value.
        /// The value is taken with ToString, which is locale-dependant.
        /// </summary>
        /// <typeparam name="T">Specific enum type to translate into.</typeparam>
        /// <param name="name">Name of the policy.</param>
        /// <param name="value">Value to represent in string, as result of
        /// value.ToString().</param>
        /// <returns>Newly constructed policies record.</returns>
        public static PoliciesRecord CreateEnumPoliciesRecord<T>(string name, T value) where T: struct
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("T must be an enum type (is " + enumType.Name +")");
            }
            if (null == name)
            {
                throw new ArgumentNullException("name");
            }
            // Stores the enum name, which GetValueAsEnum matches back by name. A value with no
            // defined member is written as its number and reads back as the default.
            return new PoliciesRecord(name, value.ToString());
        }
        /// <summary>
        /// Create an instance with construction by enum value.
        /// The value is taken with ToString, which is locale-dependant.
        /// </summary>
        /// <typeparam name="T">Specific enum type to translate into.</typeparam>
        /// <param name="name">Name of the policy.</param>
        /// <param name="value">Value to represent in string, as produced by
        /// <see cref="GetValueAsEnumWithRoundTrip{T}" />.</param>
        /// <returns>Newly constructed policies record.</returns>
        public static PoliciesRecord CreateEnumPoliciesRecordWithRoundTrip<T>(string name, EnumSerializationAdapter<T> value)
        {
            if (null == name)
            {
                throw new ArgumentNullException("name");
            }
            // Cast to object so the null check is a reference test, whatever operators the adapter
            // type defines. A missing adapter gives a record with a null value.
            if (null == value)
            {
                return new PoliciesRecord(name, (string)null);
            }
            // Stores the adapter's ValueName, the same text GetValueAsEnumWithRoundTrip passes
            // back into an adapter.
            return new PoliciesRecord(name, value.ValueName);
        }
        #endregion Methods

        /// <summary>
        /// The name of the policy.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember(MemberName = "Name")]
        private string m_Name;
        /// <summary>
        /// The value of the policy.
        /// </summary>
        [CmDataMember(MemberName = "Value")]
        [ProtoMember(2)]
        private string m_Value;
    }   // public class PoliciesRecord
}   // namespace
