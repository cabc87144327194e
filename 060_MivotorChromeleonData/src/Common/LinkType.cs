/*
 * Enumerations for links between items: how a link addresses its target, what role it plays, and
 * how strongly it binds. Many members are aliases that share the numeric value of a primary
 * member. A switch cannot have a case for both names, and converting such a value back to a name
 * may yield either.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    public enum LinkType
    {
        RelativeUrl = 0,
        Id = 1,
        AbsoluteUrl = 2,
        /// <summary>
        /// All aliases below map onto 0, 1 or 2, so none shares UnknownEnumValue's 3.
        /// </summary>
        UnknownEnumValue = 3,
        // Names the item mappers use for the same kinds.
        URL = RelativeUrl,
        Data = RelativeUrl,
        Callout = RelativeUrl,
        Application = AbsoluteUrl,
        Item = Id,

        // Names the processing method objects check their links by: links to items by id, and URLs.
        Link = Id,
        Reference = Id,
        /// <summary>
        /// Strong here equals RelativeUrl, value 0, and is unrelated to ReferenceStrength.Strong,
        /// which is 1.
        /// </summary>
        Strong = RelativeUrl
    }

    public enum LinkUsage
    {
        SampleProcessingMethod = 0,
        SampleInstrumentMethod = 1,
        StandardMethodAssociatedISTDComponent = 2,
        RetentionReferenceComponent = 3,
        /// <summary>
        /// No usage has value 4; the numbering jumps from 3 to 5.
        /// </summary>
        ComponentReferenceSpectrum = 5,
        ScreeningSpectraLibrary = 6,
        ComponentCalibrationComponent = 7,
        SequenceDefinitionInstrumentMethod = 8,
        SequenceDefinitionProcessingMethod = 9,
        SequenceDefinitionReportDefinition = 10,
        SequencePreferredReportDefinition = 11,
        SequencePreferredDataPresentationLayout = 12,
        SequenceDefinitionDataPresentationLayout = 13,
        GlobalCalibrationSequence = 14,
        SequenceDefinitionSpectralLibrary = 15,
        QueryPreferredReportDefinition = 16,
        QueryPreferredDataPresentationLayout = 17,
        // Names the item mappers use for the same usages.
        ProcessingMethod = SampleProcessingMethod,
        ContainsProcessingMethod = SampleProcessingMethod,
        /// <summary>
        /// InstrumentMethod equals SampleInstrumentMethod (1), not
        /// SequenceDefinitionInstrumentMethod (8).
        /// </summary>
        InstrumentMethod = SampleInstrumentMethod,
        ContainsInstrumentMethod = SampleInstrumentMethod,
        PreferredReport = SequencePreferredReportDefinition,
        /// <summary>
        /// ReportDefinition here equals SequencePreferredReportDefinition (11), not
        /// SequenceDefinitionReportDefinition (10).
        /// </summary>
        ReportDefinition = SequencePreferredReportDefinition,
        PreferredLayout = SequencePreferredDataPresentationLayout,
        /// <summary>
        /// PlotLayout equals SequencePreferredDataPresentationLayout (12), not
        /// SequenceDefinitionDataPresentationLayout (13).
        /// </summary>
        PlotLayout = SequencePreferredDataPresentationLayout,

        // Names the processing method objects write and read their links under (the same link by each name).
        RetentionReference = RetentionReferenceComponent,
        ReferenceCompForRetentionOffset = RetentionReferenceComponent,
        ComponentMethod = StandardMethodAssociatedISTDComponent,
        ISTDAssigned = StandardMethodAssociatedISTDComponent,
        ReferenceSpectrum = ComponentReferenceSpectrum,
        ReferenceComponentSpectrumAssigned = ComponentReferenceSpectrum,
        SpectraLibrary = ScreeningSpectraLibrary,
        CDSScreeningLibraryDataLink = ScreeningSpectraLibrary,
        Calibration = ComponentCalibrationComponent,
        CalibrationComponentBySameName = ComponentCalibrationComponent,
        /// <summary>
        /// Calibration, CalibrationComponentBySameName and CalibrationDetectionComponent all hold
        /// value 7, the same as ComponentCalibrationComponent.
        /// </summary>
        CalibrationDetectionComponent = ComponentCalibrationComponent,
        LinkToFixedCalibrationSequence = GlobalCalibrationSequence,
        FixedInjectionSequenceLink = GlobalCalibrationSequence
    }

    /// <summary>
    /// Only two strengths exist; Soft and Hard add no third value, they equal Weak (0) and Strong
    /// (1).
    /// </summary>
    public enum ReferenceStrength
    {
        Weak = 0,
        Strong = 1,
        Soft = Weak,
        Hard = Strong,
    }
}
