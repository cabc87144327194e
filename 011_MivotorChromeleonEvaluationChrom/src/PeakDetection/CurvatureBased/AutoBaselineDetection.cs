using System.Collections.Generic;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.RawData;
using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
   /// <summary>
   /// Automatic detection of (percentual) longest isoline segment of signal.
   /// </summary>
   internal class AutoBaselineDetection
   {
      public double StartTime { get; private set; }
      public double EndTime { get; private set; }
      public bool IsSuccess { get; private set; }

      /// <summary>
      /// Initializes a new instance of the <see cref="AutoBaselineDetection"/> class.
      /// </summary>
      /// <param name="points">The points.</param>
      /// <param name="noiseRange">The noise range.</param>
      public AutoBaselineDetection(IDataPointList points, double noiseRange)
      {
         if (points == null)
            throw new ArgumentNullException("points");

         ReduceDouglasPleucker(points, noiseRange);
      }

      /// <summary>
      /// Searches for longest isoline segment with the Douglas-Pleucker algorithm.
      /// </summary>
      /// <param name="points">The points.</param>
      /// <param name="tolerance">The tolerance.</param>
      private void ReduceDouglasPleucker(IDataPointList points, double tolerance)
      {
         if (points.Count > 0)
         {
            var splits = new Stack<Tuple<int, int>>();
            splits.Push(Tuple.Create(0, points.Count - 1));

            ProcessAllSplits(splits, points, tolerance);
         }
      }

      /// <summary>
      /// Processes the all splits and search for longest isoline segment.
      /// </summary>
      /// <param name="splits">The splits.</param>
      /// <param name="points">The points.</param>
      /// <param name="tolerance">The tolerance.</param>
      private void ProcessAllSplits(Stack<Tuple<int, int>> splits, IDataPointList points, double tolerance)
      {
         double maxWidth = 0;
         while (splits.Count > 0)
         {
            var range = splits.Pop();
            int start = range.Item1, end = range.Item2;

            // Segments of 10 or fewer intervals are too short to count as flat and are not split
            // any further.
            if (end - start <= 10)
               continue;

            var startDataPoint = points[start];
            double startX = startDataPoint.X;
            double endX = points[end].X;
            double width = endX - startX;

            // The search keeps only the widest segment so far. Narrower ones are skipped before
            // the costly noise estimation.
            if (width <= maxWidth)
               continue;

            var noiseEstimation = NoiseEstimation.FromIndexRange(points, start, end, NoiseEstimationWeighting.Constant);
            double maxValue;
            double xOfMaxValue;

            // The larger excursion on either side decides the split point. This follows the
            // Douglas-Peucker idea of splitting at the point farthest from the segment.
            if (noiseEstimation.Max < -noiseEstimation.Min)
            {
               maxValue = -noiseEstimation.Min;
               xOfMaxValue = noiseEstimation.XOfMin;
            }
            else
            {
               maxValue = noiseEstimation.Max;
               xOfMaxValue = noiseEstimation.XOfMax;
            }

            if (maxValue > tolerance)
            {
               var maxIndex = points.IndexAtOrBefore(xOfMaxValue);
               // If the peak excursion sits at an end point, the range would not shrink and the
               // loop would not end, so the split falls back to the midpoint.
               if (maxIndex == start || maxIndex == end)
                  maxIndex = (start + end) / 2;

               splits.Push(Tuple.Create(maxIndex, end));
               // Both halves share maxIndex. The left half is pushed last, so it is processed
               // first.
               splits.Push(Tuple.Create(start, maxIndex));
               continue;
            }

            if (width > maxWidth)
            {
               maxWidth = width;

               StartTime = startX;
               EndTime = endX;

               IsSuccess = true;
            }
         }
      }

      /// <summary>
      /// Estimates the noise level.
      /// </summary>
      /// <param name="points">The points.</param>
      /// <param name="width">The width.</param>
      /// <param name="fractionalRank">The fractional rank [0; 1].</param>
      /// <returns></returns>
      public static double EstimateNoiseLevel(IDataPointList points, double width, double fractionalRank)
      {
         if (points == null)
            throw new ArgumentNullException("points");

         if (fractionalRank < 0.0 || fractionalRank > 1.0)
         {
            throw new ArgumentException(Resources.ErrorFractionalRankOutOfRange);
         }

         if (points.Count > 0)
         {
            int size = GetAutoNoiseWindowSize(points, width);
            int step = GetAutoNoiseStep(size);

            var results = ComputeLocalNoiseEstimations(points, size, step);
            return GetItemOfRank(results, fractionalRank);
         }

         return 0.0;
      }

      /// <summary>
      /// Retrieves the item of a given fractional rang.
      /// </summary>
      /// <param name="values">The values.</param>
      /// <param name="fractionalRank">The fractional rank [0; 1].</param>
      /// <returns></returns>
      private static double GetItemOfRank(List<double> values, double fractionalRank)
      {
         double result = 0;

         if (values.Count > 0)
         {
            // Sort noise ranges
            values.Sort();
            // The rank maps linearly onto the sorted list and is truncated. For example, with 9
            // values and rank 0.5 the result is index 4, the median.
            result = values[(int)((values.Count - 1) * fractionalRank)];
         }

         return result;
      }

      /// <summary>
      /// Computes the local noise estimations.
      /// </summary>
      /// <param name="points">The points.</param>
      /// <param name="size">The size.</param>
      /// <param name="step">The step size.</param>
      /// <returns></returns>
      private static List<double> ComputeLocalNoiseEstimations(IDataPointList points, int size, int step)
      {
         int last = points.Count;

         // loop over datapoints, calculate local noise ranges and
         // store results in a list

         var results = new List<double>(last / step);

         // Windows span 2*size+1 points centred on i. Signals shorter than 2*size + 1 points give
         // no results, and the noise level is then 0.
         for (int i = size; i < last - size; i += step)
         {
            var noiseEstimation = NoiseEstimation.FromIndexRange(points, i - size, i + size, NoiseEstimationWeighting.Constant);
            results.Add(noiseEstimation.Range);
         }

         return results;
      }

      /// <summary>
      /// Gets the size of the automatic noise window.
      /// </summary>
      /// <param name="points">The points.</param>
      /// <param name="width">The width.</param>
      /// <returns></returns>
      private static int GetAutoNoiseWindowSize(IDataPointList points, double width)
      {
         // This is the average sample spacing. It divides by Count rather than Count - 1, so it
         // comes out slightly low. For example, 1000 points over 10 min give 0.01 min.
         double meanStep = (points[points.Count - 1].X - points[0].X) / points.Count;
         // The window half-width in points is width / meanStep, limited to between 10 and 500.
         return Math.Min(500, Math.Max(10, (int)(width / meanStep)));
      }

      /// <summary>
      /// Calculates the step size for a given window size.
      /// </summary>
      /// <param name="size">The window size.</param>
      /// <returns></returns>
      private static int GetAutoNoiseStep(int size)
      {
         // Windows overlap by about three quarters, but the step is never under 10 points.
         return (int)Math.Max(10, 0.25 * size);
      }
   }
}
