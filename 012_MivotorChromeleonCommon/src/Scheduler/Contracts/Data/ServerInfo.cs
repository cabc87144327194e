using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Additional information about a Server.
    /// </summary>
    [CmDataContract]
    public class ServerInfo : ICmExtensibleDataObject
    {
        /// <summary>
        /// Backing store for all ServerInfo values. Empty values are never stored; the indexer
        /// removes the key instead.
        /// </summary>
        [CmDataMember(MemberName = "Properties")]
        private System.Collections.Generic.Dictionary<string, string> m_Dictionary;

        public ServerInfo()
        {
            m_Dictionary = new System.Collections.Generic.Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the version of the product.
        /// </summary>
        public string ProductVersion
        {
            get
            {
                return this["ProductVersion"];
            }
            set
            {
                this["ProductVersion"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the version of the Scheduler.
        /// </summary>
        public string SchedulerVersion
        {
            get
            {
                return this["SchedulerVersion"];
            }
            set
            {
                this["SchedulerVersion"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the version of the installed operating system.
        /// </summary>
        public string OsVersion
        {
            get
            {
                return this["OsVersion"];
            }
            set
            {
                this["OsVersion"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the hostname the Scheduler service is running on.
        /// </summary>
        public string ComputerName
        {
            get
            {
                return this["ComputerName"];
            }
            set
            {
                this["ComputerName"] = value;
            }
        }

        /// <summary>
        /// Gets the additional information stored under the specified identifier.
        /// </summary>
        /// <param name="id">id the property is stored under.</param>
        public string this[string id]
        {
            // An unknown key and a missing dictionary both read as string.Empty, never null. A
            // null id throws.
            get
            {
                if (id == null)
                    throw new ArgumentNullException("id");

                if (m_Dictionary == null || !m_Dictionary.ContainsKey(id))
                    return string.Empty;

                return m_Dictionary[id];
            }

            // Setting null or an empty string removes the key. A later get returns string.Empty,
            // so empty and absent cannot be told apart.
            set
            {
                if (id == null)
                    throw new ArgumentNullException("id");

                if (string.IsNullOrEmpty(value))
                {
                    if (m_Dictionary != null && m_Dictionary.ContainsKey(id))
                        m_Dictionary.Remove(id);

                    return;
                }

                // The dictionary may be null after deserialization if "Properties" was absent, so
                // it is created again on the first non-empty write.
                if (m_Dictionary == null)
                    m_Dictionary = new System.Collections.Generic.Dictionary<string, string>();

                m_Dictionary[id] = value;
            }
        }

        #region Implementation of ICmExtensibleDataObject
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
