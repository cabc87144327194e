using System;

using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    ///  Serializable data type that holds the structure/data to send a heart beat command operation over the network
    /// </summary>
    [CmDataContract]
    public class HeartBeatCommand : CommandBase
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private HeartBeatCommand()
        {

        }

        /// <summary>
        /// Keep-alive request; it carries nothing beyond the identity held by the base command.
        /// </summary>
        public HeartBeatCommand(LockingIdentity identity)
            : base(identity)
        {


        }


    }

}
