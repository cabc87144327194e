using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// Contains meta data information concerning a signal of the acquisition module.
    /// The signal is defined between a start and an end time.
    /// The signal data points are sorted in ascending order by their X value.
    /// </summary>
    [CmDataContract]
    [DataContract(Namespace = "http://www.labsoft.example/ns/Chromeleon")]
    public class SignalMetadata : ISignalMetadata, ICloneable, IHashable
    {
        /// <summary>
        /// Saves the data point count of the signal.
        /// </summary>
        [CmDataMember(MemberName = "DataPointCount")]
        private Int32 m_DataPointCount;

        /// <summary>
        /// Saves the info about the time axis.
        /// </summary>
        [CmDataMember(MemberName = "TimeAxis")]
        private Axis m_TimeAxis;

        /// <summary>
        /// Saves the minimum value of all delta time values.
        /// </summary>
        [CmDataMember(MemberName = "StepMin")]
        private double m_StepMin;

        /// <summary>
        /// Saves the max value of all delta time values.
        /// </summary>
        [CmDataMember(MemberName = "StepMax")]
        private double m_StepMax;

        /// <summary>
        /// Saves the axis info about the signal values.
        /// </summary>
        [CmDataMember(MemberName = "SignalAxis")]
        private Axis m_SignalAxis;

        /// <summary>
        /// Contains the top of measurement range. 
        /// Before release 3.2 it was called detector range.
        /// </summary>
        [CmDataMember(MemberName = "DetectorRangeMax")]
        private double m_LegacyDetectorRangeMax;

        /// <summary>
        /// Contains the legacy conversion factor.
        /// </summary>
        [CmDataMember(MemberName = "LegacyFactor")]
        private double m_LegacyFactor;

        /// <summary>
        /// Saves the chromatogram name.
        /// </summary>
        [CmDataMember(MemberName = "ChannelName")]
        private string m_ChannelName;

        /// <summary>
        /// Saves the chromatogram label.
        /// </summary>
        [CmDataMember(MemberName = "Label")]
        private string m_Label;

        /// <summary>
        /// Saves whether the signal generation process is finished or still running.
        /// </summary>
        [CmDataMember(MemberName = "IsFinished")]
        private bool m_IsFinished;

        /// <summary>
        /// Saves whether the signal is evaluated (e.g. in case of fluorescence we might have the
        /// anode and cathode currents before evaluation.
        /// </summary>
        [CmDataMember(MemberName = "IsEvaluated")]
        private bool m_IsEvaluated;

        /// <summary>
        /// Contains a flag that determines whether all acquired data points are contained in the
        /// data acquisition section or, for example, only the peak shapes with a S/N above a
        /// defined level. 
        /// </summary>
        [CmDataMember(MemberName = "IsContinuous")]
        private bool m_IsContinuous;

        /// <summary>
        /// Saves the detector device of the signal.
        /// </summary>
        [CmDataMember(MemberName = "DetectorDevice")]
        private string m_DetectorDevice;

        /// <summary>
        /// Saves driver id of the acquisition module, which is the signal generator for the this
        /// signal.
        /// </summary>
        [CmDataMember(MemberName = "DriverId")]
        private string m_DriverId;

        /// <summary>
        /// Saves the user, who is the owner of the instrument controller, which returned this signal.
        /// </summary>
        [CmDataMember(MemberName = "User")]
        private string m_User;

        /// <summary>
        /// Contains the version of the software.
        /// </summary>
        private Version m_CreationVersion;

        /// <summary>
        /// Saves the hold periods of the signal (gap between to peaks during the acquisition).
        /// </summary>
        [CmDataMember(MemberName = "HoldPeriods", KnownType = typeof(HoldPeriod))]
        private List<HoldPeriod> m_HoldPeriods;

        /// <summary>
        /// Saves the meta data items of the signal.
        /// </summary>
        [CmDataMember(MemberName = "MetadataItems", KnownType = typeof(MetadataItem))]
        private List<IMetadataItem> m_MetadataItems;

        /// <summary>
        /// Saves the signal events (key words) of the signal.
        /// </summary>
        [CmDataMember(MemberName = "SignalEvents", KnownType = typeof(SignalEvent), IsRequired = false)]
        private List<ISignalEvent> m_SignalEvents;

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the SignalMetadata class.
        /// </summary>
        public SignalMetadata()
        {
            // A plain instance counts as finished, evaluated and continuous until something says
            // otherwise; the counts and axes stay at zero and null until SetSignalStatistic fills
            // them.
            m_IsFinished = true;
            m_IsEvaluated = true;
            m_IsContinuous = true;
            // Both lists start out empty rather than null, so callers of HoldPeriods and
            // MetadataItems get a collection; SignalEvents, unlike them, stays null here.
            InitHoldPeriodList();
            InitMetadataItems(null);
        }

        /// <summary>
        /// Initializes a new instance of the SignalMetadata class.
        /// </summary>
        /// <param name="source"> The source.</param>
        /// <exception cref="System.ArgumentNullException"> Invalid argument.</exception>
        public SignalMetadata(ISignalMetadata source)
        {
            // Every field below is read from source, so a null source has to be stopped before the
            // first read.
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            // copy all member data
            m_DataPointCount = source.DataPointCount;
            if (source.TimeAxis != null)
            {
                // The axes are cloned so that widening or narrowing this copy's range in
                // SetSignalStatistic never moves the source's range.
                m_TimeAxis = source.TimeAxis.Clone() as Axis;
            }

            m_StepMin = source.StepMin;
            m_StepMax = source.StepMax;
            if (source.SignalAxis != null)
            {
                m_SignalAxis = source.SignalAxis.Clone() as Axis;
            }

            m_LegacyDetectorRangeMax = source.LegacyDetectorRangeMax;
            m_LegacyFactor = source.LegacyFactor;
            m_ChannelName = source.ChannelName;
            m_Label = source.Label;
            m_IsFinished = source.IsFinished;
            m_IsEvaluated = source.IsEvaluated;
            m_IsContinuous = source.IsContinuous;
            m_DetectorDevice = source.DetectorDevice;
            m_DriverId = source.DriverId;
            m_User = source.User;
            if (source.CreationVersion != null)
            {
                // A null creation version is kept as null, because older signals may carry none.
                m_CreationVersion = source.CreationVersion.Clone() as Version;
            }

            // A null list from the source becomes an empty list here, so a copy never has null
            // hold periods, even when the source did.
            if (source.HoldPeriods == null)
            {
                m_HoldPeriods = new List<HoldPeriod>();
            }
            else
            {
                // Only the list is new; the HoldPeriod entries themselves are taken from the
                // source as they are.
                m_HoldPeriods = new List<HoldPeriod>(source.HoldPeriods);
            }

            // Both parameter sets are rebuilt through their copy constructors only when present,
            // so an absent set stays null in the copy as well.
            if (source.MSSignalExtractionParameters != null)
            {
                WriteableMSSignalExtractionParameters = new MSSignalExtractionParameters(
                    source.MSSignalExtractionParameters);
            }

            if (source.SmoothingParameters != null)
            {
                WritableSmoothingParameters = new SmoothingParameters(source.SmoothingParameters);
            }

            ComponentCopiedId = source.ComponentCopiedId;
            TraceId = source.TraceId;

            // The events are copied before the metadata items; a null event list on the source
            // leaves this copy's events null, while the items always end up as a non-null list.
            InitSignalEvents(source.SignalEvents);
            InitMetadataItems(source.MetadataItems);
        }

        /// <summary>
        /// Initializes a new instance of the SignalMetadata class.
        /// </summary>
        /// <param name="creationMetadata"> The creation meta-Data.</param>
        /// <exception cref="ArgumentNullException"> Invalid argument.</exception>
        public SignalMetadata(SignalCreationMetadata creationMetadata)
        {
            if (creationMetadata == null)
            {
                throw new System.ArgumentNullException("creationMetadata");
            }

            // Invalid values shall be at the start, so an exception can be thrown or a break reached
            // during sum/max statistics
            TimeAxis = new Axis(double.MaxValue, double.MinValue, creationMetadata.TimeUnit, Resources.TimeAxisQuantity);
            SignalAxis = new Axis(creationMetadata.SignalUnit, creationMetadata.SignalQuantity);
            // StepMin starts at the largest double for the same reason, so that the first real
            // step found replaces it; StepMax keeps its default of zero.
            StepMin = double.MaxValue;
            IsFinished = true;

            LegacyDetectorRangeMax = creationMetadata.LegacyDetectorRangeMax;
            LegacyFactor = creationMetadata.LegacyFactor;
            ChannelName = creationMetadata.ChannelName;
            Label = creationMetadata.ChromatogramLabel;
            IsEvaluated = creationMetadata.SignalIsEvaluated;
            IsContinuous = creationMetadata.SignalIsContinuous;
            DetectorDevice = creationMetadata.DetectorDevice;
            DriverId = creationMetadata.DriverId;
            User = creationMetadata.User;
            // A signal built from creation metadata is stamped with the running product version,
            // not with a version taken from the creation metadata.
            m_CreationVersion = Brimerel.Chromeleon.ProductInfo.Version;
            InitHoldPeriodList();
            // These four are set to null on purpose, so a new signal never carries extraction,
            // smoothing or identity data over.
            WriteableMSSignalExtractionParameters = null;
            WritableSmoothingParameters = null;
            ComponentCopiedId = null;
            TraceId = null;
            InitSignalEvents(creationMetadata.SignalEvents);
            InitMetadataItems(null);
        }

        /// <summary>
        /// Initializes a new instance of the SignalMetadata class.
        /// </summary>
        /// <param name="signal"> The signal.</param>
        /// <exception cref="System.ArgumentNullException"> Invalid argument.</exception>
        public SignalMetadata(ISignalReader signal)
        {
            // The signal is read both as a reader and as a point list, so a null signal has to be
            // stopped before the cast below.
            if (signal == null)
            {
                throw new System.ArgumentNullException("signal");
            }

            // copy all member data
            m_DataPointCount = signal.Count;
            if (signal.TimeAxis != null)
            {
                m_TimeAxis = signal.TimeAxis.Clone() as Axis;
            }

            m_StepMin = signal.StepMin;
            m_StepMax = signal.StepMax;
            if (signal.SignalAxis != null)
            {
                m_SignalAxis = signal.SignalAxis.Clone() as Axis;
            }

            m_LegacyDetectorRangeMax = signal.LegacyDetectorRangeMax;
            m_LegacyFactor = signal.LegacyFactor;
            m_ChannelName = signal.ChannelName;
            m_Label = signal.Label;
            m_IsFinished = signal.IsFinished;
            m_IsEvaluated = signal.IsEvaluated;
            m_IsContinuous = signal.IsContinuous;
            m_DetectorDevice = signal.DetectorDevice;
            m_DriverId = signal.DriverId;
            m_User = signal.User;
            if (signal.CreationVersion != null)
            {
                m_CreationVersion = signal.CreationVersion.Clone() as Version;
            }

            // Here a null hold period list becomes an empty list through InitHoldPeriodList, the
            // same end result as in the copy constructor.
            if (signal.HoldPeriods == null)
            {
                InitHoldPeriodList();
            }
            else
            {
                m_HoldPeriods = new List<HoldPeriod>(signal.HoldPeriods);
            }

            // From this point on the values are read from signal.Metadata; that call throws if the
            // reader has no metadata.
            if (signal.Metadata.MSSignalExtractionParameters != null)
            {
                WriteableMSSignalExtractionParameters = new MSSignalExtractionParameters(
                    signal.Metadata.MSSignalExtractionParameters);
            }

            if (signal.Metadata.SmoothingParameters != null)
            {
                WritableSmoothingParameters = new SmoothingParameters(signal.Metadata.SmoothingParameters);
            }

            InitSignalEvents(signal.Metadata.SignalEvents);
            ComponentCopiedId = signal.Metadata.ComponentCopiedId;
            TraceId = signal.Metadata.TraceId;
            InitMetadataItems(signal.Metadata.MetadataItems);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets and sets the data point count.
        /// </summary>
        public Int32 DataPointCount
        {
            get
            {
                return m_DataPointCount;
            }

            set
            {
                m_DataPointCount = value;
            }
        }

        /// <summary>
        /// Gets and sets axis info about the x values.
        /// </summary>
        public Axis TimeAxis
        {
            get
            {
                return m_TimeAxis;
            }

            set
            {
                m_TimeAxis = value;
            }
        }

        /// <summary>
        /// Gets and sets the minimum value of all delta time values.
        /// </summary>
        public double StepMin
        {
            get
            {
                return m_StepMin;
            }

            set
            {
                m_StepMin = value;
            }
        }

        /// <summary>
        /// Gets and sets the maximum value of all delta time values.
        /// </summary>
        public double StepMax
        {
            get
            {
                return m_StepMax;
            }

            set
            {
                m_StepMax = value;
            }
        }

        /// <summary>
        /// Gets and sets axis info about the signal values.
        /// </summary>
        public Axis SignalAxis
        {
            get
            {
                return m_SignalAxis;
            }

            set
            {
                m_SignalAxis = value;
            }
        }

        /// <summary>
        /// Gets and sets the top of measurement range used by the detector when the signal has
        /// been acquired. Before release 3.2 it was called detector range.
        /// </summary>
        public double LegacyDetectorRangeMax
        {
            get
            {
                return m_LegacyDetectorRangeMax;
            }

            set
            {
                m_LegacyDetectorRangeMax = value;
            }
        }

        /// <summary>
        /// Gets and sets the legacy conversion factor of the signal values.
        /// </summary>
        public double LegacyFactor
        {
            get
            {
                return m_LegacyFactor;
            }

            set
            {
                m_LegacyFactor = value;
            }
        }

        /// <summary>
        /// Gets and sets the name of the signal.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return m_ChannelName;
            }

            set
            {
                m_ChannelName = value;
            }
        }

        /// <summary>
        /// Gets and sets the signal label. This can be the same as the channel name or
        /// something else.
        /// </summary>
        public string Label
        {
            get
            {
                return m_Label;
            }

            set
            {
                m_Label = value;
            }
        }

        /// <summary>
        /// Gets and sets a flag that determines whether the signal generation is finished (stopped). If this is 
        /// the case this flag equals to true, otherwise false. If this flag is false, the signal is still acquired 
        /// (e.g. sample injection, run in progress, flush of pump). The data point count might increase in 
        /// future and also the duration the signal spans.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return m_IsFinished;
            }

            set
            {
                m_IsFinished = value;
            }
        }

        /// <summary>
        /// Gets and sets a flag indicating whether the signal is evaluated (For example in case of fluorescence detectors 
        /// we maybe have the anode and cathode currents before evaluation).
        /// </summary>
        public bool IsEvaluated
        {
            get
            {
                return m_IsEvaluated;
            }

            set
            {
                m_IsEvaluated = value;
            }
        }

        /// <summary>
        /// Gets and sets a flag that determines whether all acquired data points are contained in the
        /// data acquisition section or, for example, only the peak shapes with a S/N above a
        /// defined level. 
        /// </summary>
        public bool IsContinuous
        {
            get
            {
                return m_IsContinuous;
            }

            set
            {
                m_IsContinuous = value;
            }
        }

        /// <summary>
        /// Gets the flag that determines whether this signal comes from a virtual channel.
        /// </summary>
        public bool IsVirtualChannel
        {
            get
            {
                // This is an exact string comparison that depends on case, so a driver id that
                // differs only in case does not count as a virtual channel.
                return DriverId == "Mivotor.VirtualChannel";
            }
        }

        /// <summary>
        /// Gets the flag that determines whether this signal comes from an online extract.
        /// </summary>
        public bool IsOnlineExtract
        {
            get
            {
                return DriverId == "Mivotor.OnlineExtract";
            }
        }

        /// <summary>
        /// Gets and sets the detector device of the signal.
        /// </summary>
        public string DetectorDevice
        {
            get
            {
                return m_DetectorDevice;
            }

            set
            {
                m_DetectorDevice = value;
            }
        }

        /// <summary>
        /// Gets and sets the driver id (e.g. Mivotor.VirtualChannel) of the acquisition module, which is the signal generator for this
        /// signal.
        /// </summary>
        public string DriverId
        {
            get
            {
                return m_DriverId;
            }

            set
            {
                m_DriverId = value;
            }
        }

        /// <summary>
        /// Gets and sets the user, who is the owner of the instrument controller, which returned this signal.
        /// </summary>
        public string User
        {
            get
            {
                return m_User;
            }

            set
            {
                m_User = value;
            }
        }

        /// <summary>
        /// Gets the version of the software which has created the data. Older signals might have a null value.
        /// </summary>
        public Version CreationVersion
        {
            get
            {
                return m_CreationVersion;
            }
        }

        /// <summary>
        /// Gets a list of hold periods (gap between to peaks during the acquisition). Hold
        /// periods are ranges of sampling times that were not necessary for the analysis,
        /// and which are not stored in order to save disk space. Through hold periods
        /// the displayed ranges of the data point x values can only be approximated.
        /// </summary>
        public ReadOnlyCollection<HoldPeriod> HoldPeriods
        {
            get
            {
                // This stays null only for an instance whose list was never set up, for example
                // one read back from data that had no hold periods.
                if (m_HoldPeriods == null)
                {
                    return null;
                }

                // Callers receive a read-only wrapper around the live list, so hold periods added
                // later show up in it, and AddHoldPeriod is the only way to add one.
                return m_HoldPeriods.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets and sets the mass spectrometer parameters for extracting the signal.
        /// </summary>
        [CmDataMember(MemberName = "MSSignalExtractionParameters")]
        public MSSignalExtractionParameters WriteableMSSignalExtractionParameters { get; set; }

        /// <summary>
        /// Gets and sets parameters for how to smooth the signal.
        /// </summary>
        [CmDataMember(MemberName = "SmoothingParameters")]
        public SmoothingParameters WritableSmoothingParameters { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the evolved chromatogram that has been copied upon signal creation
        /// to have a copy when it is changed.
        /// </summary>
        [CmDataMember]
        public Guid? ComponentCopiedId { get; set; }
        
        /// <summary>
        /// Gets or sets the trace identifier.
        /// </summary>
        [CmDataMember]
        public Guid? TraceId { get; set; }

        /// <summary>
        /// Gets a read only list of metadata entries.
        /// </summary>
        public ReadOnlyCollection<IMetadataItem> MetadataItems
        {
            get
            {
                // Deserialized instances can arrive without the list; it is created on first read
                // instead of returning null, which HoldPeriods and SignalEvents do return.
                if (m_MetadataItems == null)
                {
                    this.InitMetadataItems(null);
                }
                return m_MetadataItems.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a read only list of signal events.
        /// </summary>
        public ReadOnlyCollection<ISignalEvent> SignalEvents
        {
            get
            {
                if (m_SignalEvents == null)
                {
                    return null;
                }

                return m_SignalEvents.AsReadOnly();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Updates the signal metadata content with the statistical values of the points in the
        /// signal.
        /// </summary>
        /// <param name="statistic"> The DataPointList statistic.</param>
        /// <exception cref="System.ArgumentNullException"> Invalid argument.</exception>
        public void SetSignalStatistic(DataPointsStatistic statistic)
        {
            if (statistic == null)
            {
                throw new System.ArgumentNullException("statistic");
            }

            // The statistic replaces the count, both ranges and both step sizes completely;
            // nothing of the earlier values is merged in.
            m_DataPointCount = statistic.Count;
            if (m_TimeAxis == null)
            {
                // A new time axis gets only its quantity here and no unit; an existing axis keeps
                // its unit and quantity, and only its range changes.
                m_TimeAxis = new Axis(statistic.XMin, statistic.XMax);
                m_TimeAxis.Quantity = Resources.TimeAxisQuantity;
            }
            else
            {
                m_TimeAxis.Min = statistic.XMin;
                m_TimeAxis.Max = statistic.XMax;
            }

            if (m_SignalAxis == null)
            {
                m_SignalAxis = new Axis(statistic.YMin, statistic.YMax);
            }
            else
            {
                m_SignalAxis.Min = statistic.YMin;
                m_SignalAxis.Max = statistic.YMax;
            }

            m_StepMin = statistic.StepMin;
            m_StepMax = statistic.StepMax;
        }

        /// <summary>
        /// Updates the version information about the software creating the signral data. 
        /// Used by entities that create this type.
        /// </summary>
        /// <param name="major"> The version.Major portion.</param>
        /// <param name="minor"> The version. Minor portion.</param>
        /// <param name="serviceRelease"> The version.Service release (revision) portion.</param>
        public void SetCreationVersion(int major, int minor, int serviceRelease)
        {
            // This form gives a Version with three parts, whose Revision is undefined (-1).
            m_CreationVersion = new Version(major, minor, serviceRelease);
        }

        /// <summary>
        /// Updates the version information about the software creating the signral data.
        /// Used by entities that create this type.
        /// </summary>
        /// <param name="major"> The version.Major portion.</param>
        /// <param name="minor"> The version.Minor portion.</param>
        /// <param name="serviceRelease"> The version.Service release (revision) portion.</param>
        /// <param name="build"> The version.Build number portion.</param>
        public void SetCreationVersion(int major, int minor, int serviceRelease, int build)
        {
            m_CreationVersion = new Version(major, minor, serviceRelease, build);
        }

        /// <summary>
        /// Adds a hold period in the list.
        /// </summary>
        /// <param name="holdPeriod"> The hold period.</param>
        /// <exception cref="System.ArgumentException"> Invalid argument.</exception>
        /// <exception cref="SignalException">An Error Exception.</exception>
        public void AddHoldPeriod(HoldPeriod holdPeriod)
        {
            // A hold period of zero length, where start equals end, is accepted.
            if (holdPeriod.StartTime > holdPeriod.EndTime)
            {
                throw new ArgumentException(Resources.ErrorInvalidHoldPeriod);
            }

            InitHoldPeriodList();
            int count = m_HoldPeriods.Count;
            if (count > 0)
            {
                // hold periods are only allowed in ascending order
                HoldPeriod last = m_HoldPeriods[count - 1];
                // A new period may begin exactly where the last one ends, but not before it; for
                // example, after 2.0–3.0, a period starting at 3.0 is accepted and one starting at
                // 2.5 throws. Only the last period is checked, so the list stays in ascending
                // order only if every addition goes through here.
                if (holdPeriod.StartTime < last.EndTime)
                {
                    string message = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ErrorOverlappingHoldPeriodFormat,
                        holdPeriod.StartTime,
                        last.EndTime);
                    throw new SignalException(message);
                }
            }

            m_HoldPeriods.Add(holdPeriod);
        }

        /// <summary>
        /// Removes all hold periods.
        /// </summary>
        public void RemoveAllHoldPeriods()
        {
            if (m_HoldPeriods != null)
            {
                m_HoldPeriods.Clear();
            }
        }

        /// <summary>
        /// Adds a metadata item to the list.
        /// </summary>
        /// <param name="item"> The item.</param>
        public void AddMetadataItem(IMetadataItem item)
        {
            if (m_MetadataItems == null)
            {
                this.InitMetadataItems(null);
            }
            // The item is stored as given, without a copy, unlike InitMetadataItems, which copies
            // each item.
            m_MetadataItems.Add(item);
        }

        /// <summary>
        /// Adds a signal event to the list.
        /// </summary>
        /// <param name="signalEvent"> The signal event.</param>
        public void AddSignalEvent(SignalEvent signalEvent)
        {
            if (m_SignalEvents == null)
            {
                m_SignalEvents = new List<ISignalEvent>();
            }

            m_SignalEvents.Add(signalEvent);
        }

        /// <summary>
        /// Returns a new instance of the type, which is initialized by this instance.
        /// </summary>
        /// <returns> The an clone.</returns>
        public virtual object Clone()
        {
            // Cloning goes through the copy constructor, so axes, events and metadata items are
            // new objects, while the hold period entries are shared.
            return new SignalMetadata(this);
        }

        #endregion

        #region explicit interface implementation

        /// <summary>
        /// Gets the time axis as the interface type.
        /// </summary>
        IAxis ISignalMetadata.TimeAxis
        {
            get
            {
                return m_TimeAxis;
            }
        }

        /// <summary>
        /// Gets the signal axis as the interface type.
        /// </summary>
        IAxis ISignalMetadata.SignalAxis
        {
            get
            {
                return m_SignalAxis;
            }
        }

        /// <summary>
        /// Gets the mass spectrometer extraction parameters as the interface type.
        /// </summary>
        IMSSignalExtractionParameters ISignalMetadata.MSSignalExtractionParameters
        {
            get
            {
                return WriteableMSSignalExtractionParameters;
            }
        }

        /// <summary>
        /// Gets the smoothing parameters as the interface type.
        /// </summary>
        ISmoothingParameters ISignalMetadata.SmoothingParameters
        {
            get
            {
                return WritableSmoothingParameters;
            }
        }

        #endregion

        /// <summary>Initializes the Hold-Periods collection, if it is not already initialized.</summary>
        private void InitHoldPeriodList()
        {
            if (m_HoldPeriods == null)
            {
                m_HoldPeriods = new List<HoldPeriod>();
            }
        }

        /// <summary>Initializes the MetadataItems collection, or clears it if it is already initialized. Optionally copies in the items in sourceItems.
        /// </summary>
        /// <param name="sourceItems"></param>
        public void InitMetadataItems(IEnumerable<IMetadataItem> sourceItems)
        {
            // An existing list is cleared, not replaced, so read-only wrappers handed out earlier
            // keep showing the new contents.
            if (m_MetadataItems == null)
            {
                m_MetadataItems = new List<IMetadataItem>();
            }
            else
            {
                m_MetadataItems.Clear();
            }

            if (sourceItems != null)
            {
                foreach (IMetadataItem item in sourceItems)
                {
                    // Each item is copied into a concrete MetadataItem, which matches the
                    // KnownType declared for serialization.
                    MetadataItem newItem = new MetadataItem(item);
                    m_MetadataItems.Add(newItem);
                }
            }
        }

        /// <summary>Initializes the SignalEvents collection, if it is not already initialized. Optionally copies in the items in sourceItems.
        /// If an non-null, but empty list is passed in for sourceItems, the collection is cleared. If sourceItems is null, this method WILL clear the collection (null)
        /// </summary>
        /// <param name="sourceItems"></param>
        public void InitSignalEvents(IEnumerable<ISignalEvent> sourceItems)
        {
            if (sourceItems != null)
            {
                if (m_SignalEvents == null)
                {
                    m_SignalEvents = new List<ISignalEvent>();
                }
                else
                {
                    m_SignalEvents.Clear();
                }

                foreach (ISignalEvent item in sourceItems)
                {
                    SignalEvent newItem = new SignalEvent(item);
                    m_SignalEvents.Add(newItem);
                }
            }
            else
            {
                // Passing null clears the events to null, not to an empty list; an empty source
                // gives an empty, non-null list, and the hash treats these two cases differently.
                m_SignalEvents = null;
            }
        }

        /// <summary>
        /// The order of the writes below fixes the hash, so reordering them changes the hash of
        /// every signal. TimeAxis must not be null here, and only its range and unit are hashed,
        /// not its quantity.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteInt(DataPointCount);

            writer.WriteDouble(TimeAxis.Min);
            writer.WriteDouble(TimeAxis.Max);
            writer.WriteString(TimeAxis.Unit);

            writer.WriteDouble(StepMin);
            writer.WriteDouble(StepMax);

            writer.WriteObject(SignalAxis);

            writer.WriteDouble(LegacyFactor);
            writer.WriteDouble(LegacyDetectorRangeMax);

            // Note: ChannelName is not included!
            writer.WriteString(Label);
            writer.WriteBool(IsFinished);
            writer.WriteBool(IsEvaluated);
            writer.WriteBool(IsContinuous);
            writer.WriteString(DetectorDevice);
            writer.WriteString(DriverId);
            writer.WriteString(User);

            // no need to hash the creation version. It's all about data.
            // And two identical signals written with a different software version shall
            // still be able to share the same data.

            writer.WriteUnsorted(HoldPeriods);

            // A value that is absent adds nothing to the hash, so it hashes differently from a
            // value that is present, rather than through a null placeholder.
            if (WriteableMSSignalExtractionParameters != null)
            {
                writer.WriteObject(WriteableMSSignalExtractionParameters);
            }

            if (WritableSmoothingParameters != null)
            {
                writer.WriteObject(WritableSmoothingParameters);
            }

            if (ComponentCopiedId.HasValue)
            {
                writer.WriteGuid(ComponentCopiedId);
            }

            if (TraceId.HasValue)
            {
                writer.WriteGuid(TraceId);
            }

            // Metadata items are hashed in order of ShortName and signal events in order of time,
            // so the order in which they were added does not change the hash.
            writer.WriteElements(MetadataItems, i => i.ShortName);

            if (SignalEvents != null)
            {
                writer.WriteElements(SignalEvents, i => i.SignalEventTime);
            }
        }
    }
}
