using System;
using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The set of signature states supported by the system
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    [Flags]
    public enum SignatureStates
    {
        /// <summary>
        /// Item was not signed
        /// </summary>
        [ResourceDescription("NotSigned", typeof(Enums))]
        None = 0,
        /// <summary>
        /// Item was submitted by the current user
        /// </summary>
        [ResourceDescription("Submitted", typeof(Enums))]
        Submitted = 0x1,
        /// <summary>
        /// Item was reviewed by the current user
        /// </summary>
        [ResourceDescription("Reviewed", typeof(Enums))]
        Reviewed = 0x2,
        /// <summary>
        /// Item was approved by the current user
        /// </summary>
        [ResourceDescription("Approved", typeof(Enums))]
        Approved = 0x4,
        AppliedAndInvariant = 0x8,
        NotApplied = 0x10,
        Obsolete = 0x20,
        Signed = 0x40,
        Failed = 0x80,
        ApprovalRequired = 0x100,
        ApprovalApplied = 0x200,
        // No signature state: the state of an unsigned item, and the pending state that removes signatures.
        Unsigned = None,
        Unknown = None,
        /// <summary>
        /// Reserved for future use
        /// </summary>
        // added un-obvious value here on purpose to simulate a ER where serializers need to deal with unknown values
        UnknownEnumValue = 0x01 << 30 // reserved, keep it last! :)
    }

    /// <summary>
    /// The set of states that the signatures on an item may be in.
    /// </summary>
    /// <remarks>Terminology clarification 'Submitted Reviewed' means that an item is signed as submitted and has one additional signature in Review state. 'Submitted Reviewed' invalid combinations are: 'NotSigned', 'Submitted', 'Reviewed', 'Approved', 'Submitted Reviewed Approved'.</remarks>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum SignatureStatus
    {
        /// <summary>
        /// The item is not signed at all
        /// </summary>
        [ResourceDescription("NotSigned", typeof(Enums))]
        None = 0,
        NotSigned = None,
        Unsigned = None,
        Undefined = None,

        /// <summary>
        /// The item has been submitted
        /// </summary>
        [ResourceDescription("Submitted", typeof(Enums))]
        Submitted = 0x1,

        /// <summary>
        /// The item has been submitted and reviewed
        /// </summary>
        [ResourceDescription("SubmittedReviewed", typeof(Enums))]
        SubmittedReviewed = 0x1 | 0x2,

        /// <summary>
        /// The item has been submitted and approved
        /// </summary>
        [ResourceDescription("SubmittedApproved", typeof(Enums))]
        SubmittedApproved = 0x1 | 0x4,

        /// <summary>
        /// The item has been submitted, reviewed and approved
        /// </summary>
        [ResourceDescription("SubmittedReviewedApproved", typeof(Enums))]
        SubmittedReviewedApproved = 0x1 | 0x2 | 0x4,

        // The states named by the step reached last.
        Reviewed = SubmittedReviewed,
        Approved = SubmittedReviewedApproved,
        ReviewApproved = SubmittedApproved,

        // A signature that rejected the item (the sequence control bar names it; no signature of
        // this build sets it).
        Rejected = 0x8,

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        UnknownEnumValue = /* to support future extensions */ 0x01 << 30 // reserved, keep it last! :)
    }

    /// <summary>
    /// Members have implicit values HPLC=0, GC=1, IC=2, None=3. default(ProcedureType) is therefore
    /// HPLC, not None, and reordering members changes any stored number.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ProcedureType
    {
        [ResourceDescription("HPLC", typeof(Enums))]
        HPLC,
        [ResourceDescription("GC", typeof(Enums))]
        GC,
        [ResourceDescription("IC", typeof(Enums))]
        IC,
        [ResourceDescription("None", typeof(Enums))]
        None,
        // The default type of a procedure (Procedure.Type holds the name).
        [ResourceDescription("General", typeof(Enums))]
        General
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ProcedureState
    {
        /// <summary>
        /// Implicit numbering starts at 0, so an unset ProcedureState is InDevelopment, and
        /// UnknownEnumValue is 4. Insert new states before UnknownEnumValue only if nothing stores
        /// these numbers.
        /// </summary>
        [ResourceDescription("InDevelopment", typeof(Enums))]
        InDevelopment,
        [ResourceDescription("ReadyForUse", typeof(Enums))]
        ReadyForUse,
        [ResourceDescription("ApprovedForUse", typeof(Enums))]
        ApprovedForUse,
        [ResourceDescription("Retired", typeof(Enums))]
        Retired,
        [ResourceDescription("Unknown", typeof(Enums))]
        UnknownEnumValue,

        // The states of an eWorkflow's runs and checks that the eWorkflow list shows and filters by
        // (a lifecycle stage above is what the procedure stores); numbered after UnknownEnumValue so
        // the stored stages keep their numbers.
        Executing = 5,
        Suspended = 6,
        Obsolete = 7,
        ValidationError = 8,
        Pending = 9,
        Completed = 10
    }

    public enum ParentChildRelationType
    {
        /// <summary>
        /// 0 is kept for UnknownEnumValue, so a default or unset relation reads as unknown rather
        /// than as a real kind. The real kinds start at 100.
        /// </summary>
        UnknownEnumValue                                = 0,
        GeneralChild                                    = 100,
        /// <summary>
        /// The fixed-blank relations follow GeneralChild as 101 and 102. New kinds need unused
        /// numbers so that stored relations keep their meaning.
        /// </summary>
        ProcessingMethodFixedBlankRunInjection             = 101,
        ProcessingMethodFixedCalibrationBlankRunInjection  = 102,
        // A folder holds its items as general children.
        FolderToItemChild                               = GeneralChild,
        OneMany                                         = 103,
        CitationParentHasChildren                       = 104,
        // Every item kind is held by its parent as a general child: the child lists of a parent are
        // keyed by this relation, so these names of the files must all reach the same lists.
        Normal                                          = GeneralChild,
        Any                                             = GeneralChild,
        All                                             = GeneralChild,
        Default                                         = GeneralChild,
        Child                                           = GeneralChild,
        Direct                                          = GeneralChild,
        PrimaryChild                                    = GeneralChild,
        OwnedByParent                                   = GeneralChild,
        NoAdditionalInfo                                = GeneralChild,
        Unspecified                                     = GeneralChild,
        None                                            = GeneralChild,
        Compacted                                       = GeneralChild,
        SignalCollection                                = GeneralChild,
        CustomRawItem                                   = GeneralChild,
        CheckedOut                                      = GeneralChild,
        Tag                                             = GeneralChild,
        ElectronicReport                                = GeneralChild,
        DefaultXmlChild                                 = GeneralChild,
        IdleConnection                                  = GeneralChild,
        Unknown                                         = UnknownEnumValue,
        Invalid                                         = UnknownEnumValue,
        // The version 6 data source's children (013) are general children too: copies shown
        // under several parents, implicit and virtual children, library entries.
        ImplicitCopy                                    = GeneralChild,
        Implicit                                        = GeneralChild,
        Indeterminate                                   = GeneralChild,
        SharesProperties                                = GeneralChild,
        Virtual                                         = GeneralChild,
        Data                                            = GeneralChild,
        PreInjectionChildren                            = GeneralChild,
        // An injection kept in the history of a processing method (020 reads it).
        HistoryChild = 105,
        // Injections a processing method holds: its fixed blank run injections, the blank runs of its fixed calibration
        // injections, and (as its general children, like the processing method in its sequence and its reference spectra)
        // its fixed calibration injections, also copies imported into it.
        Method = ProcessingMethodFixedBlankRunInjection,
        Injected = ProcessingMethodFixedBlankRunInjection,
        FixedBlankRunSubtractionInjection = ProcessingMethodFixedBlankRunInjection,
        FixedBlankInjection = ProcessingMethodFixedBlankRunInjection,
        ExternallyDetected = ProcessingMethodFixedCalibrationBlankRunInjection,
        FixedInjectionBlankRunList = ProcessingMethodFixedCalibrationBlankRunInjection,
        Completion = GeneralChild,
        FixedInjectionList = Completion,
        Copy = Completion,
        SameLocation = Completion
    }

    /// <summary>
    /// Values are implicit, running from Unknown=0 to UnknownEnumValue=7. Inserting a member shifts
    /// every member after it.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum SampleType
    {
        /// <summary>
        /// The injection is of unknown type
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Unknown)]
        Unknown,

        /// <summary>
        /// The injection is free of the analyte
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Blank)]
        Blank,

        /// <summary>
        /// The injection is a validation sample
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Validation)]
        Validation,

        /// <summary>
        /// The injection is of known component contents
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Standard)]
        Standard,


        /// <summary>
        /// Injection is an unknown sample
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Matrix)]
        Matrix,

        /// <summary>
        /// Injection is a spiked standard
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Spiked)]
        Spiked,

        /// <summary>
        /// Injection is an unspiked standard
        /// </summary>
        [InjectionTypeResourceDescription(Data.SampleType.Unspiked)]
        Unspiked,

        /// <summary>
        /// Reserved for future use
        /// </summary>
        UnknownEnumValue,
        // The end marker that is offered as no injection type.
        Last = UnknownEnumValue,
        Template__ = UnknownEnumValue,
        // The sample types of the older data system, as the seven above take them (the types a
        // data vault stores are the rows of its sample type table): standards of any use,
        // check and quality control samples, system peak runs, and samples of no known type.
        Calibration = Standard,
        Bracket = Standard,
        Ws = Standard,
        SystemSuitability = Standard,
        SystemSuitabilityStandard = Standard,
        Check = Validation,
        Qc = Validation,
        Audit = Validation,
        SystemPeak = Blank,
        WorkingEnvironment = Unknown,
        NoneOrUnknown = Unknown,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Sample = Unknown,
        Control = Validation,
        MSCalibration = Standard,
        MSTune = Standard,
        BurstCalibration = Standard,
        MatrixBlank = Matrix,
        Spike = Spiked
    }

    /// <summary>
    /// In MS searches, it is possible to describe a component by identity
    /// (a recorded molecular weight and isotope distribution) or by similarity
    /// with a given template molecular structure.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum MSSearchType
    {
        /// <summary>
        /// Implicit values are Identity=0, Similarity=1, UnknownEnumValue=2, so an unset search
        /// type is Identity.
        /// </summary>
        [ResourceDescription("IdentityType", typeof(Enums))]
        Identity,
        [ResourceDescription("SimilarityType", typeof(Enums))]
        Similarity,
        UnknownEnumValue
    }

    /// <summary>
    /// In MS "Identity" searches, it is possible to specify one of several
    /// modes for processing the template isotope pattern and assigning
    /// responses to components. These modes are described in the help topic
    /// "MS Search Modes".
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum MSSearchMode
    {
        /// <summary>
        /// Implicit values run from Normal=0 to Peptide=6, with UnknownEnumValue=7. An unset mode
        /// is Normal.
        /// </summary>
        [ResourceDescription("NormalMode", typeof(Enums))]
        Normal,
        [ResourceDescription("QuickMode", typeof(Enums))]
        Quick,
        [ResourceDescription("PenalizeMode", typeof(Enums))]
        Penalize,
        [ResourceDescription("SimpleMode", typeof(Enums))]
        Simple,
        [ResourceDescription("LossMode", typeof(Enums))]
        Loss,
        [ResourceDescription("HybridMode", typeof(Enums))]
        Hybrid,
        [ResourceDescription("PeptideMode", typeof(Enums))]
        Peptide,
        UnknownEnumValue
    }

    /// <summary>
    /// UnknownEnumValue is 3 and must stay after the real units so that the existing numbers are
    /// unchanged.
    /// </summary>
    public enum MassToleranceUnit
    {
        // This order exists for historical reasons
        // MSSearchMode property may use 0 to have
        // access to Chromeleon 6.80 values.
        MMU,
        /// <summary>
        /// PPM and AMU take implicit values 1 and 2, after MMU at 0. Moving a line changes what a
        /// stored number means.
        /// </summary>
        PPM,
        AMU,
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        MilliMassUnit = MMU,
        PartPerMillion = PPM,
        Mass = AMU,
        Dalton = AMU
    }

    public enum PeakSide
    {     
        /// <summary>
        /// Left is 0, so default(PeakSide) is Left.
        /// </summary>
        Left,
        Right
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PeakSpecificationMode
    {
        /// <summary>
        /// Implicit values are ByName=0 through AllIdentifiedPeaks=4, with UnknownEnumValue=5. An
        /// unset mode is ByName.
        /// </summary>
        [ResourceDescription("ByName", typeof(Enums))]
        ByName,         // PeakName int component.ChromPeakSpecification
        [ResourceDescription("ByNumber", typeof(Enums))]
        ByNumber,       // peak number int component.ChromPeakSpecification
        [ResourceDescription("ByHighestPropertyValue", typeof(Enums))]
        ByHighestPropertyValue,  // max of prop value
        [ResourceDescription("ByLowestPropertyValue", typeof(Enums))]
        ByLowestPropertyValue,   // min of prop value
        [ResourceDescription("AllIdentifiedPeaks", typeof(Enums))]
        AllIdentifiedPeaks, // make integration with defaults, i.e. all peaks, and then identify. If no extraction, integrate anyway to ID
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        PeakName = ByName,
        Component = ByName,
        PeakNumber = ByNumber,
        Number = ByNumber,
        LargestOfPropertiyExtreme = ByHighestPropertyValue,
        ExtremumHighest = ByHighestPropertyValue,
        SmallestOfPropertyExtreme = ByLowestPropertyValue,
        ExtremumLowest = ByLowestPropertyValue,
        RestOfChromatogram = 6,
        Average = 7
    }


    /// <summary>
    /// This enum describes the types of peaks found during peak detection
    /// and defines the types of peaks that may exist in tables of ChromPeaks.
    /// Values of this enum are also returned by the GetPeakState() method
    /// of the QuantitationChannel interface, and may be applied to the component
    /// PeakType property.
    /// Most values of this enum may be OR-ed to declare peak attributes; however,
    /// some value combinations are illegal or work differently when using SetPeakState().
    /// </summary>
    [Flags]
    public enum PeakTypes
    {
        /// <summary>
        /// None and UnknownEnumValue share the value 0, so an uninitialized or cleared PeakTypes
        /// reads as either name. Enum.ToString may return either one, so compare against the value,
        /// not the text.
        /// </summary>
        UnknownEnumValue          = 0x0,
        None                      = 0x0,
        /// <summary>
        /// Each member from here on is a single bit so that peak attributes can be OR-ed together.
        /// A new attribute must take a power of two that no other member uses, or it will be
        /// confused with existing flags.
        /// </summary>
        StartIsBaselineNode       = 0x1,
        EndIsBaselineNode         = 0x2,
        StartIsEndOfFlat          = 0x4,
        EndIsStartOfFlat          = 0x8,

        /// <summary>
        /// Used to set or declare rider peaks. These may have a negative peak height and
        /// positive or negative peak area. IsRider by itself indicates a rider at the end of a peak;
        /// RiderUp only indicates the rider at a peak's beginning; RiderDown only indicates
        /// the rider at a peak's end. When all combined, the tail end gets enriched with rider info.
        /// Often the peak end is a true baseline node. If not, the rider would be
        /// skimmed with a tangent. 
        /// </summary>
        RiderUp                   = 0x10,
        RiderDown                 = 0x20,
        /// <summary>
        /// IsRider is 0x30, the two rider bits together. HasFlag(IsRider) is true only when both
        /// RiderUp and RiderDown are set, so a peak with RiderUp alone fails that test. Use (value
        /// &amp; IsRider) != 0 to detect any rider bit.
        /// </summary>
        IsRider                   = RiderUp | RiderDown,

        IsNegative                = 0x40,
        StartIsBaselineFree       = 0x80,
        EndIsBaselineFree         = 0x100,
        StartIsNoBaseline         = 0x200,
        EndIsNoBaseline           = 0x400,
        IsShoulder                = 0x800,
        /// <summary>
        /// ADOverflow is 0x2000, so stored peak states keep it at that bit. Renumbering it would
        /// change how saved peaks are read back.
        /// </summary>
        ADOverflow                = 0x2000,
        /// <summary>
        /// The property denotes whether the user has specifically overruled a peak's type. This is automatically
        /// applied if peak type flags are specified via ChromPeak.SetPeakState() but may be reset to false
        /// via ChromPeak.ResetForcedType(). This property can't be set or reset with a CIS script.
        /// </summary>
        ForceType                 = 0x4000,
        /// <summary>
        /// Manipulated is 0x8000, next to ForceType at 0x4000. Both can be set on the same peak
        /// independently.
        /// </summary>
        Manipulated               = 0x8000,

        /// <summary>
        /// In ChromKinetiq only: Peaks where the peak is set on tangential baseline and the rider
        /// covers the whole peak with its rider baseline behavior; but the rider's end-part is not
        /// determinable to due underlying signal noise.
        /// </summary>
        RiderIsSkimmedTangentiallyAtBothEnds    = 0x10000,

        // How the chromatogram evaluation classifies a peak's delimiters: a rider before or after
        // its main peak's apex, a start or end on the baseline (tangent), dropped to it (vertical)
        // or on the first or last point of its baseline region (spike), and a start or end that no
        // baseline region holds.
        Saturated                               = 0x20000,
        Rider                                   = 0x40000,
        StartTangent                            = 0x80000,
        StartVertical                           = 0x100000,
        StartSpike                              = 0x200000,
        EndTangent                              = 0x400000,
        EndVertical                             = 0x800000,
        EndSpike                                = 0x1000000,
        StartBaselineRegionContinuationError    = 0x2000000,
        EndBaselineRegionContinuationError      = 0x4000000,

        // Marks of the chromatogram evaluation: a peak that a component forces to be a rider, a peak
        // whose extremum lies on its delimiter, riders skimmed by manual three point tangents, riders
        // whose delimiters the skimming moved, a negative peak set by hand, and a valley.
        RiderPeak                               = 0x1000,
        OffsetPeak                              = 0x8000000,
        Manual3PointsTangents                   = 0x10000000,
        FixedEnd                                = 0x20000000,
        ManualNegative                          = 0x40000000,
        Valley                                  = unchecked((int)0x80000000)
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum RiderDetection
    {
        /// <summary>
        /// On is 0, so an unset RiderDetection means detection is on, not off.
        /// </summary>
        [ResourceDescription("On", typeof(Detection))]
        On,
        [ResourceDescription("Off", typeof(Detection))]
        Off,
        [ResourceDescription("FrontOnly", typeof(Detection))]
        FrontOnly,
        [ResourceDescription("TailOnly", typeof(Detection))]
        TailOnly
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum RiderSkimming
    {
        // An exponential rider baseline fitted starting from a tangential one (chromatogram editing).
        ExponentialWithTangentialBaseline = 3,
        /// <summary>
        /// TangentialAtLowerPeakEnd is 0 and is the value an unset field takes.
        /// </summary>
        [ResourceDescription("TangentialAtLowerPeakEnd", typeof(Detection))]
        TangentialAtLowerPeakEnd = 0,          // Previous default for peaks.
        [ResourceDescription("TangentialAtBothPeakEnds", typeof(Detection))]
        TangentialAtBothPeakEnds,
        [ResourceDescription("Exponential", typeof(Detection))]
        Exponential,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        On = TangentialAtLowerPeakEnd
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PreviousRetentionOption
    {
        /// <summary>
        /// 0 is reserved for UnknownEnumValue, so a field that was never written is not mistaken
        /// for LastValue.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription( "LastValue", typeof( Enums ) )]
        LastValue = 1,
        [ResourceDescription( "AverageValue", typeof( Enums ) )]
        AverageValue = 2,
        [ResourceDescription( "GlobalAverage", typeof( Enums ) )]
        GlobalAverage = 3,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        AllInjections = 4,
        AllInjectionsBySequence = 5,
        SpecifiedNumberOfInjections = 6
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PreviousRetentionMode
    {
        /// <summary>
        /// 0 is reserved for UnknownEnumValue. The real modes start at 1 for the same reason.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription( "AllInjections", typeof( Enums ) )]
        AllInjections = 1,
        [ResourceDescription( "StandardsOnly", typeof( Enums ) )]
        StandardsOnly = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Center = 3,
        Average = 4
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum RetentionInterpretation
    {
        /// <summary>
        /// The real interpretations are numbered 1 to 4, with 0 read as unknown.
        /// </summary>
        UnknownEnumValue = 0,
        [ResourceDescription( "AbsoluteTime", typeof( Enums ) )]
        AbsoluteTime = 1,
        [ResourceDescription( "TimeDistance", typeof( Enums ) )]
        TimeDistance = 2,
        [ResourceDescription( "TimeRatio", typeof( Enums ) )]
        TimeRatio = 3,
        [ResourceDescription( "RetentionTimeStandard", typeof( Enums ) )]
        RetentionTimeStandard = 4,
        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Absolute = AbsoluteTime,
        Relative = TimeRatio,
        Percent = 5
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum RetentionTimeDetermination
    {
        /// <summary>
        /// Unlike the retention enums above, 0 here is a real value, Absolute. An unset field
        /// therefore means Absolute, and UnknownEnumValue sits at 2.
        /// </summary>
        [ResourceDescription( "Absolute", typeof( Enums ) )]
        Absolute = 0,
        [ResourceDescription( "Relative", typeof( Enums ) )]
        Relative = 1,
        UnknownEnumValue = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Cm6 = Absolute
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PeakWidthDetermination
    {
        /// <summary>
        /// Default is 0, so an unset field applies a width parameter to every peak.
        /// UnknownEnumValue is 2.
        /// </summary>
        [ResourceDescription( "Default", typeof( Enums ) )]
        Default = 0, // every peak has a width parameter
        [ResourceDescription( "UnresolvedPeaksExtension", typeof( Enums ) )]
        UnresolvedPeaksExtension = 1, // unresolved peaks have a width parameter
        UnknownEnumValue = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        PeakByPeak = Default,
        PeakFindAndIntegration = UnresolvedPeaksExtension
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    public enum ReferenceInjectVolumeType
    {
        /// <summary>
        /// UseFirstStandardVolume is 0 and is what an unset field yields. UnknownEnumValue is 2.
        /// </summary>
        UseFirstStandardVolume = 0,
        UseFixedVolume = 1,
        UnknownEnumValue = 2,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Sample = UseFirstStandardVolume,
        FromSample = UseFirstStandardVolume,
        Manual = UseFixedVolume
    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    public enum MsNoiseReductionMode
    {
        /// <summary>
        /// None is 0, so no noise reduction is applied to an unset field. UnknownEnumValue is 3.
        /// </summary>
        None = 0,
        RelativeThreshold = 1, // Extract at % of residual base peak response
        FixedThreshold = 2, // Extract at fixed response
        UnknownEnumValue = 3

    }

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    /// <summary>
    /// Specifies the MS background correction mode in the Peak Detection section of the MSD Signal detection mode.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum MsBaselineCorrectionMode
    {
        /// <summary>
        /// NoSubtraction is 0 and is the unset default. UnknownEnumValue is 3.
        /// </summary>
        [ResourceDescription("MsNoSubtraction", typeof (Enums))]
        NoSubtraction = 0, // No speciic Ms Background Correction
        [ResourceDescription("MsPeakDependantSubtraction", typeof (Enums))]
        PeakDependantSubtraction = 1, // Peak Dependant
        [ResourceDescription("MsFixedSubtraction", typeof (Enums))]
        FixedSubtraction = 2, // Fixed

        UnknownEnumValue = 3,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Off = NoSubtraction,
        Automatic = PeakDependantSubtraction,
        Manual = FixedSubtraction
    }

    /// <summary>
    /// The predicate takes two values of the same type T and returns a bool, for example to test
    /// two items against each other.
    /// </summary>
    public delegate bool PairPredicate<T>(T obj1, T obj2);

    // Reflection and serialization of CIS objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    public enum SampleCategory
    {
        /// <summary>
        /// The item is the header of a normal sequence table
        /// </summary>
        SequenceHeader = 0,

        /// <summary>
        /// The item is a sample and is not part of a bracket
        /// </summary>
        SampleBlock = 1,

        /// <summary>
        /// The item is part of a bracket
        /// </summary>
        Bracket = 2,

        /// <summary>
        /// The item is part of an alternating bracket
        /// </summary>
        AlternatingBracket = 3,

        /// <summary>
        /// The item is the footer of a sequence table
        /// </summary>
        SequenceFooter = 4,

        /// <summary>
        /// The item is none of the above
        /// </summary>
        None = 5,
        Unknown = None,
        Sample = SampleBlock,

        /// <summary>
        /// The item is a standard of a layout (its category text is Standard1 to Standard5)
        /// </summary>
        Standard = 6,

        /// <summary>
        /// No category of a sample: a layout skips it when it orders its samples by category
        /// </summary>
        getCut = 7
    };

    // Reflection and serialization of CIS/COM objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    public enum ShortcutType
    {
        /// <summary>
        /// These numbers cross the CIS/COM boundary, so each kind keeps its value. New kinds must
        /// take numbers after 5.
        /// </summary>
        File = 0,
        InstrumentMethod = 1,
        ProcessingMethod = 2,
        ReportDefinition = 3,
        DataPresentationLayout = 4,
        SpectralLibrary = 5
    }

    // Reflection and serialization of CIS/COM objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    [Flags]
    public enum ItemReloadOptions
    {
        // The item's data stays loaded (a chromatogram keeps its evaluation).
        KeepLoaded = 256,
        /// <summary>
        /// Only necessary to reload data of the item.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use the Recursive version if the item is a folder and it has new items below.
        /// Not needed if you use Refresh on a TreeView.
        /// </summary>
        Recursive = 1,

        /// <summary>
        /// Forces a reload of an item even if it is disposed. Special case on WorkFiles.
        /// Do not use if Recursive is intented and not needed and only use in case of known
        /// file locking issues! Attention: If you are using nested WithItem statements on
        /// the same object you will MPANIC this is only legal if you have only one WithItem 
        /// block per hierarchy as either the parent disposes the child before the child can 
        /// dispose itself or the child disposes the parent first invalidating the parent object
        /// </summary>
        ForceDispose = 2,

        /// <summary>
        /// For items with monitored paths (component, peaks, peak, messageEntry, fraction, 
        /// FractionCollection, sample group, AnalysisLog, ProcessingMethodLog, ProcessingMethod,
        /// ApplicationSettings, component id, ProcessingMethodParameter_Script, classification, 
        /// ProcessingMethodParameter, ProcessingMethodParameters, CalibrationTable, 
        /// ChartCustomization, ReportDefinition, ReportDefinitionArray, TemplateParameters, CisT):
        /// Nameing also the parent and all siblings in the event of a rename/move operation.
        /// </summary>
        // 6.8 MS Quan IS names children not parents. This tells the monitored path to name the parent and all siblings too.
        NameParentAndSiblings = 4,

        RecurseIntoChildren = Recursive,
        // Forced reloads dispose what the item and its children hold and load it anew.
        ForceReload = ForceDispose,
        ForceMetadataReload = ForceDispose,
        ForceChildDispose = ForceDispose,
        DisposeData = ForceDispose,
        /// <summary>
        /// Reloads the items that depend on the reloaded one too (signals extracted from an MS raw file).
        /// </summary>
        IncludeDependents = 8,
        MetadataReload = 16,
        IgnoreBuffer = 32,
        LoadHeaderDataOnly = 64,
        /// <summary>
        /// Reloads the addressed item without the hierarchy below it.
        /// </summary>
        SkipSubHierarchy = 128,
        // A plain reload of the item; a reload that also refreshes its children (013).
        ReloadItem = None,
        RefreshChildren = Recursive
    };

    // Reflection and serialization of CIS/COM objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    /// <summary>
    /// Describes item lock states.
    /// </summary>
    public enum LockableItemStates
    {
        /// <summary>
        /// The item is not locked.
        /// </summary>
        None = 0,

        /// <summary>
        /// The item is locked (this instance and/or the recursive lock).
        /// </summary>
        Locked = 1,

        /// <summary>
        /// The item is recursively locked by another node.
        /// </summary>
        LockedRecursive = 2,

        /// <summary>
        /// The item is locked by another instance.
        /// </summary>
        LockedByOtherInstance = 3,

        /// <summary>
        /// The item is locked by this instance, but stale data files still exist on disk. 
        /// </summary>
        StaleData = 4,

        /// <summary>
        /// Locks are not supported for the item (its data source has no lock service).
        /// </summary>
        NotSupported = 5,

        /// <summary>
        /// A newer version of the item exists in the data source.
        /// </summary>
        Outdated = 6,

        Acquired = Locked,
        LockedByOtherUser = LockedByOtherInstance,
        Stale = StaleData,
        LockedStale = StaleData,
        LockedByCurrentInstance = Locked,
        Unlocked = None
    }

    // Reflection and serialization of CIS/COM objects relies on this enum,
    // DO NOT REMOVE OR CHANGE VALUES!
    /// <summary>
    /// Identifies the baseline level assigned to a peak by the <see cref="BaselineType.LockToLevel"/>
    /// option in peak detection. 
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum LockBaseline
    {
        /// <summary>
        /// Do not lock baseline to a given level.
        /// </summary>
        [ResourceDescription("Off", typeof(Detection))]
        Off = 0,

        /// <summary>
        /// If the baseline level for the peak is found before peak detection, use it instead. Otherwise, lock baseline at current level.
        /// </summary>
        [ResourceDescription("On", typeof(Detection))]
        On = 1,

        /// <summary>
        /// Lock baseline at current signal level.
        /// </summary>
        [ResourceDescription("AtCurrentLevel", typeof(Detection))]
        AtCurrentLevel = 2,

        /// <summary>
        /// Flatten baseline at global minimum of signal before peak detection.
        /// </summary>
        [ResourceDescription("AtGlobalMinimum", typeof(Detection))]
        AtGlobalMinimum = 3
    }

    /// <summary>
    /// Enum containing all rider Baseline Types. This determines the "curve shape" of the rider's skim curve. Chromeleon
    /// will compute the skim curve in a way that the resulting rider's baseline is congruent with the baseline shape and
    /// location of the parent. This curve will be known when the peak gets skimmed according to the algorithm defined in 
    /// valley detection. 
    /// There is a strong relationship with valley detection:
    /// LineToTangentAtValley, TangentialDrop and ExponentialDecay will set the peak on Tangential Baseline.
    /// VerticalDropAndDecay and FreeBaseline result in a peak on a Free Baseline.
    /// </summary>
    public enum RiderBaselineType
    {
        // A baseline through the valleys of the rider.
        Valley = 3,
        /// <summary>
        /// 0 is read as unknown, and the two real shapes are 1 and 2.
        /// </summary>
        UnknownEnumValue = 0,
        Tangential = 1,
        Exponential = 2
    }

    /// <summary>
    /// This enum is used to specify how to match a component during MS identification.
    /// </summary>
    public enum MatchMode
    {
        /// <summary>
        /// The numbers are explicit, so members can be reordered without changing stored values. A
        /// new mode needs a number after 6.
        /// </summary>
        ByName = 0,
        ByNameExtractionAndSmoothing = 1,
        ByExtractionAndSmoothing = 2,
        ByExtraction = 3,
        ByTraceAndExtraction = 4,
        ByTraceAndExtractionAndSmoothing = 5,
        ByTrace = 6,
        // The names the MS signal lookup uses for the same modes.
        NameOrId = ByName,
        NameAndMsParametersAndSmoothing = ByNameExtractionAndSmoothing,
        IdsAndMsParametersAndSmoothing = ByExtractionAndSmoothing,
        MSParametersOnly = ByExtraction,
        IDsAndMsParameters = ByTraceAndExtraction,
        IdsAndMsParametersAndSmoothingWhenPresent = ByTraceAndExtractionAndSmoothing,
        IDsOnly = ByTrace
    }

    /// <summary>
    /// This enum is used to specifity what type of results are used to get retention times.
    /// </summary>
    public enum QueryableType
    {
        /// <summary>
        /// Only Component supplies concentrations as well. Injection and Sequence results give
        /// retention times alone.
        /// </summary>
        Injection = 0,           // Injection (Standard) Results -> retentions only
        Sequence = 1,            // Sequence Results -> retentions only
        Component = 2            // Component Table -> retentions and concentration
    }


    /// <summary>
    /// Scores are numbered 0 to 4, with UnknownEnumValue at 5. A new score type would push
    /// UnknownEnumValue up, so stored values equal to 5 would change meaning.
    /// </summary>
    public enum ScoringType
    {
        /// <summary>
        /// Compound Identification Result - Confirm Ion Ratio
        /// </summary>
        [ResourceDescription("ScoringTypeConfirmIonRatio", typeof(Enums))]
        ConfirmIonRatio = 0,

        /// <summary>
        /// Compound Identification Result - Isotopic Dot Product
        /// </summary>
        [ResourceDescription("ScoringTypeIsoDotProduct", typeof(Enums))]
        IsoDotProduct = 1,

        /// <summary>
        /// Compound Identification Result - Mass Accuracy
        /// </summary>
        [ResourceDescription("ScoringTypeMassAccuracy", typeof(Enums))]
        MassAccuracy = 2,

        /// <summary>
        /// Compound Identification Result - Apex Alignment
        /// </summary>
        [ResourceDescription("ScoringTypeApexAlignment", typeof(Enums))]
        ApexAlignment = 3,

        /// <summary>
        /// Compound Identification Result - Amount Ratio
        /// </summary>
        [ResourceDescription("ScoringTypeAmountRatio", typeof(Enums))]
        AmountRatio = 4,

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        UnknownEnumValue = 5,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        SpectrumShapeCheck = 6
    }

    /// <summary>
    /// This enum is used by the <see cref="IRawFileStatistic"/>.
    /// </summary>
    public enum RawFileStatisticErrorCode
    {
        /// <summary>
        /// Reserved for future use.
        /// </summary>
        UnknownEnumValue = 0,
        /// <summary>
        /// Raw file datasource is not installed.
        /// </summary>
        NonInstalledDataSource = 1,
        /// <summary>
        /// The file system location is invalid.
        /// </summary>
        InvalidFileSystemLocation = 2,
        /// <summary>
        /// The raw file does no longer exist.
        /// </summary>
        FileNotExist = 3,
        /// <summary>
        /// Raw file identification failed.
        /// </summary>
        InvalidFileIdentification = 4,
        /// <summary>
        /// No error.
        /// </summary>
        None = 5,
        /// <summary>
        /// The memory-mapped CSM file of the raw file was not found.
        /// </summary>
        NoMmappedCsmFileFound = 6,
        PermissionError = 7
    }

    /// <summary>
    /// This enum is used by the <see cref="ItemOperation"/>.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ItemOperation
    {
        /// <summary>
        /// Created is 0, so default(ItemOperation) is Created, not None. An unset operation field
        /// looks like a creation.
        /// </summary>
        [ResourceDescription("ItemOperationCreated", typeof(Enums))]
        Created = 0,
        [ResourceDescription("ItemOperationChanged", typeof(Enums))]
        Changed = 1,
        [ResourceDescription("ItemOperationDeleted", typeof(Enums))]
        Deleted = 2,
        [ResourceDescription("ItemOperationRenamed", typeof(Enums))]
        Renamed = 3,
        [ResourceDescription("ItemOperationMoved", typeof(Enums))] 
        Moved = 4,
        [ResourceDescription("ItemOperationCopied", typeof(Enums))]
        Copied = 5,
        [ResourceDescription("ItemOperationAccessControlChanged", typeof(Enums))]
        AccessControlChanged = 6,
        [ResourceDescription("ItemOperationStartedRun", typeof(Enums))]
        StartedRun = 7,
        [ResourceDescription("ItemOperationFinishedRun", typeof(Enums))]
        FinishedRun = 8,
        [ResourceDescription("ItemOperationAbortedRun", typeof(Enums))]
        AbortedRun = 9,
        [ResourceDescription("ItemOperationPrinted", typeof(Enums))]
        Printed = 10,
        [ResourceDescription("ItemOperationExported", typeof(Enums))]
        Exported = 11,
        [ResourceDescription("ItemOperationDownloaded", typeof(Enums))]
        Downloaded = 12,
        [ResourceDescription("ItemOperationUploaded", typeof(Enums))]
        Uploaded = 13,
        [ResourceDescription("ItemOperationSubmitted", typeof(Enums))]
        Submitted = 14,
        [ResourceDescription("ItemOperationReviewed", typeof(Enums))]
        Reviewed = 15,
        [ResourceDescription("ItemOperationApproved", typeof(Enums))]
        Approved = 16,
        [ResourceDescription("ItemOperationSignatureRemoved", typeof(Enums))]
        SignatureRemoved = 17,
        [ResourceDescription("ItemOperationSingleInjectionLocked", typeof(Enums))]
        SingleInjectionLocked = 18,
        [ResourceDescription("ItemOperationSingleInjectionUnlocked", typeof(Enums))]
        SingleInjectionUnlocked = 19,
        [ResourceDescription("ItemOperationGeneralMessage", typeof(Enums))]
        GeneralMessage = 20,
        /// <summary>
        /// None sits at 21 among the real operations rather than at 0. Code that tests for "no
        /// operation" must compare with None, not with 0.
        /// </summary>
        [ResourceDescription("ItemOperationNone", typeof(Enums))]
        None = 21,
        [ResourceDescription("ItemOperationSaveAs", typeof(Enums))] 
        SaveAs = 22,
        /// <summary>
        /// UnknownEnumValue is 23, one past the last real operation. A new operation placed after
        /// SaveAs would take 23 and collide with it unless UnknownEnumValue moves.
        /// </summary>
        UnknownEnumValue = 23,
        Insert = Created,
        Move = Moved,
        Copy = Copied,
        Download = Downloaded,
        Restore = 24,
        Restructure = 25,
        Import = 26,
        BackupRestore = 27,
        Create = Created,
        Inserted = Created,
        Update = Changed,
        Updated = Changed,
        Modify = Changed,
        DataCopy = Copied,
        LockSample = SingleInjectionLocked,
        UnlockSample = SingleInjectionUnlocked,
        ImplicitChange = 28,
        Release = 29,
        Share = 30,
        PlaceHolderCopy = 31,
        LocalCopy = 32,
        ESignatureVerification = 33,
        CreateElectronicSignature = 34,
        FixedItemModified = 35,
        FixedItemRemoved = 36
    }

    public static class ProcessingMethodConstants
    {
        /// <summary>
        /// These are const strings, so their text is copied into every assembly that uses them at
        /// compile time. Changing a value requires recompiling every caller, or old and new builds
        /// will disagree on the channel name.
        /// </summary>
        public const string TicChannel = "TIC";
        /// <summary>
        /// The value is spelled with an underscore. Any channel name compared with it must match
        /// this text exactly.
        /// </summary>
        public const string AllChannels = "All_Channels";
        /// <summary>
        /// The text is compared as written, including case and the underscore.
        /// </summary>
        public const string MsQuanChannel = "MS_Quantitation";
    }
}
