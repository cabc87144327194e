/*
 * Estimates the smoothed value, slope and curvature of a signal at each index by fitting local
 * quadratics over nested window widths and blending them. Smoothed, Slope and Curvature wrap the
 * source with the three Compute methods, and all three go through MoveToIndex, so reading several
 * of them at one index runs the fit once. MoveToIndex grows the window width by width and scores
 * each quadratic fit by its squared error plus a Gaussian prior on the width. It then averages the
 * coefficients with exponential weights. Changing any setting drops the per-width arrays and the
 * ring buffer, which are rebuilt lazily on the next fit.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.RawData;

using log4net.Core;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
    internal class AdaptiveSavitzkyGolayDerivatives : IDerivatives
    {
        private readonly IDataPointList m_Signal;
        private readonly YFuncDataPointList m_Smoothed;
        private readonly YFuncDataPointList m_Slope;
        private readonly YFuncDataPointList m_Curvature;

        /// <summary>
        /// Index whose results are held in the three m_Current fields; -1 means no fit has run yet.
        /// </summary>
        private int m_CurrentIndex = -1;
        private double m_CurrentSmoothed;
        private double m_CurrentSlope;
        private double m_CurrentCurvature;
        private double[] m_APrioriLogProp;
        private double[] m_LogWeights;
        private double[] m_PartialC0;
        private double[] m_PartialC1;
        private double[] m_PartialC2;
        private bool m_NormalizeError;
        private double m_APrioriWidth;
        private double m_APrioriSigma;
        private double m_NoiseLevel;
        /// <summary>
        /// Half-widths, in points, of the fit windows. Each fit step adds only the offsets past the
        /// previous entry, so entries must increase for the windows to nest.
        /// </summary>
        private int[] m_Widths = { 3 };
        private double m_InitialGaussianNormalizationFactor;
        /// <summary>
        /// Holds the signal points around the current index, reaching at least Widths.Max() points
        /// to each side of it.
        /// </summary>
        private DataPointRingBuffer m_Cache;

        public bool NormalizeError
        {
            get { return m_NormalizeError; }
            set
            {
                m_NormalizeError = value;
                InvalidateTemporaryArrays();
            }
        }
        public double APrioriWidth
        {
            get { return m_APrioriWidth; }
            set
            {
                m_APrioriWidth = value;
                InvalidateTemporaryArrays();
            }
        }
        public double APrioriSigma
        {
            get { return m_APrioriSigma; }
            set
            {
                m_APrioriSigma = value;
                InvalidateTemporaryArrays();
            }
        }
        public double NoiseLevel
        {
            get { return m_NoiseLevel; }
            set
            {
                m_NoiseLevel = value;
                InvalidateTemporaryArrays();
            }
        }
        public int[] Widths
        {
            get { return m_Widths; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (value.Length < 0)
                    throw new ArgumentException(Resources.ErrorMustBeNotEmpty, "value");
                m_Widths = value;
                InvalidateTemporaryArrays();
            }
        }

        public IDataPointList Signal
        {
            get { return m_Signal; }
        }
        public IDataPointList Smoothed
        {
            get { return m_Smoothed; }
        }
        public IDataPointList Slope
        {
            get { return m_Slope; }
        }
        public IDataPointList Curvature
        {
            get { return m_Curvature; }
        }

        public AdaptiveSavitzkyGolayDerivatives(IDataPointList source)
        {
            m_Signal = source;
            m_Smoothed = new YFuncDataPointList(source, ComputeSmoothed);
            m_Slope = new YFuncDataPointList(source, ComputeSlope);
            m_Curvature = new YFuncDataPointList(source, ComputeCurvature);
        }

        /// <summary>
        /// Log of a Gaussian prior over the widths, centred on aPrioriWidth with spread
        /// maxDelta*aPrioriSigma, so the farthest width gets -1/(2*aPrioriSigma²). Example: widths
        /// 1, 3, 6, 12 with aPrioriWidth 6 and aPrioriSigma 0.5 give maxDelta 6 and factor 3. The
        /// log priors are then -25/18, -9/18, 0 and -2. A zero sigma leaves every entry 0, which is
        /// a flat prior.
        /// </summary>
        private static double[] GetAPrioriLogProp(int[] widths, double aPrioriWidth, double aPrioriSigma)
        {
            var result = new double[widths.Length];

            if (Math.Abs(aPrioriSigma) > 0)
            {
                var minW = widths.Min();
                var maxW = widths.Max();
                var maxDelta = Math.Max(Math.Abs(minW - aPrioriWidth), Math.Abs(maxW - aPrioriWidth));
                var factor = maxDelta*aPrioriSigma;
                for (var wd = 0; wd < result.Length; wd++)
                {
                    var d = widths[wd] - aPrioriWidth;
                    result[wd] = -d*d/(2*factor*factor);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds only after an invalidation, keyed on m_APrioriLogProp being null. The error
        /// scale is 1/(2*NoiseLevel²), so a noise level of 0.1 gives 50. A smaller noise level
        /// makes the weights favour low-error widths more sharply; below 1e-12 the scale is set to
        /// 1e-12.
        /// </summary>
        private void InitializeTemporaryArrays()
        {
            if (m_APrioriLogProp == null)
            {
                m_APrioriLogProp = GetAPrioriLogProp(Widths, APrioriWidth, APrioriSigma);
                var numWeights = Widths.Length;
                m_LogWeights = new double[numWeights];
                m_PartialC0 = new double[numWeights];
                m_PartialC1 = new double[numWeights];
                m_PartialC2 = new double[numWeights];
                m_InitialGaussianNormalizationFactor = (NoiseLevel < 1e-12 ? 1e-12 : 1/(2*NoiseLevel*NoiseLevel));

                InitCache();
            }
        }

        private void InvalidateTemporaryArrays()
        {
            m_APrioriLogProp = null;
            m_LogWeights = null;
            m_PartialC0 = null;
            m_PartialC1 = null;
            m_PartialC2 = null;
            m_Cache = null;
        }

        /// <summary>
        /// Sized so the widest window fits on both sides of the centre point.
        /// </summary>
        private void InitCache()
        {
            var cacheWidth = 1 + 2*Widths.Max();
            m_Cache = new DataPointRingBuffer(Signal, cacheWidth);
        }

        /// <summary>
        /// Fits y ≈ a + b·dx + c·dx² around the point at index, where dx is the time offset, once
        /// for each entry of Widths from the second on. The sums start with the centre point alone,
        /// and each step adds the new points on both sides, so a step costs only as much as its
        /// width increase.
        /// </summary>
        private void MoveToIndex(int index)
        {
            if (m_CurrentIndex != index)
            {
                InitializeTemporaryArrays();
                // Must follow InitializeTemporaryArrays, which may have just built a new buffer.
                m_Cache.MoveCenterTo(index);

                var pos = m_Cache[index];
                var x = pos.X;
                var weightSum = 1.0;
                var sumX = 0.0;
                var sumXn = 0.0;
                var sumXnm = 0.0;
                var sumXnn = 0.0;
                var sumXy = pos.Y;
                var sumXnY = 0.0;
                var sumXnnY = 0.0;
                var sumYn = pos.Y*pos.Y;
                var bestLogWeight = double.NegativeInfinity;
                var initialGaussianNormalizationFactor = m_InitialGaussianNormalizationFactor;

                for (var i = 1; i < Widths.Length; i++)
                {
                    var lastIndex = Widths[i - 1];
                    var nextWidth = Widths[i];
                    var firstOffset = i == 1 ? lastIndex : lastIndex + 1;

                    // Inner loop computes terms which only depend on the filter width difference between
                    // last computation and the actual computation. 
                    for (var direction = -1; direction <= 1; direction += 2)
                    {
                        // Offset runs from the previous width inclusive on the first step only, so
                        // boundary points at lastIndex are summed once.
                        for (var offset = firstOffset; offset <= nextWidth; offset++)
                        {
                            var yOffset = index + direction*offset;
                            var p = m_Cache[yOffset];
                            var xOffset = p.X - x;
                            var nAcc = xOffset*xOffset;
                            var mAcc = nAcc*xOffset;
                            var mmAcc = nAcc*nAcc;
                            sumX += xOffset;
                            sumXn += nAcc;
                            sumXnm += mAcc;
                            sumXnn += mmAcc;
                            var yOff = p.Y;
                            sumXy += yOff;
                            sumXnY += xOffset*yOff;
                            sumXnnY += nAcc*yOff;
                            sumYn += yOff*yOff;
                        }
                    }

                    // Counts both sides of the range firstOffset..nextWidth, matching the points
                    // just added.
                    weightSum += 2*(nextWidth - firstOffset + 1);
                    // The lines below reduce the 3x3 normal equations in a, b and c by
                    // elimination, giving the least-squares quadratic over the current window.
                    var auxN = sumXn;

                    var invWeight = 1.0/weightSum;
                    var sumXnw = sumX*invWeight;
                    var auxNw = auxN*invWeight;
                    var conObjMatrix11 = sumXnm - auxNw*sumX;
                    var invA = 1.0/(auxN - sumXnw*sumX);
                    var logDelta = conObjMatrix11*invA;
                    var conObjMatrix22 = sumXnn - auxN*auxNw - conObjMatrix11*logDelta;

                    var conObjCorrMatrix12 = sumXnY - sumXnw*sumXy;
                    var conObjCorrMatrix1234 = sumXnnY - auxNw*sumXy - logDelta*conObjCorrMatrix12;
                    var c = conObjCorrMatrix1234/conObjMatrix22;
                    var b = conObjCorrMatrix12*invA - logDelta*c;
                    var a = sumXy*invWeight - auxNw*c - sumXnw*b;

                    // Residual sum of squares, expanded as Σ(a+b·dx+c·dx²)² − 2Σy(a+b·dx+c·dx²) +
                    // Σy² so that it needs only the running sums.
                    var aux = a*(a*weightSum + 2*b*sumX + 2*c*sumXn)+ b*(b*sumXn+ 2*c*sumXnm) + c*c*sumXnn;
                    var num = sumXy*a + sumXnY*b + sumXnnY*c;
                    var bareError = aux - 2*num + sumYn;

                    // With NormalizeError the error is per point, so wider windows are not
                    // penalised just for holding more points.
                    var error = NormalizeError ? bareError / weightSum : bareError;

                    // Log of the unnormalised weight: exp of minus the scaled error, multiplied by
                    // the width prior.
                    var logWeight = - error * initialGaussianNormalizationFactor + m_APrioriLogProp[i];

                    m_LogWeights[i] = logWeight;
                    bestLogWeight = Math.Max(m_LogWeights[i], bestLogWeight);
                    m_PartialC0[i] = a;
                    m_PartialC1[i] = b;
                    m_PartialC2[i] = c;
                }

                var sumS = 0.0;
                var sumM = 0.0;
                var sumN = 0.0;
                var weightSumInv = 0.0;

                for (var i = 1; i < Widths.Length; i++)
                {
                    // Subtracting the best log weight before exp keeps the largest weight at 1 and
                    // avoids underflow when errors are large. The common factor cancels in the
                    // divisions below.
                    var w = Math.Exp(m_LogWeights[i] - bestLogWeight);
                    weightSumInv += w;
                    sumS += w * m_PartialC0[i];
                    sumM += w * m_PartialC1[i];
                    sumN += w * m_PartialC2[i];
                }

                sumS /= weightSumInv;
                sumM /= weightSumInv;
                sumN /= weightSumInv;

                // At dx = 0 the quadratic's value is a, its first derivative is b and its second
                // derivative is 2c, hence the doubling for curvature.
                m_CurrentSmoothed = sumS;
                m_CurrentSlope = sumM;
                m_CurrentCurvature = sumN*2;
                m_CurrentIndex = index;
            }
        }

        ///<summary>Computes a smoothed version of the signal.</summary>
        public double ComputeSmoothed(int index)
        {
            MoveToIndex(index);
            return m_CurrentSmoothed;
        }

        ///<summary>Estimates the slopes of the signal.</summary>
        public double ComputeSlope(int index)
        {
            MoveToIndex(index);
            return m_CurrentSlope;
        }

        ///<summary>Estimates the curvatures of the signal.</summary>
        public double ComputeCurvature(int index)
        {
            MoveToIndex(index);
            return m_CurrentCurvature;
        }

        ///<summary>Computes the filter widths of the individual filters.</summary>
        ///<param name="targetFilterWidth">Maximal filter width.</param>
        public static int[] CreateSubFilterWidths(int targetFilterWidth)
        {
            // Example: a target of 12 gives 4*12/3 = 16 in integer arithmetic, log2 16 = 4 layers
            // and widths 1, 3, 6, 12. A target of 10 gives 13, which rounds up to the same 4
            // layers. After the first entry, each width is 3 times a power of two.
            var layers = (int)Math.Ceiling(Math.Log(4 * targetFilterWidth / 3) / Math.Log(2));
            var result = new int[layers];
            result[0] = 1;
            for (var i = 1; i < layers; i++)
            {
                result[i] = 3*(1 << (i - 1));
            }
            return result;
        }
    }
}
