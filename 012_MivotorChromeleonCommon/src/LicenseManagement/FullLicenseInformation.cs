/*
 * Bundles one user's license picture for transfer: the user identity, an optional configuration
 * entry and that user's sessions, each serialized under a fixed member name. When a configuration
 * is present it is the source of the user: setting it copies its user into the stored user field,
 * and reading User prefers it. Sessions are copied into a private list when assigned and created
 * lazily when read. The count properties and the Count methods read that list to total active
 * sessions and per-license requested or granted numbers.
 */
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class FullLicenseInformation
    {
        /// <summary>
        /// The member names are given explicitly, so the serialized names stay "Sessions",
        /// "Configuration" and "User" whatever the fields are called.
        /// </summary>
        [CmDataMember(MemberName = "Sessions")]
        private List<LicenseSessionInformation> m_Sessions = null;

        [CmDataMember(MemberName = "Configuration")]
        private LicenseConfigurationEntry m_Configuration = null;

        [CmDataMember(MemberName = "User")]
        private LicenseUserIdentification m_User = null;

        private static List<Type> s_KnownTypeList;

        public FullLicenseInformation() { }
        public FullLicenseInformation(LicenseConfigurationEntry configuration)
        {
            Configuration = configuration;
        }

        public FullLicenseInformation(LicenseUserIdentification user)
        {
            User = user;
        }

        public FullLicenseInformation(LicenseConfigurationEntry configuration, IEnumerable<LicenseSessionInformation> sessions)
        {
            Configuration = configuration;
            Sessions = sessions;
        }

        public FullLicenseInformation(LicenseUserIdentification user, IEnumerable<LicenseSessionInformation> sessions)
        {
            User = user;
            Sessions = sessions;
        }

        public LicenseConfigurationEntry Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                m_Configuration = value;
                // A null configuration leaves the previous user in place, so clearing the
                // configuration does not clear the user.
                if (m_Configuration != null)
                    m_User = m_Configuration.User;
            }
        }

        public IEnumerable<LicenseSessionInformation> Sessions
        {
            get
            {
                // Reading never returns null; a null list is replaced by an empty one on the first
                // read.
                if (m_Sessions == null)
                    m_Sessions = new List<LicenseSessionInformation>();

                return m_Sessions;
            }
            set
            {
                // A non-null value is copied into a new list, so later changes to the caller's
                // sequence do not reach this object, while null clears the list.
                if (value == null)
                    m_Sessions = null;
                else
                    m_Sessions = new List<LicenseSessionInformation>(value);
            }
        }

        public LicenseUserIdentification User
        {
            get
            {
                // The configuration's user takes precedence over the stored one, so a User
                // assigned while a configuration is set is ignored on read.
                if (Configuration != null)
                    return m_Configuration.User;
                else
                    return m_User;
            }
            set
            {
                m_User = value;
            }
        }

        public int SessionCount
        {
            get
            {
                // Reads the field rather than Sessions, so counting never creates the list.
                if (m_Sessions == null)
                    return 0;
                else
                    return m_Sessions.Count;
            }
        }

        public bool HasSessions
        {
            get
            {
                return SessionCount > 0;
            }
        }

        public int ActiveSessionCount
        {
            get
            {
                if (!HasSessions)
                    return 0;

                int retVal = 0;
                foreach (var session in Sessions)
                {
                    if (session.Active)
                        ++retVal;
                }
                return retVal;
            }
        }

        public bool HasActiveSessions
        {
            get
            {
                return ActiveSessionCount > 0;
            }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(LicenseSessionInformation));
                s_KnownTypeList.Add(typeof(LicenseConfigurationEntry));
                s_KnownTypeList.Add(typeof(LicenseUserIdentification));
            }

            return s_KnownTypeList;
        }

        public int CountRequestedLicenses(string licenseId)
        {
            if (!HasSessions)
                return 0;

            var retVal = 0;
            foreach (var session in Sessions)
            {
                // Sums one license id over all sessions: sessions requesting 2 and 3 give 5.
                retVal += session.RequestedLicenses[licenseId];
            }
            return retVal;
        }

        public int CountGrantedLicenses(string licenseId)
        {
            if (!HasSessions)
                return 0;

            var retVal = 0;
            foreach (var session in Sessions)
            {
                retVal += session.GrantedLicenses[licenseId];
            }
            return retVal;
        }
    }
}
