/*
 * Supplies audit trail folder paths for the XML user module by resolving an org unit's mount info
 * through the module. Both path overrides return the folder from
 * CmUserFileAccess.GetUserAuditTrailFolderPathName. They throw a UserManagementException with
 * InvalidOrgUnit when the org unit has no mount info.
 */
using System;
using Mivotor.Chromeleon.AdminServices.UserManagement.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    internal class XmlModuleAdminAuditTrailManager : AdminAuditTrailManager
    {
        private XmlCmUserModule m_Module;

        /// <summary>
        /// The module is required because every path lookup goes through it; a null module throws
        /// ArgumentNullException.
        /// </summary>
        public XmlModuleAdminAuditTrailManager( XmlCmUserModule module )
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            m_Module = module;
        }

        private XmlModuleOrgUnitData GetOrgUnitModule(Guid orgUnitId)
        {
            return m_Module.GetOrgUnitModuleData(orgUnitId);
        }

        protected override string GetOrgUnitBasePath( Guid orgUnitId )
        {
            var mountInfo = m_Module.FindOrgUnitMountInfo(orgUnitId);
            if (mountInfo == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementErrorCode.InvalidOrgUnit);
            }

            string path = CmUserFileAccess.GetUserAuditTrailFolderPathName(mountInfo);
            return path;
        }
        
        /// <summary>
        /// Returns the same path as GetOrgUnitBasePath, so compatibility and regular audit trails
        /// resolve to one folder.
        /// </summary>
        protected override string GetOrgUnitCompatibilityAuditTrailPath( Guid orgUnitId )
        {
            var mountInfo = m_Module.FindOrgUnitMountInfo(orgUnitId);
            if (mountInfo == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_ORG_UNIT, UserManagementErrorCode.InvalidOrgUnit);
            }

            string path = CmUserFileAccess.GetUserAuditTrailFolderPathName(mountInfo);
            return path;
        }

    }// class

}
