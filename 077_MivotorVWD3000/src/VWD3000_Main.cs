using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.VWD3000
{
  internal partial class VWD3000_Main
  {
    /// <summary>
    /// The four wavelength limits rise in order, 190 &lt; 345 &lt; 670 &lt; 900. The full range
    /// spans 710 (900 - 190).
    /// </summary>
    private const int MIN_WAVELENGTH = 190; // see PhDio approval document (Simulation chapter) for details
    /// <summary>
    /// VIS_CUTOFF is below UV_CUTOFF, so the two cutoffs bound a 325-wide band (670 - 345). That
    /// band lies inside both MIN_WAVELENGTH..UV_CUTOFF and VIS_CUTOFF..MAX_WAVELENGTH.
    /// </summary>
    private const int VIS_CUTOFF = 345; // see PhDio approval document (ET Spectrum chapter) for details
    private const int UV_CUTOFF = 670; // see PhDio approval document (ET Spectrum chapter) for details
    private const int MAX_WAVELENGTH = 900; // see PhDio approval document (Simulation chapter) for details

    /// <summary>
    /// A const is copied into each place that uses it at compile time. Because this one is
    /// internal, every use is in this assembly, so a new value takes effect on the next build of
    /// it.
    /// </summary>
    internal const int NOF_UV_CHANNELS = 4; // see PhDio approval document (ET Ch-Calibration chapter) for details

    /// <summary>
    /// Defaults to false, so control-module items stay hidden until this flag is set.
    /// </summary>
    private bool m_showCMF; // 1(true): show control module-specific UI items, 0: do not show control module-relevant UI items

    private TrackedProperties m_trackedProperties;

    #region privates

    /// <summary>
    /// No field in this part has an initializer. References start as null, bools as false, ints as
    /// 0 and nullable ints as null until other code assigns them.
    /// </summary>
    private IDDK m_ddk;
    private IDevice m_dev;
    private ISpectrumWriter m_spec;
    private Driver m_driver;
    /// <summary>
    /// This is the non-generic Queue, so items come out as object and need a cast. Its instance
    /// members are not synchronized, so use from more than one thread needs a lock or
    /// Queue.Synchronized.
    /// </summary>
    private System.Collections.Queue m_SendQueue;

    /// <summary>
    /// Defaults to false until it is assigned.
    /// </summary>
    private bool m_auditStandby;
    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_general_device_characteristics:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_general_device_characteristics:VWD3000 V1.21.0.0
    private IStringProperty m_prop_modelNo;
    private IStringProperty m_prop_demoFileName;
    /// <summary>
    /// Internal, unlike most property fields here, so other types in this assembly can reach it
    /// directly.
    /// </summary>
    internal IIntProperty m_prop_acqState;
    /// <summary>
    /// This is a plain int, so it holds 0 before any assignment. That 0 cannot be told apart from a
    /// real state value of 0. The nullable fields in this class avoid this by starting as null.
    /// </summary>
    private int m_last_acqState;
    private IIntProperty m_prop_serviceCode;
    private IIntProperty m_prop_featureCapabilities;
    private IIntProperty m_prop_filter;
    private IDoubleProperty m_prop_responseTime;
    private IDoubleProperty m_prop_tcFactor;
    /// <summary>
    /// This is an array of property references. The array is null until it is allocated, and each
    /// element is null until it is filled, so both need assigning before use.
    /// </summary>
    private IDoubleProperty[] m_prop_iirCoefficientsA;
    private IDoubleProperty[] m_prop_iirCoefficientsB;

    private ICommand m_cmd_CmdString;
    private IIntProperty m_prop_dummyA;
    private IIntProperty m_prop_dummyB;
    private IIntProperty m_prop_dummyC;
    private IIntProperty m_prop_dummyD;
    private IIntProperty m_prop_ready;
    private ICommand m_cmd_clearFWPropertyBuffer;
    private ICommand m_cmd_bufferFWProperty;
    private ICommand m_cmd_submitFWProperty;
    //@AUTO:END CHANGE AREA: properties_general_device_characteristics:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_general_device_characteristics:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_ADCTest:VWD3000 V1.21.0.0
    // syntax: name of activity state property:ADC
    //--no activity state properties defined--
    private bool m_ADCTestInProgress;
    //@AUTO:END CHANGE AREA: describe_sub_ADCTest:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Autozero:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Autozero:VWD3000 V1.21.0.0
    private ICommand m_cmd_Autozero;
    //@AUTO:END CHANGE AREA: properties_sub_Autozero:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:AZD
    //--no activity state properties defined--
    private ICommand m_cmd_AZD;
    private bool m_AZDInProgress;
    // syntax: name of activity state property:AZT
    //--no activity state properties defined--
    private ICommand m_cmd_AZT;
    private bool m_AZTInProgress;
    // syntax: name of activity state property:BLC
    //--no activity state properties defined--
    private ICommand m_cmd_BLC;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Autozero:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Filter:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:FMCAL
    //--no activity state properties defined--
    private ICommand m_cmd_FMCal;
    /// <summary>
    /// Each of these flags is a separate bool. Nothing in the declarations makes them exclusive, so
    /// several can be true at the same time.
    /// </summary>
    private bool m_FMCalInProgress;
    private bool m_FMChkInProgress;
    private bool m_FMDarkInProgress;
    private bool m_FMTstInProgress;
    private bool m_FMStd1InProgress;
    private bool m_FMSO1InProgress;
    private bool m_FMSO2InProgress;
    private bool m_FTestInProgress;
    private bool m_FMUVInProgress;
    // syntax: name of activity state property:GMCAL
    //--no activity state properties defined--
    private ICommand m_cmd_GMCal;
    private bool m_GMCalInProgress;
    private bool m_GMChkInProgress;
    private bool m_GMTstInProgress;
    private bool m_GMUCInProgress;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Filter:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_optics:VWD3000 V1.21.0.0
    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:SFD
    //--no activity state properties defined--
    private ICommand m_cmd_SFD;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_optics:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_scans:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:SCANBL
    //--no activity state properties defined--
    private ICommand m_cmd_ScanBl;
    // syntax: name of activity state property:SCAN
    //--no activity state properties defined--
    private ICommand m_cmd_Scan;
    // syntax: name of activity state property:SCANSTOP
    //--no activity state properties defined--
    private ICommand m_cmd_StopScan;
    /// <summary>
    /// These flags are also independent bools, all false at start. Setting one does not clear the
    /// others.
    /// </summary>
    private bool m_ScanInProgress;
    private bool m_WRDInProgress;
    private bool m_WSPTInProgress;
    private bool m_WUPInProgress;
    private bool m_FMIInProgress;
    private bool m_GMIInProgress;
    private bool m_LDInProgress;
    private bool m_LVInProgress;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_scans:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DiagnosticsStatus:VWD3000 V1.21.0.0
    //@AUTO:BEGIN CHANGE AREA: properties_sub_DiagnosticsStatus:VWD3000 V1.21.0.0
    private IStringProperty m_prop_0;
    private IStringProperty m_prop_LastErrorText;
    /// <summary>
    /// The text and the code are kept as two separate properties. Nothing in the declarations ties
    /// one to the other, so both need setting together to stay consistent.
    /// </summary>
    private IIntProperty m_prop_LastErrorCode;
    //@AUTO:END CHANGE AREA: properties_sub_DiagnosticsStatus:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DiagnosticsStatus:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DeviceIdentification_0:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_DeviceIdentification_0:VWD3000 V1.21.0.0
    private IStringProperty m_prop_1;
    private IStringProperty m_prop_2;
    private IStringProperty m_prop_3;
    private IStringProperty m_prop_7;
    private IStringProperty m_prop_MfgSN;
    private IStringProperty m_prop_7M;
    private IStringProperty m_prop_7F;
    private IStringProperty m_prop_7PN;
    private IStringProperty m_prop_7FT;
    //@AUTO:END CHANGE AREA: properties_sub_DeviceIdentification_0:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DeviceIdentification_0:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DeviceIdentification_1:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_DeviceIdentification_1:VWD3000 V1.21.0.0
    private IIntProperty m_propFlowCellUv;
    private IIntProperty m_propFlowCellVis;
    private IStringProperty m_prop_7WM;
    private IDoubleProperty m_prop_Optics_OHUV;
    private IDoubleProperty m_prop_Optics_OHVIS;
    private IIntProperty m_prop_Optics_HR;
    private IStringProperty m_prop_Optics_SN;
    //@AUTO:END CHANGE AREA: properties_sub_DeviceIdentification_1:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DeviceIdentification_1:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DeviceIdentification_VIS:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_DeviceIdentification_VIS:VWD3000 V1.21.0.0
    private IIntProperty m_prop_VIS_Operation;
    private IDoubleProperty m_prop_VIS_MaxTemp;
    private IDoubleProperty m_prop_VIS_Temperature;
    private IIntProperty m_prop_VIS_TotalError;
    private IStringProperty m_prop_VIS_PrepTime;
    private IStringProperty m_prop_VIS_Manufacturer;
    private IStringProperty m_prop_VIS_SN;
    private IStringProperty m_prop_VIS_PN;
    //@AUTO:END CHANGE AREA: properties_sub_DeviceIdentification_VIS:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DeviceIdentification_VIS:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DeviceIdentification_UV:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_DeviceIdentification_UV:VWD3000 V1.21.0.0
    private IIntProperty m_prop_UV_Operation;
    private IDoubleProperty m_prop_UV_MaxTemp;
    private IDoubleProperty m_prop_UV_Temperature;
    private IIntProperty m_prop_UV_TotalError;
    private IStringProperty m_prop_UV_PrepTime;
    private IStringProperty m_prop_UV_Manufacturer;
    private IStringProperty m_prop_UV_SN;
    private IStringProperty m_prop_UV_PN;
    //@AUTO:END CHANGE AREA: properties_sub_DeviceIdentification_UV:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DeviceIdentification_UV:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_LampSelection:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_LampSelection:VWD3000 V1.21.0.0
    private IIntProperty m_prop_9;
    //@AUTO:END CHANGE AREA: properties_sub_LampSelection:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_LampSelection:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_ET_Status:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_ET_Status:VWD3000 V1.21.0.0
    private IIntProperty m_prop_11;
    //@AUTO:END CHANGE AREA: properties_sub_ET_Status:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_ET_Status:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_CollectedMeasurements:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_CollectedMeasurements:VWD3000 V1.21.0.0
    private IIntProperty m_prop_12;
    private IIntProperty m_prop_13;
    /// <summary>
    /// Internal, like m_prop_acqState, so code outside this class but within the assembly can reach
    /// it.
    /// </summary>
    internal IIntProperty m_prop_BaselineBehavior;
    //@AUTO:END CHANGE AREA: properties_sub_CollectedMeasurements:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_CollectedMeasurements:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_UvSensitivity:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_UvSensitivity:VWD3000 V1.21.0.0
    // Baseline
    private IIntProperty m_prop_20;
    // Baseline Modified
    private IIntProperty m_prop_230;
    // Peak1
    private IIntProperty m_prop_21;
    // Peak1 Modified
    private IIntProperty m_prop_231;
    // Peak2
    private IIntProperty m_prop_22;
    // Peak2 Modified
    private IIntProperty m_prop_232;
    // Noise
    private IIntProperty m_prop_23;
    // Noise Modified
    private IIntProperty m_prop_233;
    // Average
    private IIntProperty m_prop_24;
    private IIntProperty m_prop_24A;
    // Average Modified
    private IIntProperty m_prop_234;
    // Decade
    private IIntProperty m_prop_24B;
    // Decade Modified
    private IIntProperty m_prop_235;
    // UVMax
    private IIntProperty m_prop_24C;
    // UVMax Modified
    private IIntProperty m_prop_236;
    // VIS
    private IIntProperty m_prop_24D;
    // VIS Modified
    private IIntProperty m_prop_237;
    //@AUTO:END CHANGE AREA: properties_sub_UvSensitivity:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_UvSensitivity:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_ElectronicsStatus:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_ElectronicsStatus:VWD3000 V1.21.0.0
    private IIntProperty m_prop_25;
    //@AUTO:END CHANGE AREA: properties_sub_ElectronicsStatus:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_ElectronicsStatus:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Lamps:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Lamps:VWD3000 V1.21.0.0
    private IIntProperty m_prop_UVLamp;
    private IIntProperty m_prop_VISLamp;
    //@AUTO:END CHANGE AREA: properties_sub_Lamps:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Lamps:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_InternalConditions:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_InternalConditions:VWD3000 V1.21.0.0
    // Range22
    private IIntProperty m_prop_33;
    // Range23
    private IIntProperty m_prop_36;
    // LampTaper
    private IDoubleProperty m_prop_38;
    private IIntProperty m_prop_38E;
    // SlitTaper
    private IDoubleProperty m_prop_39;
    private IIntProperty m_prop_39E;
    // UVMax
    private IDoubleProperty m_prop_40;
    private IIntProperty m_prop_40E;
    // VIS
    private IDoubleProperty m_prop_41;
    private IIntProperty m_prop_41E;
    // Filter
    private IIntProperty m_prop_42;
    // RefChannel
    private IIntProperty m_prop_43;
    //@AUTO:END CHANGE AREA: properties_sub_InternalConditions:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_InternalConditions:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DiagnosticSignals:VWD3000 V1.21.0.0
    private IIntProperty m_prop_ScanStartWavelength;
    private IIntProperty m_prop_ScanEndWavelength;

    /// <summary>
    /// A plain bool that is false at start. The two nullable fields below keep their own unset
    /// state, apart from this flag.
    /// </summary>
    private bool m_diag_InProgress;
    /// <summary>
    /// Nullable, like the end wavelength below, so an unset start stays apart from every real
    /// wavelength, including 0.
    /// </summary>
    private int? m_diag_ScanStartWavelength;
    private int? m_diag_ScanEndWavelength;
    //@AUTO:END CHANGE AREA: describe_sub_DiagnosticSignals:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Scan:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Scan:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_52;
    private IDoubleProperty m_prop_53;
    // VW3000 Only
    private IDoubleProperty m_prop_ScanStepSize;
    // VW3000 Only
    private IIntProperty m_prop_ScanStepDuration;
    // VW3000 Only
    private IIntProperty m_prop_ScanSpeed;
    // VW3000 Only
    private IIntProperty m_prop_WvlCalibStatus;
    // VW3000 Only
    private IIntProperty m_prop_WvlValStatus;
    // VW3000 Only
    private IIntProperty m_prop_FilterCalibration;
    //@AUTO:END CHANGE AREA: properties_sub_Scan:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Scan:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_UVSignals:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_UVSignals:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_47;

    private IDoubleProperty m_prop_59;

    private IDoubleProperty m_prop_61;

    private IIntProperty m_prop_65;
    /// <summary>
    /// Strings default to null, not empty. Comparisons with m_pendingGMRM or m_previousGMRM must
    /// allow for null on either side. string.Equals(a, b) does this without throwing.
    /// </summary>
    private string m_GMRM;
    private string m_pendingGMRM;

    private IIntProperty m_prop_66;
    //@AUTO:END CHANGE AREA: properties_sub_UVSignals:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_UVSignals:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DongleAccess:VWD3000 V1.21.0.0
    // syntax: name of activity state property:RDSDC
    //--no activity state properties defined--
    //==============================================================================================
    //@AUTO:END CHANGE AREA: describe_sub_DongleAccess:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DCPower:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_DCPower:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_DCR;
    private IIntProperty m_prop_TIntSingle;
    private IIntProperty m_prop_90;
    private IIntProperty m_prop_91;
    private IIntProperty m_prop_92;
    private IIntProperty m_prop_93;
    private IIntProperty m_prop_106;
    private IIntProperty m_prop_107;
    private IIntProperty m_prop_108;
    private IIntProperty m_prop_109;
    private IIntProperty m_prop_123;
    private IIntProperty m_prop_124;
    private IIntProperty m_prop_125;
    private IIntProperty m_prop_126;
    private IIntProperty m_prop_127;
    private IIntProperty m_prop_128;
    //@AUTO:END CHANGE AREA: properties_sub_DCPower:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_DCPower:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Physics:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Physics:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_137;
    private IDoubleProperty m_prop_137S;
    private IDoubleProperty m_prop_77;
    private IDoubleProperty m_prop_138;
    private IDoubleProperty m_prop_139;
    private IDoubleProperty m_prop_139S;
    private IDoubleProperty m_prop_73;
    private IDoubleProperty m_prop_140;
    private IDoubleProperty m_prop_142;
    private IStringProperty m_prop_143;
    //@AUTO:END CHANGE AREA: properties_sub_Physics:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Physics:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_GeneralStatus:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_GeneralStatus:VWD3000 V1.21.0.0
    private IIntProperty m_prop_Leak;
    private IIntProperty m_prop_Door;
    private IIntProperty m_prop_LCov;
    private IIntProperty m_prop_UVAutoOn;
    private IIntProperty m_prop_VISAutoOn;

    /// <summary>
    /// Nullable so that "no value yet" stays apart from 0. As a bit set, 0 would read as every bit
    /// clear. Reading .Value while it is null throws InvalidOperationException, so check HasValue
    /// before testing bits.
    /// </summary>
    private int? m_errorBits;
    //@AUTO:END CHANGE AREA: properties_sub_GeneralStatus:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_GeneralStatus:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Errors:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Errors:VWD3000 V1.21.0.0
    // bit 0
    private IIntProperty m_prop_159;
    // bit 1
    private IIntProperty m_prop_160;
    // bit 2
    private IIntProperty m_prop_161;
    // bit 3
    private IIntProperty m_prop_162;
    // bit 4
    private IIntProperty m_prop_163;
    // bit 5
    private IIntProperty m_prop_164;
    // bit 6
    private IIntProperty m_prop_165;
    // bit 7
    private IIntProperty m_prop_166;
    // bit 8
    private IIntProperty m_prop_167;
    // bit 10
    private IIntProperty m_prop_169;
    // bit 11
    private IIntProperty m_prop_170;
    // bit 14
    private IIntProperty m_prop_173;
    // bit 17
    private IIntProperty m_prop_176;
    // bit 18
    private IIntProperty m_prop_177;
    // bit 20
    private IStringProperty m_prop_179;
    // bit 21
    private IIntProperty m_prop_180;
    // bit 22
    private IIntProperty m_prop_181;
    // bit 23
    private IDoubleProperty m_prop_182;
    // bit 24
    private IDoubleProperty m_prop_183;
    // bit 25
    private IIntProperty m_prop_184;
    // bit 26
    private IIntProperty m_prop_185;
    // bit 27
    private IDoubleProperty m_prop_186;
    // bit 28
    private IDoubleProperty m_prop_187;
    // DCLimit
    private IIntProperty m_prop_DarkCurrentLimit;
    // DCWindow
    private IIntProperty m_prop_DarkCurrentWindow;
    // SO1 Limit
    private IStringProperty m_prop_SO1AttenuationLimitString;
    /// <summary>
    /// The string limit, the attenuation limit and the transmission limit for SO1 are separate
    /// properties. Assigning one leaves the others unchanged unless code copies the value across.
    /// </summary>
    private IDoubleProperty m_prop_SO1AttenuationLimit;
    private IDoubleProperty m_prop_SO1TransmissionLimit;
    // SO2 Limit
    private IStringProperty m_prop_SO2AttenuationLimitString;
    /// <summary>
    /// The same applies to SO2: its three limit properties are independent of each other and of the
    /// SO1 limits.
    /// </summary>
    private IDoubleProperty m_prop_SO2AttenuationLimit;
    private IDoubleProperty m_prop_SO2TransmissionLimit;

    /// <summary>
    /// This uses the same nullable scheme as m_errorBits. Null is not 0, and .Value on null throws,
    /// so check HasValue before reading any status bit.
    /// </summary>
    private int? m_statusBits;
    //@AUTO:END CHANGE AREA: properties_sub_Errors:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Errors:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_RDYStatus:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_RDYStatus:VWD3000 V1.21.0.0
    private IStringProperty m_prop_RdyChk_Causes;
    private IDoubleProperty m_prop_RdyChk_LampTempDelta;
    private IDoubleProperty m_prop_RdyChk_Drift;
    private IIntProperty m_prop_RdyChk_EquilTime;
    //@AUTO:END CHANGE AREA: properties_sub_RDYStatus:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_RDYStatus:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_LastMaintenanceActivities:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_LastMaintenanceActivities:VWD3000 V1.21.0.0
    private IIntProperty m_prop_200;
    private IIntProperty m_prop_201;
    private IIntProperty m_prop_202;
    private IIntProperty m_prop_203;
    private IIntProperty m_prop_204;
    private IIntProperty m_prop_205;
    private IIntProperty m_prop_207;
    private IIntProperty m_prop_208;
    private IIntProperty m_prop_209;
    private IIntProperty m_prop_210;
    private IIntProperty m_prop_212;
    private IIntProperty m_prop_213;
    private IIntProperty m_prop_214;
    private IIntProperty m_prop_215;
    private IIntProperty m_prop_218;
    //@AUTO:END CHANGE AREA: properties_sub_LastMaintenanceActivities:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_LastMaintenanceActivities:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_peak_wavelength:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:PEAK
    //--no activity state properties defined--
    private ICommand m_cmd_Peak;
    private bool m_PeakInProgress;
    private bool m_StopInProgress;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_peak_wavelength:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_GMUC:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_GMUC:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_219;

    private IDoubleProperty m_prop_221;

    private IDoubleProperty m_prop_222;

    private IDoubleProperty m_prop_GMUC_R;

    private IDoubleProperty m_prop_GMUC_M;

    private IIntProperty m_prop_206;
    //@AUTO:END CHANGE AREA: properties_sub_GMUC:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_GMUC:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_VISResultsandSignals:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_VISResultsandSignals:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_211;

    private IDoubleProperty m_prop_223;

    private IDoubleProperty m_prop_224;
    //@AUTO:END CHANGE AREA: properties_sub_VISResultsandSignals:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_VISResultsandSignals:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_GMTst:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:FTEST
    //--no activity state properties defined--
    private ICommand m_cmd_FTest;
    // syntax: name of activity state property:GMTST
    //--no activity state properties defined--
    private ICommand m_cmd_GMTst;
    // syntax: name of activity state property:WVLVAL
    //--no activity state properties defined--
    private ICommand m_cmd_WvlVal;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_GMTst:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_IDET:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:IDET
    //--no activity state properties defined--
    private ICommand m_cmd_IDet;
    private bool m_IDetInProgress;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_IDET:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_ETProof:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_ETProof:VWD3000 V1.21.0.0
    private IIntProperty m_prop_225_1M;
    private IIntProperty m_prop_225_2M;
    private IIntProperty m_prop_225_3M;
    private IIntProperty m_prop_225_4M;
    private IIntProperty m_prop_225_5M;
    private IIntProperty m_prop_225_1R;
    private IIntProperty m_prop_225_2R;
    private IIntProperty m_prop_225_3R;
    private IIntProperty m_prop_225_4R;
    private IIntProperty m_prop_225_5R;
    private IDoubleProperty m_prop_226_1;
    private IDoubleProperty m_prop_226_2;
    private IDoubleProperty m_prop_226_3;
    private IDoubleProperty m_prop_226_4;
    private IDoubleProperty m_prop_226_5;
    private IDoubleProperty m_prop_227_1;
    private IDoubleProperty m_prop_227_2;
    private IDoubleProperty m_prop_227_3;
    private IDoubleProperty m_prop_227_4;
    private IDoubleProperty m_prop_227_5;
    private IDoubleProperty m_prop_228_1;
    private IDoubleProperty m_prop_228_2;
    private IDoubleProperty m_prop_228_3;
    private IDoubleProperty m_prop_228_4;
    private IDoubleProperty m_prop_228_5;
    private IIntProperty m_prop_240;
    private IIntProperty m_prop_241;
    /// <summary>
    /// The twelve band fields share one name scheme: four bands first, then two more, each for both
    /// Measm and Ref. The _Num, _Max, _Avg and _Min groups repeat the same order, so a band added
    /// to one group needs adding to the others in the same place.
    /// </summary>
    private IDoubleProperty m_prop_190_210_Measm;
    private IDoubleProperty m_prop_210_250_Measm;
    private IDoubleProperty m_prop_250_300_Measm;
    private IDoubleProperty m_prop_300_600_Measm;
    private IDoubleProperty m_prop_190_210_Ref;
    private IDoubleProperty m_prop_210_250_Ref;
    private IDoubleProperty m_prop_250_300_Ref;
    private IDoubleProperty m_prop_300_600_Ref;
    private IDoubleProperty m_prop_400_500_Measm;
    private IDoubleProperty m_prop_500_900_Measm;
    private IDoubleProperty m_prop_400_500_Ref;
    private IDoubleProperty m_prop_500_900_Ref;
    /// <summary>
    /// These counts are private ints, not property objects, so they start at 0 and stay inside this
    /// class. There are 12 of them, one for each band field in the _Max, _Avg and _Min groups
    /// below.
    /// </summary>
    private int m_prop_190_210_Measm_Num;
    private int m_prop_210_250_Measm_Num;
    private int m_prop_250_300_Measm_Num;
    private int m_prop_300_600_Measm_Num;
    private int m_prop_190_210_Ref_Num;
    private int m_prop_210_250_Ref_Num;
    private int m_prop_250_300_Ref_Num;
    private int m_prop_300_600_Ref_Num;
    private int m_prop_400_500_Measm_Num;
    private int m_prop_500_900_Measm_Num;
    private int m_prop_400_500_Ref_Num;
    private int m_prop_500_900_Ref_Num;
    private IDoubleProperty m_prop_190_210_Measm_Max;
    private IDoubleProperty m_prop_210_250_Measm_Max;
    private IDoubleProperty m_prop_250_300_Measm_Max;
    private IDoubleProperty m_prop_300_600_Measm_Max;
    private IDoubleProperty m_prop_190_210_Ref_Max;
    private IDoubleProperty m_prop_210_250_Ref_Max;
    private IDoubleProperty m_prop_250_300_Ref_Max;
    private IDoubleProperty m_prop_300_600_Ref_Max;
    private IDoubleProperty m_prop_400_500_Measm_Max;
    private IDoubleProperty m_prop_500_900_Measm_Max;
    private IDoubleProperty m_prop_400_500_Ref_Max;
    private IDoubleProperty m_prop_500_900_Ref_Max;
    private IDoubleProperty m_prop_190_210_Measm_Avg;
    private IDoubleProperty m_prop_210_250_Measm_Avg;
    private IDoubleProperty m_prop_250_300_Measm_Avg;
    private IDoubleProperty m_prop_300_600_Measm_Avg;
    private IDoubleProperty m_prop_190_210_Ref_Avg;
    private IDoubleProperty m_prop_210_250_Ref_Avg;
    private IDoubleProperty m_prop_250_300_Ref_Avg;
    private IDoubleProperty m_prop_300_600_Ref_Avg;
    private IDoubleProperty m_prop_400_500_Measm_Avg;
    private IDoubleProperty m_prop_500_900_Measm_Avg;
    private IDoubleProperty m_prop_400_500_Ref_Avg;
    private IDoubleProperty m_prop_500_900_Ref_Avg;
    private IDoubleProperty m_prop_190_210_Measm_Min;
    private IDoubleProperty m_prop_210_250_Measm_Min;
    private IDoubleProperty m_prop_250_300_Measm_Min;
    private IDoubleProperty m_prop_300_600_Measm_Min;
    private IDoubleProperty m_prop_190_210_Ref_Min;
    private IDoubleProperty m_prop_210_250_Ref_Min;
    private IDoubleProperty m_prop_250_300_Ref_Min;
    private IDoubleProperty m_prop_300_600_Ref_Min;
    private IDoubleProperty m_prop_400_500_Measm_Min;
    private IDoubleProperty m_prop_500_900_Measm_Min;
    private IDoubleProperty m_prop_400_500_Ref_Min;
    private IDoubleProperty m_prop_500_900_Ref_Min;
    //@AUTO:END CHANGE AREA: properties_sub_ETProof:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_ETProof:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_WRD:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_WRD:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_HolmiumOxideRatioAverageM;
    private IDoubleProperty m_prop_HolmiumOxideRatioAverageR;
    private IDoubleProperty m_prop_HolmiumOxideRatioMaximumM;
    private IDoubleProperty m_prop_HolmiumOxideRatioMaximumR;
    //@AUTO:END CHANGE AREA: properties_sub_WRD:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: syntax:VWD3000 V1.21.0.0
    // syntax: name of activity state property:WRDD
    //--no activity state properties defined--
    private ICommand m_cmd_WRDD;
    // syntax: name of activity state property:WRDM
    //--no activity state properties defined--
    private ICommand m_cmd_WRDM;
    //@AUTO:END CHANGE AREA: syntax:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_WRD:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_HoursCounter:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_HoursCounter:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_OperatingHours;

    private IDoubleProperty m_prop_StandbyHours;

    private IDoubleProperty m_prop_PowerOnTime;
    //@AUTO:END CHANGE AREA: properties_sub_HoursCounter:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_HoursCounter:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Qualification:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Qualification:VWD3000 V1.21.0.0
    private IStringProperty m_prop_LastQualificationDate;

    private IStringProperty m_prop_LastQualificationOperator;

    private IIntProperty m_prop_QualificationInterval;

    private IIntProperty m_prop_QualificationWarningPeriod;

    private IIntProperty m_prop_QualificationGracePeriod;

    private ICommand m_cmd_QualificationDone;
    //@AUTO:END CHANGE AREA: properties_sub_Qualification:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Qualification:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Service:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Service:VWD3000 V1.21.0.0
    private IStringProperty m_prop_LastServiceDate;

    private IIntProperty m_prop_ServiceInterval;

    private IIntProperty m_prop_ServiceWarningPeriod;

    private ICommand m_cmd_ServiceDone;
    //@AUTO:END CHANGE AREA: properties_sub_Service:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Service:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_UVLamp:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_UVLamp:VWD3000 V1.21.0.0
    private IStringProperty m_prop_LastUVLampChangeDate;

    private IDoubleProperty m_prop_UVLampOperationTime;

    private IDoubleProperty m_prop_UVLampOperationTimeWarning;

    private IDoubleProperty m_prop_UVLampOperationTimeLimit;

    private IDoubleProperty m_prop_UVLampOnTime;

    private IIntProperty m_prop_UVLampIgnitions;

    /// <summary>
    /// The UV lamp keeps a current-trials counter and a voltage beside its ignitions and failures.
    /// The VIS lamp group keeps only ignitions and failures, so code shared by both lamps cannot
    /// assume the same set of counters.
    /// </summary>
    private IIntProperty m_prop_UVLampIgnitionCurrentTrials;

    private IIntProperty m_prop_UVLampIgnitionFailures;

    private IIntProperty m_prop_UVLampVoltage;

    private IDoubleProperty m_prop_PreviousUVLampOperationTime;
    //@AUTO:END CHANGE AREA: properties_sub_UVLamp:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_UVLamp:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_VisLamp:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_VisLamp:VWD3000 V1.21.0.0
    private IStringProperty m_prop_LastVISLampChangeDate;

    private IDoubleProperty m_prop_VISLampOperationTime;

    private IDoubleProperty m_prop_VISLampOperationTimeWarning;

    private IDoubleProperty m_prop_VISLampOperationTimeLimit;

    private IDoubleProperty m_prop_VISLampOnTime;

    private IIntProperty m_prop_VISLampIgnitions;

    private IIntProperty m_prop_VISLampIgnitionFailures;

    private IDoubleProperty m_prop_PreviousVISLampOperationTime;
    //@AUTO:END CHANGE AREA: properties_sub_VisLamp:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_VisLamp:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_OpticsExposureTime:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_OpticsExposureTime:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_OpticsUVExposureTime;

    private IDoubleProperty m_prop_OpticsVISExposureTime;
    //@AUTO:END CHANGE AREA: properties_sub_OpticsExposureTime:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_OpticsExposureTime:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_CellExposureTime:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_CellExposureTime:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_CellUVExposureTime;

    private IDoubleProperty m_prop_CellVISExposureTime;
    //@AUTO:END CHANGE AREA: properties_sub_CellExposureTime:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_CellExposureTime:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_Optics:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_Optics:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_Optics_MSF;

    private IDoubleProperty m_prop_Optics_PRF;

    private IDoubleProperty m_prop_Optics_MSG;

    private IDoubleProperty m_prop_Optics_PRG;
    //@AUTO:END CHANGE AREA: properties_sub_Optics:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_Optics:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_UVLampIntensity:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_UVLampIntensity:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_UVRelIntensity;

    /// <summary>
    /// Relative intensity is a double, while its warning and limit are ints. A comparison converts
    /// the int to double, so a warning of 50 compares as 50.0.
    /// </summary>
    private IIntProperty m_prop_UVRelIntensityWarning;

    private IIntProperty m_prop_UVRelIntensityLimit;

    private IDoubleProperty m_prop_UVLampIntensity;

    private IIntProperty m_prop_UVFactoryLampIntensity;

    private IIntProperty m_prop_UVInitialLampIntensity;
    //@AUTO:END CHANGE AREA: properties_sub_UVLampIntensity:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_UVLampIntensity:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_VISLampIntensity:VWD3000 V1.21.0.0

    //@AUTO:BEGIN CHANGE AREA: properties_sub_VISLampIntensity:VWD3000 V1.21.0.0
    private IDoubleProperty m_prop_VISRelIntensity;

    /// <summary>
    /// The same mix of types applies here: the double relative intensity is compared with int
    /// warning and limit values after the ints are converted to double.
    /// </summary>
    private IIntProperty m_prop_VISRelIntensityWarning;

    private IIntProperty m_prop_VISRelIntensityLimit;

    private IDoubleProperty m_prop_VISLampIntensity;

    private IIntProperty m_prop_VISFactoryLampIntensity;

    private IIntProperty m_prop_VISInitialLampIntensity;
    //@AUTO:END CHANGE AREA: properties_sub_VISLampIntensity:VWD3000 V1.21.0.0
    //@AUTO:END CHANGE AREA: describe_sub_VISLampIntensity:VWD3000 V1.21.0.0

    //==============================================================================================
    //@AUTO:BEGIN CHANGE AREA: describe_sub_DarkCurrentElimination:VWD3000 V1.21.0.0
    // syntax: name of activity state property:DCE
    //--no activity state properties defined--
    // syntax: name of activity state property:RESET
    //--no activity state properties defined--
    //@AUTO:END CHANGE AREA: describe_sub_DarkCurrentElimination:VWD3000 V1.21.0.0

    // syntax: name of activity state property:RESET
    //--no activity state properties defined--
    private ICommand m_cmd_DCE;
    private ICommand m_cmd_Reset;
    /// <summary>
    /// The Reset and RDSDC flags are plain bools, false at start, and separate from the command
    /// objects declared beside them.
    /// </summary>
    private bool m_ResetInProgress;
    // syntax: name of activity state property:RDSDC
    //--no activity state properties defined--
    private ICommand m_cmd_RDSDC;
    private bool m_RDSDCInProgress;

    //==============================================================================================

    private SpectrumScan m_scanBL;
    /// <summary>
    /// All three scan references start as null until they are assigned.
    /// </summary>
    private SpectrumScan m_scan;
    private SpectrumScan m_scanCur;
    /// <summary>
    /// Starts at 0, so 0 is also the value before any step has been set. The declaration has no
    /// separate marker for "no step".
    /// </summary>
    private int m_scanStep;
    /// <summary>
    /// This starts as null, like m_GMRM and m_pendingGMRM. string.Equals(a, b) treats two nulls as
    /// equal and null against text as unequal.
    /// </summary>
    private string m_previousGMRM;

    #endregion
  }
}
