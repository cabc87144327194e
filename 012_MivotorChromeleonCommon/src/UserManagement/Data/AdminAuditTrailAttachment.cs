using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ProtoBuf;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// This class represent an audit trail attachment.
    /// </summary>
    [CmDataContract(SerializeDataMember = false)]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class AdminAuditTrailAttachment: ICmSerializable
    {
        #region Serialization tags
        /// <summary>
        /// These key names belong to the stored format read by ReadFrom and written by WriteTo;
        /// renaming them breaks existing data.
        /// </summary>
        private const string SERIALIZATION_FIELD_NAME = "Name";
        private const string SERIALIZATION_FIELD_DATA = "Data";
        private const string SERIALIZATION_FIELD_METADATA = "MetaData";
        #endregion

        /// <summary>
        /// Attachment name.
        /// </summary>
        [ProtoMember(1)]
        private string m_Name;

        /// <summary>
        /// Attachment data.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        private byte[] m_Data;

        /// <summary>
        /// Meta data.
        /// </summary>
        [ProtoMember(3, OverwriteList = true)]
        private Dictionary<string, string> m_MetaData;

        private AdminAuditTrailAttachment()
        {
        }

        /// <summary>
        /// Create a new attachment object.
        /// </summary>
        /// <param name="name">Attachment name</param>
        public AdminAuditTrailAttachment(string name)
        {
            CheckValidName(name);
            m_Name = name;
        }

        /// <summary>
        /// Create a new attachment object.
        /// </summary>
        /// <param name="name">Attachment name</param>
        /// <param name="data">Attachment data</param>
        public AdminAuditTrailAttachment(string name, byte[] data)
        {
            CheckValidName(name);
            m_Name = name;
            m_Data = data;
        }

        /// <summary>
        /// Get name of the attachment.
        /// </summary>
        public string Name
        {
            get {return m_Name;}
        }

        /// <summary>
        /// Get or set data of the attachment.
        /// </summary>
        public byte[] Data
        {
            get { return m_Data; }
            set {m_Data = value;}
        }

        /// <summary>
        /// Get size of the attachment data.
        /// </summary>
        public int DataSize
        {
            get {
                if (m_Data == null)
                {
                    return 0;
                }
                return m_Data.Length;
            }
        }

        /// <summary>
        /// Get enumerator of the meta data.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> MetaData
        {
            get
            {
                if (m_MetaData == null)
                {
                    m_MetaData = new Dictionary<string, string>();
                }
                return m_MetaData;
            }
        }

        /// <summary>
        /// Check whether the attachment contains any meta data.
        /// </summary>
        public bool HasMetaData
        {
            get
            {
                if (m_MetaData == null)
                {
                    return false;
                }
                return m_MetaData.Count > 0;
            }
        }

        /// <summary>
        /// Get default version to deal with this type of attachment.
        /// This version number is assigned when the attachment is added to audit trail, some APIs provides an optional format version..
        /// </summary>
        public int Version
        {
            // A missing or unparsable value reads as version 0. Setting it stores the number as
            // invariant-culture text in the metadata under "Version".
            get { return GetMetaDataInt("Version", 0); }
            set { SetMetaDataInt("Version", value); }
        }

        /// <summary>
        /// Check whether a name is a valid attachment name
        /// </summary>
        /// <param name="name">Name to check</param>
        /// <returns>True if it is a valid name</returns>
        public static bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether a name is a valid attachment name.
        /// Raise an exception if name is not valid
        /// </summary>
        /// <param name="name">Name to check</param>
        private static void  CheckValidName(string name)
        {
            if (!IsValidName(name))
            {
                throw new ArgumentException("Invalid attachment name.");
            }
        }

        /// <summary>
        /// Check whether a string is a valid name for attachment meta data.
        /// </summary>
        /// <param name="name">Name of the meta data</param>
        /// <returns>True if it is a valid name</returns>
        public static bool IsValidMetadataName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether a name is a valid attachment meta data name.
        /// </summary>
        /// <param name="name">Name to check</param>
        private static void CheckValidMetadataName(string name)
        {
            // This uses IsValidName, not IsValidMetadataName; both currently reject only null or
            // empty names.
            if (!IsValidName(name))
            {
                throw new ArgumentException("Invalid metadata name for attachment.");
            }
        }

        /// <summary>
        /// Set a data object as the attachment data.
        /// This method serializes the data object as a proto buf object to the attachment data.
        /// If you need to set raw attachement data, use the Data property.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="obj">Object to be serialized</param>
        public void SetObject<T>(T obj) where T : class
        {
            // Replaces any earlier data.
            Data = ProtoBufImpl.SerializeToMemory<T>(obj);
        }

        /// <summary>
        /// Deserialize this attachment to a proto buf object.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <returns>Deserialized proto buf object</returns>
        /// <exception cref="Exception">Failed to deserialize the object.</exception>
        /// <remarks>
        /// If you need to access the raw data, use the Data property.
        /// </remarks>
        public T GetObject<T>() where T : class
        {
            return ProtoBufImpl.DeserializeFromMemory<T>(m_Data);
        }

        /// <summary>
        /// Set meta data value of the attachment.
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="value">Value object</param>
        public void SetMetaData(string name, string value)
        {
            CheckValidMetadataName(name);
            // A null value removes the key instead of storing null, so GetMetaData returning null
            // always means "not set".
            if (value == null)
            {
                if (m_MetaData == null)
                {
                    return;
                }
                m_MetaData.Remove(name);
                return;
            }
            if (m_MetaData == null)
            {
                m_MetaData = new Dictionary<string, string>();
            }
            m_MetaData[name] = value;
        }

        /// <summary>
        /// Get a meta data value.
        /// If the meta data is not set, returns null.
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns>Meta data value</returns>
        public string GetMetaData(string name)
        {
            CheckValidMetadataName(name);
            if (m_MetaData == null)
            {
                return null;
            }
            string value;
            // A missing key leaves value null, which is what callers get back.
            m_MetaData.TryGetValue(name, out value);
            return value;
        }

        public void SetMetaDataInt(string name, int value)
        {
            SetMetaData(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public int GetMetaDataInt(string name, int defaultValue)
        {
            string valueStr = GetMetaData(name);
            // An empty, missing or non-numeric value returns the default. Example: "12" gives 12,
            // "abc" gives the default.
            if (string.IsNullOrEmpty(valueStr))
            {
                return defaultValue;
            }
            int value;
            if (!int.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Read serialized data from a serialization source.
        /// </summary>
        /// <param name="source">Serialization source</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // The name is read as required and the data and metadata as optional, to match
            // WriteTo, which leaves those two out when they are empty.
            source.ReadString(SERIALIZATION_FIELD_NAME, out m_Name, true);
            string dataBase64;
            source.ReadString(SERIALIZATION_FIELD_DATA, out dataBase64, false);
            // An empty or missing base64 string becomes null data, so DataSize is 0 after a round
            // trip either way.
            if (string.IsNullOrEmpty(dataBase64))
            {
                m_Data = null;
            }
            else
            {
                m_Data = Convert.FromBase64String(dataBase64);
            }
            
            // Always replaces the metadata with a fresh dictionary, so nothing from an earlier
            // state remains after a read.
            m_MetaData = new Dictionary<string, string>();
            source.ReadObject(SERIALIZATION_FIELD_METADATA, m_MetaData, false);
        }

        /// <summary>
        /// Write this objects serialized data to a serialization target.
        /// </summary>
        /// <param name="target">Serialization target</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            target.WriteString(SERIALIZATION_FIELD_NAME, m_Name);
            if (m_Data != null)
            {
                // Raw bytes are stored as base64 text because this target format writes strings.
                string dataBase64 = Convert.ToBase64String(m_Data);
                target.WriteString(SERIALIZATION_FIELD_DATA, dataBase64);
            }
            // Empty metadata is not written, so it reads back as an empty dictionary.
            if (m_MetaData != null && m_MetaData.Count>0)
            {
                target.WriteObject(SERIALIZATION_FIELD_METADATA, m_MetaData);
            }
        }
    }
}
