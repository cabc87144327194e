using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// Represents a chromatogram or another signal which holds its own list of data points.
    /// </summary>
    /// <remarks>
    /// This class does not perform an exact range check when getting the next or
    /// previous index. This is to avoid rounding problems (like reading a point
    /// before the time range).
    /// The contained data points are sorted in ascending order.
    /// The property IsFinished indicates whether the data acquisition is completed!
    /// Hold Periods: The signal can contain hold periods. A hold period is a pair of 2 double values, which
    /// describe that in the provided time range the data acquisition was stopped (e.g. to save disk space).
    /// Through hold periods the displayed ranges of the data point x values can only be approximated.
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "The name SignalReader was discussed in several meetings. Not all signal readers will contain a list of data points. Some might only be a filter on other signal readers.")]
    public abstract class SignalReaderBaseWithPoints : SignalReaderBase, ISignalReader
    {
        #region private fields and types

        /// <summary>
        /// Holds the acquired data points of the signal.
        /// </summary>
        private DataPointList m_DataPoints;

        #endregion

        #region ctor and dtor

        /// <summary>
        /// Initializes a new instance of the SignalReaderBaseWithPoints class.
        /// </summary>
        protected SignalReaderBaseWithPoints()
        {
            m_DataPoints = new DataPointList();
        }

        /// <summary>
        /// Initializes a new instance of the SignalReaderBaseWithPoints class.
        /// </summary>
        /// <param name="dataPoints"> The data points.</param>
        /// <param name="creationMetadata"> The creation meta-Data.</param>
        /// <exception cref="System.ArgumentNullException"> Invalid argument.</exception>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        protected SignalReaderBaseWithPoints(DataPointList dataPoints, SignalCreationMetadata creationMetadata)
            : base(null)
        {
            if (dataPoints == null)
            {
                throw new System.ArgumentNullException("dataPoints");
            }

            if (creationMetadata == null)
            {
                throw new System.ArgumentNullException("creationMetadata");
            }

            // The list is kept by reference, so later changes to it by the caller reach this
            // signal without updating the metadata.
            m_DataPoints = dataPoints;
            WritableMetadata = new SignalMetadata(creationMetadata);
            // The points are checked and their statistics replace the inverted placeholder axes
            // set by the SignalMetadata constructor.
            InitStatisticalValuesAndCheckPoints();
        }

        /// <summary>
        /// Initializes a new instance of the SignalReaderBaseWithPoints class.
        /// Takes the points by reference and the signal properties.
        /// x and y will be updated from the data point list.
        /// </summary>
        /// <param name="dataPoints"> The data points.</param>
        /// <param name="metadata"> The metadata.</param>
        /// <exception cref="System.ArgumentNullException"> Invalid argument.</exception>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        protected SignalReaderBaseWithPoints(DataPointList dataPoints, SignalMetadata metadata)
            : base(metadata)
        {
            if (dataPoints == null)
            {
                throw new System.ArgumentNullException("dataPoints");
            }

            // The data point list is kept by reference. A derived class might rely on its custom implementation of the DataPointList.
            m_DataPoints = dataPoints;
            if (metadata != null)
            {
                if (metadata.TimeAxis != null && metadata.SignalAxis != null)
                {
                    // Normal case
                    if (!(metadata.TimeAxis.Min > metadata.TimeAxis.Max))
                    {
                        // With no points, only the count is taken, and the axes keep whatever the
                        // metadata held.
                        if (dataPoints.Count <= 0)
                        {
                            WritableMetadata.DataPointCount = dataPoints.Count;
                            m_DataPoints.VerifyPointsAreSortedAscending();
                        }
                        else
                        {
                            // All is properly written.
                            DataPoint onlyPoint = dataPoints[0];
                            // When the first and last X values match the stored range exactly, the
                            // metadata is trusted and only the order is checked, so the full
                            // statistics pass is not run on a large list. The Y range and the step
                            // sizes are not checked against the points.
                            if (onlyPoint.X == metadata.TimeAxis.Min && dataPoints.Last.X == metadata.TimeAxis.Max)
                            {
                                WritableMetadata.DataPointCount = dataPoints.Count;
                                m_DataPoints.VerifyPointsAreSortedAscending();
                            }
                            else
                            {
                                // The base has already received metadata, so this check normally
                                // fails; in every branch that recomputes, the statistics overwrite
                                // the passed metadata in place.
                                if (WritableMetadata == null)
                                {
                                    WritableMetadata = new SignalMetadata();
                                }

                                InitStatisticalValuesAndCheckPoints();
                            }
                        }
                    }
                    else
                    {
                        if (WritableMetadata == null)
                        {
                            WritableMetadata = new SignalMetadata();
                        }

                        InitStatisticalValuesAndCheckPoints();
                    }
                }
                else
                {
                    if (WritableMetadata == null)
                    {
                        WritableMetadata = new SignalMetadata();
                    }

                    InitStatisticalValuesAndCheckPoints();
                }
            }
            else
            {
                if (WritableMetadata == null)
                {
                    WritableMetadata = new SignalMetadata();
                }

                InitStatisticalValuesAndCheckPoints();
            }
        }

        #endregion

        #region protected properties

        /// <summary>
        /// Gets the point list, which is the storage for all point of this signal.
        /// You can use this reference to write data directly into that list.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "It should be possible for derived classes to access the data point list directly. E.g. to add their data points or to call special data point list operations.")]
        protected DataPointList DataPoints
        {
            get
            {
                return m_DataPoints;
            }
        }

        /// <summary>
        /// Gets or sets the current amount of memory the underlying data point list has allocated and the points can be stored without re-allocation.
        /// </summary>
        protected int DataPointListCapacity
        {
            get
            {
                return m_DataPoints.Capacity;
            }
            set
            {
                if (m_DataPoints == null)
                {
                    // Setting the capacity on a missing list creates one of that size instead of
                    // throwing.
                    m_DataPoints = new DataPointList(value);
                }
                else
                {
                    m_DataPoints.Capacity = value;
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the number of elements in this signal list.
        /// </summary>
        public override int Count
        {
            get
            {
                if (m_DataPoints == null)
                {
                    return 0;
                }

                return m_DataPoints.Count;
            }
        }

        /// <summary>
        /// Gets a single data point of this signal via an index between 0 for the first point and Count-1 for the last.
        /// </summary>
        public override DataPoint this[int index]
        {
            get
            {
                // The index is checked by the list itself first, so an index out of range shows up
                // as that list's own error.
                m_DataPoints.VerifyIndexIsValid(index);
                return m_DataPoints[index];
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Return the index in the list of points which is at or before the given time. The returned index can then be
        /// passed into this[int] to retrieve a data point.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", Justification = "Time is more appropriate for a signal than the name x of the interface.")]
        public override int IndexAtOrBefore(double time)
        {
            // The time is moved forward by 1e-12 before the start check, so a time just below the
            // start because of rounding is still accepted. The search itself uses the time as it
            // was given.
            VerifyTimeIsNotBeforeStart(time + 1e-12);
            int index = m_DataPoints.IndexAtOrBefore(time);
            return index;
        }

        /// <summary>
        /// Return the index in the list of points which is at or after the given time. The returned index can then be passed into this[int] to retrieve a data point. 
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", Justification = "Time is more appropriate for a signal than the name x of the interface.")]
        public override int IndexAtOrAfter(double time)
        {
            // In the same way, 1e-12 is taken off before the end check, so a time just past the
            // end because of rounding still passes.
            VerifyTimeIsNotAfterEnd(time - 1e-12);
            int index = m_DataPoints.IndexAtOrAfter(time);
            return index;
        }
 
        /// <summary>
        /// Call this method to verify your implementation is working correctly. The method computes some global properties
        /// of the signal from the points and writes them to the Metadata. It then verifies that the points really do belong
        /// to the specified signal, e.g. no points are outside of the defined interval and the timestamps are all sorted. If
        /// a problem is detected an exception is thrown.
        /// </summary>
        /// <exception cref="SignalException"> An Error Exception.</exception>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", Justification = "CheckPoints is a correct verb + object pair.")]
        protected void InitStatisticalValuesAndCheckPoints()
        {
            // Metadata is created when it is missing, so derived classes can call this before any
            // metadata has been assigned.
            if (WritableMetadata == null)
            {
                WritableMetadata = new SignalMetadata();
            }
            // The computation also checks the points and throws on points that are not in order,
            // so the metadata is only changed after the check has passed.
            DataPointsStatistic stats = m_DataPoints.ComputeStatisticalValuesAndCheckPoints();
            WritableMetadata.SetSignalStatistic(stats);
        }

        #endregion
    }
}
