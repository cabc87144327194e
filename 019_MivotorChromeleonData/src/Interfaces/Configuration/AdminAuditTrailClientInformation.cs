using System;

namespace Mivotor.Chromeleon.Data.Interfaces.Configuration
{
    /// <summary>
    /// Encloses information about the client.
    /// </summary>
    public class AdminAuditTrailClientInformation
    {
        /// <summary>
        /// The Id of the user
        /// </summary>
        public Guid UserId { get; set; }
        /// <summary>
        /// The user name
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// The host name of the client
        /// </summary>
        public string ClientHostName { get; set; }

        /// <summary>
        /// The application (Client) used
        /// </summary>
        public string Application { get; set; }

        /// <summary>
        /// The version of the application
        /// </summary>
        public string ApplicationVersion { get; set; }
    }
}
