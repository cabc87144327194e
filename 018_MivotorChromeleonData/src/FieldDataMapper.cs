using System;
using Mivotor.Chromeleon.Data.Exceptions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Converts IField objects to FieldTransferData objects and vice versa
    /// </summary>
    internal class FieldDataMapper
    {
        /// <summary>
        /// Type defintions tag
        /// </summary>
        private const string TypeDefinitionsTag = "TypeDefinitionCollection";
        /// <summary>
        /// CmData tag.
        /// </summary>
        private const string CmDataTag = "CmData";

        /// <summary>
        /// Lookup from collection name to field mapping name to obsolete type keys, with every
        /// level case-insensitive.
        /// </summary>
        private static readonly IDictionary<string, IDictionary<string, HashSet<string>>> s_ObsoleteTypes
            = new Dictionary<string, IDictionary<string, HashSet<string>>>(StringComparer.InvariantCultureIgnoreCase);


        private static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName( typeof( ItemMapper ) ) );

        /// <summary>
        /// The table is filled once in the static constructor and is not changed after that.
        /// </summary>
        static FieldDataMapper()
        {
            var topOutObsoleteTypes = new HashSet<string>( StringComparer.InvariantCultureIgnoreCase );
            topOutObsoleteTypes.Add( "MinimumAreaReject" );
            topOutObsoleteTypes.Add( "RiderDirection" );
            topOutObsoleteTypes.Add( "MaximumPeakHeight" );

            var topOutObsoleteTypeCollection = new Dictionary<string, HashSet<string>>( StringComparer.InvariantCultureIgnoreCase );
            topOutObsoleteTypeCollection.Add( "ParameterValue", topOutObsoleteTypes );

            s_ObsoleteTypes.Add( "DetectionSettings.FieldCollection", topOutObsoleteTypeCollection );
        }

        /// <summary>
        /// Convert IField into FieldTransferData.
        /// </summary>
        /// <param name="field">The field to be transferred.</param>
        /// <param name="defaultField">The default field that the given field has.</param>
        /// <param name="collectionName">Field collection name.</param>
        /// <param name="hasCommonType">indicates whether the field has a common type or not.</param>
        /// <returns>FieldTransferData instance.</returns>
        public FieldTransferData ObjectToTransfer(IField field, IField defaultField, string collectionName, bool hasCommonType)
        {
            ICustomField customField = field as ICustomField;
            Type valueItemType = null;
            if (customField != null)
            {
                valueItemType = customField.ValueItemType;
            }

            ItemTypeId itemType = ItemTypeId.Unknown;
            if(valueItemType!=null)
            {
                // KnownTypes is indexed directly, so a value item type that is not registered
                // throws there.
                itemType = ItemTypeCollection.KnownTypes[valueItemType].ItemTypeId;
            }

            // The flag stays true unless a default field exists and is equal to this field.
            bool anyDifferences = true;

            string definitionData = string.Empty;

            Dictionary<string, IType> types;

            if (hasCommonType) 
            {
                // With a common type, the definitions are copied but not serialized, and
                // definitionData stays empty.
                types = new Dictionary<string, IType>(field.TypeDefinitionCollection);
            }
            else
            {
                types = new Dictionary<string, IType>();
                if (defaultField != null)
                {
                    anyDifferences = !field.Equals(defaultField);
                    if (anyDifferences)
                    {
                        types.AddMany(field.TypeDefinitionCollection);
                    }
                }
                else
                {
                    types.AddMany(field.TypeDefinitionCollection);
                }
                // The compatibility conversion runs before serialization, so subclasses can change
                // what is stored.
                types = ConvertToCompatibleTypeCollectionOnWrite(types, collectionName, field.MappingName);
                CmDataWriter writer = new CmDataWriter();
                writer.Target.WriteObject( TypeDefinitionsTag, types );
                definitionData = writer.XmlDocument.OuterXml;
            }

            FieldTransferData fieldData = null;
            // A field equal to its default and not custom returns null, so nothing is transferred.
            if (anyDifferences || customField != null)
            {
                // Get the type ID:
                Type commonFieldDataType = null;
                // The value type is the shared runtime type of all definitions. Mixed types give
                // object, and an empty collection leaves it null, which is looked up as object
                // in KnownTypes.
                foreach (IType fieldType in types.Values)
                {
                    Type thisType = fieldType.GetType();
                    if (commonFieldDataType == null) //no field data type is set yet
                    {
                        commonFieldDataType = thisType;
                    }
                    else if (commonFieldDataType != thisType)
                    {
                        //if this type cannot be more restricted to
                        //decide the type
                        commonFieldDataType = typeof(object);
                        break;
                    }
                }

                fieldData = new FieldTransferData();
                fieldData.MappingName = field.MappingName;
                fieldData.ShortName = field.ShortName;
                fieldData.LongName = field.LongName;
                fieldData.ItemType = itemType;
                fieldData.ValueType = ValueTypeCollection.KnownTypes[commonFieldDataType ?? typeof(object)].ValueTypeId;
                fieldData.IsCustomValue = customField != null;
                fieldData.DefinitionData = definitionData;
            }

            return fieldData;
        }

        /// <summary>
        /// Convert FieldTransferData into IField.
        /// </summary>
        /// <param name="fieldData">The field data to be transferred to.</param>
        /// <param name="collection">The IFiedlCollectionam instance to put the new field in.</param>
        /// <param name="collectionName">The IField collection name.</param>
        public void TransferToObject(FieldTransferData fieldData, IFieldCollection collection, string collectionName)
        {
            Type itemType = null;
            if (fieldData.ItemType != ItemTypeId.Unknown)
            {
                itemType = ItemTypeCollection.KnownTypes[fieldData.ItemType].InterfaceType;
            }

            ICustomFieldCollection customFields = collection as ICustomFieldCollection;

            Dictionary<string, IType> defaultTypes = null;
            if (!string.IsNullOrEmpty(fieldData.DefinitionData))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver set to null, external resources referenced by the stored XML
                // are not resolved.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(fieldData.DefinitionData);
                XmlElement element = xmlDoc.DocumentElement;
                // When the root is not CmData, the problem is only logged and defaultTypes stays
                // null.
                if (element.Name != CmDataTag)
                {
                    Log.WarnFormat("LoadField Warning=\"Custom field '{0}' has invalid type definition.\"", fieldData.ShortName);
                }
                else
                {
                    var types = Field.GetKnownTypes();
                    CmDataReader reader = new CmDataReader(xmlDoc, types);
                    defaultTypes = reader.Source.ReadKnownObject<Dictionary<string, IType>>(TypeDefinitionsTag, true);
                }
            }

            // Creating and adding
            if (customFields != null)
            {
                IType valueType;
                if (customFields.CommonType != null)
                {
                    valueType = customFields.CommonType;
                }
                else if (defaultTypes != null)
                {
                    // Stored definitions that are present but empty are treated as an error, not
                    // replaced by a default.
                    if (defaultTypes.Count == 0)
                    {
                        throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MissingFieldDefinition, fieldData.ShortName, fieldData.MappingName));
                    }
                    //so we cannot map the valueType to some valid basic types
                    valueType = defaultTypes.Values.First();
                }
                else
                {
                    Log.WarnFormat("LoadField Warning=\"Custom field '{0}' has no type defined. Creating default type instead.\"", fieldData.ShortName);

                    switch (fieldData.ValueType)
                    {
                        case ValueTypeId.Float:
                            valueType = new TypeNumeric();
                            break;
                        case ValueTypeId.String:
                            valueType = new TypeString();
                            break;
                        case ValueTypeId.DateTime:
                            valueType = new TypeDateTime();
                            break;
                        default:
                            // Any value type other than Float, String or DateTime cannot be given
                            // a default and throws.
                            throw new DataException();
                    }
                }

                // The cast assumes every ICustomFieldCollection is a CustomFieldCollection.
                ICustomField val = ((CustomFieldCollection)customFields).Add(fieldData.MappingName, fieldData.ShortName, fieldData.LongName, valueType);
                val.ValueItemType = itemType;
            }
            else
            {
                // check if the field already exists
                if (collection.Contains(fieldData.MappingName))
                {
                    Field existField = collection[fieldData.MappingName] as Field;
                    //if we have saved more types into the arugment exist field
                    if (defaultTypes == null)
                    {
                        Log.WarnFormat("LoadField Warning=\"Field '{0}' has no types defined. Continuing with default types.\"", fieldData.ShortName);
                        defaultTypes = new Dictionary<string,IType>();
                    }
                    // The read conversion applies only to fields that already exist; new fields
                    // get the unconverted types.
                    defaultTypes = ConvertToCompatibleTypeCollectionOnRead(defaultTypes, collectionName, fieldData.MappingName);
                    foreach (KeyValuePair<string, IType> pair in defaultTypes)
                    {
                        // Existing types are updated in place when they support it, so references
                        // to them stay valid. Otherwise they are replaced, and new keys are added.
                        if (existField.TypeDefinitionCollectionInternal.ContainsKey(pair.Key))
                        {
                            IUpdatableType t = existField.TypeDefinitionCollectionInternal[pair.Key] as IUpdatableType;
                            if (t !=null)
                            {
                                t.Update( pair.Value );
                            }
                            else
                            {
                                existField.TypeDefinitionCollectionInternal[pair.Key] = pair.Value;
                            }
                        }
                        else
                        {
                            existField.TypeDefinitionCollectionInternal.Add(pair.Key, pair.Value);
                        }
                    }
                }
                else
                {
                    Field newField = new Field(fieldData.MappingName, fieldData.ShortName, fieldData.LongName, defaultTypes);
                    collection.Add(newField);
                }
            }
        }


        /// <summary>
        /// Converts the given types collection to a compatible version based on the passed collection name and the given field mapping name on write.
        /// </summary>
        /// <param name="types">The previous type collection.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="fieldMappingName">Name of the field.</param>
        /// <returns>The original types or a modified collection, depending on the configuration and the names objects.</returns>
        protected virtual Dictionary<string, IType> ConvertToCompatibleTypeCollectionOnWrite( Dictionary<string, IType> types, string collectionName, string fieldMappingName )
        {
            // By default the write conversion returns the same dictionary unchanged.
            return types;
        }

        /// <summary>
        /// Converts the given type collection to a compatible version based on the passed collection name and the given field mapping name on read.
        /// </summary>
        /// <param name="types">The type collection to be modified.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="fieldMappingName">Name of the field.</param>
        /// <returns>The original or a modified type collection, depending on the given names.</returns>
        protected virtual Dictionary<string, IType> ConvertToCompatibleTypeCollectionOnRead( Dictionary<string, IType> types, string collectionName, string fieldMappingName )
        {
            return types;
        }

        private static ILog Log
        {
            get { return s_Log; }
        }

        /// <summary>
        /// Returns true only when the collection, the field and the type key are all listed.
        /// </summary>
        private bool IsObsoleteType( string collectionName, string fieldMappingName, string typeKey )
        {
            IDictionary<string, HashSet<string>> obsoleteTypeCollection;
            return s_ObsoleteTypes.TryGetValue( collectionName, out obsoleteTypeCollection ) &&
                   ( obsoleteTypeCollection.ContainsKey( fieldMappingName ) &&
                     obsoleteTypeCollection[ fieldMappingName ].Contains( typeKey ) );
        }
    }
}
