using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Provides Spectrum.</summary>
    /// <remarks><para>The purpose of the class is to encapsulate
    /// storage (<see cref="ISpectrum.RetentionTime"/>),
    /// axes (<see cref="ISpectrum.SignalAxis"/> and
    /// <see cref="ISpectrum.ScanAxis"/>), metadata
    /// (several axis see below), and points (<see cref="DataPointList"/>).
    /// </para>
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "The name Spectrum is more appropriate than e.g. ...PointCollection.")]
    public class Spectrum : ISpectrum
    {
        #region Construction

        /// <summary>Initializes a new instance of the Spectrum class.</summary>
        public Spectrum()
        {
            m_Metadata = new SpectrumMetadata();
            Points = new SpectrumPointList();
        }

        /// <summary>Initializes a new instance of the Spectrum class
        /// with the specified values.</summary>
        /// <param name="points">The source of points.</param>
        /// <param name="time">The retention time on the X axis.</param>
        /// <param name="scanAxis">The X axis.</param>
        /// <param name="signalAxis">The Y axis.</param>
        public Spectrum(IDataPointList points, double time, IAxis scanAxis, IAxis signalAxis)
            : this(points, new SpectrumMetadata (time, scanAxis, signalAxis))
        {
            // These checks run after the chained constructor, which has already used the
            // arguments.
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (scanAxis == null)
            {
                throw new ArgumentNullException("scanAxis");
            }
            if (signalAxis == null)
            {
                throw new ArgumentNullException("signalAxis");
            }
        }

        /// <summary>Initializes a new instance of the Spectrum class
        /// with the specified values.</summary>
        /// <param name="points">The source of points.</param>
        /// <param name="metadata">The <see cref="SpectrumMetadata"/> instance.</param>
        public Spectrum(IDataPointList points, SpectrumMetadata metadata)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            // Create copy for axes to avoid sharing of axes instances
            if (metadata.ScanAxis != null)
                metadata.ScanAxis = new Axis(metadata.ScanAxis.Unit, metadata.ScanAxis.Quantity);

            if (metadata.SignalAxis != null)
                metadata.SignalAxis = new Axis(metadata.SignalAxis.Unit, metadata.SignalAxis.Quantity);

            // The caller's metadata object is kept and modified here, not copied.
            m_Metadata = metadata;
            // Assign needs m_Metadata set first, because it writes the scan axis limits into it.
            Assign(points);
        }

        #endregion Construction

        #region Accessor Properties

        #region Spectrum meta data

        /// <summary>Gets or sets the retention time at which the spectrum was taken.</summary>
        /// <value>The retention time at which the spectrum was taken.</value>
        public double RetentionTime
        {
            get { return m_Metadata.RetentionTime; }
            set { m_Metadata.RetentionTime = value; }
        }

        /// <summary>Gets the axis on which the points sorted in ascending order.</summary>
        /// <value>The index of points.</value>
        /// <remarks><para>Value is read-only because CheckPointsAreSortedAscending checks
        /// the correct sorting when points are assigned.</para></remarks>
        public IAxis ScanAxis
        {
            get { return m_Metadata.ScanAxis; }
        }

        /// <summary>Gets the axis along which the signal
        /// is measured physically.</summary>
        /// <value>The signal axis.</value>
        public IAxis SignalAxis
        {
            get
            {
                // Compute and assign axis limits if not already computed
                if (!m_ComputedSignalRange)
                {
                    CheckPointsAndComputeSignalRange();
                }
                return m_Metadata.SignalAxis;
            }
        }

        /// <summary>Gets or sets the time needed for the spectrum measurement, in minutes.</summary>
        /// <value>The time needed for the spectrum measurement, in minutes.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? IntegrationTime
        {
            get
            {
                return m_Metadata.IntegrationTime;
            }
            set
            {
                m_Metadata.IntegrationTime = value;
            }
        }

        /// <summary>Gets or sets the index position of the reference measurement.</summary>
        /// <value>The the time value where the reference scan has been taken.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? ReferenceScanAxisValue
        {
            get
            {
                return m_Metadata.ReferenceScanAxisValue;
            }
            set
            {
                m_Metadata.ReferenceScanAxisValue = value;
            }
        }

        /// <summary>Gets or sets the scan step the spectrum was acquired with; null when none is recorded.</summary>
        public double? DataAcquisitionInterval { get; set; }

        /// <summary>Gets or sets the bandwidth of the reference measurement in nm.</summary>
        /// <value>The bandwidth of the reference measurement in nm.</value>
        /// <remarks>This can be null if not set.</remarks>
        public double? ReferenceBandwidth
        {
            get
            {
                return m_Metadata.ReferenceBandwidth;
            }
            set
            {
                m_Metadata.ReferenceBandwidth = value;
            }
        }

        /// <summary>Gets or sets the comment.</summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get
            {
                return m_Metadata.Comment;
            }
            set
            {
                m_Metadata.Comment = value;
            }
        }
        #endregion Spectrum meta data

        /// <summary>Gets a dictionary containing the known, structured metadata</summary>
        public ReadOnlyDictionaryBase<string, IMetadataItem> AdditionalMetadata
        {
            // Wrapping the dictionary lets callers read it but not change it; the wrapper is
            // created anew on each call.
            get { return new ReadOnlyDictionary <string, IMetadataItem>(m_Metadata.AdditionalData); }
        }

        #region IDataPointList - Generic Interface

        /// <summary>Gets or sets the collection of points.
        /// Note: Assigned new points will extract and set Metadata.</summary>
        /// <value>The collection of points.</value>
        private IDataPointList Points
        {
            get { return m_Points; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                Assign(value);
            }
        }

        /// <summary>Gets the meta data container.</summary>
        /// <value>The meta data container.</value>
        protected SpectrumMetadata Metadata
        {
            get { return m_Metadata; }
        }

        /// <summary>Gets the number of points contained in this instance.</summary>
        /// <value>Counts the number of contained points.</value>
        public int Count
        {
            get
            {
                // m_Points is always set by every constructor, so this zero branch only applies if
                // that ever changes.
                if (Points == null)
                {
                    return 0;
                }
                return Points.Count;
            }
        }

        /// <summary>Gets the data point at the specified zero-based index.</summary>
        /// <value>The data point at the specific index.</value>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/>
        /// is less than zero or greater than or equal to <see cref="DataPointList.Count"/>.</exception>
        public DataPoint this[int index]
        {
            get
            {
                // Checking the index explicitly gives the documented ArgumentOutOfRangeException
                // with this range.
                m_Points.VerifyIndexIsValid(index);
                return m_Points[index];
            }
        }
        #endregion IDataPointList - Generic Interface

        #region IDataPointList methods

        /// <summary>Finds the index of the data point with the largest X value that is at or before the given X value.</summary>
        /// <param name="x">The X value to search.</param>
        /// <returns>The index or -1 if not found.</returns>
        public int IndexAtOrBefore(double x)
        {
            int result = Points.IndexAtOrBefore(x);
            return result;
        }

        /// <summary>Finds the index of the data point with the smallest X value that is at or after the given X value.</summary>
        /// <param name="x">The X value to search.</param>
        /// <returns>The index or, if not found <see cref="DataPointList.Count"/>.</returns>
        public int IndexAtOrAfter(double x)
        {
            int result = Points.IndexAtOrAfter(x);
            return result;
        }
        #endregion IDataPointList methods

        #endregion Accessor Properties

        #region Overriden Methods

        /// <summary>Returns an enumerator that can be used to iterate through
        /// the collection.</summary>
        public virtual IEnumerator<DataPoint> GetEnumerator()
        {
            return new DataPointEnumerator(Points);
        }

        /// <summary>Returns an enumerator that can be used to iterate through
        /// the collection.</summary>
        /// <remarks>This method is reimplemented explicitly by a native
        /// generic implementation for better performance.</remarks>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Returns an enumerator that can be used to iterate through
        /// the collection.</summary>
        /// <remarks>This method is reimplemented explicitly by a native
        /// generic implementation for better performance.</remarks>
        IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion Overriden Methods

        /// <summary>Assigns a new collection of points.</summary>
        /// <param name="newPoints">The new collection of points.</param>
        private void Assign(IDataPointList newPoints)
        {
            if (newPoints == null)
            {
                throw new ArgumentNullException("newPoints");
            }
            // A DataPointList is stored as is, without copying; other lists are copied into a
            // SpectrumPointList, whose constructor checks the sort order.
            var pointList = newPoints as DataPointList;
            if (pointList == null)
            {
                pointList = new SpectrumPointList(newPoints);
            }

            // Store the new point list
            m_Points = pointList;

            // Assign the X axis limits
            double min;
            double max;

            if (m_Points.Count > 0)
            {
                //Note: it is assumed by later on in the program that the first point corresponds to minX of the scanAxis
                var firstPoint = m_Points[0];
                min = firstPoint.X;
                // The points are sorted ascending, so the first and last points give the X range
                // without scanning.
                max = m_Points.Last.X;
            }
            else
            {
                // For an empty list the range is inverted (MaxValue to MinValue), meaning it holds
                // no values.
                min = Double.MaxValue;
                max = Double.MinValue;
            }

            if (ScanAxis == null)
            {
                Metadata.ScanAxis = new Axis(min, max);
            }
            else
            {
                Metadata.ScanAxis.Min = min;
                Metadata.ScanAxis.Max = max;
            }

            // We don't need to check the point limits because we exactly
            // know about the X axis. After newly assigning Points,
            // CheckPointsAndComputeSignalRange() work need to be performed
            // for the first time.
            m_ComputedSignalRange = false;
        }

        /// <summary>Checks the points are valid and sorted, and computes the contained signal range.</summary>
        private void CheckPointsAndComputeSignalRange()
        {
            // This throws if points are invalid or unsorted, so SignalAxis access can fail on bad
            // data.
            var pointsStats = m_Points.ComputeStatisticalValuesAndCheckPoints();
            if (Metadata.SignalAxis== null)
            {
                Metadata.SignalAxis = new Axis(pointsStats.YMin, pointsStats.YMax);
            }
            else
            {
                Metadata.SignalAxis.Min = pointsStats.YMin;
                Metadata.SignalAxis.Max = pointsStats.YMax;
            }

            // Remember performing of work to avoid multiple runs.
            m_ComputedSignalRange = true;
        }

        #region Private Data Members

        /// <summary>The point list.</summary>
        private DataPointList m_Points;

        /// <summary>The meta data container.</summary>
        private readonly SpectrumMetadata m_Metadata;

        /// <summary>Keeps track about whether <see cref="CheckPointsAndComputeSignalRange"/>
        /// has been run already.</summary>
        private bool m_ComputedSignalRange;
        #endregion Private Data Members
    }
}
