/*
 * A serializable command naming a datasource and saying whether it should be uninstalled,
 * installed, or both, and whether to uninstall it again after installation. One constructor
 * carries full discovery information and always requests installation; the other carries only a
 * name and always requests uninstallation.
 */
using System;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [CmDataContract()]
    public class InstallDatasourceCommand
    {
        [CmDataMember(MemberName = "DatasourceName")]
        private string m_DatasourceName;
        [CmDataMember(MemberName = "Datasource")]
        private DatasourceDiscoveryInformation m_Datasource;
        [CmDataMember(MemberName = "InstallDatasource")]
        private bool m_InstallDatasource;
        [CmDataMember(MemberName = "UninstallDatasource")]
        private bool m_UninstallDatasource;
        [CmDataMember(MemberName = "UninstallDatasourceAfterInstallation")]
        private bool m_UninstallDatasourceAfterInstallation;

        /// <summary>
        /// Leaves every field at its default: null name and datasource, and all flags false.
        /// </summary>
        private InstallDatasourceCommand()
        {
        }

        public InstallDatasourceCommand(DatasourceDiscoveryInformation datasource) :
            this(datasource, false)
        { }

        /// <summary>
        /// Installation is always requested here; uninstallBefore = true also sets the uninstall
        /// flag, so both flags end up true.
        /// </summary>
        public InstallDatasourceCommand(DatasourceDiscoveryInformation datasource, bool uninstallBefore)
        {
            if (datasource == null)
            {
                throw new ArgumentNullException("datasource");
            }
            
            m_DatasourceName = datasource.DatasourceName;
            m_Datasource = datasource;
            m_InstallDatasource = true;
            m_UninstallDatasource = uninstallBefore;
        }

        /// <summary>
        /// Datasource stays null and the uninstall flag is always set; ("X", false) asks only for
        /// removal, ("X", true) sets both flags.
        /// </summary>
        public InstallDatasourceCommand(string datasourceName, bool reinstall)
        {
            if (datasourceName == null)
            {
                throw new ArgumentNullException("datasourceName");
            }
            
            m_DatasourceName = datasourceName;
            m_InstallDatasource = reinstall;
            m_UninstallDatasource = true;
        }


        public string DatasourceName
        {
            get
            {
                // When the stored name is null or empty, for example after the private
                // constructor, the datasource's own name is returned if a datasource is present.
                if (String.IsNullOrEmpty(m_DatasourceName) && m_Datasource != null)
                {
                    return m_Datasource.DatasourceName;
                }
                return m_DatasourceName;
            }
        }

        public DatasourceDiscoveryInformation Datasource
        {
            get { return m_Datasource; }
        }

        public bool InstallDatasource
        {
            get { return m_InstallDatasource; }
        }

        public bool UninstallDatasource
        {
            get { return m_UninstallDatasource; }
        }

        /// <summary>
        /// The only writable flag; every constructor leaves it false.
        /// </summary>
        public bool UninstallDatasourceAfterInstallation
        {
            get { return m_UninstallDatasourceAfterInstallation; }
            set { m_UninstallDatasourceAfterInstallation = value; }
        }
    }
}
