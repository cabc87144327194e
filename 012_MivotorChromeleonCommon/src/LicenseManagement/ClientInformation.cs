/*
 * Holds what is tracked for one connected client: its id, computer name, process id, the time of
 * its last heartbeat and a table of license sessions keyed by user identification. The shorter
 * constructor stamps the heartbeat with the local time at creation.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    internal class ClientInformation
    {
        /// <summary>
        /// The field is readonly, so this one table is never replaced; callers reach it through
        /// Sessions and add or remove entries in place.
        /// </summary>
        private readonly Dictionary<LicenseUserIdentification, LicenseSessionInformation> m_Sessions = new Dictionary<LicenseUserIdentification, LicenseSessionInformation>();

        public ClientInformation(Guid clientId, string computerName, int processId)
            : this(clientId, computerName, processId, DateTime.Now)
        {
        }

        public ClientInformation(Guid clientId, string computerName, int processId, DateTime timeStamp)
        {
            HeartbeatTimeStamp = timeStamp;
            ClientId = clientId;
            ComputerName = computerName;
            ProcessId = processId;
        }

        public int ProcessId { get; set; }

        public string ComputerName { get; set; }

        public Guid ClientId { get; set; }

        public DateTime HeartbeatTimeStamp { get; set; }

        public Dictionary<LicenseUserIdentification, LicenseSessionInformation> Sessions
        {
            get { return m_Sessions; }
        }

        public Boolean HasSessions
        {
            get
            {
                return m_Sessions.Count > 0;
            }
        }
    }
}
