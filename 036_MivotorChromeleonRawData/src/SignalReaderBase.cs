using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.RawData.Properties;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.RawData
{
	/// <summary>
	/// Base class for <see cref="ISignalReader"/>.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "The name SignalReader was discussed in several meetings. Not all signal readers will contain a list of data points. Some might only be a filter on other signal readers.")]
	public abstract class SignalReaderBase :
		ISignalReader,
		IDataPointList,
		IEnumerable<DataPoint>,
		IEnumerable
	{
		/// <summary>
		/// The metadata of the signal.
		/// </summary>
		private SignalMetadata m_Metadata;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignalReaderBase"/> class.
		/// </summary>
		protected SignalReaderBase()
		{
			// The default constructor owns a fresh metadata object. The other constructor uses the
			// caller's instance directly, so later changes made through either side are shared.
			m_Metadata = new SignalMetadata();
			InitialiseMetadata();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignalReaderBase"/> class.
		/// </summary>
		protected SignalReaderBase(SignalMetadata metadata)
		{
			m_Metadata = metadata;
			InitialiseMetadata();
		}

		/// <summary>
		/// Returns the number of data points in the signal.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Returns the n-th data point in the list.
		/// </summary>
		/// <param name="index">Zero-based index of the point to return.</param>
		/// <returns>The point at the index.</returns>
		public abstract DataPoint this[int index] { get; }

		/// <summary>
		/// The writable metadata object.
		/// </summary>
		protected SignalMetadata WritableMetadata
		{
			get { return m_Metadata; }
			set { m_Metadata = value; }
		}

		/// <summary>
		/// Retrieves an object that can iterate the data points.
		/// </summary>
		public virtual IEnumerator<DataPoint> GetEnumerator()
		{
			// The enumerator is built on this reader, so it walks points through Count and the
			// indexer that derived classes supply.
			return new DataPointEnumerator(this);
		}

		/// <summary>
		/// Non-typed version of GetEnumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Provides enumeration of the points in an IDataPointList.
		/// </summary>
		IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region IDataPointList Members

		/// <summary>
		/// Reads the first data point with time at or before the specified time.
		/// </summary>
		/// <param name="time">Look for a point with a retention time at or before this value.</param>
		/// <returns>The zero-based index of the first data point after the specified retention time.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", Justification = "Time is more appropriate for a signal than the name x of the interface.")]
		public abstract int IndexAtOrBefore(double time);

		/// <summary>
		/// Gets the index of the first data point with X value at or after the specified x value.
		/// </summary>
		/// <param name="time">The x value to find, e.g. <see cref="IAxis.Min"/> or <see cref="IAxis.Max"/>.</param>
		/// <returns>The zero-based index of the point.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", Justification = "Time is more appropriate for a signal than the name x of the interface.")]
		public virtual int IndexAtOrAfter(double time)
		{
			// Derived readers that can find points more directly may override this method. The
			// default answer comes from IndexAtOrBefore.
			return IndexAtOrAfterUsingAtOrBefore(time);
		}
		#endregion

		#region ISignalReader Members

		/// <summary>
		/// Gets the time parameters of the signal.
		/// </summary>
		public IAxis TimeAxis
		{
			get { return m_Metadata.TimeAxis; }
		}

		/// <summary>
		/// Shortest time covered by a data point.
		/// </summary>
		public double StepMin
		{
			get { return m_Metadata.StepMin; }
		}

		/// <summary>
		/// Longest time covered by a data point.
		/// </summary>
		public double StepMax
		{
			get { return m_Metadata.StepMax; }
		}

		/// <summary>
		/// Gets the signal axis properties.
		/// </summary>
		public IAxis SignalAxis
		{
			get { return m_Metadata.SignalAxis; }
		}

		/// <summary>
		/// Detector setting only for <see cref="SignalType.UVLegacy"/> and <see cref="SignalType.BaselineCorrectedLegacy"/>.
		/// </summary>
		public double LegacyDetectorRangeMax
		{
			get { return m_Metadata.LegacyDetectorRangeMax; }
		}

		/// <summary>
		/// Detector factor only for <see cref="SignalType.UVLegacy"/> and <see cref="SignalType.BaselineCorrectedLegacy"/>.
		/// </summary>
		public double LegacyFactor
		{
			get { return m_Metadata.LegacyFactor; }
		}

		/// <summary>
		/// Label of the data channel in which the device wrote the points signal.
		/// </summary>
		public string ChannelName
		{
			get { return m_Metadata.ChannelName; }
		}

		/// <summary>
		/// Informal description of the points signal.
		/// </summary>
		public string Label
		{
			get { return m_Metadata.Label; }
		}

		/// <summary>
		/// True if all points were recieved from the detector.
		/// </summary>
		public bool IsFinished
		{
			get { return m_Metadata.IsFinished; }
		}

		/// <summary>
		/// True if points were pre-processed on the detector.
		/// </summary>
		public bool IsEvaluated
		{
			get { return m_Metadata.IsEvaluated; }
		}

		/// <summary>
		/// True if the points are equally spaced in time.
		/// </summary>
		public bool IsContinuous
		{
			get { return m_Metadata.IsContinuous; }
		}

		/// <summary>
		/// True if point was created by a signal reader rather than by a detector.
		/// </summary>
		public bool IsVirtualChannel
		{
			get { return m_Metadata.IsVirtualChannel; }
		}

		/// <summary>
		/// True for an online extract traces created for LC-MS applications.
		/// </summary>
		public bool IsOnlineExtract
		{
			get { return m_Metadata.IsOnlineExtract; }
		}

		/// <summary>
		/// Name of the signal reader that created the signal.
		/// </summary>
		public string DetectorDevice
		{
			get { return m_Metadata.DetectorDevice; }
		}

		/// <summary>
		/// Re-added as it was available with 6.80 in IPointList.
		/// </summary>
		public string DriverId
		{
			get { return m_Metadata.DriverId; }
		}

		/// <summary>
		/// User running the data acquisition.
		/// </summary>
		public string User
		{
			get { return m_Metadata.User; }
		}

		/// <summary>
		/// Version of the signal reader when the data was created.
		/// </summary>
		public Version CreationVersion
		{
			get { return m_Metadata.CreationVersion; }
		}

		/// <summary>
		/// Gets the hold periods. The list starts with the earliest hold period and can be empty.
		/// </summary>
		public virtual ReadOnlyCollection<HoldPeriod> HoldPeriods
		{
			get { return m_Metadata.HoldPeriods; }
		}

		/// <summary>
		/// Access the metadata.
		/// </summary>
		public ISignalMetadata Metadata
		{
			// This is the same object as WritableMetadata, exposed only through the read-only
			// interface.
			get { return WritableMetadata; }
		}

		/// <summary>
		/// Gets the signal events.
		/// </summary>
		public virtual ReadOnlyCollection<ISignalEvent> SignalEvents
		{
			get { return m_Metadata.SignalEvents; }
		}
		#endregion ISignalReader Members

		/// <summary>
		/// Sets the quantity of the time axis if it is missing.
		/// </summary>
		private void InitialiseMetadata()
		{
			// A metadata object supplied by the caller may have no time axis, or may have one
			// without a quantity. Only a missing or empty quantity is filled in, and an existing
			// one is kept.
			if (m_Metadata?.TimeAxis != null && string.IsNullOrEmpty(m_Metadata.TimeAxis.Quantity))
			{
				m_Metadata.TimeAxis.Quantity = Resources.TimeAxisQuantity;
			}
		}

		/// <summary>
		/// Throws an exception if the time is before the start of the points signal.
		/// </summary>
		protected void VerifyTimeIsNotBeforeStart(double time)
		{
			// Empty signals pass this check, since their time axis does not describe any points.
			if (Count > 0 && time < TimeAxis.Min)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ErrorTimeBeforeFirstPointFormat,
					time,
					TimeAxis.Min);
				throw new ArgumentOutOfRangeException(nameof(time), message);
			}
		}

		/// <summary>
		/// Throws an exception if the time is after the end of the points signal.
		/// </summary>
		protected void VerifyTimeIsNotAfterEnd(double time)
		{
			// As with the start check, a signal without points never throws here.
			if (Count > 0 && time > TimeAxis.Max)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ErrorTimeAfterLastPointFormat,
					time,
					TimeAxis.Max);
				throw new ArgumentOutOfRangeException(nameof(time), message);
			}
		}

		/// <summary>
		/// Searches for the last data point at or before the given time.
		/// </summary>
		/// <remarks>
		/// Scans data points starting at startIndex to go forward and backward to found the last one at or before the given time.
		/// </remarks>
		/// <param name="time">The retention time to look for.</param>
		/// <param name="startIndex">The index of the point to start the search.</param>
		/// <returns>The index of the last point at or before time. Returns startIndex if all points in the search path are after this time.</returns>
		protected int LastIndexAtOrBefore(double time, int startIndex)
		{
			Debug.Assert(startIndex >= 0 && startIndex < Count, "startIndex out of range");
			// Both asserts are debug-only checks. Release builds run the walk with whatever
			// arguments are passed.
			Debug.Assert(TimeAxis.Min <= time && time <= TimeAxis.Max, "time out of range");

			bool stillLooking = true;
			double currentX;
			int foundIndex = startIndex;
			DataPoint currentPoint = this[startIndex];
			currentX = currentPoint.X;
			// When the start point is exactly at the time, neither branch runs and startIndex is
			// returned unchanged.
			if (currentX < time)
			{
				// point is before interpolation point, search forwards
				for (int i = startIndex + 1; stillLooking && i < Count; i++)
				{
					DataPoint loopPoint = this[i];
					currentX = loopPoint.X;

					if (currentX <= time)
					{
						foundIndex = i;
					}
					else
					{
						stillLooking = false;
					}
				}
			}
			else if (currentX > time)
			{
				// point is after interpolation point, search backwards
				foundIndex = startIndex - 1; // i.e., last point not in the range
				// Each point still later than the time moves the candidate one index further back.
				// The walk stops at the first point at or before the time.
				for (int i = startIndex - 1; stillLooking && i >= 0; i--)
				{
					currentX = this[i].X;

					if (currentX > time)
					{
						foundIndex = i - 1;
					}
					else
					{
						// previous one was the one to use
						stillLooking = false;
					}
				}
			}
			return foundIndex;
		}

		/// <summary>
		/// Searches for the first point at or after a retention time, starting at index.
		/// </summary>
		/// <param name="time">The retention time to look for.</param>
		/// <param name="startIndex">The index of the point to start the search.</param>
		/// <returns>The index of the first point at or after time. Returns startIndex if the points are all after this time.</returns>
		protected int FirstIndexAtOrAfter(double time, int startIndex)
		{
			Debug.Assert(startIndex >= 0 && startIndex < Count, "startIndex out of range");
			Debug.Assert(TimeAxis.Min <= time && time <= TimeAxis.Max, "time out of range");

			bool continueSearch = true;
			double currentX;
			int foundIndex = startIndex;
			DataPoint currentPoint = this[startIndex];
			currentX = currentPoint.X;
			// Mirror of LastIndexAtOrBefore. An exact match at startIndex returns startIndex
			// without scanning.
			if (currentX > time)
			{
				// start index is after time, search backwards
				for (int i = startIndex - 1; continueSearch && i >= 0; i--)
				{
					DataPoint loopPoint = this[i];
					currentX = loopPoint.X;
					// Walking backwards, every point still at or after the time becomes the new
					// candidate. For times 1.0, 1.5, 2.0 starting at 2 with time 1.2, it returns
					// 1.
					if (currentX >= time)
					{
						foundIndex = i;
					}
					else
					{
						// previous one was the one to use
						continueSearch = false;
					}
				}
			}
			else if (currentX < time)
			{
				// start index is before time, search forwards
				foundIndex = startIndex + 1; // i.e., last point not in the range
				// Each point still earlier than the time pushes the candidate one index past it.
				for (int i = startIndex + 1; continueSearch && i < Count; i++)
				{
					currentX = this[i].X;

					if (currentX < time)
					{
						foundIndex = i + 1;
					}
					else
					{
						// previous one was the one to use
						continueSearch = false;
					}
				}
			}
			return foundIndex;
		}

		/// <summary>
		/// A default approach to IndexAtOrAfter, which calls IndexAtOrBefore.
		/// </summary>
		protected int IndexAtOrAfterUsingAtOrBefore(double time)
		{
			// An empty signal has no index to return, so this throws instead of returning 0.
			if (this.Count <= 0)
			{
				throw new InvalidOperationException(Resources.ErrorNoDataPoints);
			}

			// We subtract a small value from time to make it "at" the user's value.
			time -= 1e-12;

			// This check runs only after the emptiness test, because VerifyTimeIsNotAfterEnd skips
			// its check when Count is 0.
			VerifyTimeIsNotAfterEnd(time); // throws an exception for times greater than last point
			int result;
			// Times at or below the first point's time map straight to index 0, so IndexAtOrBefore
			// is only asked about times inside the signal.
			if (time <= TimeAxis.Min)
			{
				result = 0;
			}
			else
			{
				result = IndexAtOrBefore(time - 1e-12);
				// IndexAtOrBefore gives the point at or before the time. If that point lies
				// strictly earlier, the next index is the first point at or after the time.
				if (this[result].X < time)
				{
					result++;
				}
			}
			return result;
		}
	}
}
