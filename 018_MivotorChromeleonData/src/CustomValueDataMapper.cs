/*
 * Copies custom field values between typed value objects (numeric, string or date/time) and flat
 * transfer records that hold separate numeric, string and date columns. TransferToObject looks up
 * the target value in a collection by the record's mapping name and writes the matching column
 * into it. ObjectToTransfer builds a record from one value, fills the column for its kind and also
 * writes an invariant-culture text form. Type identifiers are resolved through
 * ValueTypeCollection.KnownTypes in both directions.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Transactions;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Common;
    using log4net;

    /// <summary>
    /// Translates values from a database-specific value to a 
    /// database-independant custom field value.
    /// </summary>    
    internal class CustomValueDataMapper
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(CustomValueDataMapper)));
        /// <summary>
        /// Initializes a new instance of CustomValueDataMapper class      
        /// </summary>       
        public CustomValueDataMapper()
        {
        }

        /// <summary>
        /// Transfer a single custom field value from a data-transfer object (DTO) as stored in an database, to a permanent object
        /// </summary>
        /// <param name="value">value transfer object</param>
        /// <param name="valueCollection">instance of CustomValueCollection</param>        
        public void TransferToObject(CustomValueTransferData value, ICustomFieldValueCollection valueCollection)
        {
            // Records whose mapping name is not present in the collection are skipped without any
            // message.
            if (valueCollection.ContainsMappingName(value.FieldMappingName))
            {
                var valueType = ValueTypeCollection.KnownTypes[value.ValueType].ClassType;

                var itemValue = valueCollection.GetByMappingName(value.FieldMappingName).Value;
                // At most one of these three casts succeeds; a value of any other kind falls
                // through every branch below and is left unchanged.
                var numericValue = itemValue as NumericValue;
                var stringValue = itemValue as StringValue;
                var dateValue = itemValue as DateTimeValue;
                var type = itemValue.ChromeleonType.GetType();

                try
                {
                    // The column is chosen by the runtime kind of the existing value object, not
                    // by the ValueType stored in the record.
                    if(null != numericValue)
                    {
                        numericValue.Value = value.NumericValue;
                    }
                    else if (null != stringValue)
                    {
                        stringValue.Value = value.StringValue;
                    }
                    else if (null != dateValue)
                    {
                        dateValue.Value = value.DateTimeValue;
                    }
                }
                catch (ArgumentException e)
                {
                    // The message is built before the fallback below runs, so it is logged even
                    // though the value is kept.
                    String errorMsg = String.Format( "Custom Variable has corrupted data. \n FieldMappingName: {0}, \n Value: {1}, \n Error message: {2} ",
                                                     value.FieldMappingName, value.NumericValue, e.Message);
                    // When the checked setter rejects the stored value with ArgumentException, the
                    // same raw value is written through UncheckedValue instead. The loaded data is
                    // therefore preserved rather than dropped, and the problem is only logged.
                    if (null != numericValue)
                    {
                        numericValue.UncheckedValue = value.NumericValue;
                    }
                    else if (null != stringValue)
                    {
                        stringValue.UncheckedValue = value.StringValue;
                    }
                    else if (null != dateValue)
                    {
                        dateValue.UncheckedValue = value.DateTimeValue;
                    }
                    s_Log.Error(errorMsg);
                }
            }
        }
        /// <summary>
        /// Transfer a single custom field value to a data-transfer object (DTO) for storing in an database
        /// </summary>
        /// <param name="value">custom field value</param>        
        /// <returns>value transfer object</returns>
        public CustomValueTransferData ObjectToTransfer(ICustomFieldValue value)
        {
            var itemValue = value.Value;
            var type = itemValue.ChromeleonType;
            // The type identifier comes from the runtime type of the value's ChromeleonType, so
            // that type must be registered in KnownTypes.
            ValueTypeId valueType = ValueTypeCollection.KnownTypes[type.GetType()].ValueTypeId;
            String fieldMappingName = value.CustomField.MappingName;
            // An unset value leaves both nullable columns null and the string column empty rather
            // than null.
            Double? numericValue = null;
            String stringValue = String.Empty;
            DateTime? dateTimeValue = null;

            var p_NumericValue = itemValue as NumericValue;
            var p_StringValue = itemValue as StringValue;
            var p_DateTimeValue = itemValue as DateTimeValue;
            if (p_NumericValue != null)
            {
                if (p_NumericValue.Value != null)
                {
                    numericValue = p_NumericValue.Value;
                    // A numeric value is also stored as invariant-culture text, so the text column
                    // reads the same regardless of the current culture.
                    stringValue = p_NumericValue.ToString(NumericFormatInfo.InvariantCultureFormat);
                }
            }
            else if (p_StringValue != null)
            {
                if (p_StringValue.Value != null)
                {
                    stringValue = p_StringValue.Value;
                }
            }
            else if (p_DateTimeValue != null)
            {
                if (p_DateTimeValue.Value != null)
                {
                    dateTimeValue = p_DateTimeValue.Value;
                    // The format is a four-digit year, month, day, 24-hour time and milliseconds.
                    // The colons are escaped so they stay literal characters instead of being
                    // treated as the time separator.
                    stringValue = dateTimeValue.Value.ToString("yyyy-MM-dd HH\\:mm\\:ss.fff", CultureInfo.InvariantCulture);
                }
            }
            
            // Convert the object to DTO            
            CustomValueTransferData dto = new CustomValueTransferData
                                          {
                                              FieldMappingName = fieldMappingName,
                                              ValueType = valueType,
                                              NumericValue = numericValue,
                                              StringValue = stringValue,
                                              DateTimeValue = dateTimeValue
                                          };
            return dto;
        }    
    }
}
