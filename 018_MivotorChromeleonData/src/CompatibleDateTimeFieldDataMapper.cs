using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// IField object to FieldTransferData object converter. This class converts DateTime type
    /// fields to compatible DateTimeOffset values to ensure that all DateTime values and UTC and can
    /// be compared as expected.
    /// </summary>
    internal class CompatibleDateTimeFieldDataMapper : FieldDataMapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompatibleDateTimeFieldDataMapper"/> class.
        /// </summary>
        /// <param name="collectionName">Name of the collection containing the field to convert.</param>
        /// <param name="fieldMappingName">Name of the field to convert.</param>
        /// <param name="versionProvider">The provider for the current and future schema version of the underlying database.</param>
        /// <exception cref="System.ArgumentNullException">
        ///  Is thrown if the <paramref name="collectionName"/> or the <paramref name="fieldMappingName"/> or <paramref name="versionProvider"/> parameter is null.
        /// </exception>
        public CompatibleDateTimeFieldDataMapper( string collectionName, string fieldMappingName, IDatabaseSchemaVersionProvider versionProvider )
        {
            if ( collectionName == null )
                throw new System.ArgumentNullException( "collectionName" );

            if ( fieldMappingName == null )
                throw new System.ArgumentNullException( "fieldMappingName" );

            if ( versionProvider == null )
                throw new System.ArgumentNullException( "versionProvider" );

            CollectionName = collectionName;
            FieldMappingName = fieldMappingName;
            // The type key that gets converted is the same as the field mapping name.
            TypeName = fieldMappingName;
            VersionProvider = versionProvider;
        }

        protected override Dictionary<string, IType> ConvertToCompatibleTypeCollectionOnWrite( Dictionary<string, IType> types, string collectionName, string fieldMappingName )
        {
            // On write, date/time offsets are turned back into plain date/time only while the
            // database schema is older than the version with local and UTC date/time. Newer
            // schemas store them unchanged.
            if ( SchemaVersion < SchemaVersions.VersionWithLocalAndUtcDateTime &&
                string.Equals( fieldMappingName, FieldMappingName, StringComparison.InvariantCultureIgnoreCase ) &&
                string.Equals( collectionName, CollectionName, StringComparison.InvariantCultureIgnoreCase ) )
            {
                // A new dictionary is built, so the caller's collection is never changed.
                var modifiedTypes = new Dictionary<string, IType>();
                foreach ( var typePair in types )
                {
                    if ( string.Equals( typePair.Key, TypeName, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        var typeDateTimeOffset = typePair.Value as ITypeDateTimeOffset;
                        // The value is cast with as, so a type of another kind is passed on as
                        // null to the converter.
                        var typeDateTime = TypeDateTime.FromTypeDateTimeOffset( typeDateTimeOffset );
                        modifiedTypes.Add( typePair.Key, typeDateTime );
                    }
                    else
                    {
                        modifiedTypes.Add( typePair.Key, typePair.Value );
                    }
                }

                return modifiedTypes;
            }
            return base.ConvertToCompatibleTypeCollectionOnWrite( types, collectionName, fieldMappingName );
        }

        protected override Dictionary<string, IType> ConvertToCompatibleTypeCollectionOnRead( Dictionary<string, IType> types, string collectionName, string fieldMappingName )
        {
            // On read, the conversion runs whatever the schema version, so stored date/time values
            // are always turned into offsets.
            if ( string.Equals( fieldMappingName, FieldMappingName, StringComparison.InvariantCultureIgnoreCase ) &&
                string.Equals( collectionName, CollectionName, StringComparison.InvariantCultureIgnoreCase ) )
            {
                var modifiedTypes = new Dictionary<string, IType>();
                foreach ( var typePair in types )
                {
                    if ( string.Equals( typePair.Key, TypeName, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        var type = typePair.Value;
                        var typeDateTime = type as ITypeDateTime;
                        // Types that are not date/time, including ones that are already offsets,
                        // are kept as they are.
                        if ( typeDateTime != null )
                        {
                            type = TypeDateTimeOffset.FromTypeDateTime( typeDateTime );
                        }
                        modifiedTypes.Add( typePair.Key, type );
                    }
                    else
                    {
                        modifiedTypes.Add( typePair.Key, typePair.Value );
                    }
                }

                return modifiedTypes;
            }
            return base.ConvertToCompatibleTypeCollectionOnRead( types, collectionName, fieldMappingName );
        }
        private string CollectionName { get; set; }
        private string FieldMappingName { get; set; }
        private string TypeName { get; set; }
        private IDatabaseSchemaVersionProvider VersionProvider { get; set; }

        private System.Version SchemaVersion
        {
            // The version is read from the provider on each access, so a schema upgrade takes
            // effect without recreating the mapper.
            get { return VersionProvider.PresentSchemaVersion; }
        }
    }
}
