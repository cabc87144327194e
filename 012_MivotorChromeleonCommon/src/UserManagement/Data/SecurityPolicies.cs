using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Serializable security policies
    /// </summary>
    [CmDataContract]
    public class SecurityPolicies
    {
        [CmDataMember(MemberName="UserModeEnabled")]
        private bool m_UserModeEnabled;
        [CmDataMember(MemberName="AllowMultiUserLogon")]
        private bool m_AllowMultiUserLogon;
        [CmDataMember(MemberName="LockOtherSessions")]
        private bool m_LockOtherSessions;
        [CmDataMember(MemberName = "OrgUnitsEnabled")]
        private bool m_OrgUnitsEnabled;

        /// <summary>
        /// Constructs an instance
        /// </summary>
        public SecurityPolicies() {
            // Defaults: user mode off, multiple logons off, other sessions locked, org units off.
            m_UserModeEnabled = false;
            m_AllowMultiUserLogon = false;
            m_LockOtherSessions = true;
            m_OrgUnitsEnabled = false;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Instance to copy</param>
        public SecurityPolicies(SecurityPolicies other) : this() {
            // A null source leaves the defaults set by this().
            if (other == null) {
                return;
            }
            m_UserModeEnabled = other.m_UserModeEnabled;
            m_AllowMultiUserLogon = other.m_AllowMultiUserLogon;
            m_LockOtherSessions = other.m_LockOtherSessions;
            m_OrgUnitsEnabled = other.m_OrgUnitsEnabled;
        }

        /// <summary>
        /// Converts from a PoliciesSet instance
        /// </summary>
        /// <param name="policies">Policies to convert from</param>
        public SecurityPolicies(PoliciesSet policies) : this() {
            // A null policy set also leaves the defaults. Otherwise each value is read through
            // GlobalPolicies.
            if (policies == null) {
                return;
            }
            GlobalPolicies globalPolicies = new GlobalPolicies(policies);
            m_UserModeEnabled = globalPolicies.UserModeEnabled;
            m_OrgUnitsEnabled = globalPolicies.OrgUnitsEnabled;
            m_AllowMultiUserLogon = globalPolicies.AllowMultiUserLogon;
            m_LockOtherSessions = globalPolicies.LockOtherSessions;
        }

        /// <summary>
        /// Gets or sets whether user mode is enabled
        /// </summary>
        public bool UserModeEnabled {
            get { return m_UserModeEnabled; }
            set { m_UserModeEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether one user is allowed to log on more than once.
        /// </summary>
        public bool AllowMultiUserLogon {
            get { return m_AllowMultiUserLogon; }
            set { m_AllowMultiUserLogon = value; }
        }

        /// <summary>
        /// Gets or sets whether no more instances except the first are allowed to start.
        /// </summary>
        public bool LockOtherSessions {
            get { return m_LockOtherSessions; }
            set { m_LockOtherSessions = value; }
        }

        /// <summary>
        /// Gets or sets whether organizational units are enabled
        /// </summary>
        public bool OrgUnitsEnabled {
            get { return m_OrgUnitsEnabled; }
            set { m_OrgUnitsEnabled = value; }
        }

        /// <summary>
        /// Converts to a PoliciesSet instance
        /// </summary>
        /// <returns>Converted instance</returns>
        public PoliciesSet ToPoliciesSet() {
            // The conversion round-trips through GlobalPolicies, so all four flags map to the same
            // PoliciesSet keys as in the converting constructor.
            return new GlobalPolicies {
                UserModeEnabled = m_UserModeEnabled,
                OrgUnitsEnabled = m_OrgUnitsEnabled,
                LockOtherSessions = m_LockOtherSessions,
                AllowMultiUserLogon = m_AllowMultiUserLogon
            }.PoliciesSet;
        }

    }
}
