/*
 * Typed asynchronous data-processing calls, each taking its own command type and returning a task
 * of its matching result type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	public interface IDataProcessingServiceClient
	{
		/// <summary>
		/// Only BuildChromatograms and ProcessIntactDeconvolution take a CancellationToken.
		/// updateProgress defaults to null, so callers may omit progress reporting.
		/// </summary>
		Task<BuildChromatogramsResult> BuildChromatograms(BuildChromatogramsCommand command, CancellationToken cancellationToken, Action<int> updateProgress = null);
		Task<ValidateParametersResult> ValidateParameters(ValidateParametersCommand command);
		Task<IntactProteinDeconvolutionProcessingResults> ProcessIntactDeconvolution(IntactProteinDeconvolutionCommand command, CancellationToken cancellationToken);
		Task<GetSourceSpectrumResult> GetSourceSpectrum(GetSourceSpectrumCommand command);
		Task<GetResolutionAt400Result> GetResolutionAt400(GetResolutionAt400Command command);
	}
}
