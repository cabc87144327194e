/*
 * Result of the service startup check: an IsStarted flag plus string properties kept in a
 * dictionary that is serialized as "Properties". OsVersion and ComputerName are named entries read
 * and written through the indexer. Missing entries read back as an empty string, and empty values
 * are never stored.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Startup info returned by IsServiceCompletelyStarted service method.
    /// </summary>
    [CmDataContract]
    public class StartUpInfo : ICmExtensibleDataObject
    {
        [CmDataMember]
        public bool IsStarted { get; set; }

        [CmDataMember(MemberName = "Properties")]
        private Dictionary<string, string> m_Dictionary;

        public StartUpInfo()
        {
            m_Dictionary = new Dictionary<string, string>();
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

        public string this[string id]
        {
            // A null id throws ArgumentNullException; a missing key or a null dictionary returns
            // string.Empty, so callers never receive null.
            get
            {
                if (id == null)
                {
                    throw new ArgumentNullException("id");
                }

                if (m_Dictionary == null || !m_Dictionary.ContainsKey(id))
                {
                    return string.Empty;
                }

                return m_Dictionary[id];
            }
            set
            {
                if (id == null)
                {
                    throw new ArgumentNullException("id");
                }
                // Setting null or empty removes the key instead of storing it. For example, after
                // this["OsVersion"] = "", a later read still returns "" because the key is gone.
                if (string.IsNullOrEmpty(value))
                {
                    if (m_Dictionary != null && m_Dictionary.ContainsKey(id))
                    {
                        m_Dictionary.Remove(id);
                    }
                    return;
                }
                // The dictionary is recreated here if it is null, so a non-empty value can always
                // be stored.
                if (m_Dictionary == null)
                {
                    m_Dictionary = new Dictionary<string, string>();
                }
                m_Dictionary[id] = value;
            }
        }

        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
