/*
 * Gives the scheduler access to the legacy Chromeleon 6 helpers and lets only one thread at a time
 * use the shared SDK instance for mount point checks. A thread claims the SDK with LockCmt and
 * frees it with Release. Both of these, and the ThreadUsingCmInt property, synchronize on one
 * static lock object.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal class ChromeleonLegacyAccess : IChromeleonLegacyAccess
    {
        /// <summary>
        /// Static, so all instances of this class serialize on the same lock even though each
        /// instance keeps its own owner field.
        /// </summary>
        private static readonly object s_CmIntInUseLock = new object();

        public bool IsCm6UserModeDisabled()
        {
            return Cm6Helper.IsCm6UserModeDisabled();
        }

        /// <summary>
        /// Throws InvalidOperationException at once when another thread holds the SDK, rather than
        /// waiting for it.
        /// </summary>
        public bool CheckDataSourceMountPoint(CheckCm6DataSourcesRequest request)
        {
            if (!LockCmt(Thread.CurrentThread))
            {
                throw new InvalidOperationException(Properties.Resources.The_Chromeleon_6_SDK_instance_is_already_in_use_);
            }

            bool result;
            try
            {
                result = Cm6Helper.CheckDataSourceMountPoint(request);
            }
            finally
            {
                // Releasing in finally frees the SDK even when the check throws.
                Release(Thread.CurrentThread);
            }

            return result;
        }

        private Thread m_IsCurrentCmIntInUse;

        public Thread ThreadUsingCmInt
        {
            get
            {

                lock (s_CmIntInUseLock)
                {
                    return m_IsCurrentCmIntInUse;
                }

            }

            private set
            {
                lock (s_CmIntInUseLock)
                {
                    m_IsCurrentCmIntInUse = value;
                }
            }
        }

        /// <summary>
        /// Reentrant for the owning thread: a second call by the owner returns true. No count is
        /// kept, so one Release by the owner frees the SDK even after several LockCmt calls.
        /// </summary>
        public bool LockCmt(Thread currentThread)
        {
            lock (s_CmIntInUseLock)
            {
                // The property getter locks again inside this lock; Monitor locks are reentrant
                // for the same thread, so this does not deadlock.
                if (ThreadUsingCmInt == currentThread)
                {
                    return true;
                }

                if (ThreadUsingCmInt != null && ThreadUsingCmInt != currentThread)
                {
                    return false;
                }

                ThreadUsingCmInt = currentThread;
                return true;
            }
        }

        public void Release(Thread currentThread)
        {
            lock (s_CmIntInUseLock)
            {
                // A Release from a thread that does not own the SDK does nothing.
                if (ThreadUsingCmInt == currentThread)
                {
                    ThreadUsingCmInt = null;
                }
            }
        }
    }
}
