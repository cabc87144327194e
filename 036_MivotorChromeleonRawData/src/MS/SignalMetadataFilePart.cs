using System;
using Mivotor.Chromeleon.RawData.Properties;
using Mivotor.Common;

namespace Mivotor.Chromeleon.RawData.MS
{
	/// <summary>
	/// Defines metadata of a MS signal stored in the file.
	/// </summary>
	public class SignalMetadataFilePart
	{
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="SignalMetadataFilePart"/> class.
		/// </summary>
		public SignalMetadataFilePart()
		{
			// Each instance gets its own axes. Time is in minutes and the signal in counts per
			// second.
			m_TimeAxis = new Axis();
			// The quantity text is localized through the resources for the current culture, while
			// the unit name is stored non-localized.
			m_TimeAxis.Quantity = Resources.TimeAxisQuantity;
			m_TimeAxis.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Minutes);
			m_SignalAxis = new Axis();
			m_SignalAxis.Quantity = Resources.MSSignalAxisQuantity;
			m_SignalAxis.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.CountsPerSecond);
		}
		#endregion Construction

		#region Members
		/// <summary>
		/// Number of points in the data set.
		/// </summary>
		private int m_DataPointCount;

		/// <summary>
		/// Defines the axis of time (retention time).
		/// </summary>
		private Axis m_TimeAxis;

		/// <summary>
		/// Shortest time covered by a data point.
		/// </summary>
		private double m_StepMin;

		/// <summary>
		/// Longest time covered by a data point.
		/// </summary>
		private double m_StepMax;

		/// <summary>
		/// Defines the signal axis (signal minimum and maximum).
		/// </summary>
		private Axis m_SignalAxis;
		#endregion Members

		#region Operations
		/// <summary>
		/// Sets the statistic.
		/// </summary>
		public void SetSignalStatistic(DataPointsStatistic statistic)
		{
			// A null statistic is rejected before any field is touched, so the metadata is never
			// left half updated.
			if (statistic == null)
			{
				throw new ArgumentNullException("statistic");
			}

			// The statistic fills both axes and the step range in one call, keeping count, ranges
			// and steps consistent with the same set of points.
			m_DataPointCount = statistic.Count;

			// Axis Min and Max take the time range of the points. Unit and quantity keep the
			// values set in the constructor.
			m_TimeAxis.Min = statistic.XMin;
			m_TimeAxis.Max = statistic.XMax;

			m_SignalAxis.Min = statistic.YMin;
			m_SignalAxis.Max = statistic.YMax;

			m_StepMin = statistic.StepMin;
			m_StepMax = statistic.StepMax;
		}
		#endregion Operations

		#region Properties
		/// <summary>
		/// Number of points in the data set.
		/// </summary>
		public int DataPointCount
		{
			get { return m_DataPointCount; }
			set { m_DataPointCount = value; }
		}

		/// <summary>
		/// Defines the axis of time (retention time).
		/// </summary>
		public Axis TimeAxis
		{
			get { return m_TimeAxis; }
			set { m_TimeAxis = value; }
		}

		/// <summary>
		/// Shortest time covered by a data point.
		/// </summary>
		public double StepMin
		{
			get { return m_StepMin; }
			set { m_StepMin = value; }
		}

		/// <summary>
		/// Longest time covered by a data point.
		/// </summary>
		public double StepMax
		{
			get { return m_StepMax; }
			set { m_StepMax = value; }
		}

		/// <summary>
		/// Defines the signal axis (signal minimum and maximum).
		/// </summary>
		public Axis SignalAxis
		{
			get { return m_SignalAxis; }
			set { m_SignalAxis = value; }
		}
		#endregion Properties
	}
}
