/*
 * Puts a chromatogram into the Updating state for the lifetime of a disposable scope, ending that
 * state on Dispose. A null argument gives a scope that does nothing.
 */
using System;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>Type providing a scope during which the chromatogram is in the updating state</summary>
    internal class UpdateScope : IDisposable
    {
        readonly IUpdatableChromatogram m_UpdatableChromatogram;
        public IUpdatableChromatogram UpdatableChromatogram
        {
            get { return m_UpdatableChromatogram; }
        }

        public UpdateScope(IUpdatableChromatogram chromatogram)
        {
            if (chromatogram != null)
            {
                // The argument must be a Chromatogram instance, or this cast throws before any
                // scope begins.
                m_UpdatableChromatogram = (Chromatogram)chromatogram;
                m_UpdatableChromatogram.BeginScope(ChromatogramState.Updating);
            }
        }

        /// <summary>
        /// Each scope that began must be disposed exactly once to end Updating.
        /// </summary>
        protected virtual void Dispose()
        {
            if (m_UpdatableChromatogram != null)
                m_UpdatableChromatogram.EndScope(ChromatogramState.Updating);
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Dispose();
        }

        #endregion
    }
}
