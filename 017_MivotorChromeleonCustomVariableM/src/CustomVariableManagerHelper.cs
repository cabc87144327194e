using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Defines helper functions for CustomVariableManager
    /// </summary>
    public static class CustomVariableManagerHelper
    {
        /// <summary>
        /// Converter used to convert <see cref="CustomFieldValueType"/> into strings.
        /// </summary>
        private static readonly EnumDescriptionConverter s_ValueTypeConverter = new EnumDescriptionConverter(typeof(CustomFieldValueType));

        /// <summary>
        /// Define the custom field value type names
        /// </summary>
        private static readonly Dictionary<CustomFieldValueType, string> s_ValueType = new Dictionary<CustomFieldValueType, string>
                                                                                           {
                                                                                               { CustomFieldValueType.List, s_ValueTypeConverter.ConvertToString(CustomFieldValueType.List) },
                                                                                               { CustomFieldValueType.Formula, s_ValueTypeConverter.ConvertToString(CustomFieldValueType.Formula) },
                                                                                               { CustomFieldValueType.Numeric, s_ValueTypeConverter.ConvertToString(CustomFieldValueType.Numeric) },
                                                                                               { CustomFieldValueType.Text, s_ValueTypeConverter.ConvertToString(CustomFieldValueType.Text) },
                                                                                               { CustomFieldValueType.TimeDate, s_ValueTypeConverter.ConvertToString(CustomFieldValueType.TimeDate) }
                                                                                           };

        /// <summary>
        /// Waiting card label
        /// </summary>
        private static readonly string s_WaitingCard = "waiting";

        /// <summary>
        /// Error card label
        /// </summary>
        private static readonly string s_ErrorCard = "error";

        /// <summary>
        /// Data card label
        /// </summary>
        private static readonly string s_DataCard = "data";

        /// <summary>
        /// Event Manager for the validation event
        /// </summary>
        private static readonly DataEventManager<bool> s_ValidationEventManager = new DataEventManager<bool>();

        /// <summary>
        /// ErrorProvider
        /// </summary>
        private static readonly ErrorProvider s_ErrorProvider = new ErrorProvider();

        /// <summary>
        /// Gets the waiting card for the CustomVariableManagerBackstage
        /// </summary>
        public static string WaitingCard
        {
            get { return s_WaitingCard; }
        }

        /// <summary>
        /// Gets the error card for the CustomVariableManagerBackstage
        /// </summary>
        public static string ErrorCard
        {
            get { return s_ErrorCard; }
        }

        /// <summary>
        /// Gets the data card for the CustomVariableManagerBackstage
        /// </summary>
        public static string DataCard
        {
            get { return s_DataCard; }
        }

        /// <summary>
        /// Gets the customfield type definition name.
        /// </summary>
        /// <param name="customField">The customfield</param>
        /// <returns>The type definition name in the form of CustomFieldValueType</returns>
        /// <exception cref="ArgumentNullException">customField</exception>
        public static string GetTypeDefinitionName(this ICustomField customField)
        {
            if (customField == null)
            {
                throw new ArgumentNullException("customField");
            }

            // Get the type definition from the custom field
            if (!customField.TypeDefinitionCollection.ContainsKey(customField.MappingName))
            {
                throw new ArgumentOutOfRangeException("customField");
            }

            // The key is known to exist here, so this lookup cannot throw KeyNotFoundException.
            IType type = customField.TypeDefinitionCollection[customField.MappingName];
            ITypeNumeric typeNumeric = type as ITypeNumeric;
            // A numeric type with no Range is reported as List, and only one with a Range is
            // reported as Numeric.
            if (typeNumeric != null)
            {
                if (typeNumeric.Range == null)
                {
                    return s_ValueType[CustomFieldValueType.List];
                }
                else
                {
                    return s_ValueType[CustomFieldValueType.Numeric];
                }
            }
            else
            {
                ITypeString typeString = type as ITypeString;
                if (typeString != null)
                {
                    // A string type counts as Formula only when its items are report definitions;
                    // any other string type is Text.
                    if (customField.ValueItemType == typeof(IReportDefinition))
                    {
                        return s_ValueType[CustomFieldValueType.Formula];
                    }
                    else
                    {
                        return s_ValueType[CustomFieldValueType.Text];
                    }
                }
                else
                {
                    ITypeDateTime typeDateTime = type as ITypeDateTime;
                    if (typeDateTime != null)
                    {
                        return s_ValueType[CustomFieldValueType.TimeDate];
                    }
                }
            }

            // Reached for any type that is not numeric, string or date-time.
            throw new NotSupportedException(type.ToString());
        }
        #region event

        /// <summary>
        /// Event to be notified when the state of the CustomVariableManager changed
        /// </summary>
        public static event EventHandler<DataEventArgs<bool>> StateChanged
        {
            // All dialogs share this one static manager, so every subscriber must unsubscribe, or
            // it stays referenced after it is closed.
            add { s_ValidationEventManager.Add(value); }
            remove { s_ValidationEventManager.Remove(value); }
        }

        /// <summary>
        /// Raise the StateChanged validation event
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="state">Set of arguments for the event</param>
        public static void RaiseStateChangedEvent(object sender, bool state)
        {
            s_ValidationEventManager.RaiseEvent(state, sender);
        }

        #endregion

        /// <summary>
        /// Determines whether [is short name used] [the specified shortname].
        /// </summary>
        /// <param name="shortName">Short name</param>
        /// <param name="customFields">The custom fields.</param>
        /// <returns>
        ///   <c>true</c> if [is short name used] [the specified shortname]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsShortNameUsed(string shortName, Dictionary<string, ICustomField> customFields)
        {
            if (customFields == null)
            {
                throw new ArgumentNullException("customFields");
            }

            // Each value must be non-null and carry a non-null ShortName, or this throws
            // NullReferenceException.
            foreach (KeyValuePair<string, ICustomField> pair in customFields)
            {
                // The match ignores case, so "Temp" and "TEMP" count as the same name; a null
                // shortName never matches.
                if (pair.Value.ShortName.Equals(shortName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Masks the description by appending the mappingName at the end of the description.
        /// This is done in order to be able to provide unique descriptions when
        /// two descriptions would otherwise be identical.
        /// </summary>
        /// <param name="description">The description to modify.</param>
        /// <param name="mappingName">The mappingName.</param>
        /// <returns>The masked description</returns>
        public static string MaskDescription(string description, string mappingName)
        {
            if (string.IsNullOrEmpty(mappingName))
            {
                throw new ArgumentNullException("mappingName");
            }

            // Masking is skipped when the text already ends with the mapping name, so calling it
            // twice does not add a second suffix, e.g. "pH" with "abc" becomes "pH_abc" both
            // times.
            if (description != null && !description.EndsWith(mappingName, StringComparison.CurrentCulture))
            {
                description = description + "_" + mappingName;
            }

            return description;
        }

        /// <summary>
        /// Removes the masking that was performed in the description.
        /// The mappingName is an identifier appended at the end of a description, to provide
        /// unique descriptions when necessary.
        /// </summary>
        /// <param name="description">The description to modify.</param>
        /// <param name="mappingName">The mappingName.</param>
        /// <returns>The unmasked description.</returns>
        public static string UnmaskDescription(this string description, string mappingName)
        {
            if (string.IsNullOrEmpty(mappingName))
            {
                throw new ArgumentNullException("mappingName");
            }

            if (description != null && description.EndsWith(mappingName, StringComparison.CurrentCulture))
            {
                // IndexOf gives the first match, so if the mapping name also appears earlier in
                // the text, everything from that earlier point is cut off.
                int ix = description.IndexOf(mappingName, StringComparison.CurrentCulture);
                // A position of 0 means there is no separator character before the name, so the
                // description is returned unchanged.
                if (ix > 0)
                {
                    // The "- 1" also removes the "_" separator that MaskDescription put in, e.g.
                    // "pH_abc" becomes "pH".
                    description = description.Remove(ix - 1);
                }
            }

            return description;
        }

        /// <summary>
        /// Renames the customField variableName and description
        /// </summary>
        /// <param name="customField">The variable to save</param>
        /// <param name="customFieldCollection">Collection of custom field to rename</param>
        /// <param name="variableName">The new variableName</param>
        /// <param name="description">The new description</param>
        public static void Rename(ICustomField customField, ICustomFieldCollection customFieldCollection, string variableName, string description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            if (string.IsNullOrEmpty(variableName))
            {
                throw new ArgumentNullException("variableName");
            }

            if (customField == null)
            {
                throw new ArgumentNullException("customField");
            }

            if (customFieldCollection == null)
            {
                throw new ArgumentNullException("customFieldCollection");
            }

            string unmaskedDescription = UnmaskDescription(customField.LongName, customField.MappingName);

            // Nothing is written when neither the name nor the unmasked description has changed.
            if ((variableName != customField.ShortName) || (description != unmaskedDescription))
            {
                Dictionary<string, ICustomField> customFields = new Dictionary<string, ICustomField>();

                foreach (ICustomField field in customFieldCollection)
                {
                    // Add throws ArgumentException if two fields in the collection share a mapping
                    // name.
                    customFields.Add(field.MappingName, field);
                }

                // A short name already in use blocks the rename, unless the name is kept as it is
                // and only the description changes.
                if ((variableName == customField.ShortName) || !CustomVariableManagerHelper.IsShortNameUsed(variableName, customFields))
                {
                    // The rename goes through a new one-item collection, not through the
                    // collection that was passed in.
                    ICustomFieldCollection fieldsToRename = new CustomFieldCollection() { customField };

                    string maskedDescription = CustomVariableManagerHelper.MaskDescription(description, customField.MappingName);
                    fieldsToRename.Rename(customField, variableName, maskedDescription);
                }
            }
        }

        /// <summary>
        /// Generates the unique mapping name.
        /// </summary>
        /// <returns>The generated mapping name.</returns>
        public static string GenerateUniqueMappingName()
        {
            // A new GUID string is used so the mapping name cannot collide with existing ones.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Duplicates the specified field with new unique ID.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>The new field.</returns>
        public static CustomField DuplicateWithNewUniqueID(ICustomField field)
        {
            string mappingName = GenerateUniqueMappingName();
            string shortName = field.ShortName;
            // The old mapping-name suffix is stripped before the new one is added, so the copy
            // never ends up with both suffixes.
            string description = UnmaskDescription(field.LongName, field.MappingName);
            string maskedDescription = MaskDescription(description, mappingName);
            // The type definition is cloned so that editing the copy leaves the original field
            // alone.
            IType typeDefinition = field.TypeDefinition.Clone() as IType;
            Type valueItemType = field.ValueItemType;
            CustomField newField = new CustomField(mappingName, shortName, maskedDescription, typeDefinition, valueItemType);
            return newField;
        }
    }
}
