using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>
    /// Times the steps of one workflow over the wide area network (download, upload, clean-up) and
    /// writes each step's duration, and the total at the end, to the given log.
    /// </summary>
    public class WanPerformanceLogger
    {
        private readonly ILog m_Log;
        private readonly Stopwatch m_Total = new Stopwatch();
        private readonly Stopwatch m_Step = new Stopwatch();
        private string m_Context;

        public WanPerformanceLogger(ILog log)
        {
            m_Log = log;
        }

        public void InitialisePerformanceLogging(Uri url, string workflowName, OperationTaskId taskId = null)
        {
            m_Context = taskId == null
                ? string.Format("{0} '{1}'", workflowName, url)
                : string.Format("{0} '{1}' (task {2})", workflowName, url, taskId);
            m_Total.Restart();
            m_Step.Restart();
            m_Log.InfoFormat("{0}: started", m_Context);
        }

        public void LogPerformance(string step)
        {
            m_Log.InfoFormat("{0}: {1} took {2} ms", m_Context, step, m_Step.ElapsedMilliseconds);
            m_Step.Restart();
        }

        public void FinalizePerformanceLogging(string summary)
        {
            m_Total.Stop();
            m_Step.Stop();
            m_Log.InfoFormat("{0}: {1} {2} ms", m_Context, summary, m_Total.ElapsedMilliseconds);
        }
    }
}
