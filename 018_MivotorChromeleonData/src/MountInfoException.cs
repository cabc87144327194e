using System;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents errors that occur during retrieval of DataVault information in DataAccess.
    /// </summary>
    public class MountInfoException : DataException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MountInfoException"/> class.
        /// </summary>
        public MountInfoException()
        {
            // The parameterless form leaves ServerId as Guid.Empty and uses an empty name rather
            // than null, so readers of ServerName need no null check.
            ServerName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MountInfoException"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="serverId">The id of the server.</param>
        public MountInfoException(string serverName, Guid serverId)
        {
            // Unlike the parameterless form, the name is stored as given and may be null.
            ServerName = serverName;
            ServerId = serverId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MountInfoException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="serverId">The id of the server.</param>
        public MountInfoException(string message, Exception innerException, string serverName, Guid serverId)
            : base(message, innerException)
        {
            // The message and inner exception go to the base; the server details are kept so
            // callers can report which mount failed.
            ServerName = serverName;
            ServerId = serverId;
        }

        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName { get; private set; }

        /// <summary>
        /// Gets the id of the server.
        /// </summary>
        /// <value>The id of the server.</value>
        public Guid ServerId { get; private set; }
    }
}
