// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): the
// value sets of the workbook's tables (members as the stand-in's workbook file names them).
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>The raw data object a channel's data were written with.</summary>
    public enum RawDataProvider
    {
        potsRawDataProviderAtlasInjMemory = 0,
        potsRawDataProviderAtlasYCalibData = 1,
        potsRawDataProviderBrimerelRIO = 6,
    }

    public enum GlobalSampleType
    {
        Unknown,
        CallibrationStandard,
        QCSample,
    }

    public enum AcquisitionState
    {
        Acquired,
        Rejected,
        Stopped,
        Incomplete,
    }

    [Flags]
    public enum PeakFeaturesValues : uint
    {
        BLOB = 1,
        BUNCHED = 2,
        NOIDEALIZE_IDEALIZE = 4,
        NOIDEALIZE_NOIDEALIZE = 8,
        SHOULDER = 128,
        VALLEY = 512,
    }

    [Flags]
    public enum QuantWarningValues : uint
    {
        USER_EQUATION_WARNING = 128,
    }

    [Flags]
    public enum PeakCorrectionsValues : uint
    {
    }

    [Flags]
    public enum StatsWarningFlags : uint
    {
    }

    [Flags]
    public enum StatsToCalculateFlags : uint
    {
    }

    public enum ManualEditAction
    {
        AddPeak,
        EditPeak,
    }

    public enum SnapToData
    {
        NoSnapToData,
        Snap,
    }

    public enum GroupIdentType
    {
        Named,
        Interval,
    }

    public enum IntegrationSuppress
    {
        None,
        Suppress,
    }

    public enum IntegrationEventType
    {
        SuppressIntegration,
        EnablePeakDetectionForNegativePeak,
        AreaRejectionLimit,
        HeightRejectionLimit,
        WidthRejectionLimit,
    }

    public enum IntegrationEventState
    {
        Off,
        On,
    }

    public enum ComponentType
    {
        Normal,
        Group,
    }

    public enum ResponseFactorMode
    {
        Using_Calibration_Curve,
        Using_Response_Factor,
        Using_Calculated_Relative_Response_Factor,
    }

    public enum CalibrationTypeEnum
    {
        External_Standard,
        Internal_Standard,
        Direct_Comparison,
        Norm_2_100PC,
    }

    public enum TransformationType
    {
        NoCalibration,
        Power,
        Exponential,
    }

    public enum CalibrationBaseEnum
    {
        Area,
        Height,
        Area_Or_Height,
        Escape,
    }

    public enum WeightFormula
    {
        Weight_data_equally,
        xdotc,
        ydotc,
        x2,
        y2,
    }

    public enum IdentificationPeakIdMode
    {
        NormalWindow,
        Anywhere,
        Nearest,
        Largest,
    }
}

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
    public enum CurveFitType
    {
        NoCalibration,
        Linear,
        Quadratic,
        Cubic,
        Polynomial_Order_4,
        Polynomial_Order_5,
        Polynomial_Order_6,
        PointToPoint,
        LOQ,
        FourthOrder,
    }
}
