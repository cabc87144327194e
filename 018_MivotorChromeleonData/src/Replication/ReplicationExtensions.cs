/*
 * Polls a task until it finishes or a total wait elapses, and reports one fixed progress value on
 * each round.
 */
using Mivotor.Chromeleon.Data.Common;
using log4net;
using System.Threading;
using System;
using System.Threading.Tasks;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal static class ReplicationExtensions
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ReplicationExtensions));

        internal static bool WaitForCompletion(this Task task, TransactionProgressSettings progressSettings,
            double progress,
            TimeSpan pollInterval,
            TimeSpan totalWait)
        {
            const string strTxpCompletionTimeOut = "Failed to wait for the txp completion";

            try
            {
                var startedTime = DateTime.Now;
                // Returns true for any completed task, including faulted or cancelled ones. Each
                // round checks the timeout, invokes the callback and then sleeps. For example, a 1
                // s poll with a 5 s total gives about six callbacks before false. Exceptions, such
                // as one thrown by the callback, are logged and give false.
                while (!task.IsCompleted)
                {
                    if ((DateTime.Now - startedTime) > totalWait)
                    {
                        return false;
                    }

                    progressSettings.Invoke(progress);
                    Thread.Sleep(pollInterval);
                }

                return true;
            }
            catch (Exception exception)
            {
                s_Log.Error(strTxpCompletionTimeOut, exception);

                return false;
            }
        }
    }
}
