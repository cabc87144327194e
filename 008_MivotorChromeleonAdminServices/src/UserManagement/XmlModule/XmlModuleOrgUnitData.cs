/*
 * Holds the per-org-unit policy data of the XML user module around the org unit's mount info. Id,
 * OrgUnit and HasName read through the current mount info on each call, so replacing MountInfo
 * changes what they return. Each policy getter creates an empty object on first read, so callers
 * always receive an instance.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    internal class XmlModuleOrgUnitData
    {
        private OrgUnitMountInfo m_MountInfo;
        private GlobalPolicies m_GlobalPolicies;
        private UserDatabasePolicies m_UserDatabasePolicies;
        private List<PrivilegedAction> m_PrivilegedActions;
        private PoliciesSet m_PrivilegedActionSettings;

        /// <summary>
        /// A null mount info throws ArgumentNullException, since Id and OrgUnit dereference it.
        /// </summary>
        public XmlModuleOrgUnitData(OrgUnitMountInfo mountInfo)
        {
            if (mountInfo == null)
            {
                throw new ArgumentNullException("mountInfo");
            }
            m_MountInfo = mountInfo;
        }

        public Guid Id { get { return m_MountInfo.OrgUnit.Id; } }

        public OrgUnit OrgUnit { get { return m_MountInfo.OrgUnit; } }

        public OrgUnitMountInfo MountInfo { get { return m_MountInfo; } set { m_MountInfo = value; } }

        public UserDatabasePolicies UserDatabasePolicies 
        { 
            get
            {
                if (m_UserDatabasePolicies == null)
                {
                    m_UserDatabasePolicies = new UserDatabasePolicies();
                }
                return m_UserDatabasePolicies;
            }
            set { m_UserDatabasePolicies = value; }
        }

        public GlobalPolicies GlobalPolicies 
        { 
            get
            {
                if (m_GlobalPolicies == null)
                {
                    m_GlobalPolicies = new GlobalPolicies();
                }
                return m_GlobalPolicies;
            }
            set { m_GlobalPolicies = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so additions made through it, as the
        /// privileged action migration does, persist in this object.
        /// </summary>
        public IList<PrivilegedAction> PrivilegedActions
        {
            get
            {
                if (m_PrivilegedActions == null)
                {
                    m_PrivilegedActions = new List<PrivilegedAction>();
                }
                return m_PrivilegedActions;
            }
            set 
            { 
                // Copies the incoming sequence into a new list, so later changes to the caller's
                // collection do not reach this object. Assigning null clears it, and the next read
                // yields a new empty list.
                m_PrivilegedActions = (value == null) ? null : new List<PrivilegedAction>(value);
            }
        }

        public PoliciesSet PrivilegedActionSettings
        {
            get
            {
                if (m_PrivilegedActionSettings == null)
                {
                    m_PrivilegedActionSettings = new PoliciesSet();
                }
                return m_PrivilegedActionSettings;
            }
            set { m_PrivilegedActionSettings = value; }
        }


        public bool HasName(string name)
        {
            return OrgUnit.HasName(name);
        }
    }
}
