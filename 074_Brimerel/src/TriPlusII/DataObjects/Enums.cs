/*
 * Declares the setting types used across the autosampler data objects: working mode, connection,
 * racks, injectors, wash and water-removal stations, trays, sync and incubation modes, sampling
 * depth, solvents, error handling and audit-trail levels. Each is a plain int enum. Members
 * without explicit values are numbered from 0 in declaration order, so a member's integer depends
 * on its position. Several pairs cover the same idea with different numbering, so a value cannot
 * simply be cast from one enum to its counterpart.
 */
using System;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// 设备类型枚举。
    /// </summary>
    public enum eWorkingMode
    {
        /// <summary>
        /// Implicit numbering runs from 0 here to Unknown at 11, so inserting a member before
        /// Unknown would shift every later integer value.
        /// </summary>
        GC_Liquids,
        GC_HeadSpace,
        LC,
        SPME,
        SPMEArrow,
        Dilution,
        Sequential_Dilution,
        Derivatization,
        CustomMethod,
        GC_Liquid_HS,
        ITEX,
        Unknown,
    }

    /// <summary>
    /// 设备连接类型枚举。
    /// </summary>
    public enum eConnectionType
    {
        SerialPort = 0,
        Network = 1,
    }

    /// <summary>
    /// 样品盘类型枚举。
    /// </summary>
    public enum eRackType
    {
        /// <summary>
        /// None is 0, so an unset or default rack field reads as no rack.
        /// </summary>
        None = 0,
        VT_15 = 1,
        VT_200 = 2,
        VT_21 = 3,
        VT_32 = 4,
        VT_32_30C = 5,
        VT_54 = 6,
        VT_60 = 7,
        VT_70 = 8,
        VT_78 = 9,
        VT_98 = 10,
    }

    /// <summary>
    /// 进样口类型枚举。
    /// </summary>
    public enum eInjectionPort
    {
        Injector_A,
        Injector_B,
        Injector_C,
        Injector_D,
    }

    /// <summary>
    /// 注进器类型枚举。
    /// </summary>
    public enum eInjectorType
    {
        /// <summary>
        /// Implicitly numbered 0 to 19, with ArrowConditioning last at 19, so each value is fixed
        /// by its position.
        /// </summary>
        None,
        SSL,
        SSL_Merlin,
        OC,
        OC_LV,
        PTV,
        PTV_Merlin,
        PTV_LV,
        PTV_LV_Merlin,
        PKD,
        PPKD,
        Front,      //SPME,FID
        Back,       //SPME,FID
        Front2,     //SPME,FID
        Back2,      //SPME,FID
        Other,
        Present,
        Conditioning,     //SPME
        Arrow,
     	ArrowConditioning 
    }

    /// <summary>
    /// 仪器模式枚举。
    /// </summary>
    public enum eInstrumentMode
    {
        Main = 0,
        Virtual = 1,
    }

    /// <summary>
    /// 洗针站类型枚举。
    /// </summary>
    public enum eWashStationType
    {
        /// <summary>
        /// Standard is 0 here but 1 in eModuleWashStationType, which puts None first, so casting
        /// Large_Volume (1) across gives Standard.
        /// </summary>
        Standard = 0,
        Large_Volume = 1,
        Fast_Wash = 2
    }

    /// <summary>
    /// 盘类型枚举。
    /// </summary>
    public enum eTrayType
    {
        Tray = 0,
        Standard = 1,
        Large_Volume = 2,
    }

    /// <summary>
    /// 重复进样模式枚举。
    /// </summary>
    public enum eRapidMode
    {
        Disable = 0,
        After_Sample_Rinse = 1,
        After_Bubble_Elimination = 2,
        At_Injector_Port = 3,
    }

    /// <summary>
    /// 温控器类型枚举。
    /// </summary>
    public enum eCooledHeatedTrayType
    {
        /// <summary>
        /// Primary_Secondary (3) equals Primary (1) OR Secondary (2) in value, though the enum
        /// carries no Flags attribute.
        /// </summary>
        None = 0,
        Primary = 1,
        Secondary = 2,
        Primary_Secondary = 3,
    }

    /// <summary>
    /// 串口枚举。
    /// </summary>
    public enum eSerialPort
    {
        /// <summary>
        /// After GC at 0, each COM_n member has the integer value n; for example, COM_3 is 3.
        /// </summary>
        GC = 0,
        COM_1 = 1,
        COM_2 = 2,
        COM_3 = 3,
        COM_4 = 4,
        COM_5 = 5,
        COM_6 = 6,
        COM_7 = 7,
        COM_8 = 8,
    }

    /// <summary>
    /// 进样类型枚举。
    /// </summary>
    public enum eInjectionType
    {
        Single = 0,
        Double = 1,
    }

    /// <summary>
    /// 同步模式(热脱附针)枚举。
    /// </summary>
    public enum eGCSyncMode
    {
        Anticipated = 0,
        Standard = 1,
        Delayed = 2,
        None = 3,
    }

    /// <summary>
    /// 同步模式(顶空针)枚举。
    /// </summary>
    public enum eHSGCSyncMode
    {
        Normal = 0,
        Anticipated = 1,
    }

    /// <summary>
    /// 同步模式(SPME)枚举。
    /// </summary>
    public enum eSPMEGCSyncMode
    {
        WhenNeedleEnterInj = 0,
        Delayed = 1,
    }

    /// <summary>
    /// 温育模式枚举。
    /// </summary>
    public enum eIncubationMode
    {
        Constant = 0,
        Progressive = 1,
        Multiple_Extraction = 2,
        Double_Pro = 3,
    }

    /// <summary>
    /// 温育模式(SPME)枚举。
    /// </summary>
    public enum eSPMEIncubationMode
    {
        Constant = 0,
        Progressive = 1,
    }


    /// <summary>
    /// 缓冲模式枚举。
    /// </summary>
    public enum eConfirmationMode
    {
        Confirmation = 0,
        Double_Pro = 1,
    }

    /// <summary>
    /// 试样类型枚举。
    /// </summary>
    public enum eSampleType
    {
        Non_Viscous,
        Viscous,
        Custom,
    }

    /// <summary>
    /// 注射针进样深度类型枚举。
    /// </summary>
    public enum eInjectionDepthMode
    {
        Standard,
        Minimum,
        Custom,
    }

    public enum eSyringeType
    {
        /// <summary>
        /// Unknown is 0, so a default eSyringeType is Unknown rather than Liquid.
        /// </summary>
        Unknown,

        /// <summary>
        /// 液体
        /// </summary>
        Liquid,

        /// <summary>
        /// 静态顶空
        /// </summary>
        Gas,

        /// <summary>
        /// 固相微萃取,应该是12yl的液体进样针一样，采用螺纹针，常用的SPMEFiber
        /// </summary>
        Fiber,

        /// <summary>
        /// 固相微萃取,和常规的spme不同，弧形针，吸完试样，需要将fiber吸紧，其他的和常规的fiber一样
        /// </summary>
        FiberArrow,

        /// <summary>
        /// ITEX吸附采样
        /// </summary>
        Itex,
    }

    public enum eSolventSeqNumber
    {
        /// <summary>
        /// None takes 0 and A is 1 here, while eSolventSeqNumberSPME has no None and A is 0.
        /// </summary>
        None,
        A,
        B,
        C,
        D,
    }

    public enum eSolventSeqNumberSPME
    {
        A,
        B,
        C,
        D,
    }

    public enum eSolventNumber
    {
        Single,
        Multiple,
    }

    public enum eHandShakeSignal
    {
        None,
        H_L,
        L_H,
    }

    public enum eModuleWashStationType
    {
        None,
        Standard,
        Large_Volume,
        Fast_Wash,
    }

    public enum eModuleWaterRemovalStationType
    {
        None,
        WasteVial,
        ItemPosition,
    }

    public enum eSPMEConditioningPort
    {
        Injector_A,
        Injector_B,
        Injector_C,
        Injector_D,
        Fiber_Conditioning,
        None,
    }

    public enum eOnOff
    {
        /// <summary>
        /// On is 0 and Off is 1, so a default eOnOff value means On.
        /// </summary>
        On = 0,
        Off = 1,
    }

    public enum eEnableDisable
    {
        /// <summary>
        /// Enable is 0, so an uninitialized eEnableDisable reads as Enable.
        /// </summary>
        Enable,
        Disable,
    }

    public enum eWashFrequency
    {
        /// <summary>
        /// Integer values are positions, not ratios: WF_25 (1:25) has the value 4 and WF_50 has the
        /// value 5.
        /// </summary>
        WF_Never,   // Never
        WF_1,       // 1:1
        WF_5,       // 1:5
        WF_10,      // 1:10
        WF_25,      // 1:25
        WF_50,      // 1:50
    }

    public enum eSamplingDepthMode
    {
        Bottom = 0,
        Half = 1,
        Custom = 2
    }

    public enum eSamplingMode
    {
        Auto = 0,
        Custom = 1
    }

    public enum eSamplingDepthModeHS
    {
        Standard,
        Custom
    }

    public enum eErrorHandleMode
    {
        /// <summary>
        /// Skip_All is 0, so a default value selects it rather than Stop.
        /// </summary>
        Skip_All = 0,
        Skip_Missing_Vial = 1,
        Stop = 2,
    }

    public enum eITEXGCSyncMode
    {
        /// <summary>
        /// 紧凑模式，进样的时候减少同步信号的等待时间
        /// </summary>
        Anticipated,

        /// <summary>
        /// 标准模式，进样的时候不会提前发送同步信号，不会储存同步信号
        /// </summary>
        Standard,

        /// <summary>
        /// 延迟模式
        /// </summary>
        Delayed,
    }

    /// <summary>
    /// Overlap is the only member and is 0, so every eITEXMode default is Overlap.
    /// </summary>
    public enum eITEXMode
    {
        /// <summary>
        /// 吸附针可在脱附针脱附过程中做下一袋试样的吸附，脱附针每30min脱附1袋。
        /// </summary>
        Overlap,
    }

    public enum eAuditTrailID
    {
        /// <summary>
        /// 不记录审计信息
        /// </summary>
        Audit_None,

        /// <summary>
        /// 只读审计信息。
        /// </summary>
        Audit_ReadOnly,

        /// <summary>
        /// 不记录批注信息
        /// </summary>
        Audit_NoComments,

        /// <summary>
        /// 方法记录批注信息
        /// </summary>
        Audit_MethodComments,

        /// <summary>
        /// 每次进样配置，参数都可以批注信息一次
        /// </summary>
        Audit_ParamComments          
    };
}
