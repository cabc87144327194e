/*
 * Maps Atlas workbook column IDs onto the public properties of a data type T, creates Chromeleon
 * custom fields for the columns that resolve, and later copies property values into those fields.
 * CreateCustomFields resolves each ID through ColumnIDAttribute redirections and matches the
 * result against the workbook's extended dictionary for one table. It also sets numeric precision
 * from the dictionary display format. PopulateCustomFields reads each field's MappingName as a
 * property name on the data object and stores the value under the field's ShortName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal static class CustomFieldGenerator
    {
        /// <summary>
        /// Property lookups by column ID ignore case and see only public instance properties.
        /// </summary>
        const BindingFlags PropertyBindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;

        /// <summary>
        /// Follows redirections: a found property whose ColumnIDAttribute gives an ID that is not
        /// information-only makes that ID the next property name to look up. The loop ends in three
        /// cases. If a lookup finds no property, propertyInfo is null and both IDs reset to
        /// columnID. If a property has no attribute ID, both IDs are columnID. At an
        /// information-only attribute, id keeps the name reached and alternateID gets the
        /// attribute's ID. Example: X redirects to Y, and Y's information-only attribute gives Z,
        /// so id is Y and alternateID is Z.
        /// </summary>
        private static void GetPropertyInfo(string columnID, Type type, out PropertyInfo propertyInfo, out string id, out string alternateID)
        {
            id = columnID;
            while (true)
            {
                propertyInfo = type.GetProperty(id, PropertyBindingFlags);
                if (propertyInfo == null)
                {
                    id = columnID;
                    alternateID = columnID;
                    break;
                }

                var isInfo = ColumnIDAttribute.UseInformationOnly(propertyInfo);
                string newID = ColumnIDAttribute.GetColumnID(propertyInfo);
                if (newID == null)
                {
                    id = columnID;
                    alternateID = columnID;
                    break;
                }

                if (isInfo)
                {
                    alternateID = newID;
                    break;
                }

                id = newID;
            }
        }

        public static void CreateCustomFields<T>(ICustomFieldCollection fieldCollection, WorkbookData workbook, uint tableID, IEnumerable<string> columnIDs)
        {
            if (fieldCollection == null || workbook == null)
            {
                return;
            }

            var type = typeof(T);
            var columns = workbook.ExtendedDictionary.FilterByTableId(tableID);
            foreach (var columnID in columnIDs)
            {
                PropertyInfo propertyInfo;
                string id, alternateID;
                GetPropertyInfo(columnID, type, out propertyInfo, out id, out alternateID);
                if (propertyInfo == null)
                {
                    continue;
                }

                // The dictionary is searched by alternateID, while the field itself is created
                // under id.
                var column = GetColumnByColumnID(columns, alternateID);
                if (column == null)
                {
                    continue;
                }

                var propertyType = propertyInfo.PropertyType;
                var fieldId = id;
                var fieldName = column.ColumnName;
                var fieldDescription = fieldName;

                // Drop "ISTD_CONCX" for vendor defined columns (broken data from Atlas; MZin 296066)
                if (fieldName == "Dummy Name" &&  type == typeof(cfs_vsam_data) && columnID.StartsWith("ISTD_CONC", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                ICustomField field;
                // The field ID comes from the resolved property chain; the name and description
                // both come from the dictionary column name.
                CustomFieldManager.TryGetOrCreateCustomFieldFromType(fieldCollection, fieldId, fieldName, fieldDescription, propertyType, out field);

                var dataFieldNumeric = field.TypeDefinition as TypeNumeric;
                // Digit precision is applied only to numeric fields backed by a double property.
                if (dataFieldNumeric == null || propertyType != typeof(double))
                {
                    continue;
                }

                var extendedDisplayInformation = workbook.ExtendedDictionaryDisplayInformation;
                var extDispInfo = extendedDisplayInformation.Where(entry => entry.ColumnId.Equals(id, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (extDispInfo != null)
                {
                    // Digits come from the first run of decimal digits in the display format. "F3"
                    // gives 3, and a format with no digits keeps 6. A digit run too large for int
                    // makes TryParse leave 0.
                    var regex = new Regex(@"\d+");
                    var match = regex.Match(extDispInfo.DispFormat);
                    var result = 6;

                    if (match.Success)
                    {
                        int.TryParse(match.Value, out result);
                    }

                    dataFieldNumeric.Digits = result;
                }
            }
        }

        public static void PopulateCustomFields<T>(ICustomFieldValueCollection valueCollection, T data)
        {
            var type = typeof(T);
            foreach (var cusVal in valueCollection)
            {
                // Each value is handled on its own, so an exception for one field skips only that
                // field.
                try
                {
                    var columnID = cusVal.CustomField.ShortName;
                    var propertyName = cusVal.CustomField.MappingName;
                    
                    var prop = type.GetProperty(propertyName, PropertyBindingFlags);
                    if (prop != null)
                    {
                        // The value is read from the property named by MappingName but stored
                        // under the ShortName key.
                        var value = prop.GetValue(data, null);
                        CustomFieldManager.TryPopulateCustomField(valueCollection, columnID, value);
                    }
                }
                catch
                {
                    // Ignore
                }
            }
        }

        private static cfs_exdd_data GetColumnByColumnID(IEnumerable<cfs_exdd_data> columns, string columnID)
        {
            // Returns the first case-insensitive match, or null when the column is absent.
            return columns.Where(column => string.Equals(column.ColumnId, columnID, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }
    }
}
