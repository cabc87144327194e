using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>Evaluates the spectra of a spectral field at a time, over a time range or at a peak.</summary>
    public interface ISpectrumEvaluator
    {
        /// <summary>The spectrum at the time, corrected as the processing method's spectra settings say.</summary>
        IEvaluatedSpectrum GetTimeSpectrum(double time);

        /// <summary>The average spectrum from <paramref name="startTime"/> to <paramref name="endTime"/>.</summary>
        IEvaluatedSpectrum GetTimeSpectrum(double startTime, double endTime, bool baselineCorrected);

        /// <summary>The spectrum of the peak at the time, corrected as the processing method's spectra settings say.</summary>
        IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time);

        /// <summary>The spectrum of the peak at the time (its apex time, say).</summary>
        IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time, bool baselineCorrected);
    }
}
