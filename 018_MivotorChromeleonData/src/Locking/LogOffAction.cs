/*
 * Logs the identity off the data vault, using the service client given at construction rather than
 * the one of the owning DataVaultClient.
 */
using log4net;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Request that represents a log off action
    /// </summary>
    internal class LogOffAction : LockingAction
    {
        private readonly DataSourceServiceClient m_Client;
        private static ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(LogOffAction)));
        private LogOffCommand Command { get; set; }

        public LogOffAction(DataSourceServiceClient client, LogOffCommand command)
        {
            m_Client = client;
            Command = command;
        }

        protected override void DoExecute()
        {
            s_Log.DebugFormat("sending log off for client {0}", Command.Requester.UserName);

            m_Client.LogOffClient(Command);
            s_Log.DebugFormat("log off returned for client {0}", Command.Requester.UserName);
        }

        /// <summary>
        /// There is nothing to report, and DataVaultClient never dispatches this action to the
        /// thread switcher.
        /// </summary>
        protected override void DoHandleResult()
        {
        }

        internal override double? ReceivedHeartBeatIntervalSec
        {
            // Returning null keeps DataVaultClient from changing the heart beat interval after a
            // log off.
            get { return null; }
        }
    }
}
