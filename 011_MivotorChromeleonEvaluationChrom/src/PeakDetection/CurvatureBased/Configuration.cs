namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// The fixed settings of the curvature based (Smart) peak detection: filter sizes of the derivatives,
    /// noise factors of the thresholds and the modes of baselines and skimming. They are part of every
    /// Smart detection's dependency hash, so a changed value recalculates the chromatograms.
    /// </summary>
    public class Configuration
    {
        private static readonly Configuration s_Instance = new Configuration();

        /// <summary>The settings the detection runs with.</summary>
        public static Configuration Instance
        {
            get { return s_Instance; }
        }

        public Configuration()
        {
            AdaptiveSGAPrioriSigmaFactor = 1.0;
            AdaptiveSGNoiseFactor = 0.0;
            AdaptiveSGNormalizeError = true;
            ApexOfRiderCanBeHigherThanMainPeak = false;
            AutoNoiseSearchRank = 0.0;
            AvoidRiderRemoval = false;
            BaselineDetectionNoiseFactor = 0.5;
            BetweenPeaksMaximumRelativeSearchRange = 0.5;
            ConsensusMaximizingExponentialSkimming = false;
            ConsensusNoiseSigmaFactor = 0.01;
            Lag = 1;
            LocalMaximumSize = 5;
            LowCurvatureBaselineMode = LowCurvatureBaselineMode.SkimSingle;
            MaximumPeakCount = 1000;
            MinimumRelativePeakDelimiterDistance = 0.5;
            PeakDetectionNoiseFactor = 1.0;
            SavitzkyGolayMaximumNumberOfPoints = 50;
            SavitzkyGolayPolynomialDegree = 3;
            SavitzkyGolayWidthFactorCurvature = 1.0;
            SavitzkyGolayWidthFactorSlope = 0.7;
            SavitzkyGolayWidthFactorSmooth = 0.5;
            TangentialMode = TangentialMode.Resampled;
            TangentialPreskimmingForExponentialSkimming = false;
            UseFiniteDifferenceSlopeInSkimming = false;
        }

        /// <summary>The a-priori sigma of the adaptive Savitzky-Golay filter, relative to its width.</summary>
        public double AdaptiveSGAPrioriSigmaFactor { get; set; }

        /// <summary>The factor on the signal noise for the adaptive Savitzky-Golay filter; zero uses fixed filters, a negative value is an absolute noise level.</summary>
        public double AdaptiveSGNoiseFactor { get; set; }

        public bool AdaptiveSGNormalizeError { get; set; }

        public bool ApexOfRiderCanBeHigherThanMainPeak { get; set; }

        /// <summary>The part of the run (percent) searched for the noise range; zero or less derives it from the run length.</summary>
        public double AutoNoiseSearchRank { get; set; }

        public bool AvoidRiderRemoval { get; set; }

        /// <summary>The factor on the curvature noise below which the signal counts as baseline.</summary>
        public double BaselineDetectionNoiseFactor { get; set; }

        public double BetweenPeaksMaximumRelativeSearchRange { get; set; }

        public bool ConsensusMaximizingExponentialSkimming { get; set; }

        public double ConsensusNoiseSigmaFactor { get; set; }

        /// <summary>The distance in points of the slopes of the peak width estimation.</summary>
        public int Lag { get; set; }

        /// <summary>The neighbourhood in points in which a slope of the peak width estimation is a local optimum.</summary>
        public int LocalMaximumSize { get; set; }

        public LowCurvatureBaselineMode LowCurvatureBaselineMode { get; set; }

        public int MaximumPeakCount { get; set; }

        public double MinimumRelativePeakDelimiterDistance { get; set; }

        /// <summary>The factor on the curvature noise above which a peak is detected.</summary>
        public double PeakDetectionNoiseFactor { get; set; }

        public int SavitzkyGolayMaximumNumberOfPoints { get; set; }

        public int SavitzkyGolayPolynomialDegree { get; set; }

        /// <summary>The curvature filter's width relative to the (estimated) peak width.</summary>
        public double SavitzkyGolayWidthFactorCurvature { get; set; }

        public double SavitzkyGolayWidthFactorSlope { get; set; }

        public double SavitzkyGolayWidthFactorSmooth { get; set; }

        public TangentialMode TangentialMode { get; set; }

        public bool TangentialPreskimmingForExponentialSkimming { get; set; }

        public bool UseFiniteDifferenceSlopeInSkimming { get; set; }
    }
}
