// Stands in for the enumerations of the version 6 data system's COM type library (CM6SDKLib, no
// registry serves it). The callers name some values in more than one way; such names are aliases
// of one value here.
namespace CM6SDKLib
{
    /// <summary>Kinds of objects in a data source (the moniker type prefixes) and of archive group folders.</summary>
    public enum CmDirType
    {
        cmDirType_NIL = 0,
        cmDirType_DSN = 1,
        cmDirType_DIR = 2,
        cmDirType_SEQ = 3,
        cmDirType_PGM = 4,
        cmDirType_QNT = 5,
        cmDirType_RDF = 6,
        cmDirType_LSP = 7,
        cmDirType_LIB = 8,
        cmDirType_RAW = 9,
        cmDirType_D3D = 10,
        cmDirType_SMP = 11,
        cmDirType_CHM = 12,
        cmDirType_SLG = 13,
        cmDirType_PAN = 14,
        cmDirType_WSP = 15,
        cmDirType_HST = 16,
        cmDirType_HDF = 17,
        cmDirType_QRF = 18,
        cmDirType_DSI = 19,
        cmDirType_SOR = 20,
        cmDirType_MET = 21,
        cmDirType_XRW = 22,
        cmDirType_RTG = 23,
        cmDirType_A3D = 24,

        // Channel lists of a sample that are named by their channel.
        DD_IDX_AUTOMATION = 30,
        DD_IDX_PULSE_LIST = 31,
        DD_IDX_PULSE_WAVEFORM_LIST = 32,
        DD_IDX_LABEL_LIST = 33,

        // Folders of a backup archive's catalogue.
        cmPublicDirectory = 100,
        cmPublicSequencesDir = 101,
        cmPublicMethodsDir = 102,
        cmPublicInstMethodsDir = 103,
        cmPublicReportsDir = 104,
        cmPublicLayoutsDir = 105,
        cmPublicViewsDir = 106,
        cmPublicScriptsDir = 107,
        cmPublicLibrariesDir = 108,
        cmPublicHdCopyDir = 109,
        cmPublicChromatogramFiltersDir = 110,
        cmResultsDir = 111,
        cmInjectionsDir = 112,
        cmModulesDir = 113,
        cmModulesTemplatesDir = 114,
        cmModulesVirtualGroupDir = 115,
        cmModulesArchiveDir = 116,

        // Other names of the same kinds.
        cm_dir_data_source = cmDirType_DSN,
        cm_dir_report_definition = cmDirType_RDF,
        cm_dir_sor_file = cmDirType_SOR,
        CM_DIR_TYPE_SOR_FILE = cmDirType_SOR,
        dtReport = cmDirType_SOR,
        CmDirSpecLib = cmDirType_LIB,
        cmLCSpecLib = cmDirType_LIB,
        CmMountLIB = cmDirType_LIB,
        CmSample = cmDirType_SMP,
        DirTypeSample = cmDirType_SMP,
        DirTypeInjection = cmDirType_SMP,
        DirTypeChromatogram = cmDirType_CHM,
        cmVRawDataDir = cmDirType_RAW,
        DD_IDX_AUDIT = cmDirType_SLG,
        cmSAM_TYPE = cmDirType_QRF,
        cmDirTypeData = cmDirType_QRF,
    }

    public enum CmSampleType
    {
        sample_type_unknown = 0,
        sample_type_standard = 1,
        sample_type_blank = 2,
        sample_type_QC = 3,
        sample_type_audit = 4,
        sample_type_wkenv = 5,
        sample_type_ws = 6,
        sample_type_system_suit = 7,
        sample_type_calibration = 8,
        sample_type_bracket = 9,
        sample_type_system_peak = 10,

        cmUnknown = sample_type_unknown,
        cmStandard = sample_type_standard,
        cmBlank = sample_type_blank,
        cmBlankRun = sample_type_blank,
        cmCheckStandard = sample_type_QC,
        cmCalibration = sample_type_calibration,
        cmBracket = sample_type_bracket,
        cmSystemPeak = sample_type_system_peak,
    }

    public enum CmSampleStatus
    {
        CmsampleOutstanding = 0,
        CmsampleRunning = 1,
        CmsampleCompleted = 2,
        CmsampleSkipped = 3,
    }

    /// <summary>Signature levels in order: each level implies the ones before it.</summary>
    public enum CmSignStatus
    {
        cm_csign_invalid = 0,
        CM_SIG_STAT_SUBMITTED = 1,
        CM_SIG_STAT_REVIEWED = 2,
        CM_SIG_STAT_APPROVED = 3,
    }

    /// <summary>Types of user-defined sample columns.</summary>
    public enum CmUserDefColType
    {
        cmUserDefColTypeString = 0,
        cmUserDefColTypeInt = 1,
        cmUserDefColTypeFloat = 2,
        cmUserDefColTypeDate = 3,
        cmUserDefColTypeTime = 4,
        cmUserDefColTypeDateAndTime = 5,
        cmUserDefColTypeList = 6,

        CM_STRING_COL_TYPE = cmUserDefColTypeString,
        cm_udc_string = cmUserDefColTypeString,
        CM_INTEGER_COL_TYPE = cmUserDefColTypeInt,
        CM_FLOAT_COL_TYPE = cmUserDefColTypeFloat,
        CM_DATE_COL_TYPE = cmUserDefColTypeDate,
        CM_TIME_COL_TYPE = cmUserDefColTypeTime,
        CM_DATETIME_COL_TYPE = cmUserDefColTypeDateAndTime,
        CM_ENUM_COL_TYPE = cmUserDefColTypeList,
    }

    public enum CmAuditLevel
    {
        CM_AD_LEVEL_VP = 1,
        CM_AD_LEVEL_WARNING = 2,
        CM_AD_LEVEL_INFORMATION = 3,
        CM_AD_LEVEL_NONE = 4,
        CM_AD_LEVEL_VP_MASK = 0x11,
        CM_AD_LEVEL_WARNING_MASK = 0x12,
        CM_AD_LEVEL_INFORMATION_MASK = 0x13,
        CM_AD_LEVEL_NONE_MASK = 0x14,
    }

    /// <summary>Bits of an audit message's type.</summary>
    [System.Flags]
    public enum CmAuditMessageType
    {
        CM_AD_NONE = 0,
        CM_AD_COMMAND = 1,
        CM_AD_PRECONDITION_COMMAND = 2,
        CM_AD_CURVED_GRADIENT_COMMAND = 4,
    }

    public enum CmAuditMessageCm7Category
    {
        Other = 0,
        SmLoaded,
        EcCommand,
        EcStateChange,
        FractionCollection,
        DdError,
        PeakDetection,
        SysController,
        DdNo,
        FileSave,
        ExecutionConfirm,
        ExecutionWarning,
        Precondition,
        AcqSample,
        NoConnection,
        DdRetry,
        PhoSave,
        Scan,
        MsIons,
        Uv,
        InformationWithProperty,
        DelayedAction,
        EmpowerInformation,
        MsParameters,
        MsWaveform,
        InjectionTrayDescription,
        FractionTrayDescription,
    }

    /// <summary>How a raw data object reads its points.</summary>
    public enum CmRawDataReadMode
    {
        TimeSignalPairs = 0,
        cmReadImmediately = 1,
    }

    public enum CmOverwriteMode
    {
        cm_ovr_Skip = 0,
        cm_ovr_Overwrite = 1,
    }

    /// <summary>Which blank run a processing method subtracts.</summary>
    public enum CmBlankRunSubtractMode
    {
        CmBlankRunSubtract_None = 0,
        CmBlankRunSubtract_Given = 1,
        CmBlankRunSubtract_Latest = 2,

        cmSpecifyInjection = CmBlankRunSubtract_Given,
        cmMostRecentInjection = CmBlankRunSubtract_Latest,
    }
}
