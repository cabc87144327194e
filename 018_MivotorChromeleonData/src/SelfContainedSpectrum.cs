using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A self contained spectrum.
    /// </summary>
    /// <typeparam name="TData">The data type of the spectrum data.</typeparam>
    public abstract class SelfContainedSpectrum<TData> : DataItem<TData>, ISelfContainedSpectrum
        where TData : SpectrumData
    {
        /// <summary>
        /// The schema version that introduced integration time, reference scan axis value,
        /// reference bandwidth and additional metadata. CurrentTypeVersion returns it as soon as
        /// any of these is present.
        /// </summary>
        internal static readonly Version TypeVersionWithAdditionalProperties =
            SchemaVersions.VersionWithAdditionalSpectrumColumns;

        #region Construction

        /// <summary>Creates a new spectrum.</summary>
        /// <param name="name">The name.</param>
        protected SelfContainedSpectrum(string name)
            : base(name)
        {
        }

        /// <summary>Creates a new spectrum from another spectrum. A new unique Id is generated.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="name">The name.</param>
        protected SelfContainedSpectrum(ISelfContainedSpectrum spectrum, string name)
            : base(spectrum, name)
        {
        }

        /// <summary>Copying constructor.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="versionInfo">The version info.</param>
        internal SelfContainedSpectrum(ISelfContainedSpectrum spectrum, Guid id, string name, 
            IDataItemVersionInfo versionInfo)
            : base(spectrum, id, name, versionInfo)
        {
        }

        /// <summary>Creates a new spectrum as a version from another spectrum.</summary>
        /// <param name="spectrum">The spectrum from which to copy.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        internal SelfContainedSpectrum(ISelfContainedSpectrum spectrum, long versionTransactionNumber)
            : base(spectrum, versionTransactionNumber)
        {
        }

        /// <summary>Loading constructor.</summary>
        /// <param name="cache">The item cache.</param>
        /// <param name="id">The item id.</param>
        /// <param name="copiedId">The original id.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        /// <param name="name">The name.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="relativeId">The storage id of the spectrum data.</param>
        /// <param name="relationType">The parent/child relation type.</param>
        internal SelfContainedSpectrum(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        #endregion

        #region Data handling

        /// <summary>The version of this type.</summary>
        public override Version CurrentTypeVersion
        {
            get
            {
                // Once the stored type version is newer than the unversioned additional item data
                // version, it is kept as it is, so an item loaded at a newer schema is never
                // written back at a lower version.
                if (BaseData.StoredTypeVersion > TypeVersionWithUnversionedAdditionalItemData)
                    return BaseData.StoredTypeVersion;

                // Additional item data that must go to the database needs at least that version,
                // whether or not any of the extra spectrum columns are set.
                if (Data.AdditionalItemData != null && Data.AdditionalItemData.IsSerializationToDatabaseRequired)
                    return TypeVersionWithUnversionedAdditionalItemData;

                // Any of the optional columns being set makes the additional properties version
                // necessary. An empty metadata dictionary counts as unset, so a spectrum with zero
                // metadata items still stores at the minimum version.
                if (IntegrationTime != null || ReferenceScanAxisValue != null ||
                    ReferenceBandwidth != null || (AdditionalMetadata != null && AdditionalMetadata.Count > 0))
                    return TypeVersionWithAdditionalProperties;

                // With none of the checks above met, the item stays at the minimum version and can
                // be read by readers that only know the original columns.
                return MinimumTypeVersion; // No columns were added yet
            }
        }

        #endregion

        /// <summary>Gets or sets the comment.</summary>
        public abstract string Comment { get; set; }

        #region Enumeration

        /// <summary>Returns an enumerator to enumerate this collection.</summary>
        /// <returns>An enumerator to enumerate the elements of this collection.</returns>
        public virtual IEnumerator<DataPoint> GetEnumerator()
        {
            // The enumerator reads Data.Points directly. Unlike Count, it does not treat null
            // points as an empty list.
            return new DataPointEnumerator(Data.Points);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An IEnumerator object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An IEnumerator object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IDataPointList implementation

        /// <summary>
        /// Gets the number of data points.
        /// </summary>
        public int Count => Data.Points == null ? 0 : Data.Points.Count;

        /// <summary>
        /// Gets a data primarily at the specified index.
        /// </summary>
        public DataPoint this[int index]
        {
            get
            {
                // The index is validated against the points list first, so a bad index fails in
                // VerifyIndexIsValid rather than in the list indexer.
                Data.Points.VerifyIndexIsValid(index);
                return Data.Points[index];
            }
        }

        /// <summary>Returns the index of an entry at or before a given x value.</summary>
        /// <param name="x">The  x value.</param>
        public int IndexAtOrBefore(double x)
        {
            return Data.Points.IndexAtOrBefore(x);
        }

        /// <summary>Returns the index of an entry at or after a given x value.</summary>
        /// <param name="x">The  x value.</param>
        public int IndexAtOrAfter(double x)
        {
            return Data.Points.IndexAtOrAfter(x);
        }

        #endregion

        #region ISpectrum implementation

        /// <summary>The Z location (time) of the spectrum.</summary>
        public double RetentionTime
        {
            get { return Data.RetentionTime; }
            internal set
            {
                // Every setter marks the item changed before writing and raises the change
                // notification after writing, so listeners always see the new value.
                SetChanged();
                Data.RetentionTime = value;
                OnPropertyChanged(PropertyRetentionTime);
            }
        }

        /// <summary>Gets the unit of time.</summary>
        /// <value>The unit of retention time.</value>
        public string TimeUnit
        {
            get { return Data.TimeUnit; }
            internal set
            {
                SetChanged();
                Data.TimeUnit = value;
                OnPropertyChanged(PropertyTimeUnit);
            }
        }

        /// <summary>
        /// The wavelength axis of the spectrum.
        /// </summary>
        public IAxis ScanAxis => Data.ScanAxis;

        /// <summary>
        /// The minimum step of the wavelength.
        /// </summary>
        public double StepMin
        {
            get { return Data.StepMin; }
            internal set
            {
                SetChanged();
                Data.StepMin = value;
                OnPropertyChanged(PropertyStepMin);
            }
        }

        /// <summary>
        /// The maximum step of the wavelength.
        /// </summary>
        public double StepMax
        {
            get { return Data.StepMax; }
            internal set
            {
                SetChanged();
                Data.StepMax = value;
                OnPropertyChanged(PropertyStepMax);
            }
        }

        /// <summary>The axis of the dependent variable.</summary>
        public IAxis SignalAxis => Data.SignalAxis;

        /// <summary>The detector device name.</summary>
        public string DetectorDevice
        {
            get { return Data.DetectorDevice; }
            internal set
            {
                SetChanged();
                Data.DetectorDevice = value;
                OnPropertyChanged(PropertyDetectorDevice);
            }
        }

        /// <summary>Gets the detector integration time (in milliseconds).</summary>
        /// <value>The integration time.</value>
        public double? IntegrationTime
        {
            get { return Data.IntegrationTime; }
            internal set
            {
                SetChanged();
                Data.IntegrationTime = value;
                OnPropertyChanged(PropertyIntegrationTime);
            }
        }

        /// <summary>Gets the reference scan axis value.</summary>
        /// <value>The reference scan axis value.</value>
        public double? ReferenceScanAxisValue
        {
            get { return Data.ReferenceScanAxisValue; }
            internal set
            {
                SetChanged();
                Data.ReferenceScanAxisValue = value;
                OnPropertyChanged(PropertyReferenceScanAxisValue);
            }
        }

        /// <summary>Gets the reference bandwidth.</summary>
        /// <value>The reference bandwidth.</value>
        public double? ReferenceBandwidth
        {
            get { return Data.ReferenceBandwidth; }
            internal set
            {
                SetChanged();
                Data.ReferenceBandwidth = value;
                OnPropertyChanged(PropertyReferenceBandwidth);
            }
        }

        /// <summary>A stored spectrum keeps no acquisition step: always null (the step then follows from the scan axis).</summary>
        public double? DataAcquisitionInterval
        {
            get { return null; }
        }

        /// <summary>Gets the dictionary of additional spectrum metadata items.</summary>
        /// <value>The dictionary of additional spectrum metadata items.</value>
        public ReadOnlyDictionaryBase<string, IMetadataItem> AdditionalMetadata =>
            new ReadOnlyDictionary<string, IMetadataItem>(Data.AdditionalMetadata);

        #endregion

        #region Data Manipulation and Modification

        /// <summary>Sets spectrum data.</summary>
        /// <exception cref="T:System.ArgumentNullException">value is null</exception>
        internal IDataPointList Points
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // A SpectrumPointList passed in is used as it is, not copied, so later changes the
                // caller makes to that list show up in this spectrum. Any other IDataPointList is
                // wrapped in a new SpectrumPointList.
                SpectrumPointList newPoints = value as SpectrumPointList ?? new SpectrumPointList(value);
                // The statistics are computed and the points checked before SetChanged. If the
                // check throws, the item is not marked changed and the old points stay in place.
                DataPointsStatistic dataPointsStatistic = newPoints.ComputeStatisticalValuesAndCheckPoints();

                SetChanged();
                Data.Points = newPoints;
                OnPropertyChanged(PropertyPoints);

                // Both axes follow the data extent. For points with x from 200 to 400, the scan
                // axis becomes Min 200, Max 400. An existing axis keeps its unit and quantity, and
                // only its range is replaced.
                if (null == ScanAxis)
                    Data.ScanAxis = new Axis(dataPointsStatistic.XMin, dataPointsStatistic.XMax);
                else
                {
                    Data.ScanAxis.Min = dataPointsStatistic.XMin;
                    Data.ScanAxis.Max = dataPointsStatistic.XMax;
                }

                // The signal axis is handled the same way from the y extent. Reusing the existing
                // Axis object keeps the unit and quantity that CreateSpectrumData set before
                // assigning Points.
                if (null == SignalAxis)
                    Data.SignalAxis = new Axis(dataPointsStatistic.YMin, dataPointsStatistic.YMax);
                else
                {
                    Data.SignalAxis.Min = dataPointsStatistic.YMin;
                    Data.SignalAxis.Max = dataPointsStatistic.YMax;
                }
                // These go through the property setters, not Data, so each raises its own change
                // notification after the Points notification.
                StepMin = dataPointsStatistic.StepMin;
                StepMax = dataPointsStatistic.StepMax;
            }
        }

        /// <summary>Creates the spectrum data.</summary>
        /// <param name="creationData">The creation data.</param>
        /// <param name="points">The data points.</param>
        protected void CreateSpectrumData(SpectrumCreationData creationData, IDataPointList points)
        {
            // Units and quantities are assigned to the axes of the fresh data object before Points
            // is set. The Points setter then only overwrites Min and Max, so the units survive.
            Data = NewData();
            Data.RetentionTime = creationData.RetentionTime;
            Data.TimeUnit = creationData.TimeUnit;
            // This assumes NewData returns data whose ScanAxis and SignalAxis are already
            // non-null, otherwise these assignments fail.
            Data.ScanAxis.Unit = creationData.ScanAxisUnit;
            Data.ScanAxis.Quantity = creationData.ScanAxisQuantity;
            Data.SignalAxis.Unit = creationData.SignalAxisUnit;
            Data.SignalAxis.Quantity = creationData.SignalAxisQuantity;
            Data.DetectorDevice = creationData.DetectorDevice;
            Data.Comment = creationData.Comment;
            Data.IntegrationTime = creationData.IntegrationTime;
            Data.ReferenceScanAxisValue = creationData.ReferenceScanAxisValue;
            Data.ReferenceBandwidth = creationData.ReferenceBandwidth;

            // Assigning through the Points property computes the axis ranges and step sizes from
            // the points. Setting Data.Points directly would leave them unset.
            Points = points;
            // Metadata is keyed by ShortName. Two items with the same ShortName make Add throw,
            // and a null AdditionalMetadata simply leaves the dictionary empty.
            if (creationData.AdditionalMetadata != null)
                foreach (IMetadataItem metadataItem in creationData.AdditionalMetadata.Values)
                    Data.AdditionalMetadata.Add(metadataItem.ShortName, metadataItem);

            // InitDataAfterNew runs before the shared load-or-create initialization, the same
            // order a loaded item gets after its data is read.
            InitDataAfterNew();
            InitDataAfterLoadOrCreate();
        }

        #endregion

        #region Item Initialization

        /// <summary>Called after loading of item data (or after new data was created).</summary>
        protected override void InitDataAfterLoadOrCreate()
        {
            base.InitDataAfterLoadOrCreate();

            // Complex property events are registered after every load or create, so a replaced
            // Data object gets its events hooked up again.
            RegisterComplexPropertyEvents();
        }

        #endregion

        #region Constants

        /// <summary>
        /// A set of strings representing the property names of the spectrum.
        /// </summary>
        public const string PropertyRetentionTime = "RetentionTime";
        public const string PropertyTimeUnit = "TimeUnit";
        public const string PropertyScanAxis = "ScanAxis";
        public const string PropertyStepMin = "StepMin";
        public const string PropertyStepMax = "StepMax";
        public const string PropertySignalAxis = "SignalAxis";
        public const string PropertyDetectorDevice = "DetectorDevice";
        public const string PropertyComment = "Comment";
        public const string PropertyIntegrationTime = "IntegrationTime";
        public const string PropertyReferenceScanAxisValue = "ReferenceScanAxisValue";
        public const string PropertyReferenceBandwidth = "ReferenceBandwidth";
        public const string PropertyAdditionalMetadata = "AdditionalMetadata";
        public const string PropertyPoints = "Points";
        #endregion
    }
}
