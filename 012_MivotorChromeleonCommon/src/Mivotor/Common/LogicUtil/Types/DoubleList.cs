using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.LogicUtil.Types
{
    /// <summary>
    /// A list of numbers.
    /// </summary>
    public class DoubleList : List<double>
    {
        public DoubleList()
        {
        }

        public DoubleList(IEnumerable<double> values)
            : base(values)
        {
        }

        // Each statistic of an empty list is NaN.

        public double ComputeSum()
        {
            return this.Sum();
        }

        public double ComputeAverage()
        {
            return Count == 0 ? double.NaN : this.Average();
        }

        public double ComputeMinimum()
        {
            return Count == 0 ? double.NaN : this.Min();
        }

        public double ComputeMaximum()
        {
            return Count == 0 ? double.NaN : this.Max();
        }

        public double ComputeRange()
        {
            return ComputeMaximum() - ComputeMinimum();
        }

        /// <summary>
        /// The range divided by the average.
        /// </summary>
        public double ComputeRelativeRange()
        {
            return ComputeRange() / ComputeAverage();
        }

        /// <summary>
        /// The sample standard deviation (n - 1 degrees of freedom); NaN for fewer than two values.
        /// </summary>
        public double ComputeStandardDeviation()
        {
            if (Count < 2)
            {
                return double.NaN;
            }
            double average = ComputeAverage();
            return Math.Sqrt(this.Sum(v => (v - average) * (v - average)) / (Count - 1));
        }

        /// <summary>
        /// The standard deviation divided by the average.
        /// </summary>
        public double ComputeRelativeStandardDeviation()
        {
            return ComputeStandardDeviation() / ComputeAverage();
        }
    }
}
