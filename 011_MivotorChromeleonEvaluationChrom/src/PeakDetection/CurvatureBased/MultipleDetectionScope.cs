/*
 * Neither constructing nor disposing this scope changes any state, and the model argument is not
 * stored.
 */
using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    internal class MultipleDetectionScope : IDisposable
    {
        public MultipleDetectionScope(ChromatogramModel model)
        {
        }

        public void Dispose()
        {
        }
    }
}
