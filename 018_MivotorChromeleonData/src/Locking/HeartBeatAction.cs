/*
 * Sends one heart beat for the owning identity so the data vault keeps its locks alive; failures
 * are only logged and no callback is involved.
 */
using System;
using log4net;
using Mivotor.Chromeleon.Common;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Request that represents a heart beat action
    /// </summary>
    internal class HeartBeatAction : BulkableLockingAction
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(HeartBeatAction)));

        public HeartBeatAction(HeartBeatCommand command)
        {
            s_Log.DebugFormat("sending heart beat");
            HearBeatCommand = command;
        }

        public HeartBeatCommand HearBeatCommand { get; private set; }
        #region Overrides of LockingAction
        private HeartBeatResult m_Result;
        protected override void DoExecute()
        {
            try
            {
                // Nothing is sent when simulating; an exception is kept in CommunicationError for
                // DoHandleResult.
                if (!IsSimulating)
                {
                    m_Result = DataVaultClient.DataSourceServiceClient.DoHeartBeat(HearBeatCommand);
                }
            }
            catch (Exception e)
            {
                CommunicationError = e;
            }
        }

        protected override void DoHandleResult()
        {
            // Logs a communication error or a missing result, then separately logs a Failed
            // result; nothing is retried here.
            if (CommunicationError != null)
            {
                s_Log.Error("Execute failed ", CommunicationError);
            }
            else if (m_Result == null)
            {
                s_Log.Error("Result was null");
            }
            if (m_Result != null && m_Result.Result == HeartBeatResultType.Failed)
            {
                s_Log.Error("Result of request was: " + m_Result.ErrorCode);
            }
        }
        #endregion

        internal override CommandBase Command
        {
            get { return HearBeatCommand; }
        }
        internal override ResultBase Result
        {
            get { return m_Result; }
            set
            {
                // A result of any other type becomes null.
                m_Result =  value as HeartBeatResult;
            }
        }
    }
}
