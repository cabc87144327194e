/*
 * Holds the settings for connecting to a Chromeleon 7 data vault: ADO provider, connection string,
 * schema name, flags, file servers and org unit, all serialized through data-member attributes.
 * The AdoProvider, ConnectionString and SchemaName setters reject null, and every setter except
 * OrgUnit raises a property-changed notification. The default constructor sets each string to
 * empty and RemoteConnections to true. Clone goes through the protected copy constructor, which
 * copies every value and builds a new file server list of new FileServerConfiguration objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Configuration
{
    [CmDataContract]
    public class Chromeleon7DataVaultConnectionParameters : DataVaultConnectionParameters
    {
        /// <summary>
        /// Assigns through the property setters, so each assignment here also raises a
        /// property-changed notification.
        /// </summary>
        public Chromeleon7DataVaultConnectionParameters()
        {
            AdoProvider = String.Empty;
            ConnectionString = String.Empty;
            RemoteConnections = true;
            Encrypted = false;
            SchemaName = String.Empty;
            IsControllerVault = false;

            // FileServers has no setter, so callers add or remove entries on this one list
            // directly.
            m_FileServers = new List<FileServerConfiguration>();
            OrgUnit = String.Empty;
        }

        /// <summary>
        /// The base copy constructor runs first, then the derived values are copied. The parameters
        /// argument is dereferenced directly, so passing null fails.
        /// </summary>
        protected Chromeleon7DataVaultConnectionParameters(Chromeleon7DataVaultConnectionParameters parameters)
            : base(parameters)
        {
            AdoProvider = parameters.AdoProvider;
            ConnectionString = parameters.ConnectionString;
            RemoteConnections = parameters.RemoteConnections;
            Encrypted = parameters.Encrypted;
            SchemaName = parameters.SchemaName;
            IsControllerVault = parameters.IsControllerVault;
            m_FileServers = new List<FileServerConfiguration>();
            // Each entry is passed to a new FileServerConfiguration, so the clone holds its own
            // list and its own server objects rather than the source's.
            m_FileServers.AddRange(parameters.FileServers.Select(fs => new FileServerConfiguration(fs)));
            OrgUnit = parameters.OrgUnit;
        }

        /// <summary>Adapter name identifying this parameter type.</summary>
        public const string Name = "Chromeleon7Database";

        /// <summary>
        /// Returns the Name constant, which identifies this parameter type as the connection
        /// adapter.
        /// </summary>
        public override string ConnectionAdapter
        {
            get { return Name; }
        }

        [CmDataMember]
        public string AdoProvider
        {
            get { return m_AdoProvider; }
            set
            {
                // Null is refused with ArgumentNullException; use an empty string for "no
                // provider", as the default constructor does.
                if (value == null)
                    throw new ArgumentNullException("value");
                m_AdoProvider = value;
                OnPropertyChanged("AdoProvider");
            }
        }

        [CmDataMember]
        public string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_ConnectionString = value;
                OnPropertyChanged("ConnectionString");
            }
        }

        [CmDataMember]
        public bool RemoteConnections
        {
            get { return m_RemoteConnections; }
            set
            {
                m_RemoteConnections = value;
                OnPropertyChanged("RemoteConnections");
            }
        }

        [CmDataMember]
        public bool Encrypted
        {
            get { return m_Encrypted; }
            set
            {
                m_Encrypted = value;
                OnPropertyChanged("Encrypted");
            }
        }

        [CmDataMember]
        public string SchemaName
        {
            get { return m_SchemaName; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_SchemaName = value;
                OnPropertyChanged("SchemaName");
            }
        }

        [CmDataMember]
        public bool IsControllerVault
        {
            get { return m_IsControllerVault; }
            set
            {
                m_IsControllerVault = value;
                OnPropertyChanged("IsControllerVault");
            }
        }

        // This list is not bindable. The content of the list has to be copied to a bindable list.
        public List<FileServerConfiguration> FileServers
        {
            get { return m_FileServers; }
        }

        /// <summary>
        /// Unlike the other string settings, this accepts null and raises no change notification.
        /// </summary>
        [CmDataMember]
        public string OrgUnit { get; set; }

        /// <summary>
        /// Returns a copy built by the protected copy constructor, typed as object.
        /// </summary>
        public override object Clone()
        {
            return new Chromeleon7DataVaultConnectionParameters(this);
        }

        private string m_AdoProvider;
        private string m_ConnectionString;
        private bool m_RemoteConnections;
        private bool m_Encrypted;
        private string m_SchemaName;
        private bool m_IsControllerVault;

        /// <summary>
        /// Serialized under the member name FileServers and exposed read-only through the
        /// FileServers property.
        /// </summary>
        [CmDataMember(MemberName = "FileServers")]
        private readonly List<FileServerConfiguration> m_FileServers;
    }
}
