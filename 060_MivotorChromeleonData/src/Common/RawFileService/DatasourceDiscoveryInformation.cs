using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Container for storing information related to data storage and data source discovery
    /// </summary>
    [CmDataContract]
    public class DatasourceDiscoveryInformation
    {
        /// <summary>
        /// The fields are readonly and only assigned by the public constructor, yet the serializer
        /// still fills them when it uses the private constructor.
        /// </summary>
        [CmDataMember(MemberName = "DatasourceName")]
        private readonly String m_DatasourceName;

        [CmDataMember(MemberName = "DatasourceId")]
        private readonly Guid m_DatasourceId;

        [CmDataMember(MemberName = "FileSystemRoot")]
        private readonly String m_FileSystemRoot;

        /// <summary>
        /// Kept as a string so it travels in a serializable form; the property parses it back into
        /// a Version.
        /// </summary>
        [CmDataMember(MemberName = "SchemaVersion")]
        private readonly String m_SchemaVersion;


        /// <summary>
        /// A standard constructor for serializing
        /// </summary>
        private DatasourceDiscoveryInformation()
        {
        }

        /// <summary>
        /// Create an instance of the container
        /// </summary>
        /// <param name="datasourceName">Name of the datasource</param>
        /// <param name="id">GUID of the datasource</param>
        /// <param name="fileSystemRoot">Root path of the data storage</param>
        /// <param name="schemaVersion">Version of the datasource schema</param>
        public DatasourceDiscoveryInformation(String datasourceName, Guid id, String fileSystemRoot, Version schemaVersion)
        {
            m_DatasourceName = datasourceName;
            m_DatasourceId = id;
            m_FileSystemRoot = fileSystemRoot;
            // Throws NullReferenceException when schemaVersion is null. A null version only comes
            // back through deserialization.
            m_SchemaVersion = schemaVersion.ToString();
        }

        /// <summary>
        /// Name of the datasource
        /// </summary>
        public String DatasourceName
        {
            get { return m_DatasourceName; }
        }

        /// <summary>
        /// GUID of the datasource
        /// </summary>
        public Guid DatasourceId
        {
            get { return m_DatasourceId; }
        }

        /// <summary>
        /// Root path of the storage of files
        /// </summary>
        public String FileSystemRoot
        {
            get { return m_FileSystemRoot; }
        }

        /// <summary>
        /// Version of the datasource schema
        /// </summary>
        public Version SchemaVersion
        {
            get
            {
                // A missing schema version in the message yields null instead of a parse
                // exception.
                if (m_SchemaVersion == null)
                {
                    return null;
                }
                // Parsed again on every access. A malformed string throws from the Version
                // constructor, e.g. "1.2" parses but "abc" throws.
                return new Version(m_SchemaVersion);
            }
        }
    }
}
