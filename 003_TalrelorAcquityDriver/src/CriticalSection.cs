/*
 * Makes an EventWaitHandle act as a lock: EnterCriticalSection waits for the handle to be
 * signaled, ExitCriticalSection signals it again, and Close releases it. Errors go to Trace
 * instead of being thrown, so callers only see a false return or nothing.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Talrelor.Acquity.Driver
{
    class CriticalSection
    {
        private readonly EventWaitHandle m_Wh;

        /// <summary>
        /// With initiallySignaled true, the first Enter passes at once; with false, every Enter
        /// waits until some thread calls Exit.
        /// </summary>
        internal CriticalSection(bool initiallySignaled, EventResetMode reset)
        {
            m_Wh = new EventWaitHandle(initiallySignaled, reset);
        }

        internal bool EnterCriticalSection(int timeout)
        {
            if (m_Wh != null)
            {
                try
                {
                    // Returns false when the timeout runs out. Enter also returns false after a
                    // logged exception, so callers cannot tell a timeout from a failure.
                    return m_Wh.WaitOne(timeout);
                }
                catch (Exception exp)
                {
                    string strLog = "Acquiy SystemDev log -> Thread " + Thread.CurrentThread.Name + " called EnterCriticalSection. "+
                                    "Exp: "+ exp.Message + Environment.NewLine + exp.StackTrace;

                    Trace.WriteLine(strLog);
                }
            }

            return false;
        }

        internal void ExitCriticalSection()
        {
            if (m_Wh != null)
            {
                try
                {
                    if (!m_Wh.Set())
                    {
                        // If the first Set fails, Set is retried up to five more times, sleeping
                        // 100 ms after each failure, so about half a second at most before
                        // logging.
                        int iteration = 5;
                        bool resetSignalled = false;
                        while (iteration > 0 && !(resetSignalled = m_Wh.Set()))
                        {
                            System.Threading.Thread.Sleep(100);
                            iteration--;
                        }

                        if (!resetSignalled)
                        {
                            string strLog = "Acquiy SystemDev log -> Thread " + Thread.CurrentThread.Name +
                                            " called ExitCriticalSection and failed to signal.";
                            Trace.WriteLine(strLog);
                        }
                    }
                    
                }
                catch (Exception exp)
                {
                    string strLog = "Acquiy SystemDev log -> Thread " + Thread.CurrentThread.Name + " called ExitCriticalSection. " +
                                    "Exp: " + exp.Message + Environment.NewLine + exp.StackTrace;

                    Trace.WriteLine(strLog);
                }
            }
        }

        /// <summary>
        /// After Close, WaitOne and Set throw ObjectDisposedException. The catch blocks log it, and
        /// Enter returns false.
        /// </summary>
        internal void Close()
        {
            if (m_Wh != null)
            {
                m_Wh.Close();
            }
        }
    }
}
