/*
 * Runs configuration work under a named system mutex that another process must already have
 * created. OpenMutex attaches to that mutex without taking ownership, and CloseMutex drops the
 * handle. Perform and TryPerform wait for ownership, run the action while holding the mutex, then
 * release it. All members share one static handle, so OpenMutex must be called first; otherwise
 * TryPerform throws InvalidOperationException. Perform turns a timeout into an exception, while
 * TryPerform returns false.
 */
using System;
using System.Security.AccessControl;
using System.Threading;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal static class ConfigurationMutex
    {
        /// <summary>
        /// Milliseconds (60 seconds), used by the overloads that take no timeout.
        /// </summary>
        private const int DefaultTimeout = 60000;

        public static void OpenMutex()
        {
            try
            {
                // Open mutex without ownership
                s_Mutex = Mutex.OpenExisting(InstrumentServer.ConfigurationMutexName, MutexRights.Synchronize | MutexRights.Modify);
            }
            catch (WaitHandleCannotBeOpenedException exception)
            {
                // When the named mutex does not exist, the error is reported as the real time
                // kernel not running.
                throw new InstrumentServerException(Resources.ErrorRealTimeKernelNotRunning, exception);
            }
        }

        public static void CloseMutex()
        {
            // Tolerates a second call or a call without OpenMutex, and leaves the handle null so
            // TryPerform rejects later use.
            if (s_Mutex != null)
            {
                s_Mutex.Close();
            }

            s_Mutex = null;
        }

        public static void Perform(Action action)
        {
            Perform(DefaultTimeout, action);
        }

        public static void Perform(int timeout, Action action)
        {
            if (! TryPerform(timeout, action))
            {
                // The static flag is set only while some caller in this process holds the mutex
                // and runs its action. A timeout during that time gets the server-busy message;
                // otherwise the mutex is held outside this process and the configuration-change
                // message is used.
                if (s_AcquiredByInstrumentController)
                    throw new TimeoutException(Resources.ErrorServerIsBusy);
                
                throw new TimeoutException(Resources.ErrorChangingConfiguration);
            }
		}

        public static bool TryPerform(Action action)
        {
            return TryPerform(DefaultTimeout, action);
        }

        public static bool TryPerform(int timeout, Action action)
        {
            if (s_Mutex == null)
                throw new InvalidOperationException(Resources.ErrorOpenConfigurationMutexFirst);
            
            bool mutexAcquired = false;
            try
            {
                try
                {
                    mutexAcquired = s_Mutex.WaitOne(timeout);
                }
                catch (AbandonedMutexException)
                {
                    // After an AbandonedMutexException the calling thread owns the mutex, so it
                    // counts as acquired: the action runs and the finally block still releases it.
                    mutexAcquired = true;
                }

                if (mutexAcquired)
                {
                    s_AcquiredByInstrumentController = true;
                    // An exception from the action propagates, but only after the finally block
                    // has cleared the flag and released the mutex.
                    action();
                }
            }
            finally
            {
                // ReleaseMutex is called only when this call owns the mutex, because releasing an
                // unowned mutex throws. The flag is cleared before the release.
                if (mutexAcquired)
                {
                    s_AcquiredByInstrumentController = false;
                    s_Mutex.ReleaseMutex();
                }
            }

            return mutexAcquired;
        }


        private static Mutex s_Mutex;
        private static bool s_AcquiredByInstrumentController;
    }
}
