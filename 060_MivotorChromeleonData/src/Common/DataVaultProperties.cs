/*
 * Holds a data vault's settings: its id, file root path, three boolean switches and a schema
 * version. The members carry attributes for three serializers: DataContract, protobuf and CmData.
 * SchemaVersion lacks the CmDataMember attribute. Instead, the ICmSerializable methods write it
 * out and read it back as a string named "SchemaVersion".
 */
using System;
using System.Globalization;

using Mivotor.Common.Serialization;
using ProtoBuf;

using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [System.Runtime.Serialization.DataContract]
    [CmDataContract]
    [ProtoContract]
    public class DataVaultProperties : ICmSerializable
    {
        public DataVaultProperties()
        {}

        [ProtoMember(1)]
        [System.Runtime.Serialization.DataMember]
        [CmDataMember]
        public Guid Id { get; set; }

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        [CmDataMember]
        public string FileRootPath { get; set; }

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(3)]
        [CmDataMember]
        public bool AuditTrailEnabled { get; set; }

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(4)]
        [CmDataMember]
        public bool VersioningEnabled { get; set; }

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(5)]
        [CmDataMember]
        public bool SaveCommentRequired { get; set; }

        /// <summary>
        /// Not a CmData member; it travels as text through WriteTo and ReadFrom.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(6)]
        public System.Version SchemaVersion { get; set; }

        public override string ToString()
        {
            // In this text SaveCommentRequired appears under the label PrivilegedActionsEnabled.
            return string.Format(CultureInfo.InvariantCulture
                , "FileRootPath: {0}, AuditTrailEnabled: {1}, VersioningEnabled: {2}"
                    + ", PrivilegedActionsEnabled (SaveCommentRequired): {3}"
                    + ", SchemaVersion: {4}, Id: {5}"
                , FileRootPath, AuditTrailEnabled, VersioningEnabled, SaveCommentRequired, SchemaVersion, Id);
        }

        public void ReadFrom( ICmSerializationSource source )
        {
            string sSchemaVersion;
            // When ReadString returns false, SchemaVersion keeps its current value.
            if( source.ReadString( "SchemaVersion", out sSchemaVersion, true ))
            {
                // Version parses "major.minor[.build[.revision]]", so "2.1" becomes 2.1. Malformed
                // text throws.
                SchemaVersion = new Version( sSchemaVersion );
            }
        }

        public void WriteTo( ICmSerializationTarget target )
        {
            // SchemaVersion must be set before writing, since a null value throws here.
            // Version.ToString gives back text that ReadFrom can parse again.
            target.WriteString( "SchemaVersion", SchemaVersion.ToString() );
        }
    }
}
