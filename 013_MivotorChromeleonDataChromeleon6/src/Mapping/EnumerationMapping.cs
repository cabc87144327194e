using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Maps enumeration values from Cm6 to Cm7.
    /// </summary>
    internal class EnumerationMapping<TCm6Key, TCm7Value> where TCm7Value : struct
    {
        /// <summary>
        /// Reference where the enumeration is used.
        /// </summary>
        private readonly string m_Location;

        /// <summary>
        /// Default value for unknown enumeration values. Use null values to throw an error.
        /// </summary>
        private readonly TCm7Value? m_DefaultValue;

        /// <summary>
        /// Contains the enumeration values from Cm6 to Cm7.
        /// </summary>
        private readonly Dictionary<TCm6Key, TCm7Value> m_Dictionary = new Dictionary<TCm6Key, TCm7Value>();

        /// <param name="location">Reference where the enumeration is used.</param>
        /// <param name="defaultValue">Default value for unknown enumeration values. Use null values to throw an error.</param>
        public EnumerationMapping(string location, TCm7Value? defaultValue = null)
        {
            m_Location = location;
            m_DefaultValue = defaultValue;
        }

        /// <summary>
        /// Lookup that either returns the default or logs a fatal entry and throws for unknown
        /// keys; unknown keys are never added to the dictionary.
        /// </summary>
        public TCm7Value this[TCm6Key key]
        {
            get
            {
                TCm7Value value;
                if (!m_Dictionary.TryGetValue(key, out value))
                {
                    // Without a default, an unknown value is treated as fatal: it is written to
                    // the import log before the exception is thrown, so the log holds it even if a
                    // caller catches it.
                    if (m_DefaultValue == null)
                    {
                        var ex = Chromeleon6MappingException.UnknownEnumerationValue(key.ToString(), m_Location);
                        var logEntry = new LogEntry(ImportIssue.Unknown, Severity.Fatal)
                        {
                            Location = m_Location,
                            Message = string.Format(Resources.CM6_ERR_MissingDefaultValue, m_Location, key),
                            Exception = ex
                        };

                        ImportLog.Write(logEntry);

                        throw ex;
                    }

                    return m_DefaultValue.Value;
                }

                return value;
            }
            // Setting an existing key overwrites its value without error, so the last assignment
            // wins for duplicate keys.
            set { m_Dictionary[key] = value; }
        }

        /// <summary>
        /// tries to retrieve the value corresponding to the specified key
        /// </summary>
        /// <returns>true if the key is found and the value has been put into the out parameter "value"</returns>
        public bool TryGetValue(TCm6Key key, out TCm7Value value)
        {
            // Unlike the indexer, this neither falls back to the default nor logs unknown keys.
            return m_Dictionary.TryGetValue(key, out value);
        }
    }
}
