// Stands in for the enumerations of the version 6 type library (CM6SDKLib) that the processing
// method (.qnt) mapping of part 035 names: panes and columns of the method's tables, peak table
// columns, detection parameters, calibration, retention, spectra matching and suitability tests.
// Values are numbered in the order listed; some names are aliases of others.
namespace CM6SDKLib
{
    public enum CmQntPane
    {
        AmountTable = 0,
        calibration_table = 1,
        CalibrationTable = 2,
        component_sst = 3,
        DetectionSettings = 4,
        dispersion = 5,
        integration = 6,
        MS = 7,
        MSTracking = 8,
        NistScreening = 9,
        peak_component = 10,
        peak_table = 11,
        PeakTable = 12,
        PeakTrackingTable = 13,
        recalibration = 14,
        SystemSuitabilityTestTable = 15,
        UV = 16,
        WhichPane = 17,
    }

    public enum CmQntPeakTableColumn
    {
        amount = 0,
        Area = 1,
        area = 2,
        CalCurvePointX = 3,
        CalCurvePointY = 4,
        CalCurvePointYAdjusted = 5,
        CalCurveYIntercept = 6,
        component_name = 7,
        component_number = 8,
        dispersion = 9,
        FinalAmount = 10,
        Height = 11,
        LevelAmount = 12,
        LevelTitle = 13,
        LevelUnit = 14,
        peak_height = 15,
        PeakAmount = 16,
        PeakName = 17,
        RefAmountMethod = 18,
        RefBasePeak = 19,
        RefBElutedAmount = 20,
        RefComment = 21,
        RefComponentType = 22,
        RefConditionConnection = 23,
        RefFactor = 24,
        RefGroupNumber = 25,
        RefIntegerCount = 26,
        RefIsConditionFiveExecuted = 27,
        RefIsConditionFourExecuted = 28,
        RefIsConditionOneExecuted = 29,
        RefIsConditionThreeExecuted = 30,
        RefIsConditionTwoExecuted = 31,
        RefKovatsIndex = 32,
        RefMassFragToleranceUnit = 33,
        RefMatchAccuracy = 34,
        RefMatchType = 35,
        RefMsFilterCondition = 36,
        RefMsMonitorTimes = 37,
        RefMsThreshold = 38,
        RefMz1 = 39,
        RefMz2 = 40,
        RefMz3 = 41,
        RefMz4 = 42,
        RefMz5 = 43,
        RefMz6 = 44,
        RefMz7 = 45,
        RefMzTol = 46,
        RefNoise = 47,
        RefPrevRTAbsWindow = 48,
        RefPrevRTRelWindow = 49,
        RefQuantifierMzLeftCut = 50,
        RefQuantifierMzRightCut = 51,
        RefRtAbsoluteRange = 52,
        RefRTAlgorithm = 53,
        RefRtRelativeRange = 54,
        RefSpectrumMatchThreshold = 55,
        RefTotalIon = 56,
        retention_time = 57,
        RetIndex = 58,
        RetTime = 59,
        run_in_progress_area = 60,
        run_in_progress_retention_time = 61,
        signal_to_noise = 62,
        Statistics = 63,
        UNDEFINED = 64,
        units = 65,
        UserDefinedColumn = 66,
        WindowLeft = 67,
        WindowRight = 68,
    }

    public enum CmQntCalibrationColumn
    {
        calibration_points = 0,
        Comment = 1,
        component_name = 2,
        component_number = 3,
        Condition = 4,
        Dilution = 5,
        equation_type = 6,
        fit = 7,
        Identification = 8,
        IdentificationNumber = 9,
        InjectionComment = 10,
        IstdAmount = 11,
        Level = 12,
        levels = 13,
        Name = 14,
        no_amount_points = 15,
        NumberingControlType = 16,
        origin = 17,
        Position = 18,
        reference_component = 19,
        ReplicateId = 20,
        Spikegroup = 21,
        TimeInFraction = 22,
        UNDEFINED = 23,
        units = 24,
        Volume = 25,
        Weight = 26,
    }

    public enum CmQntSSTColumn
    {
        actual_number_plates_contributed = 0,
        actual_peak_area = 1,
        actual_plate_number = 2,
        actual_retention_time = 3,
        asymmetry_factor = 4,
        capacity_factor = 5,
        Channel = 6,
        component_name = 7,
        component_number = 8,
        Condition_Aggregation = 9,
        Condition_Operator = 10,
        Condition_Precision = 11,
        Condition_RefValue = 12,
        Condition_TestValue = 13,
        FailAction = 14,
        IncomputableInterpretation = 15,
        Injection_NumberingControl = 16,
        Injection_Specification = 17,
        Message = 18,
        Name = 19,
        Peak = 20,
        peak_height = 21,
        peak_width = 22,
        resolution = 23,
        Result = 24,
        signal_to_noise = 25,
    }

    public enum CmQntDetectionSettingColumn
    {
        Channel = 0,
        minimum_peak_area = 1,
        minimum_peak_height = 2,
        Parameter = 3,
        polarity = 4,
        RetentionTime = 5,
        RetentionTimeWindow = 6,
        threshold = 7,
        Value = 8,
    }

    public enum CmPeakTabColType
    {
        cmPeakTabColTypeCalCoefficients = 0,
        cmPeakTabColTypeCalType = 1,
        cmPeakTabColTypeIntegration = 2,
        cmPeakTabColTypeKovatsIndex = 3,
        cmPeakTabColTypeLeftLimit = 4,
        cmPeakTabColTypePeakType = 5,
        cmPeakTabColTypeResponseFactor = 6,
        cmPeakTabColTypeRetentionIndex = 7,
        cmPeakTabColTypeRetTime = 8,
        cmPeakTabColTypeRetTimeWindow = 9,
        cmPeakTabColTypeRightLimit = 10,
        CONSTVAL = 11,
    }

    public enum CmDetectionParamType
    {
        CmDualWavelengthChannel = 0,
        CmDualWavelengthChannelEnd = 1,
        CmDualWavelengthChannelStart = 2,
        CmEndShoulderDetection = 3,
        CmFrontShoulderDetection = 4,
        CmHorizontalBaseline = 5,
        CmPeakDetAmountReject = 6,
        CmPeakDetAreaSlope = 7,
        CmPeakDetectionHook = 8,
        CmPeakDetHalfWidthSlope = 9,
        CmPeakDetHeightSlope = 10,
        CmPeakDetNegPeakReject = 11,
        CmPeakDetPeakSlopeSensitivity = 12,
        CmPeakDetPeakStopSlopeSensitivity = 13,
        CmPeakDetSlopeValley = 14,
        CmPeakDispersionCorrectionFactor = 15,
        CmPeakMerge = 16,
        CmPeakNoDetInterval = 17,
        CmPeakPurityHighLimit = 18,
        CmPeakPurityLowLimit = 19,
        CmPeakShoulderDetection = 20,
        CmPeakShoulderDetectionTRatio = 21,
        CmPeakTimeWidth = 22,
        CmQuadraticBaseline = 23,
        CmUnknownParamType = 24,
        CmValleyShifting = 25,
        CmXtendedPeakDetAmountReject = 26,
    }

    public enum CmCalMethod
    {
        CmCalMethod_AmPerRF = 0,
        CmCalMethod_Factor = 1,
        CmCalMethod_Halog = 2,
        CmCalMethod_RelFactor = 3,
        CmCalMethod_RelTable = 4,
        CmCalMethod_RFPerAm = 5,
        cmCalMethodExternal = 6,
    }

    public enum CmCalCurveFitting
    {
        CmCalCurveFitting_Linear = 0,
        CmCalCurveFitting_Quadratic = 1,
        cmCalCurveFittingDirectAmount = 2,
    }

    public enum CmCalType
    {
        cmCalTypeCubic = 0,
        cmCalTypeCubicSpline = 1,
        cmCalTypeCubicWithOffset = 2,
        cmCalTypeExponential = 3,
        cmCalTypeLinear = 4,
        cmCalTypeLinearWithOffset = 5,
        cmCalTypePointToPoint = 6,
        cmCalTypeQuadratic = 7,
        cmCalTypeQuadraticWithOffset = 8,
    }

    public enum CmCalWeight
    {
        cmCalWeightConcentration = 0,
        cmCalWeightConcentrationSquared = 1,
        cmCalWeightExternal = 2,
        cmCalWeightNone = 3,
        cmCalWeightResponse = 4,
        cmCalWeightResponseSquared = 5,
        cmCalWeightUserSpecified = 6,
    }

    public enum CmPeakType
    {
        cmPeakTypeExternalStandardPeak = 0,
        cmPeakTypeInternalStandardPeak = 1,
        cmPeakTypeListPeak = 2,
        cmPeakTypePeak = 3,
        cmPeakTypeSurrogateStandard = 4,
        cmPeakTypeUnknown = 5,
    }

    public enum CmIntType
    {
        cmIntTypeAuto = 0,
        cmIntTypeAutoskim = 1,
        cmIntTypeEnhanced = 2,
        cmIntTypeForcedValley = 3,
        cmIntTypeProNTADA = 4,
    }

    public enum CmPeakMatch
    {
        cmPeakMatchByAnyPeak = 0,
        cmPeakMatchByExactPeak = 1,
        cmPeakMatchByLargerPeak = 2,
        cmPeakMatchByNeighbourPeak = 3,
        cmPeakMatchBySmallerPeak = 4,
    }

    public enum CmWindowInterp
    {
        cmWindowInterpAbsolute = 0,
        cmWindowInterpRelative = 1,
    }

    public enum CmRetTimeType
    {
        cmRetTimeTypeAbsolute = 0,
        cmRetTimeTypePercent = 1,
        cmRetTimeTypeRelative = 2,
    }

    public enum CmRecentRetTimeMode
    {
        cmRecentRetTimeModeAverage = 0,
        cmRecentRetTimeModeCenter = 1,
        cmRecentRetTimeModeOff = 2,
    }

    public enum CmRefInjVolMode
    {
        CmRefInjVolMode_Manual = 0,
        CmRefInjVolMode_Sample = 1,
    }

    public enum CmStandardMethod
    {
        cmStandardMethodNoneAreaExtStd = 0,
        cmStandardMethodNoneAreaIntStd = 1,
        cmStandardMethodNoneAreaSurrogate = 2,
        cmStandardMethodNoneHeightIntStd = 3,
        cmStandardMethodNoneHeightSurrogate = 4,
        cmStandardMethodRfAreaIntStd = 5,
        cmStandardMethodRfAreaSurrogate = 6,
        cmStandardMethodRfHeightIntStd = 7,
        cmStandardMethodRfHeightSurrogate = 8,
    }

    public enum CmSpcMatchType
    {
        CmSpcMatchType_Absolute = 0,
        CmSpcMatchType_City_Block = 1,
        CmSpcMatchType_Euclidean = 2,
        CmSpcMatchType_MinMax = 3,
        cmSpcMatchTypeAFactorInverse = 4,
        cmSpcMatchTypeDifference = 5,
        cmSpcMatchTypeIdentical = 6,
        cmSpcMatchTypeSimilarity = 7,
    }

    public enum CmSpcDerivType
    {
        cmSpcDerivTypeFirst = 0,
        cmSpcDerivTypeOriginal = 1,
        cmSpcDerivTypeSecond = 2,
        CmSpcDerivType_None = cmSpcDerivTypeOriginal,
        CmSpcDerivType_First = cmSpcDerivTypeFirst,
        CmSpcDerivType_Second = cmSpcDerivTypeSecond,
    }

    public enum CmBkgSubtractionMode
    {
        CmBkgSubtractionMode_Automatic = 0,
        CmBkgSubtractionMode_Manual = 1,
    }

    public enum CmFormattedMSData
    {
        CmFMS_1_MASSPEAKS = 0,
        CmFMS_2_MASSPEAKS = 1,
        CmFMS_3_MASSPEAKS = 2,
        CmFMS_FILTER = 3,
    }

    public enum CmSSTAggregateFunction
    {
        AF_AVERAGE = 0,
        AF_CV = 1,
        AF_MAXIMUM = 2,
        AF_MEAN = 3,
        AF_MEDIAN = 4,
        AF_MINIMUM = 5,
        AF_STAT_RSD = 6,
        AF_STAT_STD = 7,
    }

    public enum CmSSTFailAction
    {
        fo_Abort = 0,
        fo_Continue = 1,
    }

    public enum CmSSTPeakConditionType
    {
        pc_AVERAGE = 0,
        pc_EXTREMUM = 1,
        pc_NAME = 2,
        pc_NUMBER = 3,
    }

    public enum CmSSTPredicateOp
    {
        tc_CONTAINS = 0,
        tc_ENDSWITH = 1,
        tc_EQUAL = 2,
        tc_GREATER = 3,
        tc_GREATEROREQUAL = 4,
        tc_IBETWEEN = 5,
        tc_LESS = 6,
        tc_LESSOREQUAL = 7,
        tc_NONEQUAL = 8,
        tc_NOTCONTAINS = 9,
        tc_STARTSWITH = 10,
        tc_XBETWEEN = 11,
    }

    public enum CmSSTSampleConditionType
    {
        tc_ALLSAMPLES = 0,
        tc_SMPNUMBER = 1,
        tc_SMPPOSITION = 2,
        tc_SMPPROPERTY = 3,
        tc_SMPTYPE = 4,
        tc_USER_DEFINED = 5,
    }
}
