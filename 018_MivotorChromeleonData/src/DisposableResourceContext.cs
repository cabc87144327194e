using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A generic implementation for a disposable resource context.  Can be used in conjunction with ResourceScope.
    /// </summary>
    public abstract class DisposableResourceContext : IDisposable
    {
        private bool m_Disposed;

        /// <summary>
        /// Only types in this assembly can derive from this class.
        /// </summary>
        internal DisposableResourceContext()
        {
            Resources = new List<IDisposable>();
        }

        /// <summary>
        /// Resources contained within this context.
        /// </summary>
        public IList<IDisposable> Resources { get; private set; }

        /// <summary>
        /// True if this disposable resource context has been disposed, false otherwise.
        /// </summary>
        protected bool Disposed { get { return m_Disposed; } set { m_Disposed = value; } }

        /// <summary>
        /// Disposes of this DisposableResourceContext instance as well as all resources contained within.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of this DisposableResourceContext instance as well as all resources contained within.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // Resources are disposed in list order; an entry added twice is disposed
                    // twice.
                    foreach (IDisposable resource in Resources)
                    {
                        resource.Dispose();
                    }
                    
                    // Emptied so the context no longer holds references to disposed resources.
                    Resources.Clear();
                }

                // Also set when disposing is false; resources are then left alone, as they may
                // already have been finalized.
                Disposed = true;
            }
        }
    }
}
