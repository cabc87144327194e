namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Numeric values are exchanged with the server and must not be renumbered.
    /// </summary>
    public enum ItemTypeId
    {
        None = 0,
        RootItem = 1,
        SubFolder = 2,
        DataSource = 3,
        Sequence = 4,
        Injection = 5,
        /// <summary>
        /// No member uses the value 6; do not reuse it for a new type.
        /// </summary>
        DataSourceHost = 7,
        ProcessingMethod = 8,
        Component = 9,
        InstrumentMethod = 10,
        ReportDefinition = 11,
        SpectraLibrary = 12,
        LibrarySpectrum = 13,
        Signal = 14,
        Chromatogram = 15,
        DetectionSetting = 16,
        ReferenceSpectrum = 17,
        UnidentifiedPeakGroup = 18,
        Procedure = 19,
        SequenceDefinition = 20,
        SequenceLayout = 21,
        AssociatedInstrument = 22,
        AssociatedFile = 23,
        ProcedureSample = 24,
        DataPresentationLayout = 25,
        SpectralField = 26,
        AuditTrail = 27,
        SmartDetectionSetting = 28,
        InjectionQuery = 29,
        SystemSuitabilityTest = 30,
        ElectronicReport = 31,
        ElectronicInjectionReport = 32,
        MSRawItem = 33,
        CustomRawItem = 34,
        /// <summary>
        /// Placed far above the real range so new item types can be appended without colliding with
        /// it.
        /// </summary>
        // Further names the data items use for the same types.
        Invalid = None,
        Unknown = None,
        // Names the Chromeleon 6 data access gives the same types: a report's layout (its source),
        // a sequence's signatures (an electronic report), a spectral library entry, no type.
        ReportSource = DataPresentationLayout,
        ElectronicSignature = ElectronicReport,
        cidSpectralLibraryEntry = LibrarySpectrum,
        Empty = None,
        Folder = SubFolder,
        DataVault = DataSource,
        InjectionSpec = Injection,
        DataVaultServer = DataSourceHost,
        Instrument = DataSourceHost,
        ProcessingInstruction = ProcessingMethod,
        ReportTemplate = ReportDefinition,
        SpectralLibrary = SpectraLibrary,
        AssociatedInjection = AssociatedFile,
        DataPresentation = DataPresentationLayout,
        MSRawFile = MSRawItem,
        RawItem = CustomRawItem,
        // Names the processing method objects give the simple items of their smart detection settings and reference spectra.
        ProcessingMethodSmartDetectionSetting = SmartDetectionSetting,
        Spectrum = ReferenceSpectrum,
        // Item types 020's scheduler names: audit trail templates, charts, smart startup items
        // and equilibrations.
        AuditTrailPrintTemplate = 70,
        AuditTrailReportTemplate = 71,
        Chart = 72,
        SmartX = 73,
        SmartXInstrument = 74,
        Equilibration = 75,
        // Types that have no rows of their own in a data vault.
        SignalView = 35,
        PvmFolder = 36,
        JobHistory = 37,
        ProcedureChildFolderItem = 38,
        InstrumentAuditTrail = 39,
        EWorkflow = 40,
        ViewSetting = 41,
        // Instrument configuration items of the older data system (its system types and
        // connections) and the directories of its backup archives.
        SysType = 42,
        SysConn = 43,
        RootDir = 44,
        SequencesGroup = 45,
        MethodsGroup = 46,
        InstrumentMethodsGroup = 47,
        ReportsGroup = 48,
        ReportTemplatesGroup = 49,
        LayoutsGroup = 50,
        ViewsGroup = 51,
        ScriptsGroup = 52,
        LibrariesGroup = 53,
        ResultsGroup = 54,
        PublicChromatogramFilterGroup = 55,
        InstrumentSetsGroup = 56,
        InstrumentSetsVirtualGroup = 57,
        InstrumentSetsArchive = 58,
        InstrumentConfigurationRoot = 59,
        InjectionDirectory = 60,
        // The folder an instrument keeps its reports in (no vault item has this type).
        InstrumentReportsFolder = 61,
        // A calculation step below an injection report (no vault item has this type).
        CalculationStep = 62,
        SequenceDataItem = Sequence,
        /// <summary>Matches no stored item (an IN list that must not be empty).</summary>
        NoIdTypeId = 999,
        UnknownEnumValue = 1000,
        // The method a smart start-up runs.
        StartupMethod = 77,
        // Item types the data browser's filters name (038) that no item of this build has: shortcuts,
        // file documents and other files, the recycle bin as an item of its own, PCI devices.
        ShortcutItem = 63,
        FileDocumentItem = 64,
        GenericFileItem = 65,
        RecycleBinItem = 66,
        PciDevice = 67,
        // An eluotropic series of solvents (the eWorkflow editor names it among the method types; no vault item has this type).
        EluotropicSeries = 78
    }
}
