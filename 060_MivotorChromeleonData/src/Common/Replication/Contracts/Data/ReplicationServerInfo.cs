/*
 * Holds server properties as a string dictionary, with a few typed properties that read and write
 * fixed keys through the indexer. The indexer treats a missing value and an empty one the same
 * way: reading a missing key yields an empty string, and writing null or empty removes the key, so
 * the dictionary never stores an empty value. Both accessors tolerate a null dictionary, and the
 * setter recreates it on the next non-empty write.
 */
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    [ProtoContract, CmDataContract]
    public class ReplicationServerInfo : ICmExtensibleDataObject
    {
        #region Private instance variables

        [ProtoMember(1)]
        [CmDataMember(MemberName = "Properties")]
        private Dictionary<string, string> m_Dictionary;

        #endregion Private instance variables

        #region Constructors
        public ReplicationServerInfo()
        {
            m_Dictionary = new Dictionary<string, string>();
        }

        #endregion Constructors

        #region Public Methods

        #region Known properties

        /// <summary>
        /// Each known property is the indexer with a fixed key. For example, setting ProductVersion
        /// to "" removes the entry, and reading it back gives "".
        /// </summary>
        public string ProductVersion
        {
            get { return this["ProductVersion"]; }
            set { this["ProductVersion"] = value; }
        }


        public string ReplicationVersion
        {
            get { return this["ReplicationVersion"]; }
            set { this["ReplicationVersion"] = value; }
        }

        public string SupportedTransactionPackageVersion
        {
            get { return this["SupportedTransactionPackageVersion"]; }
            set { this["SupportedTransactionPackageVersion"] = value; }
        }

        public string OsVersion
        {
            get { return this["OsVersion"]; }
            set { this["OsVersion"] = value; }
        }

        public string ComputerName
        {
            get { return this["ComputerName"]; }
            set { this["ComputerName"] = value; }
        }

        #endregion Known properties

        #region Indexer properties

        public string this[string id]
        {
            get
            {
                // A null key is rejected even when the dictionary is null and no lookup would take
                // place.
                if (id == null)
                {
                    throw new System.ArgumentNullException("id");
                }
                if ((m_Dictionary == null) || !m_Dictionary.ContainsKey(id))
                {
                    return string.Empty;
                }
                else
                {
                    return m_Dictionary[id];
                }
            }

            set
            {
                if (id == null)
                {
                    throw new System.ArgumentNullException("id");
                }

                if (string.IsNullOrEmpty(value))
                {
                    // Removing a key that is absent, or writing empty when the dictionary is null,
                    // changes nothing.
                    if ((m_Dictionary != null) && m_Dictionary.ContainsKey(id))
                    {
                        m_Dictionary.Remove(id);
                    }
                    // else value properly remained unset
                }
                else
                {
                    if (m_Dictionary == null)
                    {
                        m_Dictionary = new Dictionary<string, string>();
                    }
                    // Adds or overwrites the entry. Keys use the default ordinal comparer, so
                    // "OsVersion" and "osversion" are separate entries.
                    m_Dictionary[id] = value;
                }
            }
        }
        #endregion Indexer properties

        #endregion Public Methods

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion  ExtensionData Members
    }
}
