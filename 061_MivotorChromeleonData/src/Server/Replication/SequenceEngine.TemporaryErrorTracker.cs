/*
 * Counts temporary engine errors and turns the count into a wait interval: counts 0–4 give 10,
 * counts 5–9 give 30, and 10 or more give 60. Setting a non-null LastError increments the count,
 * logs the error only when it differs from the previous one by IsSame, and logs any interval
 * change. Example: a fifth error moves the count from 4 to 5, and the change from 10 to 30 is
 * logged. Setting null clears the error but keeps the count; only Reset sets the count back to
 * zero.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Server;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class SequenceEngineTemporaryErrorTracker
    {
        private EngineErrorInfo m_LastErrorInfo;
        private readonly SequenceEngineLogger m_Logger;
        private int m_ErrorCount;

        public SequenceEngineTemporaryErrorTracker(SequenceEngineLogger logger)
        {
            m_Logger = logger;
        }

        public EngineErrorInfo LastError
        {
            get { return m_LastErrorInfo; }
            set
            {
                if (value != null)
                {
                    int oldInterval = GetWaitInterval();
                    m_ErrorCount++;
                    if (!value.IsSame(m_LastErrorInfo))
                    {
                        m_Logger.LogReplicationEngineError(value);
                    }

                    m_Logger.LogReplicationIntervalChange(oldInterval, GetWaitInterval());
                }

                m_LastErrorInfo = value;
            }
        }

        public void Reset()
        {
            m_LastErrorInfo = null;

            if (m_ErrorCount > 0)
            {
                int oldInterval = GetWaitInterval();
                m_ErrorCount = 0;
                m_Logger.LogReplicationIntervalChange(oldInterval, GetWaitInterval());
            }
        }

        public int GetWaitInterval()
        {
            if (m_ErrorCount < 5)
            {
                return 10;
            }

            if (m_ErrorCount >= 10)
            {
                return 60;
            }

            return 30;
        }
    }
}
