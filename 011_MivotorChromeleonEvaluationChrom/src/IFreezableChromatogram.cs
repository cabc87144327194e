using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// A chromatogram whose results can be frozen: copied from another chromatogram and kept as they are
    /// instead of being recalculated from the processing method.
    /// </summary>
    public interface IFreezableChromatogram
    {
        /// <summary>The blank run signal subtracted from the chromatogram's signal, if any.</summary>
        ISignal SubtractedBlankRunSignal { get; }

        /// <summary>
        /// Takes the peaks, baselines and results of the source chromatogram as this one's frozen results;
        /// the peak name assignments are copied where the filter accepts the name.
        /// </summary>
        void CopyFrozenResultsFrom(IFreezableChromatogram source, Func<string, bool> includePeakNameAssignment);
    }
}
