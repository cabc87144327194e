using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Common.Serialization;

using ProtoBuf;

// ReSharper disable ForCanBeConvertedToForeach

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represents a collection of user-defined policies. 
    /// The same class is used to carry a set of policies defined at a specific organizational level.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    [CmDataContract]
    public class PoliciesSet
    {
        /// <summary>
        /// Creates a new instance of <see cref="PoliciesSet"/> class.
        /// </summary>
        public PoliciesSet()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PoliciesSet"/> class and initializes it with values from another set.
        /// </summary>
        /// <param name="other"> Other set to initialize contents from. </param>
        public PoliciesSet(PoliciesSet other)
        {
            // Merge skips a null source and records with null values, so copying from null leaves
            // this set empty rather than throwing.
            Merge(other);
        }

        /// <summary>
        /// Gets or sets the value of the specified record. 
        /// Returns <c>null</c> if the record is not found. 
        /// Setting value to <c>null</c> removes the record from the set.
        /// To add an empty string value, you need to <see cref="AddStringValue(string, string)"/> method.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <returns> Value of the record or <c>null</c> if the record is not found. </returns>
        public string this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException("name");
                }
                PoliciesRecord record;
                // Name lookup uses the dictionary's default ordinal comparer, so names differing
                // only in case are separate records.
                if (m_Records.TryGetValue(name, out record))
                {
                    return record.Value;
                }
                return null;
            }
            set
            {
                if (name == null)
                {
                    throw new ArgumentNullException("name");
                }
                if (value == null)
                {
                    // Removing a name that is absent is a no-op, so assigning null to an unknown
                    // name never throws.
                    m_Records.Remove(name);
                }
                else
                {
                    // A new record replaces any existing one, so the record keeps the latest name
                    // and value together.
                    m_Records[name] = new PoliciesRecord(name, value);
                }
            }
        }

        /// <summary>
        /// Gets an enumerable collection of all records in this set.
        /// </summary>
        public IEnumerable<PoliciesRecord> Records
        {
            get
            {
                return m_Records.Values;
            }
        }

        /// <summary>
        /// Adds a record with string value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> String value of the record </param>
        public void AddStringValue(string name, string value)
        {
            // Unlike the indexer, this stores a null value as a record instead of removing the
            // name; a null name throws from the dictionary.
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as a string. 
        /// If the record is not found or has no valid string value (Value is null) then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value (Value is null). 
        /// </param> 
        /// <returns> Value of the record as a string or defaultValue. </returns>
        public string GetStringValue(string name, string defaultValue)
        {
            PoliciesRecord record;
            // A record that is present but holds a null value returns null here, not defaultValue,
            // despite the summary.
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.Value;
        }

        /// <summary>
        /// Returns <c>true</c> if a record with the specified name is present in this set and its string value equals the specified compareValue.
        /// <paramref name="compareValue"/> and the record value are compared by using <c>string.Compare</c> method.
        /// </summary>
        /// <param name="name"> Name of the record to compare. </param>
        /// <param name="compareValue"> String value to compare with the record value. </param>
        /// <param name="ignoreCase"> <c>true</c> to ignore case; <c>false</c> to be case-sensitive. </param>
        /// <param name="culture">
        /// An object that supplies culture-specific comparison information. If culture is <c>null</c>, the current culture is used.
        /// </param>
        /// <returns> <c>true</c> if there is a record with the specified name and its value matches the compareValue, <c>false</c> otherwise. </returns>
        public bool HasStringValue(string name, string compareValue, bool ignoreCase, CultureInfo culture)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return false;
            }
            // The shown overload passes the invariant culture and ignores case, so "TRUE" matches
            // a stored "true"; a null stored value matches only a null compareValue.
            return (string.Compare(compareValue, record.Value, ignoreCase, culture) == 0);
        }

        /// <summary>
        /// Returns <c>true</c> if a record with the specified name is present in this set and its string value equals the specified compareValue.
        /// <paramref name="compareValue"/> and the record value are compared by using <c>string.Compare</c> method and ignoring case.
        /// </summary>
        /// <param name="name"> Name of the record to compare. </param>
        /// <param name="compareValue"> String value to compare with the record value. </param>
        /// <returns> <c>true</c> if there is a record with the specified name and its value matches the compareValue, <c>false</c> otherwise. </returns>
        public bool HasStringValue(string name, string compareValue)
        {
            return HasStringValue(name, compareValue, true, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds a record with integer value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Integer value to add. </param>
        public void AddIntValue(string name, int value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as an integer. 
        /// If the record is not found or has an invalid integer value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name">  Name of the record. </param>
        /// <param name="defaultValue"> Value to return if the set does not contain a record with the specified name or the record has an invalid value. </param> 
        /// <returns> Value of the record as an integer or defaultValue. </returns>
        public int GetIntValue(string name, int defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsInteger(defaultValue);
        }

        /// <summary>
        /// Adds a record with double value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Double value to add. </param>
        public void AddDoubleValue(string name, double value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as a double. 
        /// If the record is not found or has an invalid double value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as a double or defaultValue. </returns>
        public double GetDoubleValue(string name, double defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsDouble(defaultValue);
        }

        /// <summary>
        /// Adds a record with Uri value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Uri value to add. </param>
        public void AddUriValue(string name, Uri value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as an Uri object. 
        /// If the record is not found or has an invalid Uri value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as an Uri object or defaultValue. </returns>
        public Uri GetUriValue(string name, Uri defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsUri(defaultValue);
        }

        /// <summary>
        /// Adds a record with bool value to the set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Bool value to add. </param>
        public void AddBoolValue(string name, bool value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as a bool. 
        /// If the record is not found or has an invalid bool value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as a bool or defaultValue. </returns>
        public bool GetBoolValue(string name, bool defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsBool(defaultValue);
        }

        /// <summary>
        /// Adds a record with DateTimeOffset value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> DateTimeOffset value to add. </param>
        public void AddDateTimeValue(string name, DateTimeOffset value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as a DateTimeOffset object. 
        /// If the record is not found or has an invalid DateTimeOffset value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as a DateTimeOffset object or defaultValue. </returns>
        public DateTimeOffset GetDateTimeValue(string name, DateTimeOffset defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsDateTime(defaultValue);
        }

        /// <summary>
        /// Adds a record with TimeRange value to this set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> TimeRange object to add. </param>
        public void AddTimeRangeValue(string name, TimeRange value)
        {
            m_Records[name] = new PoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as a TimeRange object. 
        /// If the record is not found or has an invalid TimeRange value then the specified defaultValue is returned.
        /// </summary>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as a TimeRange object or defaultValue. </returns>
        public TimeRange GetTimeRangeValue(string name, TimeRange defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsTimeRange(defaultValue);
        }

        /// <summary>
        /// Adds an enum value to the set. If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <typeparam name="T"> Enum type. </typeparam>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Enum value to add. </param>
        public void AddEnumValue<T>(string name, T value) where T : struct
        {
            // Enum records are built through a factory rather than a constructor overload because
            // the value is a generic struct.
            m_Records[name] = PoliciesRecord.CreateEnumPoliciesRecord(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as an enum value of type T. 
        /// If the record is not found or has an invalid enum value then the specified defaultValue is returned.
        /// </summary>
        /// <typeparam name="T"> Enum type. </typeparam>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as an enum value of type T or defaultValue. </returns>
        public T GetEnumValue<T>(string name, T defaultValue) where T : struct
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsEnum(defaultValue);
        }

        /// <summary>
        /// Returns value of a record with specified name as an enum value of type T. 
        /// If the record is not found or has an invalid enum value then the specified defaultValue is returned.
        /// Uses the supplied ignoreCase and culture overrides when parsing the enum string.
        /// </summary>
        /// <typeparam name="T"> Enum type. </typeparam>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param>
        /// <param name="ignoreCase"> <c>true</c> to ignore case; <c>false</c> to regard case. </param>
        /// <param name="culture"> 
        /// <see cref="CultureInfo"/> The culture to use to convert the string to an enum value.
        /// </param>
        /// <returns> Value of the record as an enum value of type T or defaultValue. </returns>
        public T GetEnumValue<T>(string name, T defaultValue, bool ignoreCase, CultureInfo culture) where T : struct
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                return defaultValue;
            }
            return record.GetValueAsEnum(defaultValue, ignoreCase, culture);
        }

        /// <summary>
        /// Adds an enum value with round-trip capability to the set. 
        /// If the set contains a record with the same name, it is replaced with the new one.
        /// </summary>
        /// <typeparam name="T"> Enum type. </typeparam>
        /// <param name="name"> Name of the record. </param>
        /// <param name="value"> Enum value with round-trip capability to add. </param>
        public void AddEnumValueWithRoundTrip<T>(string name, EnumSerializationAdapter<T> value)
        {
            m_Records[name] = PoliciesRecord.CreateEnumPoliciesRecordWithRoundTrip(name, value);
        }

        /// <summary>
        /// Returns value of a record with specified name as an enum value of type T with round-trip capability. 
        /// If the record is not found or has an invalid enum value then the specified defaultValue is returned with round-trip capability.
        /// </summary>
        /// <typeparam name="T"> Enum type. </typeparam>
        /// <param name="name"> Name of the record. </param>
        /// <param name="defaultValue"> 
        /// Value to return if the set does not contain a record with the specified name or the record has an invalid value. 
        /// </param> 
        /// <returns> Value of the record as an enum value of type T with round-trip capability or defaultValue. </returns>
        public EnumSerializationAdapter<T> GetEnumValueWithRoundTrip<T>(string name, T defaultValue)
        {
            PoliciesRecord record;
            if (!m_Records.TryGetValue(name, out record))
            {
                // A missing record still yields an adapter wrapping the default, so callers never
                // receive null.
                return new EnumSerializationAdapter<T>(defaultValue);
            }
            // The stored text is handed to the record for conversion; defaultValue is not passed,
            // so it does not take part when the record exists.
            return record.GetValueAsEnumWithRoundTrip<T>();
        }

        /// <summary>
        /// Removes the record with specified name from the set, if the set contains such record.
        /// </summary>
        /// <param name="name"> Name of the record to remove. </param>
        /// <returns> <c>true</c> if record is removed; <c>false</c> otherwise. </returns>
        public bool RemoveRecord(String name)
        {
            // The field is initialized inline, but protobuf-net deserialization may leave it
            // unset, so this guard returns false instead of throwing.
            if (m_Records == null)
            {
                return false;
            }
            return m_Records.Remove(name);
        }

        /// <summary>
        /// Determines whether the set contains a record with  the specified name.
        /// </summary>
        /// <param name="name"> Name of the record to check. </param>
        /// <returns> <c>true</c> if the set contains a record with the specified name; <c>false</c> otherwise. </returns>
        public bool ContainsRecord(String name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Throws for a null name, while the typed getters rely on the dictionary to throw
            // instead.
            return m_Records.ContainsKey(name);
        }

        /// <summary>
        /// Copies all records from the specified policies set into this one.
        /// </summary>
        /// <param name="other"> Another <see cref="PoliciesSet"/> to save records from. </param>
        public void Merge(PoliciesSet other)
        {
            if (other == null)
            {
                return;
            }
            // Merging a set into itself returns early; otherwise removing records while
            // enumerating its own values would throw.
            if (other == this)
            {
                return;
            }
            foreach (var record in other.m_Records.Values)
            {
                // A null-valued record in the source deletes the same name here, so merging can
                // clear values as well as set them.
                if (record.Value == null)
                {
                    m_Records.Remove(record.Name);
                }
                else
                {
                    // Value in the collection may be overwritten if there is another value with the same key 
                    // (which may well be a valid scenario) 
                    m_Records[record.Name] = record;
                }
            }
        }

        /// <summary>
        /// Copies values of specified records from the supplied policies set into this one.
        /// </summary>
        /// <param name="policiesSetFrom"> Policies set to copy records from. </param>
        /// <param name="recordNames"> A list of names of records to copy. </param>
        public void CopyPolicyFrom(PoliciesSet policiesSetFrom, params string[] recordNames)
        {
            if (policiesSetFrom == null)
            {
                throw new ArgumentNullException("policiesSetFrom");
            }
            foreach (var recordName in recordNames)
            {
                // A name missing from the source returns null through the indexer, which removes
                // it here; copying therefore mirrors absence too.
                this[recordName] = policiesSetFrom[recordName];
            }
        }

        /// <summary>
        /// If policies set contains at least one record from recordsNames it copies all records from the supplied name set into this one. Return true if supplied policiesSetFrom contains at least record from the record names set, otherwise false.
        /// </summary>
        public bool CopyPolicyIfExistsFrom(PoliciesSet policiesSetFrom, params string[] recordNames)
        {
            if (policiesSetFrom == null)
            {
                throw new ArgumentNullException("policiesSetFrom");
            }
            bool recordContains = false;
            // Only presence is checked; a present record with a null value still counts and will
            // then remove that name here.
            foreach (var recordName in recordNames)
            {
                if (policiesSetFrom.ContainsRecord(recordName))
                {
                    recordContains = true;
                    break;
                }
            }
            if (!recordContains)
            {
                return false;
            }
            // Every listed name is copied, including ones missing from the source, which are
            // removed from this set.
            CopyPolicyFrom(policiesSetFrom, recordNames);
            return true;
        }

        /// <summary>
        /// A collection of all records in this set.
        /// </summary>
        [CmDataMember(MemberName = "Records", KnownType = typeof(PoliciesRecord))]
        [ProtoMember(1)]
        private Dictionary<string, PoliciesRecord> m_Records = new Dictionary<string, PoliciesRecord>();
    }
}
