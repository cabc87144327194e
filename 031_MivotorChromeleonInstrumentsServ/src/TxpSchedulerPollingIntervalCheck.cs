/*
 * Decides when a transfer-state poll is due, measuring time in Environment.TickCount milliseconds.
 * The first DoPoll call, and the call after SkipNextPollInterval is set, return true at once.
 * Otherwise DoPoll waits until the interval has passed since the last timed poll.
 * GetCurrentTicksHandleOverflow supplies a current tick value after resetting the reference tick
 * if it lies ahead of now.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;

    public class TxpSchedulerPollingIntervalCheck
    {
        internal const int UPDATE_DOWNLOAD_SYNC_UPLOAD_STATE_INTERVAL_IN_TICKS = 1000;

        private bool m_SkipNextPollInterval;
        private int m_LastUpdateTransferCheckTick = Environment.TickCount;
        private bool m_IsFirstUpdate = true;
        private int m_CustomPollInterval;

        internal TxpSchedulerPollingIntervalCheck()
            : this(-1)
        {
        }

        internal TxpSchedulerPollingIntervalCheck(int customPollInterval)
        {
            this.m_CustomPollInterval = customPollInterval;
        }

        internal bool SkipNextPollInterval
        {
            get
            {
                return this.m_SkipNextPollInterval;
            }
            set
            {
                this.m_SkipNextPollInterval = value;
            }
        }

        internal int UpdateDownloadSyncUploadStateIntervalInTicks
        {
            get
            {
                // A custom value of zero or less, including the default -1, selects 1000 ms.
                if (this.m_CustomPollInterval > 0)
                    return this.m_CustomPollInterval;

                return UPDATE_DOWNLOAD_SYNC_UPLOAD_STATE_INTERVAL_IN_TICKS;
            }
        }

        internal bool DoPoll(int curTicks)
        {
            if (this.m_IsFirstUpdate)
            {
                this.m_IsFirstUpdate = false;
                return true;
            }

            // A forced poll leaves the reference tick unchanged, so the timed interval keeps
            // counting from the last timed poll.
            if (this.SkipNextPollInterval)
            {
                this.SkipNextPollInterval = false;
                return true;
            }

            if (curTicks - this.m_LastUpdateTransferCheckTick >= this.UpdateDownloadSyncUploadStateIntervalInTicks)
            {
                this.m_LastUpdateTransferCheckTick = curTicks;
                return true;
            }

            return false;
        }

        internal int GetCurrentTicksHandleOverflow()
        {
            var curTicks = Environment.TickCount;

            // After TickCount wraps from int.MaxValue to negative, the stored tick is larger than
            // now. Resetting it restarts the interval from the current tick.
            if (this.m_LastUpdateTransferCheckTick > curTicks) //Check if tick is still valid (also checks overflow of tick)
                this.m_LastUpdateTransferCheckTick = curTicks;

            return curTicks;
        }

        internal void SetCustomPollInterval(int customPollInterval)
        {
            this.m_CustomPollInterval = customPollInterval;
        }
    }
}
