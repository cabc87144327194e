/*
 * Compares chromatogram structures within a tolerance. A model matches another when its peak and
 * baseline counts match and each baseline and peak matches pairwise by index. Baselines are
 * compared element by element, peaks by rider flag, start and end points and, for riders, the
 * rider baseline. Rider baselines are compared by type, points and slopes. Each comparison returns
 * true for the same reference and false when only one side is null.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    using Data;
    using RawData;

    public class EqualityComparer
    {
        private double Epsilon { get; set; }

        /// <summary>
        /// Epsilon is the tolerance passed to every point and slope comparison; no range check is
        /// made on it.
        /// </summary>
        public EqualityComparer(double epsilon)
        {
            Epsilon = epsilon;
        }

        /// <summary>
        /// The counts must match and each indexed element must equal its counterpart within
        /// Epsilon, so two empty baselines are equal.
        /// </summary>
        public bool EpsilonEquals(IBaseline first, IBaseline second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            if (first.Count != second.Count)
            {
                return false;
            }

            for (int i = 0; i < first.Count; i++)
            {
                if (!second[i].EpsilonEquals(first[i], Epsilon))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both counts are checked before any element is compared. Baselines are then compared
        /// before peaks, and the first mismatch returns false; the loops can use the second model's
        /// counts because the counts are already known to match.
        /// </summary>
        internal bool EpsilonEquals(ChromatogramModel first, ChromatogramModel second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            if (first.Peaks.Count != second.Peaks.Count)
            {
                return false;
            }

            if (first.Baselines.Count != second.Baselines.Count)
            {
                return false;
            }

            for (int i = 0; i < second.Baselines.Count; ++i)
            {
                IBaseline firstBaseline = first.Baselines[i];
                IBaseline secondBaseline = second.Baselines[i];
                if (!EpsilonEquals(firstBaseline, secondBaseline))
                {
                    return false;
                }
            }

            for (int i = 0; i < second.Peaks.Count; ++i)
            {
                IPeak firstPeak = first.Peaks[i];
                IPeak secondPeak = second.Peaks[i];
                if (!EpsilonEquals(firstPeak, secondPeak))
                {
                    return false;
                }
            }

            return true;
        }

        public bool EpsilonEquals(IPeak first, IPeak second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // Compare the peaks part of first section
            if ((first.IsRider != second.IsRider)
                || !first.StartPoint.EpsilonEquals(second.StartPoint, Epsilon)
                || !first.EndPoint.EpsilonEquals(second.EndPoint, Epsilon))
            {
                return false;
            }

            // IsRider already matched, so both peaks are riders here. The rider baseline of a
            // non-rider peak is never compared.
            if (first.IsRider)
            {
                // If exists both of them must be rider baseline 
                if (!EpsilonEquals(first.RiderBaseline, second.RiderBaseline))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The baseline type must match exactly, while points and both slopes only need to agree
        /// within Epsilon. Slopes go through Accuracy.EpsilonEquals.
        /// </summary>
        public bool EpsilonEquals(IRiderBaseline first, IRiderBaseline second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // Compare the rider base line part of first section
            if ((second.BaselineType != first.BaselineType)
                || !second.StartPoint.EpsilonEquals(first.StartPoint, Epsilon)
                || !second.EndPoint.EpsilonEquals(first.EndPoint, Epsilon)
                || !Accuracy.EpsilonEquals(second.StartSlope, first.StartSlope, Epsilon)
                || !Accuracy.EpsilonEquals(second.EndSlope, first.EndSlope, Epsilon))
            {
                return false;
            }

            return true;
        }
    }
}
