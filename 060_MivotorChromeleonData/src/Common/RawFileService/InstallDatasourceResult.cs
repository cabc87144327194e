using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result returned when installing a new datasource.
    /// </summary>
    [CmDataContract]
    public class InstallDatasourceResult
    {
        /// <summary>
        /// Represents the server datasource information.
        /// </summary>
        [CmDataMember(MemberName = "Datasource")] private DatasourceDiscoveryInformation m_Datasource;

        /// <summary>
        /// Indicates whether this installation this exact datasource was already installed.
        /// </summary>
        [CmDataMember(MemberName = "WasAlreadyInstalled")] private bool m_WasAlreadyInstalled;

        /// <summary>
        /// Empty constructor for de-serialization purpose only.
        /// </summary>
        private InstallDatasourceResult()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="datasource">The datasource information.</param>
        public InstallDatasourceResult(DatasourceDiscoveryInformation datasource)
        {
            // The already-installed flag starts false; the caller sets WasAlreadyInstalled when
            // needed.
            m_Datasource = datasource;
        }

        /// <summary>
        /// Gets the installed <see cref="DatasourceDiscoveryInformation"/>.
        /// </summary>
        public DatasourceDiscoveryInformation Datasource
        {
            get { return m_Datasource; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this datasource was already installed.
        /// </summary>
        public bool WasAlreadyInstalled
        {
            get { return m_WasAlreadyInstalled; }
            set { m_WasAlreadyInstalled = value; }
        }
    }
}
