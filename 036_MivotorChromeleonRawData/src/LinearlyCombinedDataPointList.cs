#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Mivotor.Chromeleon.RawData
{
	/// <summary>
	/// Implements an (IEnumerable) list of data points whose signal values are linear
	/// combinations of the signal values found in two other IDataPointLists.
	/// </summary>
	/// <remarks>The two data sets do not have to be independent.</remarks>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="List is more appropriate than ...Collection because the class implements IDataPointList.")]
	public class LinearlyCombinedDataPointList : IDataPointList
	{
		#region "Fields"

		/// <summary>
		/// The result follows the first list's X grid and Count; the second list is sampled at
		/// those X values.
		/// </summary>
		private IDataPointList m_First;
		private double m_FirstCoefficient;
		private IDataPointInterpolation m_Second;
		private double m_SecondCoefficient;

		#endregion

		#region "Private Methods"

		private void Initialize(double firstCoefficient, IDataPointList first, double secondCoefficient, IDataPointInterpolation second)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			if (second == null)
			{
				throw new ArgumentNullException("second");
			}

			m_FirstCoefficient = firstCoefficient;
			m_First = first;

			m_SecondCoefficient = secondCoefficient;
			m_Second = second;
		}

		#endregion

		#region "Constructors"

		/// <summary>
		/// Constructs a new combined list using the specified source lists.
		/// </summary>
		/// <param name="firstCoefficient">Coefficient used to weight points on the first list.</param>
		/// <param name="first">The first list of laterally aligned points.</param>
		/// <param name="secondCoefficient">Coefficient used to weight points on the second list.</param>
		/// <param name="second">The second list of laterally aligned points.</param>
		public LinearlyCombinedDataPointList(double firstCoefficient, IDataPointList first, double secondCoefficient, IDataPointList second)
		{
			// LinearInterpolation throws if the second list has fewer than two points or is not
			// sorted ascending.
			Initialize(firstCoefficient, first, secondCoefficient, new LinearInterpolation(second));
		}

		/// <summary>
		/// Constructs a new combined list using the specified source lists.
		/// </summary>
		/// <param name="firstCoefficient">Coefficient used to weight points on the first list.</param>
		/// <param name="first">The first list of laterally aligned points.</param>
		/// <param name="secondCoefficient">Coefficient used to weight points on the second list.</param>
		/// <param name="second">The interpolation used to derive signal values from the second list.</param>
		public LinearlyCombinedDataPointList(double firstCoefficient, IDataPointList first, double secondCoefficient, IDataPointInterpolation second)
		{
			Initialize(firstCoefficient, first, secondCoefficient, second);
		}

		#endregion

		#region "Public Properties"

		/// <summary>
		/// The coefficient used internally to weight signal values taken from the first list.
		/// </summary>
		public double FirstCoefficient
		{
			get
			{
				return m_FirstCoefficient;
			}
		}

		/// <summary>
		/// The coefficient used internally to weight signal values taken from the second list.
		/// </summary>

		public double SecondCoefficient
		{
			get
			{
				return m_SecondCoefficient;
			}
		}

		#endregion

		#region "Public Methods"

		protected virtual IEnumerator<DataPoint> GetEnumerator()
		{
			return new DataPointEnumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Returns the number of points in the first list.
		/// </summary>
		public int Count
		{
			get
			{
				return m_First.Count;
			}
		}

		public int IndexAtOrAfter(double x)
		{
			return m_First.IndexAtOrAfter(x);
		}

		public int IndexAtOrBefore(double x)
		{
			return m_First.IndexAtOrBefore(x);
		}

		/// <summary>
		/// Returns the linear combination of two calculated data points.
		/// </summary>
		/// <param name="index">Zero-based index of the source points in the list.</param>
		/// <returns>The resultant point.</returns>
		public DataPoint this[int index]
		{
			get
			{
				DataPoint point1 = m_First[index];
				// Example: coefficients 1 and -1 give the difference first - second; 0.5 and 0.5
				// give their average.
				double y = m_FirstCoefficient * point1.Y + m_SecondCoefficient * m_Second.SignalValue(point1.X);
				// Sums are clamped to ±MaxValue. Math.Sign throws on NaN, so a NaN input is not
				// handled here.
				if (Math.Abs(y) > ArithmeticCombinationDataLimits.MaxValue)
				{
					y = ArithmeticCombinationDataLimits.MaxValue * Math.Sign(y);
				}
				return new DataPoint(point1.X, y);
			}
		}

		#endregion
	}
}
