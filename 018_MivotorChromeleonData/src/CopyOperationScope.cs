/*
 * Swaps new copy options onto the current CopyOperationContext for the lifetime of the scope and
 * restores the earlier options on Dispose. Nested scopes must be disposed innermost first, or the
 * wrong options are restored.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    internal class CopyOperationScope : IDisposable
    {
        private bool m_Disposed;

        public CopyOperationScope(CopyOptions options)
        {
            PreviousOptions = CopyOperationContext.Current.Options;
            CopyOperationContext.Current.Options = options;
        }

        #region Implementation of IDisposable

        private CopyOptions PreviousOptions { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool Disposed
        {
            get { return m_Disposed; }
            set { m_Disposed = value; }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing. Without this check, a second call would restore
            // stale options over those set by a later scope.
            if (! Disposed)
            {
                if (disposing)
                {
                    CopyOperationContext.Current.Options = PreviousOptions;
                }
                Disposed = true;
            }
        }

        #endregion
    }
}
