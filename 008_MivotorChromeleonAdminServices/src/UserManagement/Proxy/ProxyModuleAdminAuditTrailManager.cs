/*
 * Supplies the inherited admin audit-trail manager with per-org-unit paths: the local user audit
 * trail folder as the base path, and no compatibility path.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
    internal class ProxyModuleAdminAuditTrailManager : Common.AdminAuditTrailManager
    {
        private ProxyModule m_Module;

        public ProxyModuleAdminAuditTrailManager(ProxyModule module)
        {
            // A null module fails at construction with ArgumentNullException.
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            m_Module = module;
        }

        protected override string GetOrgUnitBasePath(Guid orgUnitId)
        {
            return CmUserFileAccess.GetLocalUserAuditTrailFolderPathName(orgUnitId);
        }

        protected override string GetOrgUnitCompatibilityAuditTrailPath(Guid orgUnitId)
        {
            // Every org unit gets null here, so no compatibility audit trail location is supplied.
            return null;
        }
    }
}
