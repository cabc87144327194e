using System;

using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    ///  Serializable data type that holds the structure/data to send a log off command operation over the network
    /// </summary>
    [CmDataContract]
    public class LogOffCommand : CommandBase
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private LogOffCommand()
        {

        }

        /// <summary>
        /// Log off request; only the identity from the base command is sent.
        /// </summary>
        public LogOffCommand(LockingIdentity identity) : base(identity)
        {
        }

    }

}
