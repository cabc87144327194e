/*
 * Value equality and a matching hash for IMsSmoothing, comparing the point count and the algorithm
 * so that two separate instances with the same settings count as equal.
 */
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    public static class MsSmoothingHelper
    {
        public static bool IsEqual(this IMsSmoothing original, IMsSmoothing other)
        {
            // Two nulls also land here and compare equal.
            if (Object.ReferenceEquals(original, other))
                return true;

            if (original == null || other == null)
                return false;

            return original.NumberOfPoints.IsEqualValue(other.NumberOfPoints) &&
                   original.UsedAlgorithm == other.UsedAlgorithm;
        }

        public static int GetComparerHashCode(this IMsSmoothing smoothing)
        {
            if (smoothing == null)
                return 0;

            // Mixes exactly the members IsEqual compares, so change both methods together.
            return smoothing.UsedAlgorithm.GetHashCode() ^
                   smoothing.NumberOfPoints.GetValueHashCode();
        }
    }
}
