/*
 * Models one peak of a chromatogram: its start and end points, a set of peak-type flags, an
 * optional rider baseline, lazily filled primary results and component assignment, and imported
 * additional values. Most measurements (apex, height, area, relative-height points, tangents) are
 * read from PrimaryResults. When that object or the component assignment is still null, the getter
 * asks the owning chromatogram to UpdateModel, so the peak must be attached before those reads.
 * The Compute methods derive values directly from the model's signal reader and baselines: apex,
 * height, area, and the points where level lines at a fraction of the height cross the signal,
 * with rider peaks taken into account. Width queries all pass through GetLineAtRelativeHeight,
 * which uses stored 5, 10 and 50 percent points or computes new ones; cloning, formatted output,
 * time shifting and invariant checks complete the type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Wintellect.PowerCollections;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    ///  Class Peak represents a peak in the Chromatogram.
    /// </summary>
    [CmDataContract]
    internal class Peak : ChromatogramModelItem, IPeak, ICmFormattedSerializable, ISupportAdditionalValues
    {
        #region #region Constants

        public const double ReferenceTimeEpsilon = 0.0016666666666666668;
        /// <summary>
        /// Passed as the Condition of the primary-results data member below, which ties
        /// serialization of that member to a condition with this name.
        /// </summary>
        public const string SerializePrimaryResults = "SerializePrimaryResults";
        #endregion

        #region Fields

        /// <summary>
        /// The peak-type flags are held in an adapter so the enum serializes under the member name
        /// "Type". The Type property, Is, Set and Clear all read or write its Value.
        /// </summary>
        [CmDataMember(MemberName = "Type")]
        private readonly EnumSerializationAdapter<PeakTypes> m_Type = new EnumSerializationAdapter<PeakTypes>();

        /// <summary>
        /// Only the X (time) of StartPoint and EndPoint is used for clamping, containment, rider
        /// checks and the apex search; the Y values travel with the points.
        /// </summary>
        [CmDataMember(MemberName = "StartPoint")]
        private DataPoint m_StartPoint;
        [CmDataMember(MemberName = "EndPoint")]
        private DataPoint m_EndPoint;

        /// <summary>
        /// Non-null for rider peaks. IsRider also counts a peak as a rider when this is null but
        /// the IsRider flag is set. It is serialized as the concrete RiderBaseline type, and
        /// several methods below cast it to that type.
        /// </summary>
        [CmDataMember(MemberName = "RiderBaseline", SerializationType = typeof(RiderBaseline))]
        private IRiderBaseline m_RiderBaseline;

        /// <summary>
        /// Null means the results have not been computed. The PrimaryResults getter then triggers a
        /// model update, while HasValidPrimaryResults reads this field without triggering one.
        /// MemberName sets the stored name of this field, so it is kept as written.
        /// </summary>
        [CmDataMember(MemberName = "PrimraryResults", SerializationType = typeof(PrimaryResults),
            Condition = SerializePrimaryResults, IsRequired = true)]
        private PrimaryResults m_PrimaryResults;

        /// <summary>
        /// Not marked for serialization. It stays null until something assigns it through the
        /// ComponentAssignment setter; the getter requests a model update while it is null.
        /// </summary>
        private ComponentAssignment m_ComponentAssignment;

        /// <summary>
        /// Created on the first AddAdditionalValue call; the getters return null while no value has
        /// ever been added.
        /// </summary>
        private IAdditionalValueCollection m_AdditionalValues;
        #endregion

        #region Constructors

        /// <summary>
        /// Sets the display name for type values the adapter cannot map, so an unmapped flag value
        /// shows up as "Unknown".
        /// </summary>
        public Peak()
        {
            m_Type.NameOfUnknownValue = "Unknown";
        }

        #endregion

        #region Implementation of IPeak
        #region ChromatogramModel.Peak forwarding members
        /// <summary>
        /// Starts from the classificator's code for the current type flags, then appends "*" for a
        /// manipulated peak and "^" for a manually assigned one, in that order; a base code X on a
        /// peak with both properties becomes "X*^". Reading ManuallyAssigned goes through
        /// ComponentAssignment, so this getter can trigger a model update.
        /// </summary>
        public string TypeCode
        {
            get
            {
                string typeCode = PeakClassificator.GetPeakTypeCodes(Type).ChromeleonCode;

                if (Manipulated)
                {
                    typeCode += "*";
                }

                if (ManuallyAssigned)
                {
                    typeCode += "^";
                }

                return typeCode;
            }
        }

        /// <summary>
        /// Both AIA detection codes come from the same classificator entry as TypeCode, but without
        /// the "*" and "^" suffixes.
        /// </summary>
        public string AIAStartDetectionCode
        {
            get
            {
                return PeakClassificator.GetPeakTypeCodes(Type).AiaStartDetectionCode;
            }
        }

        public string AIAEndDetectionCode
        {
            get
            {
                return PeakClassificator.GetPeakTypeCodes(Type).AiaEndDetectionCode;
            }
        }

        /// <summary>
        /// Checks the field directly and never triggers an update. ToString, AddTimeOffset, Clone
        /// and VerifyInvariants use it so they stay usable on a detached peak.
        /// </summary>
        public bool HasValidPrimaryResults
        {
            get
            {
                return m_PrimaryResults != null;
            }
        }

        /// <summary>
        /// While the field is null, the getter throws InvalidOperationException if the peak is not
        /// attached to a model and chromatogram; otherwise it runs UpdateModel. It then returns
        /// whatever the field holds afterwards. The forwarding properties below dereference this
        /// result directly.
        /// </summary>
        public PrimaryResults PrimaryResults
        {
            get
            {
                if (!HasValidPrimaryResults)
                {                    
                    AssertAttachedToChromatogram();
                    ChromatogramModel.Chromatogram.UpdateModel();
                }

                return m_PrimaryResults;
            }
            set
            {
                m_PrimaryResults = value;
            }
        }

        /// <summary>
        /// Taken from the time of the extremal signal value in the primary results, not from
        /// ApexPoint.X.
        /// </summary>
        public double ReferenceTime
        {
            get
            {
                return PrimaryResults.TimeOfExtremalSignalValue;
            }
        }

        /// <summary>
        /// This and each forwarding property below read PrimaryResults, so the first access on a
        /// peak without results triggers a model update or throws when the peak is detached.
        /// </summary>
        public DataPoint ApexPoint
        {
            get
            {
                return PrimaryResults.ApexPoint;
            }
        }

        /// <summary>
        /// The relative-height points are nullable. GetLineAtRelativeHeight returns these stored 5,
        /// 10 and 50 percent points unchanged, so widths computed from them are null when either
        /// side is missing.
        /// </summary>
        public DataPoint? Left5PercentPoint
        {
            get
            {
                return PrimaryResults.Left5PercentPoint;
            }
        }

        public DataPoint? Right5PercentPoint
        {
            get
            {
                return PrimaryResults.Right5PercentPoint;
            }
        }

        public DataPoint? Left10PercentPoint
        {
            get
            {
                return PrimaryResults.Left10PercentPoint;
            }
        }

        public DataPoint? Right10PercentPoint
        {
            get
            {
                return PrimaryResults.Right10PercentPoint;
            }
        }

        public DataPoint? Left50PercentPoint
        {
            get
            {
                return PrimaryResults.Left50PercentPoint;
            }
        }

        public DataPoint? Right50PercentPoint
        {
            get
            {
                return PrimaryResults.Right50PercentPoint;
            }
        }

        /// <summary>
        /// Total height minus matrix height, with a missing matrix height counted as zero. A total
        /// of 12.0 with matrix 2.5 gives 9.5; with no matrix it gives 12.0. The results are read
        /// once into a local so any update runs only once.
        /// </summary>
        public double Height
        {
            get
            {
                PrimaryResults primaryResults = PrimaryResults;
                return primaryResults.TotalHeight - (primaryResults.MatrixHeight ?? 0.0);
            }
        }

        public double? MatrixHeight
        {
            get
            {
                return PrimaryResults.MatrixHeight;
            }
        }

        /// <summary>
        /// Total area minus the left-limit, right-limit and matrix parts, each missing part counted
        /// as zero. A total of 100 with left 4, right 6 and no matrix gives 90. ForcedComputeArea
        /// does not subtract these parts.
        /// </summary>
        public double Area
        {
            get
            {
                PrimaryResults primaryResults = PrimaryResults;
                return primaryResults.TotalArea - (primaryResults.LeftLimitArea ?? 0.0)
                    - (primaryResults.RightLimitArea ?? 0.0) - (primaryResults.MatrixArea ?? 0.0);
            }
        }

        /// <summary>
        /// The tangent points and slopes are combined with the peak's baseline segment in
        /// ComputeIntersection to get the zero-height line in GetLineAtRelativeHeight.
        /// </summary>
        public DataPoint? LeftTangentPoint
        {
            get
            {
                return PrimaryResults.LeftTangentPoint;
            }
        }

        public DataPoint? RightTangentPoint
        {
            get
            {
                return PrimaryResults.RightTangentPoint;
            }
        }

        public double? LeftTangentSlope
        {
            get
            {
                return PrimaryResults.LeftTangentSlope;
            }
        }

        public double? RightTangentSlope
        {
            get
            {
                return PrimaryResults.RightTangentSlope;
            }
        }

        /// <summary>
        /// The integration start and end points are forwarded unchanged from the primary results.
        /// </summary>
        public DataPoint? StartIntegrationPoint
        {
            get
            {
                return PrimaryResults.StartIntegrationPoint;
            }
        }

        public DataPoint? EndIntegrationPoint
        {
            get
            {
                return PrimaryResults.EndIntegrationPoint;
            }
        }

        /// <summary>
        /// Field check only, with no model update, matching HasValidPrimaryResults.
        /// </summary>
        internal bool HasValidComponentAssignment
        {
            get
            {
                return m_ComponentAssignment != null;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as PrimaryResults: a null field triggers UpdateModel on the
        /// attached chromatogram, or an exception when the peak is detached, and the field is
        /// returned afterwards.
        /// </summary>
        internal ComponentAssignment ComponentAssignment
        {
            get
            {
                if (!HasValidComponentAssignment)
                {                    
                    AssertAttachedToChromatogram();
                    ChromatogramModel.Chromatogram.UpdateModel();
                }

                return m_ComponentAssignment;
            }
            set
            {
                m_ComponentAssignment = value;
            }
        }

        /// <summary>
        /// Forwarded from the component assignment, so this can trigger a model update.
        /// </summary>
        public IList<Guid> CandidateComponentCopiedIds
        {
            get { return ComponentAssignment.CandidateComponentCopiedIds; }
        }

        /// <summary>
        /// Null when no component is assigned. AssignedPeakIdentification, Name and ReferencePeak
        /// all start from this value.
        /// </summary>
        public IComponent AssignedComponent
        {
            get
            {
                return ComponentAssignment.AssignedComponent;
            }			
        }

        /// <summary>
        /// The assigned component takes precedence. Only when there is none, no manual assignment
        /// exists and the peak has a chromatogram does the getter search the processing method's
        /// unidentified peak groups for this channel. It returns the first group whose start and
        /// end times both have values and enclose the apex time inclusively: a group from 2.0 to
        /// 3.0 matches an apex at 2.4. The result is null without a processing method or a matching
        /// group.
        /// </summary>
        public IPeakIdentification AssignedPeakIdentification
        {
            get
            {
                IPeakIdentification assignedPeakIdentification = AssignedComponent;

                if (assignedPeakIdentification == null
                    && ManualComponentAssignment == null
                    && Chromatogram != null)
                {
                    IProcessingMethod processingMethod = Chromatogram.ProcessingMethod;
                    if (processingMethod != null)
                    {
                        // The apex X from the primary results serves as the retention time matched
                        // against the group windows.
                        double retentionTime = ApexPoint.X;
                        assignedPeakIdentification = processingMethod.UnidentifiedPeakGroups
                                .GetUnidentifiedPeakGroupsOfChannel(this.Chromatogram.Name)
                                .FirstOrDefault(group => group.StartTime.Value <= retentionTime
                                    && group.StartTime.Value.HasValue && retentionTime <= group.EndTime.Value
                                    && group.EndTime.Value.HasValue);
                    }
                }

                return assignedPeakIdentification;
            }
        }

        public DataPoint StartPoint
        {
            get { return m_StartPoint; }
            set { m_StartPoint = value; }
        }

        public DataPoint EndPoint
        {
            get { return m_EndPoint; }
            set { m_EndPoint = value; }
        }

        public PeakTypes Type
        {
            get { return m_Type.Value; }
            set { m_Type.Value = value; }
        }

        /// <summary>
        /// When a component or a manual assignment is present, the name comes from the assignment.
        /// Otherwise a non-empty arbitrary name wins. Failing that, an identification is used only
        /// when the chromatogram does not use imported results. In every other case the empty
        /// string is returned.
        /// </summary>
        public string Name
        {
            get
            {
                string name = String.Empty;
                ComponentAssignment componentAssignment = ComponentAssignment;

                // A manual component assignment overrules any other identification.
                if (componentAssignment.AssignedComponent == null
                    && componentAssignment.ManualComponentAssignment == null)
                {
                    if (!String.IsNullOrEmpty(componentAssignment.ArbitraryName))
                    {
                        name = componentAssignment.ArbitraryName;
                    }
                    else if (Chromatogram != null && !Chromatogram.UsesImportedResults)
                    {
                        // Here both the assigned component and the manual assignment are null, so
                        // AssignedPeakIdentification can only return a matching unidentified peak
                        // group or null.
                        IPeakIdentification identification = AssignedPeakIdentification;

                        if (identification != null)
                        {
                            name = identification.Name;
                        }
                    }
                }
                else
                {
                    name = componentAssignment.Name;
                }

                return name;
            }
        }

        /// <summary>
        /// The position of this peak in the model's peak list, so the value changes when peaks are
        /// inserted or removed before it; -1 when the peak has no model.
        /// </summary>
        public int Number
        {
            get
            {
                int number = -1;

                if (ChromatogramModel != null)
                {
                    number = ChromatogramModel.Peaks.IndexOf(this);
                }

                return number;
            }
        }

        /// <summary>
        /// ExpectedTime and ExpectedWindow are read from the component assignment, so they can
        /// trigger a model update.
        /// </summary>
        public double? ExpectedTime
        {
            get
            {
                return ComponentAssignment.ExpectedTime;
            }
        }

        public double? ExpectedWindow
        {
            get
            {
                return ComponentAssignment.ExpectedWindow;
            }
        }

        /// <summary>
        /// Plain storage. IsRider, ComputeBaselineArea, GetEffectiveBaseline and the
        /// relative-height code all depend on whether this is null.
        /// </summary>
        public IRiderBaseline RiderBaseline
        {
            get { return m_RiderBaseline; }
            set { m_RiderBaseline = value; }
        }

        /// <summary>
        /// Either a rider baseline or the IsRider flag bit makes the peak a rider. VerifyInvariants
        /// then demands a baseline, so a flagged peak without one fails verification.
        /// </summary>
        public bool IsRider
        {
            get
            {
                return m_RiderBaseline != null || (m_Type.Value & PeakTypes.IsRider) != 0;
            }
        }

        /// <summary>
        /// The setter changes the flag only when the requested value differs from the current one;
        /// setting true or false twice leaves the other bits untouched.
        /// </summary>
        public bool Manipulated
        {
            get
            {
                return Is(PeakTypes.Manipulated);
            }
            set
            {
                if (Is(PeakTypes.Manipulated) != value)
                {
                    if (value)
                    {
                        Set(PeakTypes.Manipulated);
                    }
                    else
                    {
                        Clear(PeakTypes.Manipulated);
                    }
                }
            }
        }

        /// <summary>
        /// For a frozen assignment, the lookup uses the reference time of the manual assignment, so
        /// both the manual assignment and Chromatogram must be non-null on that branch. For an
        /// unfrozen assignment, the result is simply whether a manual assignment object exists.
        /// </summary>
        public bool ManuallyAssigned
        {
            get
            {
                // if the peaks are frozen, we need to search in the (un-)assignment database, first
                ComponentAssignment assignment = ComponentAssignment;
                if (assignment.Frozen)
                {
                    return Chromatogram.ManualComponentAssignments.FindAssignmentForTime(
                        assignment.ManualComponentAssignment.ReferenceTime) != null;
                }
                else
                {
                    return assignment.ManualComponentAssignment != null;
                }
            }
        }
        #endregion

        /// <summary>
        /// The matrix and limit areas are the parts that Area subtracts from the total area; each
        /// can be null.
        /// </summary>
        public double? MatrixArea
        {
            get { return PrimaryResults.MatrixArea; }
        }

        public double? LeftLimitArea
        {
            get { return PrimaryResults.LeftLimitArea; }
        }

        public double? RightLimitArea
        {
            get { return PrimaryResults.RightLimitArea; }
        }

        /// <summary>
        /// Read by AssignedPeakIdentification to decide whether the unidentified-group fallback
        /// applies.
        /// </summary>
        private ManualComponentAssignment ManualComponentAssignment
        {
            get { return ComponentAssignment.ManualComponentAssignment; }
        }

        /// <summary>
        /// Only a peak with an assigned component can have a reference peak. The search goes
        /// through this peak's chromatogram, and the result is null otherwise.
        /// </summary>
        public IPeak ReferencePeak
        {
            get
            {
                IComponent assignedComponent = AssignedComponent;

                if (assignedComponent != null)
                {
                    return SearchWindowEvaluator.GetReferencePeakOfComponent(this.Chromatogram, assignedComponent);
                }

                return null;
            }
        }

        /// <summary>
        /// Plain cached data with no serialization attribute; Clone does not copy it.
        /// </summary>
        public SpectralLibrarySearchHitListCacheData SpectralLibrarySearchHitListCacheData { get; set; }

        /// <summary>
        /// True only when the attached model has a processing method set to the unresolved-peaks
        /// width extension. This flag selects the collection algorithm in
        /// ComputeRelativeHeightPoints and lets riders get width lines in GetLineAtRelativeHeight.
        /// </summary>
        internal bool UseUnresolvedPeakWidthDeterminationExtension
        {
            get
            {
                return ChromatogramModel != null && ChromatogramModel.ProcessingMethod != null
                    && ChromatogramModel.ProcessingMethod.PeakWidthDetermination == PeakWidthDetermination.UnresolvedPeaksExtension;
            }
        }
        #endregion

        #region IPeak Methods

        /// <summary>
        /// True only when every bit of the mask is set, so Is(A | B) needs both A and B. An empty
        /// mask always yields true.
        /// </summary>
        public bool Is(PeakTypes types)
        {
            return ((Type & types) == types);
        }

        /// <summary>
        /// Adds the given bits with OR and leaves all other flags as they are.
        /// </summary>
        public void Set(PeakTypes type)
        {
            m_Type.Value |= type;
        }

        /// <summary>
        /// Removes exactly the given bits by ANDing with their complement.
        /// </summary>
        public void Clear(PeakTypes type)
        {
            m_Type.Value &= ~type;
        }

        /// <summary>
        /// "Raw" area from startTime to endTime, ignoring the baseline.
        /// </summary>
        public double ComputeRawArea(double startTime, double endTime)
        {
            if (ChromatogramModel == null)
            {
                throw new InvalidOperationException(Resources.ErrorPeakNotAttachedToChromatogram);
            }

            return DataPointListUtilities.Integrate(ChromatogramModel.SignalReader, startTime, endTime);
        }

        /// <summary>
        /// The area of the base line from startTime to endTime.
        /// </summary>
        public double ComputeBaselineArea(double startTime, double endTime)
        {
            if (IsRider)
            {
                return m_RiderBaseline.GetArea(startTime, endTime);
            }

            ChromatogramModel chromatogramModel = this.ChromatogramModel;
            if (chromatogramModel != null)
            {
                IBaseline baseline = BaselineListHelper.GetBaselineOfPeak(
                    chromatogramModel.Baselines, this);
                if (baseline != null)
                {
                    return baseline.GetArea(startTime, endTime);
                }
            }

            return 0.0;
        }

        /// <summary>
        /// The area of the base line from the peaks start to the peaks end.
        /// </summary>
        public double ComputeBaselineArea()
        {
            return ComputeBaselineArea(StartPoint.X, EndPoint.X);
        }

        /// <summary>
        /// Throws ArgumentException when start is after end, then moves both times into [peakStart,
        /// peakEnd]. For a peak from 2 to 5, a request of 1..3 becomes 2..3, 6..8 becomes 5..5, and
        /// 0..1 becomes 2..2; intervals outside the peak collapse to a single boundary.
        /// </summary>
        private void ClampToPeakLimits(ref double startTime, ref double endTime)
        {
            if (startTime > endTime)
            {
                throw new ArgumentException(Resources.ErrorStartTimeMustBeLessOrEqualEndTime);
            }

            double peakStartTime, peakEndTime;

            // Clamp to peak limits
            peakStartTime = StartPoint.X;
            peakEndTime = EndPoint.X;

            if (startTime < peakStartTime)
            {
                startTime = peakStartTime;
            }

            if (endTime < peakStartTime)
            {
                endTime = peakStartTime;
            }

            if (startTime > peakEndTime)
            {
                startTime = peakEndTime;
            }

            if (endTime > peakEndTime)
            {
                endTime = peakEndTime;
            }
        }

        /// <summary>
        /// The area of the peak from startTime to endTime.
        /// </summary>
        /// <remarks>
        /// If startTime lies before the peak's StartPoint, StartPoint is used
        /// as start time for integration instead.
        /// If endTime lies after the peak's EndPoint, EndPoint is used
        /// as end time for integration instead.
        /// </remarks>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <returns>The area of the peak in the specified interval.</returns>
        internal double ForcedComputeArea(double startTime, double endTime)
        {
            // Clamp to peak limits
            ClampToPeakLimits(ref startTime, ref endTime);

            // A zero-width interval after clamping, such as a request entirely outside the peak,
            // returns 0 without integrating.
            if (Accuracy.EpsilonEquals(startTime, endTime))
            {
                return 0.0;
            }

            // The absolute value makes a signal below its baseline, as in a negative peak, yield a
            // positive area.
            return Math.Abs(ComputeRawArea(startTime, endTime) -
                ComputeBaselineArea(startTime, endTime));
        }

        /// <summary>
        /// The area of the peak from the startTime to endTime.
        /// </summary>
        /// <remarks>
        /// If startTime or endTime lies outside the peaks area the
        /// peak's StartPoint or EndPoint is used for integration instead.
        /// In this case, this behavior is equivalent to calling ForcedComputeArea.
        ///
        /// Otherwise it behaves like ForcedComputeArea.
        /// </remarks>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <returns>The area of the peak in the specified interval.</returns>
        public double ComputeArea(double startTime, double endTime)
        {
            // Clamp to peak limits
            ClampToPeakLimits(ref startTime, ref endTime);

            // Check if the startTime and endTime are outside the limits,
            // in this case we have to compute the area manually since the
            // PeakData object has cached the area.
            if (!Accuracy.EpsilonEquals(startTime, StartPoint.X) ||
                !Accuracy.EpsilonEquals(endTime, EndPoint.X))
            {
                // Any clamped interval narrower than the full peak is integrated afresh and does
                // not subtract the limit or matrix areas.
                return ForcedComputeArea(startTime, endTime);
            }

            // The full-peak span returns the stored Area, which may trigger a model update and
            // does subtract the limit and matrix areas.
            return Area;
        }

        /// <summary>
        /// Requires an attached model with a processing method. The method finds the sample inside
        /// the peak, narrowed around riders, where the suitably corrected signal is highest, or
        /// lowest for negative peaks, and returns that raw sample.
        /// </summary>
        public DataPoint ComputeApexPoint()
        {
            ChromatogramModel chromatogramModel = this.ChromatogramModel;
            ISignalReader sourceSignal = chromatogramModel.SignalReader;
            IProcessingMethod processingMethod = chromatogramModel.ProcessingMethod;

            var startTime = StartPoint.X;
            var endTime = EndPoint.X;
            // For a main peak, each rider whose midpoint lies within the current window narrows
            // it. A RiderUp rider moves the start to the rider's end, and a RiderDown rider moves
            // the end to the rider's start. For a peak from 1 to 4 with a RiderUp rider from 1.2
            // to 1.8 (midpoint 1.5), the search starts at 1.8, so the rider's own maximum is not
            // taken as the apex.
            if (!IsRider)
            {
                foreach (var p in chromatogramModel.Peaks)
                {
                    if (p.IsRider)
                    {
                        double riderMiddle = (p.StartPoint.X + p.EndPoint.X) / 2;

                        if (Accuracy.IsInRange(riderMiddle, startTime, endTime))
                        {
                            if (p.Is(PeakTypes.RiderUp))
                            {
                                startTime = Math.Max(p.EndPoint.X, startTime);
                            }
                            else if (p.Is(PeakTypes.RiderDown))
                            {
                                endTime = Math.Min(p.StartPoint.X, endTime);
                            }
                        }
                    }
                }
            }

            // The indexes are at or after the start and at or before the end, so only samples
            // inside the window are searched.
            int indexOfStartPoint = sourceSignal.IndexAtOrAfter(startTime);
            int indexOfEndPoint = sourceSignal.IndexAtOrBefore(endTime);

            // Only the Relative and Absolute retention time modes are handled; any other value
            // throws before the search.
            RetentionTimeDetermination retentionTimeDetermination = processingMethod.RetentionTimeDetermination;
            if (retentionTimeDetermination != RetentionTimeDetermination.Relative
                && retentionTimeDetermination != RetentionTimeDetermination.Absolute)
            {
                throw EnumHelper.NotSupportedEnumerationValueException(retentionTimeDetermination);
            }

            // The apex point in what is actually considered "signal" may be different
            // for instance in case of baseline correction or valley finding.
            IDataPointList signal;
            // The hull is built only when the indexes are more than one apart, that is, with at
            // least three samples; otherwise the raw signal is searched.
            if (Is(PeakTypes.Valley))
            {
                if (indexOfEndPoint - indexOfStartPoint > 1)
                {
                    // Create convex hull for valley point determination.
                    IDataPointList chull = SkimmingHelper.ConvexHull(
                        sourceSignal, indexOfStartPoint, indexOfEndPoint);

                    // Make the values in the signal from the chull signal negative and
                    // add them to the original signal. Then find the Min of that.
                    signal = new LinearlyCombinedDataPointList(1.0, sourceSignal,
                        -1.0, new LinearInterpolation(chull));
                }
                else
                {
                    signal = sourceSignal;
                }
            }
            else if (IsRider || retentionTimeDetermination == RetentionTimeDetermination.Relative)
            {
                IDataPointInterpolation baseline = GetEffectiveBaseline();

                signal = new LinearlyCombinedDataPointList(
                    1.0, sourceSignal, -1.0, baseline);
            }
            else
            {
                signal = sourceSignal;
            }

            // Do the actual "peak" finding. Ie find the maximum.
            int indexOfApexDataPoint;
            // IsNegative peaks take the minimum of the chosen signal and all other peaks take the
            // maximum.
            if (Is(PeakTypes.IsNegative))
            {
                indexOfApexDataPoint = DataPointListUtilities.GetIndexOfMinimumInIndexRange(
                    signal, indexOfStartPoint, indexOfEndPoint);
            }
            else
            {
                indexOfApexDataPoint = DataPointListUtilities.GetIndexOfMaximumInIndexRange(
                    signal, indexOfStartPoint, indexOfEndPoint);
            }

            // The returned point is always the raw source sample at that index, so its Y is the
            // uncorrected signal value even when a corrected signal was searched.
            return sourceSignal[indexOfApexDataPoint];
        }

        /// <summary>
        /// Returns the rider baseline for a rider, or otherwise the model baseline assigned to this
        /// peak. That baseline may be null, so callers must check. The model is dereferenced only
        /// on the non-rider path.
        /// </summary>
        private IDataPointInterpolation GetEffectiveBaseline()
        {
            ChromatogramModel chromatogramModel = this.ChromatogramModel;

            if (IsRider)
            {
                return RiderBaseline;
            }
            return BaselineListHelper.GetBaselineOfPeak(chromatogramModel.Baselines, this);
        }

        /// <summary>
        /// The distance between the apex Y and the baseline at the apex time, with a missing
        /// baseline counted as 0. An apex of (3.0, 50) over a baseline value of 10 gives 40; the
        /// absolute value keeps negative peaks positive. ApexPoint comes from the primary results.
        /// </summary>
        public double ComputeHeight()
        {
            var actualApex = ApexPoint;
            var baseline = GetEffectiveBaseline();
            double cuttoutY = 0.0;
            if (baseline != null)
            {
                cuttoutY = baseline.SignalValue(actualApex.X);
            }
            return Math.Abs(actualApex.Y - cuttoutY);
        }

        /// <summary>
        /// For n relative heights the result holds 2n entries: the n left-side points in list
        /// order, then the n right-side points. For [0.5, 0.1] the layout is [L50, L10, R50, R10].
        /// All entries stay null when no baseline is found.
        /// </summary>
        internal DataPoint?[] ComputeRelativeHeightPoints(double[] relativeHeightList)
        {
            var result = new DataPoint?[relativeHeightList.Length * 2];

            // A rider uses its own baseline, cast to the concrete type, as the zero level of the
            // level lines.
            RiderBaseline baseline = null;
            if (IsRider)
            {
                baseline = (RiderBaseline)m_RiderBaseline;
            }
            else
            {
                ChromatogramModel chromatogramModel = this.ChromatogramModel;
                // A main peak replaces its model baseline by a straight line between the baseline
                // vertices at or before its start and at or after its end. A start or end within
                // epsilon of the first or last vertex is snapped onto that vertex first, so a
                // rounding difference cannot make the index search fall outside the vertex list.
                var pixelMapperBaseline = (Baseline)BaselineListHelper.GetBaselineOfPeak(chromatogramModel.Baselines, this);
                if (pixelMapperBaseline != null)
                {
                    DataPoint baselineStartPoint = pixelMapperBaseline[0];
                    DataPoint baselineEndPoint = pixelMapperBaseline[pixelMapperBaseline.Count - 1];                    
                    
                    double startTime = StartPoint.X;
                    if (Accuracy.EpsilonEquals(startTime, baselineStartPoint.X))
                    {
                        startTime = baselineStartPoint.X;
                    }

                    double endTime = EndPoint.X;
                    if (Accuracy.EpsilonEquals(endTime, baselineEndPoint.X))
                    {
                        endTime = baselineEndPoint.X;
                    }

                    var indexOfStartPoint = pixelMapperBaseline.IndexAtOrBefore(startTime);
                    var indexOfEndPoint = pixelMapperBaseline.IndexAtOrAfter(endTime);

                    baseline = new RiderBaseline(pixelMapperBaseline[indexOfStartPoint],
                        pixelMapperBaseline[indexOfEndPoint]);
                }
            }

            if (baseline != null)
            {
                // Each level line is the baseline shifted in Y by fraction × Height; with Height
                // 40, the 0.5 line lies 20 above the baseline along its whole length.
                RiderBaseline[] pliList = new RiderBaseline[relativeHeightList.Length];
                for (int i = 0; i < pliList.Length; ++i)
                {
                    pliList[i] = baseline.WithOffset(0.0, relativeHeightList[i] * Height);
                }

                ISignalReader sourceSignal = ChromatogramModel.SignalReader;
                // Both passes start at the apex sample. The left pass walks toward the start
                // sample and fills offset 0; the right pass walks toward the end sample and fills
                // offset n.
                int indexOfApexDataPoint = sourceSignal.IndexAtOrBefore(ApexPoint.X);
                int indexOfStartPoint = sourceSignal.IndexAtOrBefore(StartPoint.X);
                int indexOfEndPoint = sourceSignal.IndexAtOrAfter(EndPoint.X);

                if (UseUnresolvedPeakWidthDeterminationExtension)
                {
                    CollectRelativeHeightPointsUsingUnresolvedPeaksExtension(indexOfApexDataPoint,
                        indexOfStartPoint, baseline, pliList, result, 0);
                    CollectRelativeHeightPointsUsingUnresolvedPeaksExtension(indexOfApexDataPoint,
                        indexOfEndPoint, baseline, pliList, result, pliList.Length);
                }
                else
                {
                    CollectRelativeHeightPointsDefault(indexOfApexDataPoint,
                        indexOfStartPoint, pliList, result, 0);
                    CollectRelativeHeightPointsDefault(indexOfApexDataPoint,
                        indexOfEndPoint, pliList, result, pliList.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks one sample pair at a time from the apex toward endIndex, including endIndex
        /// itself. For each level not yet found, a pair whose first sample is at or above the line
        /// and whose second is at or below it yields their intersection, and the first such hit per
        /// level is kept. Equal start and end indexes leave the entries null.
        /// </summary>
        private void CollectRelativeHeightPointsDefault(int startIndex, int endIndex,
            RiderBaseline[] levelLines, DataPoint?[] resultPoints, int resultPointsOffset)
        {
            if (startIndex != endIndex)
            {
                ISignalReader sourceSignal = ChromatogramModel.SignalReader;

                int step = Math.Sign(endIndex - startIndex);

                int indexA = startIndex + step;
                // The end index is moved one step further, so the loop condition stops only after
                // the pair ending at the original endIndex has been processed.
                endIndex += step;

                while (indexA != endIndex)
                {
                    var start = sourceSignal[indexA - step];
                    var end = sourceSignal[indexA];

                    for (int i = 0; i < levelLines.Length; ++i)
                    {
                        if (resultPoints[resultPointsOffset + i] == null)
                        {
                            RiderBaseline ll = levelLines[i];

                            if (start.Y >= ll.SignalValue(start.X) && end.Y <= ll.SignalValue(end.X))
                            {
                                var intersection = ll.ComputeIntersection(sourceSignal[indexA - step], end);
                                if (intersection != null)
                                {
                                    // For a main peak, a rider that covers the crossing time
                                    // replaces the crossing with the intersection of the level
                                    // line and the rider's baseline. When several riders cover
                                    // that time, the last one returned by GetPeaksAt decides the
                                    // point.
                                    if (!IsRider)
                                    {
                                        // Search for riders at this point

                                        PeakList peaks = ChromatogramModel.Peaks;
                                        foreach (IPeak riderP in peaks.GetPeaksAt(intersection.Value.X))
                                        {
                                            if (riderP.IsRider)
                                            {
                                                // Rider exeeds intersection point - the result point
                                                // is the intersection of the level line with the Rider
                                                intersection = ((RiderBaseline)riderP.RiderBaseline).
                                                    ComputeIntersection(ll.StartPoint, ll.EndPoint);
                                            }
                                        }
                                    }

                                    resultPoints[resultPointsOffset + i] = intersection;
                                }
                            }
                        }
                    }
                    indexA += step;
                }
            }
        }

        /// <summary>
        /// Works in three phases per side. The first seeds each level from the peak boundary, the
        /// second lets riders on that side offer closer points, and the third walks the signal from
        /// the apex outward looking for an earlier crossing. forApex is true on the right-hand
        /// pass, the only one called with a nonzero offset, and then the results are bounded by the
        /// peak's end.
        /// </summary>
        private void CollectRelativeHeightPointsUsingUnresolvedPeaksExtension(int startIndex, int endIndex,
            RiderBaseline levelLineBase, RiderBaseline[] levelLines, DataPoint?[] resultPoints, int resultPointsOffset)
        {
            int step = Math.Sign(endIndex - startIndex);
            var forApex = resultPointsOffset > 0;

            var signal = ChromatogramModel.SignalReader;

            // The seed is the level line's value at the peak boundary when it is at or above the
            // base line there and at or below the interpolated signal. In other words, if the
            // signal is still above the level at the boundary, the boundary becomes the width
            // point. Existing entries are overwritten, including with null.
            for (int i = 0; i < levelLines.Length; ++i)
            {
                resultPoints[i + resultPointsOffset] = forApex ?
                    GetValueBelowSignal(signal, levelLines[i], EndPoint.X, levelLineBase.SignalValue(EndPoint.X)) :
                    GetValueBelowSignal(signal, levelLines[i], StartPoint.X, levelLineBase.SignalValue(StartPoint.X));
            }

            if (!IsRider && step != 0)
            {
                // On the right pass only riders starting at or after the apex are considered, and
                // on the left pass only riders ending at or before it. Each is intersected at its
                // edge nearer the apex.
                foreach (IPeak riderP in PeakListHelper.GetRiders(ChromatogramModel.Peaks, this))
                {
                    var rider = (RiderBaseline)riderP.RiderBaseline;

                    for (int i = 0; i < levelLines.Length; ++i)
                    {
                        var ll = levelLines[i];

                        DataPoint? exceedancePoint = null;
                        if (forApex && riderP.StartPoint.X >= ApexPoint.X)
                        {
                            exceedancePoint = IntersectLevelLineWithRider(signal, ll, rider, riderP.StartPoint.X);
                        }
                        if (!forApex && riderP.EndPoint.X <= ApexPoint.X)
                        {
                            exceedancePoint = IntersectLevelLineWithRider(signal, ll, rider, riderP.EndPoint.X);
                        }

                        var oldExceedancePoint = resultPoints[i + resultPointsOffset];
                        // A rider's point replaces the current one only when none exists or it
                        // lies nearer the apex: a smaller X on the right, a larger X on the left.
                        if (exceedancePoint != null && (oldExceedancePoint == null ||
                            forApex && exceedancePoint.Value.X < oldExceedancePoint.Value.X ||
                            !forApex && exceedancePoint.Value.X > oldExceedancePoint.Value.X))
                        {
                            resultPoints[i + resultPointsOffset] = exceedancePoint;
                        }
                    }
                }
            }

            if (step != 0)
            {
                endIndex += step;

                for (int i = 0; i < levelLines.Length; i++)
                {
                    var ll = levelLines[i];
                    // The candidate from the first two phases is read once; the walk below stops
                    // as soon as it reaches or passes that candidate's time.
                    var s = resultPoints[resultPointsOffset + i];

                    var indexA = startIndex + step;

                    var start = signal[indexA - step];

                    var yValueOfStart = ll.SignalValue(start.X);

                    while (indexA != endIndex)
                    {
                        var end = signal[indexA];

                        // Stopping at the candidate ensures a crossing is taken only when it lies
                        // strictly closer to the apex than the boundary or rider point.
                        if (s != null && (forApex && end.X >= s.Value.X || !forApex && end.X <= s.Value.X))
                        {
                            break;
                        }

                        var yValueOfEnd = ll.SignalValue(end.X);

                        if (start.Y >= yValueOfStart && end.Y <= yValueOfEnd)
                        {
                            var intersection = ll.ComputeIntersection(start, end);
                            // The intersection is stored even when it is null, which clears that
                            // level's candidate; the walk then continues to the next pair.
                            resultPoints[resultPointsOffset + i] = intersection;
                            if (intersection != null)
                            {
                                break;
                            }
                        }

                        // Don't search further if signals y values decrease in
                        // case we search for the width at 5 % or lower, you cannot
                        // get widths narrower than 5 % non-resolved by going on
                        // searching from this position
                        if (end.Y < yValueOfEnd + 1e-12)
                        {
                            break;
                        }

                        // Shift interval
                        start = end;
                        yValueOfStart = yValueOfEnd;
                        indexA += step;
                    }
                }
            }
        }

        /// <summary>
        /// If the level line at the rider's edge lies between the rider baseline and the signal
        /// there, the point on the level line at that edge is returned. Otherwise the result is
        /// wherever the rider baseline crosses the level line, which can be null.
        /// </summary>
        internal static DataPoint? IntersectLevelLineWithRider(ISignalReader signal, RiderBaseline levelLine,
            RiderBaseline riderBaseline, double riderDelimiterX)
        {
            var baselinePoint = levelLine.SignalValue(riderDelimiterX);

            var signalPoint = LinearInterpolation.InterpolateAt(riderDelimiterX, signal).Y;
            if (riderBaseline.SignalValue(riderDelimiterX) <= baselinePoint && baselinePoint <= signalPoint)
            {
                return new DataPoint(riderDelimiterX, baselinePoint);
            }

            return riderBaseline.ComputeIntersection(levelLine.StartPoint, levelLine.EndPoint);
        }

        /// <summary>
        /// Collect the data point of the relative Height cate. Such that the result
        /// is the first occurrence of the relative Height that is not out of the
        /// area of a different peak
        /// </summary>
        internal static DataPoint? GetValueBelowSignal(ISignalReader signal, RiderBaseline levelLine, double x, double minY)
        {
            var baselineAtX = levelLine.SignalValue(x);

            if (baselineAtX >= minY)
            {
                var pointAtX = LinearInterpolation.InterpolateAt(x, signal).Y;
                if (baselineAtX <= pointAtX)
                {
                    return new DataPoint(x, baselineAtX);
                }
            }
            return null;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a clone of the current instance
        /// </summary>
        public Peak Clone()
        {
            // A mapping is created only when this peak has a rider baseline, because the other
            // overload uses the dictionary only on that path.
            Dictionary<IRiderBaseline, IRiderBaseline> sourceToClone = null;
            if (this.RiderBaseline != null)
            {
                sourceToClone = new Dictionary<IRiderBaseline, IRiderBaseline>();
            }
            return (Peak)this.Clone(sourceToClone);
        }

        /// <summary>
        /// Copies the points and type flags, and deep-clones the primary results when present. The
        /// component assignment object is assigned as is, not cloned. A rider baseline is cloned
        /// once per source baseline in the dictionary, so peaks cloned with the same dictionary
        /// that shared a rider baseline share its clone. Additional values, the spectral cache data
        /// and PeakGroup are not copied. The dictionary must be non-null when this peak has a rider
        /// baseline.
        /// </summary>
        public object Clone(IDictionary<IRiderBaseline, IRiderBaseline> sourceToClone)
        {
            Peak peakClone = new Peak();
            peakClone.StartPoint = this.StartPoint;
            peakClone.EndPoint = this.EndPoint;

            if (m_PrimaryResults != null)
            {
                // The field is already non-null here, so the getter returns it without triggering
                // a model update.
                PrimaryResults primaryResultClone = (PrimaryResults)this.PrimaryResults.Clone();
                peakClone.PrimaryResults = primaryResultClone;
            }

            if (m_ComponentAssignment != null)
            {
                peakClone.ComponentAssignment = this.ComponentAssignment;
            }

            if (m_RiderBaseline != null)
            {
                IRiderBaseline clonedRiderBaseline;
                if (! sourceToClone.TryGetValue(this.RiderBaseline, out clonedRiderBaseline))
                {
                    clonedRiderBaseline = (IRiderBaseline)((RiderBaseline)this.RiderBaseline).Clone();
                    sourceToClone[this.RiderBaseline] = clonedRiderBaseline;
                }
                peakClone.RiderBaseline = clonedRiderBaseline;
            }

            peakClone.Type = this.Type;

            return peakClone;
        }

        #endregion

        #region Private Helper Functions

        /// <summary>
        /// Returns the index of the first baseline segment whose start X is at or before the peak's
        /// start and whose end X is at or after the peak's end, or -1. For baseline X values [0, 3,
        /// 6], a peak from 3.5 to 5 gives segment 1, while a peak from 2 to 4 spans the vertex at 3
        /// and gives -1.
        /// </summary>
        private int GetSegmentOfPeak(IBaseline baseline)
        {
            double peakStartX, peakEndX;
            int i;
            peakStartX = StartPoint.X;
            peakEndX = EndPoint.X;
            for (i = 1; i < baseline.Count; ++i)
            {
                // Each segment as a pair of points (StartPoint, EndPoint)
                DataPoint baselineStartPoint = baseline[i - 1];
                if (baselineStartPoint.X <= peakStartX)
                {
                    if (peakEndX <= baseline[i].X)
                    {
                        return i - 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Intersects the line through the given point with the given slope with the baseline
        /// segment under the peak, in parametric form start + λ(k, h). λ is not limited to [0, 1],
        /// so the result can lie on the segment's extension. For segment (0,0)-(10,0) and a tangent
        /// through (4,8) with slope 2, the denominator is -20 and λ = (8 + 2·(0-4) - 0) / -20 = 0,
        /// which gives (0,0).
        /// </summary>
        private DataPoint? ComputeIntersection(IBaseline baseline,
            DataPoint? nullablePoint, double? slope)
        {
            if (!nullablePoint.HasValue || !slope.HasValue)
            {
                return null;
            }

            DataPoint point = nullablePoint.Value;
            int iStart = GetSegmentOfPeak(baseline);

            if (iStart == -1)
            {
                return null;
            }

            DataPoint segmentStartPoint = baseline[iStart];
            DataPoint segmentEndPoint = baseline[iStart + 1];

            // Direction vector of base line segment.
            double k = segmentEndPoint.X - segmentStartPoint.X;
            double h = segmentEndPoint.Y - segmentStartPoint.Y;

            double denominator = h - slope.GetValueOrDefault() * k;

            // A near-zero denominator means the tangent is parallel to the segment, so the result
            // is null.
            if (Accuracy.IsEpsilonZero(denominator))
            {
                return null;
            }

            double lambda = (point.Y + slope.GetValueOrDefault() *
                        (segmentStartPoint.X - point.X) - segmentStartPoint.Y) / denominator;

            DataPoint intersection = new DataPoint(segmentStartPoint.X + lambda * k,
                                        segmentStartPoint.Y + lambda * h);

            return intersection;

        }


        /// <summary>
        /// The absolute time difference of the two points, or null when either is missing.
        /// </summary>
        private static double? ComputeTimeDistance(DataPoint? pt1, DataPoint? pt2)
        {
            if (pt1 == null || pt2 == null)
            {
                return null;
            }

            DataPoint p1 = pt1.Value;
            DataPoint p2 = pt2.Value;
            double w = p1.X - p2.X;
            return Math.Abs(w);
        }

        /// <summary>
        /// Returns the point on the line from 'from' to 'to' at the given point's X, which projects
        /// the apex vertically onto the width line. From (2,10) to (6,10) with apex X 3, the ratio
        /// is 0.25 and the result is (3,10).
        /// </summary>
        private static DataPoint? DivideLine(DataPoint point, DataPoint? nullableFrom, DataPoint? nullableTo)
        {
            if (nullableFrom == null || nullableTo == null)
            {
                return null;
            }
            
            DataPoint from = nullableFrom.Value;
            DataPoint to = nullableTo.Value;
            double ratio = (point.X - from.X) / (to.X - from.X);
            return new DataPoint(from.X + ratio * (to.X - from.X), from.Y + ratio * (to.Y - from.Y));
        }

        #endregion


        /// <summary>
        /// The full width is the time distance between the left and right points; it is null if
        /// either is missing.
        /// </summary>
        public double? GetWidth(double relativeHeight)
        {
            DataPoint? left, right;
            GetLineAtRelativeHeight(relativeHeight, out left, out right);
            return ComputeTimeDistance(left, right);
        }

        /// <summary>
        /// Left width runs from the left point to the apex's projection; with left 2, right 6 and
        /// apex X 3 it is 1, and GetRightWidth gives 3.
        /// </summary>
        public double? GetLeftWidth(double relativeHeight)
        {
            DataPoint? left, right;
            GetLineAtRelativeHeight(relativeHeight, out left, out right);
            DataPoint? divided = DivideLine(ApexPoint, left, right);
            return ComputeTimeDistance(left, divided);
        }

        public double? GetRightWidth(double relativeHeight)
        {
            DataPoint? left, right;
            GetLineAtRelativeHeight(relativeHeight, out left, out right);
            DataPoint? divided = DivideLine(ApexPoint, left, right);
            return ComputeTimeDistance(divided, right);
        }

        /// <summary>
        /// Riders get no line unless the unresolved-peaks extension is active. Height 0 uses the
        /// tangent intersections with the baseline segment, and 0.05, 0.10 and 0.5 use the stored
        /// points, all matched within epsilon. Any other height is computed on demand as a
        /// one-element list, with the left point in entry 0 and the right in entry 1. The return
        /// value is true only when both points exist.
        /// </summary>
        public bool GetLineAtRelativeHeight(double relativeHeight, out DataPoint? left, out DataPoint? right)
        {
            if (IsRider && !UseUnresolvedPeakWidthDeterminationExtension)
            {
                left = null;
                right = null;
            }
            else if (Accuracy.EpsilonEquals(relativeHeight, 0.0))
            {
                var baseline = BaselineListHelper.GetBaselineOfPeak(this.ChromatogramModel.Baselines, this);

                left = ComputeIntersection(baseline, LeftTangentPoint, LeftTangentSlope);
                right = ComputeIntersection(baseline, RightTangentPoint, RightTangentSlope);
            }
            else if (Accuracy.EpsilonEquals(relativeHeight, 0.05))
            {
                left = Left5PercentPoint;
                right = Right5PercentPoint;
            }
            else if (Accuracy.EpsilonEquals(relativeHeight, 0.10))
            {
                left = Left10PercentPoint;
                right = Right10PercentPoint;
            }
            else if (Accuracy.EpsilonEquals(relativeHeight, 0.5))
            {
                left = Left50PercentPoint;
                right = Right50PercentPoint;
            }
            else
            {
                var points = ComputeRelativeHeightPoints(new[] { relativeHeight });
                left = points[0];
                right = points[1];
            }

            return left != null && right != null;
        }

        /// <summary>
        /// Relative height 0 maps directly to the peak's start or end time, not to the tangent
        /// intersections that GetLineAtRelativeHeight uses for 0. Other heights return the X of the
        /// chosen side's point, or null.
        /// </summary>
        public double? GetTimeOfRelativeHeight(double relativeHeight, PeakSide side)
        {
            if (Accuracy.EpsilonEquals(relativeHeight, 0))
            {
                return ((side == PeakSide.Left) ? StartPoint : EndPoint).X;
            }

            DataPoint? leftPoint, rightPoint;
            GetLineAtRelativeHeight(relativeHeight, out leftPoint, out rightPoint);

            if (side == PeakSide.Left)
            {
                if (leftPoint == null)
                {
                    return null;
                }

                return leftPoint.Value.X;
            }
            else
            {
                if (rightPoint == null)
                {
                    return null;
                }

                return rightPoint.Value.X;
            }
        }

        #region Invariants

        /// <summary>
        /// The body is empty, and with Conditional("DEBUG") the calls to it are removed from builds
        /// without DEBUG defined.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "The purpose of this function is to have an empty shell for development releases and invariant checks in debug releases")]
        [Conditional("DEBUG")]
        internal void DebugAssertInvariants()
        {
        }

        /// <summary>The group of the Smart detection the peak belongs to while it is detected.</summary>
        internal PeakDetection.CurvatureBased.PeakGroup PeakGroup { get; set; }

        /// <summary>
        /// This and the following assertions are compiled away without DEBUG. They check only
        /// whether the lazy fields are filled and never trigger an update.
        /// </summary>
        [Conditional("DEBUG")]
        internal void DebugAssertHasValidComponentAssignments()
        {
            Debug.Assert(HasValidComponentAssignment);
        }

        [Conditional("DEBUG")]
        internal void DebugAssertHasInvalidComponentAssignments()
        {
            Debug.Assert(!HasValidComponentAssignment);
        }

        [Conditional("DEBUG")]
        internal void DebugAssertHasValidPrimaryResults()
        {
            Debug.Assert(HasValidPrimaryResults);
        }

        [Conditional("DEBUG")]
        internal void DebugAssertHasInvalidPrimaryResults()
        {
            Debug.Assert(!HasValidPrimaryResults);
        }

        /// <summary>
        /// Throws VerificationFailedException for any of these cases: a start that is not strictly
        /// before the end; a rider without a baseline, with an unknown baseline type, or extending
        /// beyond its baseline within tolerance; or a non-rider carrying the ManualNegative flag.
        /// </summary>
        internal void VerifyInvariants()
        {
            double peakStart = StartPoint.X, peakEnd = EndPoint.X;

            if (!(StartPoint.X < EndPoint.X))
            {
                throw VerificationFailedException.ForPeak(this, Resources.ErrorPeakInvariantsViolation);
            }

            if (IsRider)
            {
                IRiderBaseline riderBaseline = RiderBaseline;

                // Rider invariants.
                if (riderBaseline == null)
                {
                    throw VerificationFailedException.ForPeak(this, Resources.ErrorRiderBaselineIsMissing);
                }

                if (riderBaseline.BaselineType == RiderBaselineType.UnknownEnumValue)
                {
                    throw VerificationFailedException.ForPeak(this, Resources.ErrorUnknownRiderBaselineType);
                }

                if (!(Accuracy.LessOrEqual(riderBaseline.StartPoint.X, peakStart) &&
                    Accuracy.LessOrEqual(peakEnd, riderBaseline.EndPoint.X)))
                {
                    throw VerificationFailedException.ForPeak(this, Resources.ErrorPeakExceedsItsBaseline);
                }
            }
            else
            {
                if (Is(PeakTypes.ManualNegative))
                {
                    throw VerificationFailedException.ForPeak(this, Resources.ErrorPeakInvariantsViolation);
                }
            }

            // We allow ApexPoint to be null, since in RC1 it will be generated on the fly.
            if (HasValidPrimaryResults)
            {
                // ApexPoint is read only after HasValidPrimaryResults, so verification never
                // triggers a model update.
                double apex = ApexPoint.X;
                if (!Accuracy.LessOrEqual(peakStart, apex) && !Accuracy.LessOrEqual(apex, peakEnd))
                {
                    throw VerificationFailedException.ForPeak(this, Resources.ErrorPeakInvariantsViolation);
                }
            }
        }
        #endregion

        /// <summary>
        /// The apex is printed only when results already exist, so formatting a detached peak does
        /// not throw or trigger an update.
        /// </summary>
        public override string ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "Peak({0};{1};{2})",
                StartPoint, HasValidPrimaryResults ? ApexPoint.ToString() : "null", EndPoint);
        }

        /// <summary>
        /// Both ends are inclusive, so the start and end times themselves count as inside the peak.
        /// </summary>
        public bool ContainsTime(double time)
        {
            return StartPoint.X <= time && time <= EndPoint.X;
        }

        /// <summary>
        /// Writes the name, the start and end times, and the type code. Name and TypeCode read the
        /// component assignment, so this can trigger a model update. A non-rider on a chromatogram
        /// with a baseline also writes the baseline level at the start when StartVertical is set
        /// and at the end when EndVertical is set. A rider writes its rider baseline object
        /// instead.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.XML_PEAK_NAME_DISPLAY_NAME, Name);

            target.WriteProperty(Resources.XML_PEAK_START_TIME_DISPLAY_NAME,
                ChromatogramHelper.ToRetentionTimeString(target, StartPoint.X));

            target.WriteProperty(Resources.XML_PEAK_END_TIME_DISPLAY_NAME,
                ChromatogramHelper.ToRetentionTimeString(target, EndPoint.X));

            target.WriteProperty(Resources.XML_PEAK_TYPE_DISPLAY_NAME, TypeCode);

            if ((RiderBaseline == null) && (Chromatogram != null))
            {
                var peakBaseline = BaselineListHelper.GetBaselineOfPeak(Chromatogram.Baselines, this);
                if (peakBaseline != null)
                {
                    if (this.Is(PeakTypes.StartVertical))
                    {
                        var signalValueAtPeakStart = peakBaseline.SignalValue(StartPoint.X);
                        target.WriteProperty(Resources.XML_PEAK_BASELINE_LEVEL_AT_PEAK_START_DISPLAY_NAME,
                            ChromatogramHelper.ToSignalValueString(target,
                            signalValueAtPeakStart));
                    }

                    if (this.Is(PeakTypes.EndVertical))
                    {
                        var signalValueAtPeakEnd = peakBaseline.SignalValue(EndPoint.X);
                        target.WriteProperty(Resources.XML_PEAK_BASELINE_LEVEL_AT_PEAK_END_DISPLAY_NAME,
                            ChromatogramHelper.ToSignalValueString(target, signalValueAtPeakEnd));
                    }
                }
            }

            if (RiderBaseline != null)
            {
                target.WriteObject(Resources.XML_RIDER_BASELINE_DISPLAY_NAME, (RiderBaseline)RiderBaseline);
            }
        }

        /// <summary>
        /// Shifts the start and end points, the primary results only when they already exist (so no
        /// update is triggered), and the rider baseline for riders. The component assignment and
        /// the model's baselines are not shifted here.
        /// </summary>
        public void AddTimeOffset(double offset)
        {
            StartPoint = ChromatogramHelper.AddTimeOffset(StartPoint, offset);
            EndPoint = ChromatogramHelper.AddTimeOffset(EndPoint, offset);

            if (HasValidPrimaryResults)
            {
                PrimaryResults.AddTimeOffset(offset);
            }

            if (IsRider)
            {
                RiderBaseline rider = (RiderBaseline)RiderBaseline;
                rider.AddTimeOffset(offset);
            }
        }

        /// <summary>
        /// Both the model and its chromatogram must be set, because the lazy getters call
        /// UpdateModel on the chromatogram.
        /// </summary>
        private void AssertAttachedToChromatogram()
        {
            if (ChromatogramModel == null ||
                ChromatogramModel.Chromatogram == null)
            {
                throw new InvalidOperationException(Resources.ErrorPeakNotAttachedToChromatogram);
            }
        }

        #region ISupportAdditionalValues Members

        /// <summary>
        /// The collection is created on the first add; how a repeated category and formula id is
        /// handled is left to the collection.
        /// </summary>
        public void AddAdditionalValue(ImportCategory category, string formulaId, object val)
        {
            if(m_AdditionalValues == null)
            {
                m_AdditionalValues = new AdditionalValueCollection();
            }
            m_AdditionalValues.Add(category, formulaId, val);
        }

        /// <summary>
        /// Returns null when nothing has been added yet, or whatever the collection returns for an
        /// unknown key.
        /// </summary>
        public object GetAdditionalValue(ImportCategory category, string formulaId)
        {
            object val = m_AdditionalValues == null ? null : m_AdditionalValues.GetValue(category, formulaId);
            return val;
        }

        /// <summary>
        /// Returns null rather than an empty sequence while no value has been added, so callers
        /// must check before enumerating.
        /// </summary>
        public IEnumerable<IAdditionalValue> GetAdditionalValues(ImportCategory category)
        {
            return m_AdditionalValues == null ? null : m_AdditionalValues.GetValues(category);
        }

        #endregion
    }
}
