/*
 * Presents the time and intensity arrays of a mass-spectrometry signal as a read-only signal
 * reader whose descriptive properties come from a metadata object. Each constructor validates the
 * arrays and may smooth the intensities in place using the metadata's smoothing parameters. It
 * then either computes signal statistics into the metadata or, when the stored time axis already
 * matches the data, only records the point count. Index lookups binary-search the time array, so
 * that array must be in ascending order. They use a 1e-12 tolerance so that times differing only
 * by rounding match the same point.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.RawData.MS;
using Mivotor.Chromeleon.RawData.Properties;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Data
{
	internal class MSSignalReader : ISignalReader
	{
		private readonly double[] m_Times;
		private readonly double[] m_Intensities;
		/// <summary>
		/// Taken over as given; unlike times and intensities it is not checked for null or length.
		/// </summary>
		private readonly int[] m_ScanNumbers;

		private ISignalMetadata m_MetadataWrapper;

		/// <summary>
		/// Statistics are always recomputed after smoothing and stored through a new
		/// SignalMetadataFilePart assigned to metadata.FilePart.
		/// </summary>
		public MSSignalReader(MSSignal signalData, GhostSignalMetadata metadata)
		{
			if (signalData.Times == null)
			{
				throw new ArgumentNullException("times");
			}
			if (signalData.Intensities == null)
			{
				throw new ArgumentNullException("intensities");
			}
			if (signalData.Times.Length != signalData.Intensities.Length)
			{
				throw new ArgumentException("times and intensities must have same length");
			}

			m_Times = signalData.Times;
			m_Intensities = signalData.Intensities;
			m_ScanNumbers = signalData.ScanNumbers;

			m_MetadataWrapper = metadata;

			// Smoothing runs before the statistics so that they describe the smoothed intensities.
			SmoothData();

			var signalFacts = DataPointList.ComputeStatisticalValuesAndCheckPoints(this);

			var filePart = new SignalMetadataFilePart();
			filePart.SetSignalStatistic(signalFacts);
			metadata.FilePart = filePart;
		}

		public MSSignalReader(MSSignal signalData, SignalMetadata metadata)
		{
			if (signalData.Times == null)
			{
				throw new ArgumentNullException("times");
			}
			if (signalData.Intensities == null)
			{
				throw new ArgumentNullException("intensities");
			}
			if (signalData.Times.Length != signalData.Intensities.Length)
			{
				throw new ArgumentException("times and intensities must have same length");
			}
			if (metadata == null)
			{
				throw new ArgumentNullException("metadata");
			}

			m_Times = signalData.Times;
			m_Intensities = signalData.Intensities;
			m_ScanNumbers = signalData.ScanNumbers;

			m_MetadataWrapper = metadata;

			// Default axes and units must be in place before the check below reads TimeAxis and
			// SignalAxis.
			InitialiseMetadata(metadata);
			SmoothData();

			// Statistics are recomputed when the axes are missing or inverted, or when their min
			// and max differ from the first and last time. For example, times 0..600 with TimeAxis
			// 0..590 triggers it. Otherwise the metadata is kept and only the count and sort order
			// are checked.
			if ((metadata.TimeAxis == null) || (metadata.SignalAxis == null) || (metadata.TimeAxis.Min > metadata.TimeAxis.Max) ||
				(m_Intensities.Length > 0 && (m_Times[0] != metadata.TimeAxis.Min || m_Times.Last() != metadata.TimeAxis.Max)))
			{
				var signalFacts = DataPointList.ComputeStatisticalValuesAndCheckPoints(this);
				metadata.SetSignalStatistic(signalFacts);
			}
			else
			{
				metadata.DataPointCount = m_Intensities.Length;
				DataPointList.VerifyPointsAreSortedAscending(this);
			}
		}


		public double[] Times
		{
			get
			{
				return m_Times;
			}
		}

		public double[] Intensities
		{
			get
			{
				return m_Intensities;
			}
		}

		public int[] ScanNumbers
		{
			get
			{
				return m_ScanNumbers;
			}
		}

		#region IEnumerable<DataPoint> Members

		public virtual System.Collections.Generic.IEnumerator<DataPoint> GetEnumerator()
		{
			return new DataPointEnumerator(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		System.Collections.Generic.IEnumerator<DataPoint> System.Collections.Generic.IEnumerable<DataPoint>.GetEnumerator()
		{
			return GetEnumerator();
		}


		#endregion

		#region ISignalReader Members

		public virtual int IndexAtOrAfter(double time)
		{
			return IndexAtOrAfterUsingAtOrBefore(time);
		}

		/// <summary>
		/// Each ISignalReader property from here on forwards to Metadata, so assigning Metadata
		/// through the internal setter changes all of them at once.
		/// </summary>
		public IAxis TimeAxis
		{
			get
			{
				return Metadata.TimeAxis;
			}
		}

		public double StepMin
		{
			get
			{
				return Metadata.StepMin;
			}
		}

		public double StepMax
		{
			get
			{
				return Metadata.StepMax;
			}
		}

		public IAxis SignalAxis
		{
			get
			{
				return Metadata.SignalAxis;
			}
		}

		public double LegacyDetectorRangeMax
		{
			get
			{
				return Metadata.LegacyDetectorRangeMax;
			}
		}

		public double LegacyFactor
		{
			get
			{
				return Metadata.LegacyFactor;
			}
		}

		public string ChannelName
		{
			get
			{
				return Metadata.ChannelName;
			}
		}


		public string Label
		{
			get
			{
				return Metadata.Label;
			}
		}

		public bool IsFinished
		{
			get
			{
				return Metadata.IsFinished;
			}
		}

		public bool IsEvaluated
		{
			get
			{
				return Metadata.IsEvaluated;
			}
		}

		public bool IsContinuous
		{
			get
			{
				return Metadata.IsContinuous;
			}
		}

		public bool IsVirtualChannel
		{
			get
			{
				return Metadata.IsVirtualChannel;
			}
		}

		public bool IsOnlineExtract
		{
			get
			{
				return Metadata.IsOnlineExtract;
			}
		}

		public string DetectorDevice
		{
			get
			{
				return Metadata.DetectorDevice;
			}
		}

		public string DriverId
		{
			get
			{
				return Metadata.DriverId;
			}
		}

		public string User
		{
			get
			{
				return Metadata.User;
			}
		}

		public Version CreationVersion
		{
			get
			{
				return Metadata.CreationVersion;
			}
		}

		public virtual System.Collections.ObjectModel.ReadOnlyCollection<HoldPeriod> HoldPeriods
		{
			get
			{
				return Metadata.HoldPeriods;
			}
		}

		public ISignalMetadata Metadata
		{
			get
			{
				return m_MetadataWrapper;
			}
			internal set
			{
				m_MetadataWrapper = value;
			}
		}

		public virtual System.Collections.ObjectModel.ReadOnlyCollection<ISignalEvent> SignalEvents
		{
			get
			{
				return Metadata.SignalEvents;
			}
		}

		#endregion

		#region IDataPointList Members

		/// <summary>
		/// Follows the time array; the constructors ensure the intensities have the same length.
		/// </summary>
		public int Count
		{
			get
			{
				return m_Times.Length;
			}
		}

		public DataPoint this[int index]
		{
			get
			{
				// Builds a new DataPoint on each call from the two arrays, after the bounds check.
				VerifyIndexIsValid(index);
				return new DataPoint(m_Times[index], m_Intensities[index]);
			}
		}

		#endregion

		/// <summary>
		///  Returns the index of the last point at or before the specified time.
		/// </summary>
		/// <param name="x"> Time in seconds </param>
		/// <returns>The index of the first x value LESS or equal to the supplied x value </returns>
		/// <exception cref="T:ArgumentOutOfRangeException"><paramref name="x"/> is out of range.</exception>
		/// <exception cref="T:InvalidOperationException">if there are no data points.</exception>
		public int IndexAtOrBefore(double x)
		{
			var index = 0;
			var count = this.Count;
			if (count <= 0)
			{
				throw new InvalidOperationException(Resources.ErrorNoDataPoints);
			}

			// The tolerance lets a time that rounding puts just below a sample still map to that
			// sample.
			x += 1e-12;

			var timeA = m_Times[0];
			var timeB = m_Times[count - 1];
			if (x < timeA)
			{
				var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorXValueBeforeStartFormat, x, timeA);
				throw new ArgumentOutOfRangeException("x", message);
			}
			// At or beyond the last time the last index is returned; there is no upper range
			// error.
			if (x >= timeB)
			{
				index = count - 1;
			}
			else
			{
				// Invariant: m_Times[lower] <= x < m_Times[upper]. With times {0,1,2,3} and x 1.5:
				// lower 0, upper 3; mid 1 gives lower 1; mid 2 gives upper 2; the loop ends with
				// index 1.
				var lowerBoundary = 0;
				var upperBoundary = count - 1;
				while ((upperBoundary - lowerBoundary) > 1)
				{
					var midIndex = (lowerBoundary + upperBoundary) / 2;
					var midX = m_Times[midIndex];
					if (midX <= x)
					{
						lowerBoundary = midIndex;
					}
					else
					{
						upperBoundary = midIndex;
					}
				}
				index = lowerBoundary;
			}
			return index;
		}

		/// <summary>
		/// Returns the index of the first data point with a time longer or equal the specified time.
		/// </summary>
		/// <param name="time">Time in seconds</param>
		/// <returns>The index of the first data point with a time longer or equal the specified time.</returns>
		protected int IndexAtOrAfterUsingAtOrBefore(double time)
		{
			if (this.Count <= 0)
			{
				throw new InvalidOperationException(Resources.ErrorNoDataPoints);
			}

			// Shifting down by 1e-12 lets a request for an exact sample time land on that sample.
			time -= 1e-12;
			VerifyTimeIsNotAfterEnd(time);

			int result;
			// Compares against the axis minimum rather than m_Times[0], so it relies on the
			// metadata axis matching the data.
			if (time <= TimeAxis.Min)
			{
				result = 0;
			}
			else
			{
				// Finds the last sample below time and steps one further if that sample is
				// earlier. With times {0,1,2,3}, 1.5 gives index 1, then 2. An input of 2.0 also
				// gives index 1, because the doubled tolerance keeps it below 2, and then 2.
				result = IndexAtOrBefore(time - 1e-12);
				if (this[result].X < time)
				{
					result += 1;
				}
			}
			return result;
		}


		/// <summary>
		/// Checks against TimeAxis.Max rather than the last stored time; an empty list never throws
		/// here.
		/// </summary>
		protected void VerifyTimeIsNotAfterEnd(double time)
		{
			if (this.Count > 0 && time > TimeAxis.Max)
			{
				var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorTimeAfterLastPointFormat, time, TimeAxis.Max);
				throw new ArgumentOutOfRangeException("time", message);
			}
		}


		public void VerifyIndexIsValid(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorIndexOutOfRangeFormat, index, this.Count);
                throw new ArgumentOutOfRangeException("index", message);
			}
		}

		/// <summary>
		/// Cloning is not supported; every call throws NotSupportedException.
		/// </summary>
		public object Clone()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Fills only what is missing. A null axis gets a new Axis, and an empty quantity or unit
		/// gets the default (time in seconds, MS signal in counts). Values already set are kept.
		/// </summary>
		private static void InitialiseMetadata(SignalMetadata metadata)
		{

			// Initialise the TimeAxis if it is not set ( this will occur if the signal data
			// is imported via the plain text import filters & the metadata is hand crafted.
			if (metadata.TimeAxis == null)
			{
				metadata.TimeAxis = new Axis();
			}

			if (String.IsNullOrEmpty(metadata.TimeAxis.Quantity))
			{
				// Hack to get the report service working . The first Axis quantity
				// gets suck in the Axis sections in the CRF.
				// The Axis Quantity for the X axis should be Time for the output to
				// read correctly.
				metadata.TimeAxis.Quantity = Resources.TimeAxisQuantity;
			}

			if (String.IsNullOrEmpty(metadata.TimeAxis.Unit))
			{
				String unitName = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Second);
				metadata.TimeAxis.Unit = unitName;
			}

			// Initialise the Signal Axis if it is not set ( this will occur if the signal data
			// is imported via the plain text import filters & the metadata is hand crafted.
			if (metadata.SignalAxis == null)
			{
				metadata.SignalAxis = new Axis();
			}

			if (String.IsNullOrEmpty(metadata.SignalAxis.Quantity))
			{
				metadata.SignalAxis.Quantity = Resources.MSSignalAxisQuantity;
			}

			if (String.IsNullOrEmpty(metadata.SignalAxis.Unit))
			{
				var unitName = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Counts);
				metadata.SignalAxis.Unit = unitName;
			}
		}

		/// <summary>
		/// Returns unchanged when there is no metadata, no smoothing parameters, algorithm None, or
		/// a missing array.
		/// </summary>
		private void SmoothData()
		{
			if (m_MetadataWrapper == null || m_MetadataWrapper.SmoothingParameters == null)
				return;

			if (m_MetadataWrapper.SmoothingParameters.SmoothingAlgorithm == SmoothingAlgorithm.None)
				return;

			if (m_Times == null || m_Intensities == null)
				return;

			var dataPoint = new DataPoint();
			var dataPoints = new DataPointList();
			for (int i = 0; i < m_Times.Length; i++)
			{
				dataPoint.X = m_Times[i];
				dataPoint.Y = m_Intensities[i];
				dataPoints.Add(dataPoint);
			}

			// Smoothing works on a point list built from the arrays. Only the resulting Y values
			// are written back into m_Intensities; the times stay as they are.
			var newOrder = new SmoothedDataPointList(dataPoints, m_MetadataWrapper.SmoothingParameters.SmoothingAlgorithm, m_MetadataWrapper.SmoothingParameters.SmoothingPoints);

			for (int i = 0; i < newOrder.Count; i++)
			{
				m_Intensities[i] = newOrder[i].Y;
			}
		}
	}
}
