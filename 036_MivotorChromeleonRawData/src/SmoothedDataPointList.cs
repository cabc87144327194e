using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.RawData
{
	/// <summary>
	/// The points of a list smoothed over a window of the given number of points centred on each point (the
	/// window shrinks at the ends); X values are kept.
	/// </summary>
	public class SmoothedDataPointList : DataPointList
	{
		public SmoothedDataPointList(IDataPointList source, SmoothingAlgorithm algorithm, int points)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			int half = Math.Max(points, 1) / 2;
			double[] y = source.Select(p => p.Y).ToArray();
			for (int i = 0; i < y.Length; i++)
			{
				int from = Math.Max(0, i - half), to = Math.Min(y.Length - 1, i + half);
				Add(new DataPoint(source[i].X, algorithm == SmoothingAlgorithm.None ? y[i] : Smooth(y, i, from, to, half, algorithm)));
			}
		}

		private static double Smooth(double[] y, int i, int from, int to, int half, SmoothingAlgorithm algorithm)
		{
			var window = new List<double>();
			for (int j = from; j <= to; j++)
			{
				window.Add(y[j]);
			}
			switch (algorithm)
			{
				case SmoothingAlgorithm.Olympic:
					// The highest and the lowest value of the window are left out of the mean.
					if (window.Count > 2)
					{
						window.Sort();
						window.RemoveAt(window.Count - 1);
						window.RemoveAt(0);
					}
					return window.Average();
				case SmoothingAlgorithm.Gaussian:
				{
					double sigma = Math.Max(half, 1) / 2.0, sum = 0, weights = 0;
					for (int j = from; j <= to; j++)
					{
						double w = Math.Exp(-(j - i) * (j - i) / (2 * sigma * sigma));
						sum += w * y[j];
						weights += w;
					}
					return sum / weights;
				}
				case SmoothingAlgorithm.SavitzkyGolay:
				{
					// Quadratic fit over the symmetric part of the window.
					int m = Math.Min(i - from, to - i);
					if (m < 1)
					{
						return y[i];
					}
					double norm = (2 * m + 1) * (4.0 * m * m + 4 * m - 3) / 3.0, sum = 0;
					for (int k = -m; k <= m; k++)
					{
						sum += (3.0 * m * m + 3 * m - 1 - 5.0 * k * k) * y[i + k];
					}
					return sum / norm;
				}
				default:
					return window.Average();
			}
		}
	}
}
