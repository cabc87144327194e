using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>A UV spectrum with the times and spectra it was evaluated from and the background it was corrected by.</summary>
    public class EvaluatedSpectrum : RawData.Spectrum, IEvaluatedSpectrum
    {
        /// <summary>The spectrum of the points; until set otherwise, one spectrum at its time.</summary>
        public EvaluatedSpectrum(IDataPointList points, double time, IAxis scanAxis, IAxis signalAxis)
            : base(points, time, scanAxis, signalAxis)
        {
            StartTime = EndTime = time;
            SpectraCount = 1;
        }

        public double StartTime { get; internal set; }

        public double EndTime { get; internal set; }

        public int SpectraCount { get; internal set; }

        public double? LeftBackgroundStartTime { get; internal set; }

        public double? LeftBackgroundEndTime { get; internal set; }

        public int LeftBackgroundSpectraCount { get; internal set; }

        public double? RightBackgroundStartTime { get; internal set; }

        public double? RightBackgroundEndTime { get; internal set; }

        public int RightBackgroundSpectraCount { get; internal set; }

        public ISpectrum BackgroundSpectrum { get; internal set; }

        public IEvaluatedSpectrum UncorrectedSpectrum { get; internal set; }

        public bool LeftBackgroundSubtracted { get; internal set; }

        public bool RightBackgroundSubtracted { get; internal set; }

        public bool BackgroundSubtracted
        {
            get { return LeftBackgroundSubtracted || RightBackgroundSubtracted; }
        }
    }
}
