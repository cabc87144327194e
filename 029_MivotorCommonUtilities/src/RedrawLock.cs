using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A basic disposable control redraw suspendor
    /// </summary>
    public class RedrawLock : IDisposable
    {
        private Control m_Control;
        private bool m_Disposed;
        private object m_LockObject = new object();

        /// <summary>
        /// Instantiate the control redraw supendor
        /// </summary>
        /// <param name="control">The control whose redraw is suspended</param>
        public RedrawLock(Control control)
        {
            // A null control throws before anything is suspended, so there is nothing to release.
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            m_Control = control;
            ControlHelper.SuspendRedraw(m_Control);
        }

        /// <summary>
        /// Quick boolean to check if the class is disposed
        /// </summary>
        protected bool Disposed
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                // Shares the lock with Dispose, so this waits for a Dispose that is in progress.
                lock (m_LockObject)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// Release the redraw lock
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            lock (m_LockObject)
            {
                // Only the first call resumes redraw, so each suspend is matched by at most one
                // resume and later calls do nothing.
                if (!m_Disposed)
                {
                    Dispose(true);

                    // Set after Dispose(true) while holding the lock, so if resuming throws the
                    // flag stays false and a later Dispose tries again.
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Release the redraw lock
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlHelper.ResumeRedraw(m_Control);
            }
        }

        /// <summary>
        /// Passes false, so redraw is resumed only through Dispose, never by finalization.
        /// </summary>
        ~RedrawLock()
        {
            Dispose(false);
        }

        /// <summary>
        /// Throw an exception when a call is made on an already disposed instance
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected void CheckDisposed()
        {           
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }
    }
}
