/*
 * Sizes Savitzky-Golay filters for smoothing, slope and curvature from a signal and the
 * configuration, decides whether the signal must be resampled onto an equidistant grid, and then
 * builds derivative objects from those settings. The public constructor picks one of two sizing
 * routines by algorithm version, and both fill the same fields. WriteTo and ReadFrom persist those
 * fields in one fixed order. RestoreDerivatives turns a signal into derivatives by first
 * resampling through CreateSourceSignal and then calling CreateDerivatives.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Tests.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    internal class DerivativeParameters
    {
        /// <summary>
        /// Count and Step describe the resampled grid only when m_RequiresResampling is true, but
        /// Step is also the spacing passed to every derivative calculation.
        /// </summary>
        private bool m_RequiresResampling;
        private int m_ResampleCount;
        private double m_ResampleStep;
        private bool m_IsAutoEnabled;
        private double m_EffectiveCurvatureFilterWidth;

        private FilterDescription m_SmoothFilter;
        private FilterDescription m_SlopeFilter;
        private FilterDescription m_CurvatureFilter;

        /// <summary>
        /// Leaves every field at its default (false, zero, filters of width and degree zero), so
        /// ReadFrom can fill the instance afterwards.
        /// </summary>
        internal DerivativeParameters()
        {
        }

        /// <summary>
        /// FilterDescription is a struct, so the three filter assignments copy values and the two
        /// instances share no state.
        /// </summary>
        public DerivativeParameters(DerivativeParameters source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            m_ResampleCount = source.m_ResampleCount;
            m_RequiresResampling = source.m_RequiresResampling;
            m_ResampleStep = source.m_ResampleStep;
            m_IsAutoEnabled = source.m_IsAutoEnabled;
            m_EffectiveCurvatureFilterWidth = source.m_EffectiveCurvatureFilterWidth;

            m_SmoothFilter = source.m_SmoothFilter;
            m_SlopeFilter = source.m_SlopeFilter;
            m_CurvatureFilter = source.m_CurvatureFilter;
        }

        /// <summary>
        /// Resampling stays off and Count stays zero, so the given step is used directly as the
        /// derivative spacing.
        /// </summary>
        internal DerivativeParameters(SavitzkyGolayFilter smooth, SavitzkyGolayFilter slope, SavitzkyGolayFilter curvature, double step)
        {
            if (smooth == null)
                throw new ArgumentNullException("smooth");

            if (slope == null)
                throw new ArgumentNullException("slope");

            if (curvature == null)
                throw new ArgumentNullException("curvature");

            m_SmoothFilter = new FilterDescription(smooth);
            m_SlopeFilter = new FilterDescription(slope);
            m_CurvatureFilter = new FilterDescription(curvature);
            m_ResampleStep = step;
        }

        /// <summary>
        /// The version flag selects the sizing routine, and Smart3 also caps the slope and smooth
        /// widths.
        /// </summary>
        public DerivativeParameters(double smoothingFilterWidth, AlgorithmVersion<CobraFix> algorithmVersion, Configuration configuration, ISignalReader signalReader)
        {
            if (algorithmVersion.Contains(CobraFix.AvoidExcessiveOversampling))
            {
                Smart3(smoothingFilterWidth, configuration, signalReader);
            }
            else
            {
                Smart1(smoothingFilterWidth, configuration, signalReader);
            }
        }

        /// <summary>
        /// Sizes against the mean of the smallest and largest sample spacing. For example, with
        /// step 0.1, width 2 and a maximum of 15 points, 20 points are wanted, so the step grows to
        /// 0.1333 and the signal is resampled.
        /// </summary>
        private void Smart1(double smoothingFilterWidth, Configuration configuration, ISignalReader signalReader)
        {
            var source = signalReader;
            var minStep = signalReader.StepMin;
            var maxStep = signalReader.StepMax;
            var step = (minStep + maxStep) / 2;

            var filterWidth = smoothingFilterWidth;

            // A width of -1 requests automatic estimation from the signal's peak width.
            if (Accuracy.EpsilonEquals(filterWidth, -1))
            {
                var estimator = new AutoPeakWidthEstimator();
                var estimatedPeakWidth = estimator.EstimatePeakWidth(source);
                filterWidth = configuration.SavitzkyGolayWidthFactorCurvature * estimatedPeakWidth;
                m_IsAutoEnabled = true;
            }

            m_EffectiveCurvatureFilterWidth = filterWidth;

            // At least 3 points are wanted even for very narrow widths.
            var pointsWanted = Math.Max(filterWidth / step, 3);
            var maximumStep = step * pointsWanted / configuration.SavitzkyGolayMaximumNumberOfPoints;

            int maximumNumberOfPoints;
            // A non-equidistant signal is resampled even when maximumStep is below the mean step,
            // and in that case the grid gets finer than the original.
            if (maximumStep > step || !Accuracy.EpsilonEquals(minStep, maxStep))
            {
                // The duration runs from the first to the last point, and Count is how many
                // maximumStep intervals fit into it, truncated.
                var t = source[source.Count - 1].X - source[0].X;

                m_RequiresResampling = true;
                m_ResampleCount = (int)(t / maximumStep);
                step = maximumStep;
                maximumNumberOfPoints = configuration.SavitzkyGolayMaximumNumberOfPoints;
            }
            else
            {
                // Rounds the wanted points to the nearest integer, capped at the configured
                // maximum. For example, with 20 wanted and a maximum of 30, the width is 20, which
                // FilterDescription makes 21.
                maximumNumberOfPoints = Math.Min(configuration.SavitzkyGolayMaximumNumberOfPoints, (int)(pointsWanted + 0.5));
            }

            m_ResampleStep = step;
            

            var polynomial = configuration.SavitzkyGolayPolynomialDegree;
            var minimumWidth = polynomial + 1;

            //CHRM-16565
            //Calculation of the Savitzky-Golay filter width doesn't use t (the data set duration),
            //so this isn't affacted by the bogus zero timestamp.
            m_CurvatureFilter = new FilterDescription(maximumNumberOfPoints, polynomial);
           
            // The slope width is the curvature width scaled by the ratio of the two factors. It
            // has a floor of degree+1 but no cap here. For example, with a ratio of 0.5, width 2
            // and step 0.1, it is 10 points, widened to 11.
            var widthFactor = configuration.SavitzkyGolayWidthFactorSlope / configuration.SavitzkyGolayWidthFactorCurvature;
            var slopePointsWanted = (int)(0.5 + Math.Max(widthFactor * filterWidth / step, minimumWidth));
            m_SlopeFilter = new FilterDescription(slopePointsWanted, polynomial);

            widthFactor = configuration.SavitzkyGolayWidthFactorSmooth / configuration.SavitzkyGolayWidthFactorCurvature;
            var smoothPointsWanted = (int)(0.5 + Math.Max(widthFactor * filterWidth / step, minimumWidth));
            m_SmoothFilter = new FilterDescription(smoothPointsWanted, polynomial);
        }

        private void Smart3(double smoothingFilterWidth, Configuration configuration, ISignalReader signalReader)
        {                       
            // If the sampling rate is too low to resolve slope or curvature, we will resample
            var t = signalReader.TimeAxis.Max - signalReader.TimeAxis.Min;
            // Average spacing is duration divided by point count, not by count minus one.
            var step = t / signalReader.Count;
            var filterWidth = GetEffectiveFilterWidth(configuration, signalReader, smoothingFilterWidth);
            m_EffectiveCurvatureFilterWidth = filterWidth;

            var pointsWanted = Math.Max(filterWidth / step, 3);
            // Math.Max keeps the step from dropping below the average spacing. With step 0.1,
            // width 2 and a maximum of 30, the candidate 0.0667 gives way to 0.1, so only a
            // non-equidistant signal triggers resampling.
            var maximalStep = Math.Max(step, step * pointsWanted / configuration.SavitzkyGolayMaximumNumberOfPoints);

            if (maximalStep > step || !IsEquidistant(signalReader))
            {
                m_RequiresResampling = true;
                m_ResampleCount = (int)(t / maximalStep);
                step = maximalStep;
            }

            m_ResampleStep = step;
            // All three filters go through CreateFilter, so each is clamped to the allowed range.
            m_CurvatureFilter = CreateFilter(configuration, configuration.SavitzkyGolayWidthFactorCurvature, step, filterWidth);
            m_SlopeFilter = CreateFilter(configuration, configuration.SavitzkyGolayWidthFactorSlope, step, filterWidth);
            m_SmoothFilter = CreateFilter(configuration, configuration.SavitzkyGolayWidthFactorSmooth, step, filterWidth);
        }

        /// <summary>
        /// Besides returning the width, sets m_IsAutoEnabled when estimation runs, which later
        /// enables the adaptive derivative path.
        /// </summary>
        private double GetEffectiveFilterWidth(Configuration configuration, ISignalReader signalReader, double filterWidth)
        {
            if (Accuracy.EpsilonEquals(filterWidth, -1))
            {
                var estimator = new AutoPeakWidthEstimator();
                var estimatedPeakWidth = estimator.EstimatePeakWidth(signalReader);

                filterWidth = configuration.SavitzkyGolayWidthFactorCurvature * estimatedPeakWidth;

                m_IsAutoEnabled = true;
            }

            return filterWidth;
        }

        private static bool IsEquidistant(ISignalReader signalReader)
        {
            // Sample spacing counts as uniform when its extremes match within the epsilon
            // tolerance.
            return Accuracy.EpsilonEquals(signalReader.StepMin, signalReader.StepMax);
        }

        /// <summary>
        /// The point count is rounded to the nearest integer and clamped between degree+1 and the
        /// configured maximum. FilterDescription then raises an even count by one, so an even
        /// maximum can yield a width one above it. For example, with the curvature factor, width 2
        /// and step 0.1, 20 points become 21.
        /// </summary>
        private static FilterDescription CreateFilter(Configuration configuration, double factor, double step, double filterWidth)
        {
            var polynomial = configuration.SavitzkyGolayPolynomialDegree;
            var widthFactor = factor / configuration.SavitzkyGolayWidthFactorCurvature;
            var points = (int)(0.5 + widthFactor * filterWidth / step);
            points = Math.Max(polynomial + 1, points);
            points = Math.Min(configuration.SavitzkyGolayMaximumNumberOfPoints, points);

            return new FilterDescription(points, polynomial);
        }

        public bool IsAutoEnabled
        {
            get { return m_IsAutoEnabled; }
        }

        public FilterDescription SmoothFilter
        {
            get { return m_SmoothFilter; }
        }

        public FilterDescription SlopeFilter
        {
            get { return m_SlopeFilter; }
        }

        public FilterDescription CurvatureFilter
        {
            get { return m_CurvatureFilter; }
        }

        public double Step
        {
            get { return m_ResampleStep; }
        }

        public int Count
        {
            get { return m_ResampleCount; }
        }

        public bool RequiresResampling
        {
            get { return m_RequiresResampling; }
        }

        public double EffectiveCurvatureFilterWidth
        {
            get { return m_EffectiveCurvatureFilterWidth; }
        }

        /// <summary>
        /// The field order and types must match ReadFrom exactly: bool, int, double, bool, double,
        /// then a width and degree pair of ints for the smooth, slope and curvature filters in
        /// turn.
        /// </summary>
        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(m_RequiresResampling);
            writer.Write(m_ResampleCount);
            writer.Write(m_ResampleStep);


            writer.Write(m_IsAutoEnabled);
            writer.Write(m_EffectiveCurvatureFilterWidth);

            WriteFilterDescription(writer, m_SmoothFilter);
            WriteFilterDescription(writer, m_SlopeFilter);
            WriteFilterDescription(writer, m_CurvatureFilter);
        }

        internal void ReadFrom(BinaryReader reader)
        {
            // Reads in the same order WriteTo writes, and any mismatch would shift every later
            // field.
            m_RequiresResampling = reader.ReadBoolean();
            m_ResampleCount = reader.ReadInt32();
            m_ResampleStep = reader.ReadDouble();
            m_IsAutoEnabled = reader.ReadBoolean();
            m_EffectiveCurvatureFilterWidth = reader.ReadDouble();
            m_SmoothFilter = ReadFilterDescription(reader);
            m_SlopeFilter = ReadFilterDescription(reader);
            m_CurvatureFilter = ReadFilterDescription(reader);
        }

        private static void WriteFilterDescription(BinaryWriter writer, FilterDescription filterDescription)
        {
            writer.Write(filterDescription.Width);
            writer.Write(filterDescription.Degree);
        }

        private static FilterDescription ReadFilterDescription(BinaryReader reader)
        {
            var width = reader.ReadInt32();
            var degree = reader.ReadInt32();
            // The stored width is normally odd already, so the constructor's even-to-odd
            // adjustment leaves it unchanged.
            return new FilterDescription(width, degree);
        }

        /// <summary>
        /// Holds just a width and a polynomial degree, so filters can be stored and recreated
        /// without keeping coefficient data.
        /// </summary>
        public struct FilterDescription
        {
            readonly int m_Width;
            readonly int m_Degree;

            /// <summary>
            /// Copies the width and degree without the odd-width adjustment the other constructor
            /// applies.
            /// </summary>
            public FilterDescription(SavitzkyGolayFilter filter)
            {
                if (filter == null)
                    throw new ArgumentNullException("filter");

                m_Width = filter.Width;
                m_Degree = filter.Degree;
            }

            public FilterDescription(int width, int degree)
            {
                // Savitzky-Golay windows are centred, so an even width is raised to the next odd
                // one, for example 20 becomes 21.
                m_Width = width % 2 == 0 ? width + 1 : width;
                m_Degree = degree;
            }

            public int Width
            {
                get { return m_Width; }
            }

            public int Degree
            {
                get { return m_Degree; }
            }

            /// <summary>
            /// Builds a new filter on every call, and each derivative calculation below calls it
            /// separately.
            /// </summary>
            public SavitzkyGolayFilter Create()
            {
                return new SavitzkyGolayFilter(Width, Degree);
            }
        }

        /// <summary>
        /// Without resampling the input list itself is returned. Otherwise Count points spaced by
        /// Step are produced from it.
        /// </summary>
        public IDataPointList CreateSourceSignal(IDataPointList source, bool dynamic)
        {
            if (!RequiresResampling)
                return source;
            return ResamplingHelper.CreateEquidistantPoints(Count, Step, source, dynamic);
        }

        public IDerivatives CreateDerivatives(AlgorithmVersion<CobraFix> algorithmVersion, IDataPointList raw, IDataPointList sourceSignal, bool dynamic, double noiseLevel)
        {
            var derivatives = CreateDerivatives(sourceSignal, noiseLevel, dynamic);
            // Only when the fix is active and resampling happened are the derivatives wrapped in
            // InterpolatingDerivatives together with the raw points.
            if (algorithmVersion.Contains(CobraFix.SWFR_872_DetectOnOriginalSignal) && RequiresResampling)
                derivatives = new InterpolatingDerivatives(raw, derivatives);
            return derivatives;
        }

        public IDerivatives CreateDerivatives(IDataPointList source, double noiseLevel, bool isDynamic)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var derivatives = CreateDerivatives(source, noiseLevel);
            // Non-dynamic derivatives pass through DerivativeContainer.Precompute, while dynamic
            // ones are returned as built.
            return isDynamic ? derivatives : DerivativeContainer.Precompute(derivatives);
        }

        private IDerivatives CreateDerivatives(IDataPointList source, double noiseLevel)
        {
            var adaptiveSgNoiseFactor = Configuration.Instance.AdaptiveSGNoiseFactor;
            // The adaptive path runs only when the configured factor is non-zero and the filter
            // width was estimated automatically. An explicit width always uses fixed filters.
            if (Accuracy.IsEpsilonZero(adaptiveSgNoiseFactor) || !IsAutoEnabled)
                return CreateSavitzkyGolayDerivatives(source);

            var effectiveNoiseLevel = ConvertToEffectiveNoiseLevel(noiseLevel, adaptiveSgNoiseFactor);
            return CreateAdaptiveSavitzkyGolayDerivatives(source, effectiveNoiseLevel);
        }

        /// <summary>
        /// A non-negative factor scales the measured noise, for example 0.02 with factor 3 gives
        /// 0.06. A negative factor's magnitude is used as the noise level itself, for example -0.5
        /// gives 0.5.
        /// </summary>
        private static double ConvertToEffectiveNoiseLevel(double noiseLevel, double adaptiveSgNoiseFactor)
        {
            if (adaptiveSgNoiseFactor >= 0)
                return noiseLevel * adaptiveSgNoiseFactor;

            return -adaptiveSgNoiseFactor;
        }

        private IDerivatives CreateSavitzkyGolayDerivatives(IDataPointList source)
        {
            // Derivative orders 0, 1 and 2 give the smoothed signal, slope and curvature, each
            // scaled by Step as the sample spacing.
            return new DerivativeContainer(source, ConvolutedDataPointList.GetDerivative(source, SmoothFilter.Create(), 0, Step), ConvolutedDataPointList.GetDerivative(source, SlopeFilter.Create(), 1, Step), ConvolutedDataPointList.GetDerivative(source, CurvatureFilter.Create(), 2, Step));
        }

        private IDerivatives CreateAdaptiveSavitzkyGolayDerivatives(IDataPointList source, double noiseLevel)
        {
            var derivatives = new AdaptiveSavitzkyGolayDerivatives(source);
            // The curvature width serves both as the a priori width and as the base from which the
            // sub-filter widths are derived.
            var filterWidth = CurvatureFilter.Width;
            derivatives.NoiseLevel = noiseLevel;
            derivatives.Widths = AdaptiveSavitzkyGolayDerivatives.CreateSubFilterWidths(filterWidth);
            derivatives.APrioriWidth = filterWidth;
            derivatives.APrioriSigma = Configuration.Instance.AdaptiveSGAPrioriSigmaFactor;
            derivatives.NormalizeError = Configuration.Instance.AdaptiveSGNormalizeError;
            return derivatives;
        }

        public IDerivatives RestoreDerivatives(AlgorithmVersion<CobraFix> algorithmVersion, IDataPointList signal, bool dynamic, double noiseLevel)
        {
            // The same signal serves as the raw points and as the input to resampling.
            var sourceSignal = CreateSourceSignal(signal, dynamic);
            return CreateDerivatives(algorithmVersion, signal, sourceSignal, dynamic, noiseLevel);
        }
    }
}
