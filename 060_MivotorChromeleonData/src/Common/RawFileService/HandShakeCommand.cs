using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command use to transfer the installation DataSources command in the protocol
    /// </summary>
    [CmDataContract]
    public class HandShakeCommand
    {
        /// <summary>
        /// The client version
        /// </summary>
        [CmDataMember(MemberName = "ClientVersion")] private readonly string m_ClientVersion;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientVersion">The client version</param>
        /// <param name="installDatasourceCommand">The install DataSources command</param>
        internal HandShakeCommand(Version clientVersion,
                                  InstallDatasourceCommand installDatasourceCommand)
        {
            // The version is stored as a string, so a null version would have nothing to convert.
            if (clientVersion == null)
            {
                throw new ArgumentNullException("clientVersion");
            }
            // Stored as text for serialization; ClientVersion parses it back into a Version on
            // each read.
            m_ClientVersion = clientVersion.ToString();

            InstallDatasourceCommand = installDatasourceCommand;
            // This overload sends no client features, so the server sees a null list.
            ClientFeatures = null;
        }


        /// <summary>
        /// Overload that also carries an access test command; ClientFeatures stays at its default.
        /// </summary>
        internal HandShakeCommand(Version clientVersion,
                                  InstallDatasourceCommand installCommand,
                                  AccessTestCommand accessTestCommand)
        {
            if (clientVersion == null)
            {
                throw new ArgumentNullException("clientVersion");
            }

            m_ClientVersion = clientVersion.ToString();
            InstallDatasourceCommand = installCommand;
            AccessTestCommand = accessTestCommand;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private HandShakeCommand()
        {
        }

        /// <summary>
        /// Gets the client version.
        /// </summary>
        public Version ClientVersion
        {
            get
            {
                // Null only for an instance built by the serializer without a version string.
                if (m_ClientVersion == null)
                {
                    return null;
                }

                // Creates a new Version each call, so callers never share one instance.
                return new Version(m_ClientVersion);
            }
        }


        /// <summary>
        /// Gets the <see cref="InstallDatasourceCommand"/>.
        /// </summary>
        [CmDataMember]
        public InstallDatasourceCommand InstallDatasourceCommand { get; set; }

        /// <summary>
        /// Gets the <see cref="AccessTestCommand"/>.
        /// </summary>
        [CmDataMember]
        public AccessTestCommand AccessTestCommand { get; set; }

        /// <summary>
        /// Gets or sets the client Features
        /// </summary>
        [CmDataMember]
        public List<string> ClientFeatures { get; set; }
    }
}
