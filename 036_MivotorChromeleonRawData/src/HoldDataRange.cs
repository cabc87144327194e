namespace Mivotor.Chromeleon.RawData
{
	/// <summary>
	/// Defines a hold data range.
	/// </summary>
	internal class HoldDataRange
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="HoldDataRange"/> class.
		/// </summary>
		public HoldDataRange()
		{
		}
		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets and sets the retention time of the hold data start.
		/// </summary>
		public double RetentionTime
		{
			// This is the start of the hold. Together with Duration it marks the time span that
			// the range covers.
			get { return m_RetentionTime; }
			set { m_RetentionTime = value; }
		}

		/// <summary>
		/// Gets and sets the duration of the hold data range.
		/// </summary>
		public double Duration
		{
			get { return m_Duration; }
			set { m_Duration = value; }
		}

		/// <summary>
		/// Gets and sets the number of data points skipped up to the start of the hold data range.
		/// </summary>
		public int NumberOfSkippedPoints
		{
			get { return m_NumberOfSkippedPoints; }
			set { m_NumberOfSkippedPoints = value; }
		}

		/// <summary>
		/// Gets and sets the index of the next data point after the hold data range.
		/// </summary>
		public int IndexOfNextPoint
		{
			get { return m_IndexOfNextPoint; }
			set { m_IndexOfNextPoint = value; }
		}

		#endregion Properties

		#region Members

		// The following members store the information on hold data.

		private double m_RetentionTime;

		/// <summary>
		/// The duration belongs to the range that starts at m_RetentionTime.
		/// </summary>
		private double m_Duration;

		/// <summary>
		/// The number of points skipped up to the start of the range, which lets indexes be matched
		/// across the hold.
		/// </summary>
		private int m_NumberOfSkippedPoints;

		/// <summary>
		/// The index of the first point after the hold, where reading continues.
		/// </summary>
		private int m_IndexOfNextPoint;

		#endregion Members
	}
}
