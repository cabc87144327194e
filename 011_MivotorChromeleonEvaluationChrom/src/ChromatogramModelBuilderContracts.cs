/*
 * Holds the preconditions that Code Contracts attaches, through ContractClassFor, to the abstract
 * DetectPeaks and ComputeInflectionPoints steps of ChromatogramModelBuilder: both require a
 * non-null model, and the bodies do no work.
 */
using System.Diagnostics.Contracts;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>The preconditions of the abstract steps of every <see cref="ChromatogramModelBuilder"/>.</summary>
    [ContractClassFor(typeof(ChromatogramModelBuilder))]
    internal abstract class ChromatogramModelBuilderContracts : ChromatogramModelBuilder
    {
        protected override void DetectPeaks(ChromatogramModel model)
        {
            Contract.Requires(model != null);
        }

        protected override void ComputeInflectionPoints(ChromatogramModel model)
        {
            Contract.Requires(model != null);
        }
    }
}
