/*
 * Carries one injection property for serialization and hashing: a record type that marks a
 * standard property, a user-defined single value or a user-defined list, plus a mapping name and a
 * text, numeric and date value. The formatted WriteTo renders everything as strings under its own
 * literal labels. The structured WriteTo and ReadFrom share the key names held in the Property
 * fields and read and write the fields in the same order. AddToHash feeds the same five items to
 * the hash writer in a fixed order.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;
using Mivotor.Common.Utilities;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Type Container for Injection Information
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class InjectionPropertiesInfoEntry : ICmFormattedSerializable, Mivotor.Chromeleon.Common.IHashable
    {
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Record type
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum RecordType
        {
            /// <summary>
            /// These numbers are what gets stored, since both writers and ReadFrom convert RecType
            /// to and from int; renumbering breaks entries already stored.
            /// </summary>
            StandardProperty = 0,
            UserDefinedSingleValue = 1,
            UserDefinedList = 2,
        };

        /// <summary>
        /// Record type of this entry
        /// </summary>
        public RecordType RecType { get; set; }
        public string MappingName { get; set; }
        public StringValue FieldStringValue { get; set; }
        public NumericValue FieldNumericValue { get; set; }
        public DateTimeValue FieldDateTimeValue { get; set; }

        /// <summary>
        /// Construct a standard property entry with empty values
        /// </summary>
        public InjectionPropertiesInfoEntry()
            : this(RecordType.StandardProperty, string.Empty, new StringValue(), new NumericValue(), new DateTimeValue())
        {
        }

        /// <summary>
        /// Key names for the structured WriteTo and ReadFrom. They are public instance fields, so
        /// each entry holds its own copy, and changing one affects only how that instance reads and
        /// writes.
        /// </summary>
        public string PropertyFieldRecordType = "FieldRecordType";
        public string PropertyMappingName = "MappingName";
        public string PropertyFieldStringValue = "FieldStringValue";
        public string PropertyFieldNumericValue = "FieldNumericValue";
        public string PropertyFieldDateTimeValue = "FieldDateTimeValue";

        /// <summary>
        /// Construct with the given record type, mapping name and values
        /// </summary>
        /// <summary>An entry whose value is held as text (the numeric and date values stay empty).</summary>
        public InjectionPropertiesInfoEntry(RecordType type, string mappingname, StringValue stringvalue)
            : this(type, mappingname, stringvalue, new NumericValue(), new DateTimeValue())
        {
        }

        /// <summary>
        /// Values are stored as passed. Null is accepted, and the formatted WriteTo turns a null
        /// numeric or date value into an empty string.
        /// </summary>
        public InjectionPropertiesInfoEntry(RecordType type, string mappingname, StringValue stringvalue, NumericValue numvalue, DateTimeValue datevalue)
        {
            this.RecType = type;
            this.MappingName = mappingname;
            this.FieldStringValue = stringvalue;
            this.FieldNumericValue = numvalue;
            this.FieldDateTimeValue = datevalue;
        }

        #region Serialization code

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The invariant culture keeps the record number plain, so UserDefinedList is written
            // as "2". These labels differ from the structured key names, for example
            // FieldMappingName against MappingName.
            target.WriteProperty("RecordType", ((int)RecType).ToString(CultureInfo.InvariantCulture));
            target.WriteProperty("FieldMappingName", MappingName);
            target.WriteProperty("FieldStringValue", (string)FieldStringValue);
            target.WriteProperty("FieldNumericValue", FieldNumericValue != null ? FieldNumericValue.ToString() : string.Empty);
            target.WriteProperty("FieldDateTimeValue", FieldDateTimeValue != null ? FieldDateTimeValue.ToString() : string.Empty);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            int rectype;
            source.ReadInteger(this.PropertyFieldRecordType, out rectype, true);
            // The cast does no range check, so a stored 5 becomes an undefined RecordType value
            // instead of failing.
            this.RecType = (RecordType)rectype;

            string mappingname;
            source.ReadString(PropertyMappingName, out mappingname, true);
            this.MappingName = mappingname;

            this.FieldStringValue = source.ReadKnownObject<StringValue>(PropertyFieldStringValue, true);
            this.FieldNumericValue = source.ReadKnownObject<NumericValue>(PropertyFieldNumericValue, true);
            this.FieldDateTimeValue = source.ReadKnownObject<DateTimeValue>(PropertyFieldDateTimeValue, true);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Same keys and order as ReadFrom above.
            target.WriteInteger(this.PropertyFieldRecordType, (int)RecType);
            target.WriteString(PropertyMappingName, MappingName);
            target.WriteObject(PropertyFieldStringValue, FieldStringValue);
            target.WriteObject(PropertyFieldNumericValue, FieldNumericValue);
            target.WriteObject(PropertyFieldDateTimeValue, FieldDateTimeValue);
        }

        /// <summary>
        /// Built on the first call and reused afterwards; lists the three value types an entry can
        /// hold.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>() { 
                    typeof(StringValue), 
                    typeof(NumericValue),
                    typeof(DateTimeValue)
                };
            }
            return m_KnownTypeList;
        }
        #endregion

        /// <summary>
        /// <see cref="Mivotor.Chromeleon.Common.IHashable.AddToHash"/>
        /// </summary>
        public void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            // The write order is part of the hash: the same values written in another order give a
            // different hash.
            writer.WriteInt((int)RecType);
            writer.WriteString(MappingName);
            writer.WriteObject(FieldStringValue);
            writer.WriteObject(FieldNumericValue);
            writer.WriteObject(FieldDateTimeValue);
        }
    }
}
