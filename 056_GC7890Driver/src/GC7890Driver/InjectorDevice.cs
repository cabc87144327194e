/*
 * Defines the injector device. A factory picks a model-specific subclass, and CreateCmSymbols then
 * registers the DDK device, its identification strings and its method symbols. Each symbol is
 * bound to a GC method or configuration path built from the injector's location, for example
 * GC_Method.Sampler.FrontInjector.Injection.Volume. The inject handler's Position and Volume
 * setters store the requested sample, and the Inject command posts a sample-data transaction and
 * then an inject transaction to the sequencer. Sequence broadcasts and sequence start and end
 * events switch shared state: whether new sample data is accepted, and at which audit level volume
 * adjustments are reported. Status updates rebuild the tray description text whenever tray or
 * turret geometry changes, and the preflight code checks volume, speed, position and presence
 * rules before a run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Client;
using GC7890Sequencer;
using GC7890Toolbox;
using GC7890Driver.Properties;
using Agilent.Analytical.WS7890.Client;
using System.Diagnostics;
using System.Globalization;


namespace GC7890Driver
{
  internal partial class InjectorDevice : CmDevice, IInjector
  {
    /// <summary>
    /// The relative offsets of the vial positions on the turret. 
    /// </summary>
    protected const int TURRET_OFFSET = 1000;

    /// <summary> The maximum allowed Volume as factor of the syringe back to the defined Constants.GCChemStationDevice.CLAMP_VOLUME </summary>
    protected const double MAX_VOLUME_FACTOR = 0.5;

    /// <summary> The minimum allowed Volume as factor of the syringe back to the defined Constants.GCChemStationDevice.CLAMP_VOLUME  </summary>
    protected readonly double MIN_VOLUME_FACTOR;

    /// <summary> turret string prefix </summary>
    protected const string TURRET_PREFIX = "Turret";

    /// <summary> Audit level of the method symbols that use an abs editor. </summary>
    private const AuditLevel AUDIT_LEVEL_METHOD = unchecked((AuditLevel)(-32));

    /// <summary> Audit level of the configuration and status symbols. </summary>
    private const AuditLevel AUDIT_LEVEL_STATUS = unchecked((AuditLevel)(-48));

    /// <summary> Audit level of the tray description. </summary>
    private const AuditLevel AUDIT_LEVEL_TRAY_DESCRIPTION = unchecked((AuditLevel)(-64));

    /// <summary> set to false from the Sampler, to prevent sampler data change </summary>
    protected bool m_AllowNewSampleData = true;

    /// <summary> The Audit level for the low volume audit. </summary>
    protected AuditLevel m_VolumeAuditLevel = AuditLevel.Warning;

    #region member

    /// <summary> The injector position as int. </summary>
    internal int DesiredSamplePosition
    {
      get
      {
        return m_SamplePosition;
      }
    }

    /// <summary>
    /// Reports the instrument the injector is configured on; the same value is passed when the DDK
    /// device is created in CreateCmSymbols.
    /// </summary>
    internal override TimebaseLocation InstalledOnTimebase
    {
      get { return Config.ExtendedConfiguration.InstalledOnInstrument; }
    }

    //numbers for definition/creation of the injector Symbols
    protected int m_SamplePosition;
    /// <summary>
    /// Path fragment '&lt;Location&gt;Injector.', for example 'FrontInjector.' for Location
    /// 'Front'. Every method and configuration path built below inserts it after its prefix.
    /// </summary>
    protected string m_ReflectorLocation;

    /// <summary>
    /// Upper bound of the InjectCount symbol and multiplier of the largest allowed volume in the
    /// volume preflight. It must already hold its value when CreateCmSymbols runs, because
    /// CreateInjectCount reads it.
    /// </summary>
    protected int m_maxInjectCount;

    /// <summary>
    /// DDK inject handler that owns the Position and Volume properties and the Inject command;
    /// created in CreateInjectHandlerSymbol.
    /// </summary>
    protected IInjectHandler m_InjectHandler;

    /// <summary> Location on the instrument (front/back). </summary>
    protected GC7890Client.InjectorPositionID m_InjectorPosition;

    #region IStringProperty Definition

    /// <summary>
    /// Identification strings. They start with demo texts and are refreshed from the fixed ALS
    /// status of this slot on connection and whenever Present is updated.
    /// </summary>
    protected IStringProperty m_FirmwareVersion;
    protected IStringProperty m_ModelNumber;
    protected IStringProperty m_SerialNumber;
    /// <summary>
    /// Read-only tray layout text, regenerated by UpdateTrayDescription.
    /// </summary>
    protected IStringProperty m_TrayDescription;

    #endregion

    /// <summary>
    /// Last tray and turret state used to build the tray description.
    /// OnNewStatusUpdateTrayDescription rebuilds the text only when one of its fields differs from
    /// the current status.
    /// </summary>
    protected TrayDependencies m_oldTrayDependencies;

    /// <summary>
    /// Snapshot of the status values that shape the tray description; it is compared field by
    /// field.
    /// </summary>
    internal struct TrayDependencies
    {
      internal bool CompatibleWithTray;
      /// <summary>
      /// Number of turret positions reported for this injector slot.
      /// </summary>
      internal int TurretMaxSamples;
      /// <summary>
      /// Holds 0 when the status reports no tray. The constructor and OnConnectionEstablished store
      /// -10, which differs from 0 and from any positive count, so the next comparison rebuilds the
      /// description.
      /// </summary>
      internal int TrayPositions;

      internal bool InjectorPresent; //fix + status
      internal bool TrayPresent;    //status
    }

    /// <summary>
    /// Fractions of the syringe volume that a six-stop injector can draw. NearestPossibleVolume
    /// multiplies each one by the syringe size and the inject count.
    /// </summary>
    protected static readonly double[] VALID_INJECT_VOLUMES_SIX_STOP = new double[] { 0.02, 0.1, 0.2, 0.3, 0.4, 0.5 };
    

    #region Member for CmSymbols

    /// <summary>
    /// Depth offset and the two dwell times; each of the three gets an abs editor and the method
    /// audit level.
    /// </summary>
    protected CmDoubleGcIntSymbol m_Depth;
    protected CmDoubleGcIntSymbol m_PostDwell;
    protected CmDoubleGcIntSymbol m_PreDwell;

    /// <summary>
    /// Dispense speed symbol. Its Syringe member is assigned in CreateSyringe.
    /// </summary>
    protected CmInjectorSpeedSymbol m_InjectionSpeed;
    /// <summary>
    /// Viscosity delay, mirrored to every sample and wash step of the method.
    /// </summary>
    protected CmIntSymbol m_Viscosity;
    /// <summary>
    /// Repetition counts of the post-wash, pump, sample-wash and pre-wash steps. All are created by
    /// CreateReps with the same configured range.
    /// </summary>
    protected CmIntSymbol m_PostA;
    protected CmIntSymbol m_PostB;
    protected CmIntSymbol m_Pumps;
    protected CmIntSymbol m_Prewash;
    protected CmIntSymbol m_PreA;
    protected CmIntSymbol m_PreB;

    /// <summary>
    /// Syringe volume symbol. The volume preflight and the speed range check read it, and it is
    /// handed to the speed and volume wrapper symbols.
    /// </summary>
    protected CmDoubleSymbol m_Syringe;
    
    /// <summary>
    /// Wrapper around the inject handler's volume property. It receives the total desired volume
    /// and is notified when the connection is established.
    /// </summary>
    protected CmInjectVolumeSymbol m_VolumeWrapper;

    /// <summary>
    /// Large-volume repetition count and delay.
    /// </summary>
    protected CmIntSymbol m_InjectCount;
    protected CmIntSymbol m_InjectDelay;

    /// <summary>
    /// Status symbols read by CheckInjectorNeeded. Updates of Present also drive the install and
    /// removal audit messages.
    /// </summary>
    protected CmBoolSymbol m_Present;
    protected CmBoolSymbol m_Mounted;

    /// <summary>
    /// Barcode symbols are created only when a barcode reader is configured on the sampler tray;
    /// otherwise they stay null.
    /// </summary>
    protected CmStringSymbol m_BarCode;
    protected CmIntSymbol m_BarCodeStatus;
    #endregion

    #endregion

    #region device creation

    /// <summary>
    /// Returns null when the injector is not installed. Otherwise it selects a subclass by the
    /// fixed-configuration model string; any other model falls back to the general device.
    /// </summary>
    public static InjectorDevice CreateDevice(
      IDDK ddk,
      InjectorConfig InjectorCfg,
      DeviceManager DeviceMgr)
    {
      // did not find the injector in the 7890 config.
      if (!InjectorCfg.ExtendedConfiguration.Installed)
      {
        return null;    //no Injector!
      }

      switch (InjectorCfg.FixedConfiguration.Model)
      {
        case "G2913A":
          return new Injector_7683B_Device(ddk, InjectorCfg, DeviceMgr);
        case "G4513A":
          return new Injector_7693A_Device(ddk, InjectorCfg, DeviceMgr);
        case "G4567A":
          return new Injector_7650A_Device(ddk, InjectorCfg, DeviceMgr);
      }
      // Fallback for models not listed above.
      return new Injector_General_Device(ddk, InjectorCfg, DeviceMgr); //"Generic injector"
    }

    /// <summary>
    /// Initializes the GC Injector Device (Constructor)
    /// </summary>
    /// <param name="ddk">DDK Interface (initialized inside the base class)</param>
    /// <param name="InjectorCfg">injector configuration settings</param>
    /// <param name="DeviceMgr">device manager.</param>
    protected InjectorDevice(IDDK ddk, InjectorConfig InjectorCfg, DeviceManager DeviceMgr)
      : base(ddk, InjectorCfg, DeviceMgr)
    {
      // For example, Location 'Back' gives 'BackInjector.'.
      m_ReflectorLocation = Config.ExtendedConfiguration.Location + "Injector.";

      // Smallest injectable fraction of the syringe: 0.02 for six stops and 0.01 for nine or any
      // other count. The field is readonly, so it can only be assigned here. With a 10 µl syringe
      // this gives a minimum of 0.2 µl or 0.1 µl.
      switch (InjectorCfg.FixedConfiguration.NumberOfSampleStops)
      {
        case NumberOfStops.NumberOfStops_6:
          MIN_VOLUME_FACTOR = 0.02;
          break;
        case NumberOfStops.NumberOfStops_9:
          MIN_VOLUME_FACTOR = 0.01;
          break;
        default:
          MIN_VOLUME_FACTOR = 0.01;
          break;
      }
      // Initial snapshot: not compatible, two turret positions, and TrayPositions -10, so the
      // first status update always regenerates the tray description.
      m_oldTrayDependencies = new TrayDependencies();
      m_oldTrayDependencies.CompatibleWithTray = false;
      m_oldTrayDependencies.TrayPositions = -10;
      m_oldTrayDependencies.TurretMaxSamples = 2;
    }

    #region CreateSymbols

    /// <summary>
    /// Builds the device and all symbols, but only after the base creation succeeds. Any exception
    /// is written to the trace and reported as false; symbols created before the failure stay
    /// assigned.
    /// </summary>
    public override bool CreateCmSymbols(IDevice ParentDevice)
    {
      // check base for success
      if (!base.CreateCmSymbols(ParentDevice))
        return false;

      #region device
      try
      {
        //Indicate creation in the log queue (at device level, CmDDK added message at database level).
        m_DdkDevicePointer = base.CreateDevice(Config.ExtendedConfiguration.DeviceName, InjectorResources.HID_INJECTOR
              , Config.ExtendedConfiguration.InstalledOnInstrument);
        //Set owner, because the device is created on a different location than the GDS Device
        SetOwner();

        // Converts the configured location text into the position enum used for status lookups,
        // the device attribute and the sequence transactions.
        m_InjectorPosition = GC7890Client.GC7890Converter.Get_InjectorPositionID_FromString(Config.ExtendedConfiguration.Location);

        // model, serialnumber, firmware rev
        m_FirmwareVersion = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer,
          RenmeVikProperties.StringPropertyID.FIRMWARE_VERSION);
        m_ModelNumber = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer,
          RenmeVikProperties.StringPropertyID.MODEL_NUMBER);
        m_SerialNumber = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer,
          RenmeVikProperties.StringPropertyID.SERIAL_NUMBER);

        // Demo placeholders, used until OnConnectionEstablished or a Present update supplies the
        // real values.
        m_FirmwareVersion.Update(Resources.MSG_DEMO_FIRMWARE);
        m_ModelNumber.Update(Resources.MSG_DEMO_MODEL);
        m_SerialNumber.Update(Resources.MSG_DEMO_SERIAL);
        IAttributeDefinition device = m_DdkDevicePointer as IAttributeDefinition;

        // The position enum value is cast to char for this device attribute.
        device.AddSmall(1055, (char)m_InjectorPosition);
      #endregion

        #region property definition
        //Create all additional "normal" properties
        CreateDepth();
        CreatePostDwell();
        CreatePreDwell();
        CreateInjectSpeed();

        CreateViscosity();
        // Each call binds one repetition count to '<prefix><location>Injector.<step>.Reps';
        // 'PostWashA' on the front injector gives GC_Method.Sampler.FrontInjector.PostWashA.Reps.
        CreateReps(out m_PostA, "Post_a", InjectorResources.HID_POST_A, "PostWashA");
        CreateReps(out m_PostB, "Post_b", InjectorResources.HID_POST_B, "PostWashB");
        CreateReps(out m_Pumps, "Pumps", InjectorResources.HID_PUMPS, "SamplePumps");
        m_Pumps.DebugBreak(null, false);  //We do want that!

        CreateReps(out m_Prewash, "Prewash", InjectorResources.HID_PREWASH, "SampleWash");
        CreateReps(out m_PreA, "Pre_a", InjectorResources.HID_PRE_A, "PreWashA");
        CreateReps(out m_PreB, "Pre_b", InjectorResources.HID_PRE_B, "PreWashB");

        // Must stay after CreateInjectSpeed and before CreateInjectHandlerSymbol: it links
        // m_Syringe into the speed symbol, and the volume wrapper created next reads m_Syringe.
        CreateSyringe();
        CreateInjectHandlerSymbol();
        CreateTrayDescription();
        CreateInjectCount();
        CreateInjectDelay();

        CreatePresent();
        CreateMounted();

        // Reads the sampler's tray configuration, so SamplerDevice must exist here; a null at this
        // point ends in the catch and fails creation.
        if (m_DeviceManager.SamplerDevice.Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
        {
          CreateBarCode();
          CreateBarCodeStatus();
        }

        #endregion

        #region Callbacks

        //Subscribe to the Broadcast event, because we change some Symbols around
        //and have to notify the sampler of some reloading taking place
        m_DdkDevicePointer.OnBroadcast += new BroadcastEventHandler(Injector_OnBroadcast);
        // Sequence start and end switch m_VolumeAuditLevel, so volume adjustments found during a
        // sequence are reported only as messages.
        m_DdkDevicePointer.OnSequenceStart += new SequencePreflightEventHandler(OnSequenceStart);
        m_DdkDevicePointer.OnSequenceEnd += new SequencePreflightEventHandler(OnSequenceEnd);
        #endregion callbacks
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.WriteLine(e.Message);
        return false;
      }
      return true;
    }


    /// <summary>
    /// Create depth offset for all vial types. 
    /// </summary>
    private void CreateDepth()
    {
      // The range and driver unit come from the configuration; the display unit is millimetres
      // with one decimal and a single 'Default' choice of 0.
      String PhysUnit = "mm";
      // get the possible limits
      double maxDepthOffset = Config.ExtendedConfiguration.MaxDepthOffset;
      double minDepthOffset = Config.ExtendedConfiguration.MinDepthOffset;
      string unit = Config.ExtendedConfiguration.DepthDriverUnit;
      m_Depth = new CmDoubleGcIntSymbol(m_DDK, m_DdkDevicePointer // DDK interface, Device Pointer
        , null // target installation id
        , "Depth" // property name
        , InjectorResources.HID_DEPTH   // property help
        , minDepthOffset  // minimal value from config
        , maxDepthOffset  // maximum value from config
        , 1   // precision
        , PhysUnit //physical unit
        , unit  // driver unit
        , new string[] { "Default" }
        , new int[] { 0 }
        , m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)  
        );
      //customize
      //construct the list of items summary and for each Vial type.
      StringBuilder sb = new StringBuilder("GC_Method.Sampler." + m_ReflectorLocation);
      // The master path is the first sample's DepthOffset. The shadow list starts with the master
      // and adds '#'-separated paths, so one value covers Sample[0..2], SampleWash and
      // SamplePumps.
      string master = sb.ToString() + "Sample[0].DepthOffset";
      StringBuilder shadows = new StringBuilder(master);
      shadows.Append("#" + sb.ToString() + "Sample[1].DepthOffset");
      shadows.Append("#" + sb.ToString() + "Sample[2].DepthOffset");
      shadows.Append("#" + sb.ToString() + "SampleWash.DepthOffset");
      shadows.Append("#" + sb.ToString() + "SamplePumps.DepthOffset");

      m_Depth.CustomizeSymbol(master, shadows.ToString());
      //customize with abs editor as in gc
      m_Depth.CustomizeSymbol(true);
      //customize audit level to same as gc -> this allows no sequence edit, because we need an abs editor
      m_Depth.CustomizeSymbol(AUDIT_LEVEL_METHOD);
      // Starts at 0 until a method supplies a value.
      m_Depth.InitialUpdate(0.0);
    }

    /// <summary>
    /// create the post dwell time
    /// customized abs editor
    /// </summary>
    private void CreatePostDwell()
    {
      // Both dwell times share the configured dwell range and driver unit, are shown in minutes
      // with two decimals, and have no choice list.
      String PhysUnit = "min";
      // get the possible limits
      double maxx = Config.ExtendedConfiguration.MaxDwellTime;
      double minx = Config.ExtendedConfiguration.MinDwellTime;
      string unit = Config.ExtendedConfiguration.DwellTimeDriverUnit;
      m_PostDwell = new CmDoubleGcIntSymbol(m_DDK, m_DdkDevicePointer // DDK interface, Device Pointer
        , null // target installation id
        , "PostDwell" // property name
        , InjectorResources.HID_POSTDWELL   // property help
        , minx  // minimal value from config
        , maxx  // maximum value from config
        , 2   // precision
        , PhysUnit //physical unit
        , unit  // driver unit
        , null //user type
        , null
        , m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
        );

      //customize
      StringBuilder sb = new StringBuilder("GC_Method.Sampler." + m_ReflectorLocation);
      // Only one path: the shadow list contains just the master.
      string master = sb.ToString() + "Injection.PostInjectionDwellTime";
      StringBuilder shadows = new StringBuilder(master);

      m_PostDwell.CustomizeSymbol(master, shadows.ToString());
      //customize audit level to same as gc -> this allows no sequence edit, because we need an abs editor
      m_PostDwell.CustomizeSymbol(AUDIT_LEVEL_METHOD);
      //customize with abs editor as in gc
      m_PostDwell.CustomizeSymbol(true);

      m_PostDwell.InitialUpdate(0.0);
    }

    /// <summary>
    /// create the pre dwell time
    /// customized abs editor
    /// </summary>
    private void CreatePreDwell()
    {
      String PhysUnit = "min";
      // get the possible limits
      double maxx = Config.ExtendedConfiguration.MaxDwellTime;
      double minx = Config.ExtendedConfiguration.MinDwellTime;
      string unit = Config.ExtendedConfiguration.DwellTimeDriverUnit;

      m_PreDwell = new CmDoubleGcIntSymbol(m_DDK, m_DdkDevicePointer // DDK interface, Device Pointer
        , null // target installation id
        , "PreDwell" // property name
        , InjectorResources.HID_PREDWELL   // property help
        , minx  // minimal value from config
        , maxx  // maximum value from config
        , 2   // precision
        , PhysUnit //physical unit
        , unit  // driver unit
        , null
        , null
        , m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)   
        );
      //customize
      StringBuilder sb = new StringBuilder("GC_Method.Sampler." + m_ReflectorLocation);
      // Same single-path binding as PostDwell, on PreInjectionDwellTime.
      string master = sb.ToString() + "Injection.PreInjectionDwellTime";
      StringBuilder shadows = new StringBuilder(master);


      m_PreDwell.CustomizeSymbol(master, shadows.ToString());
      //customize audit level to same as gc -> this allows no sequence edit, because we need an abs editor
      m_PreDwell.CustomizeSymbol(AUDIT_LEVEL_METHOD);
      //customize with abs editor as in gc
      m_PreDwell.CustomizeSymbol(true);

      m_PreDwell.InitialUpdate(0.0);
    }

    /// <summary>
    /// This creates the speed-control of the Injection System: injection speed, and special preinjection mode.
    /// </summary>
    /// 
    private void CreateInjectSpeed()
    {
      // The syringe presets for this model. The last, largest one sets the top speed as 60000 ×
      // largest / 100, so a largest preset of 10 gives 6000.
      double[] presets = GC7890Client.GC7890LimitsAndValues.GetPresets("Syringe", Config.ExtendedConfiguration.Model);
      double maxSpeed = 60000 * (presets[presets.Length - 1] / 100);
      // Minimum and initial value are the first dispense preset. The legal integer values are all
      // dispense presets converted with Convert.ToInt32, which rounds to the nearest integer
      // instead of truncating.
      m_InjectionSpeed = new CmInjectorSpeedSymbol(m_DDK, m_DdkDevicePointer,
        "Speed", InjectorResources.HID_SPEED, GC7890Client.GC7890LimitsAndValues.GetPresets("Injector", "dispense")[0],
        maxSpeed, Array.ConvertAll<double, int>(
          GC7890Client.GC7890LimitsAndValues.GetPresets("Injector", "dispense"), new Converter<double, int>(
            delegate(double input) { return Convert.ToInt32(input); }
          )),
          m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
      m_InjectionSpeed.CustomizeSymbol(true);
      m_InjectionSpeed.CustomizeSymbol(AUDIT_LEVEL_METHOD);

      // Master and shadow are the same Injection.DispenseSpeed path.
      StringBuilder sb = new StringBuilder("GC_Method.Sampler.");
      sb.Append(m_ReflectorLocation);
      sb.Append("Injection.DispenseSpeed");
      m_InjectionSpeed.CustomizeSymbol(sb.ToString(), sb.ToString());
      m_InjectionSpeed.InitialUpdate(GC7890Client.GC7890LimitsAndValues.GetPresets("Injector", "dispense")[0]);
    }

    /// <summary>
    /// This creates the injector "Viscosity Delay" argument. It corresponds to the ViscosityDelay values of the sampler method.
    /// </summary>
    private void CreateViscosity()
    {
      // The configured limits are truncated to int by the casts, so a limit of 5.9 s becomes 5.
      String PhysUnit = "s";
      // get the possible limits
      double maxx = Config.ExtendedConfiguration.MaxViscosityDelay;
      double minx = Config.ExtendedConfiguration.MinViscosityDelay;
      string unit = Config.ExtendedConfiguration.ViscosityDelayDriverUnit;
      m_Viscosity = new CmIntSymbol(
        m_DDK, m_DdkDevicePointer, null,
        "Viscosity",
        InjectorResources.HID_VISCOSITY,
        (int)minx, (int)maxx, PhysUnit, unit,null,null);

      // One value is mirrored to nine paths: the three samples, both pre-washes, the sample wash,
      // the sample pumps and both post-washes.
      StringBuilder sb = new StringBuilder("GC_Method.Sampler." + m_ReflectorLocation);
      string master = sb.ToString() + "Sample[0].ViscosityDelay";
      StringBuilder shadows = new StringBuilder(master);
      shadows.Append("#" + sb.ToString() + "Sample[1].ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "Sample[2].ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "PreWashA.ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "PreWashB.ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "SampleWash.ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "SamplePumps.ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "PostWashA.ViscosityDelay");
      shadows.Append("#" + sb.ToString() + "PostWashB.ViscosityDelay");

      m_Viscosity.CustomizeSymbol(master, shadows.ToString());
      m_Viscosity.CustomizeSymbol(true);
      m_Viscosity.InitialUpdate(0);

    }
    /// <summary>
    /// Create a Rep Symbol
    /// </summary>
    /// <param name="symbol"></param>
    /// <param name="symbolName"></param>
    /// <param name="help"></param>
    /// <param name="reflectSubstring"></param>
    private void CreateReps(out CmIntSymbol symbol, string symbolName, string help, string reflectSubstring)
    {
      // All repetition symbols share the MinRepetition..MaxRepetition range, use the same path as
      // master and shadow, and start at 0.
      int min = Config.ExtendedConfiguration.MinRepetition;
      int max = Config.ExtendedConfiguration.MaxRepetition;
      symbol = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null, symbolName, help, min, max, null, null, null, null);
      StringBuilder sb = new StringBuilder("GC_Method.Sampler." + m_ReflectorLocation);
      sb.Append(reflectSubstring + ".Reps");
      symbol.CustomizeSymbol(sb.ToString(), sb.ToString());
      symbol.CustomizeSymbol(true);
      symbol.InitialUpdate(0);
    }

    /// <summary>
    /// Syringe sizes are presets keyed by the configured model. The type range spans the first to
    /// the last preset, and LegalValues limits input to the presets themselves.
    /// </summary>
    private void CreateSyringe()
    {
      // this is the only case where config.model has the meaning of 'HardwareID'
      double[] presets = GC7890Client.GC7890LimitsAndValues.GetPresets("Syringe", Config.ExtendedConfiguration.Model);
      // Prepare the type of the symbol
      ITypeDouble inject_volume = m_DDK.CreateDouble(presets[0], presets[presets.Length - 1], 1); // 1 digits after comma
      inject_volume.LegalValues = presets;
      // The unit is looked up by its Latin spelling and converted back to its display name.
      inject_volume.Unit = new CmHelpers.UnitConversion().PhysUnitName(
        new CmHelpers.UnitConversion().PhysUnitFindLatin("µl"));

      // create writeable property
      IDoubleProperty syringe_volume = m_DdkDevicePointer.CreateProperty("Syringe",
        InjectorResources.HID_SYRINGE, inject_volume);
      // End of definition
      syringe_volume.Writeable = true;
      // Create the customized Syringe  symbol.
      m_Syringe = new CmDoubleSymbol(
        syringe_volume, m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));

      m_Syringe.CustomizeSymbol(true);
      StringBuilder sb = new StringBuilder("Variable.ALS.");
      sb.Append(m_ReflectorLocation);
      sb.Append("SyringeVolume");
      // Master is the EffectiveConfiguration path and shadow the GC_Config path, both ending in
      // Variable.ALS.<location>Injector.SyringeVolume.
      m_Syringe.CustomizeSymbol("EffectiveConfiguration." + sb.ToString(), "GC_Config." + sb.ToString());

      // Links the speed symbol to this syringe; m_InjectionSpeed must already exist here.
      m_InjectionSpeed.Syringe = m_Syringe;
      // Starts with the smallest preset.
      m_Syringe.InitialUpdate(presets[0]);
    }

    private void CreateTrayDescription()
    {
      // Holds up to 2500 characters; UpdateTrayDescription sizes its StringBuilder from this
      // length.
      ITypeString strType = m_DDK.CreateString(2500);
      m_TrayDescription = m_DdkDevicePointer.CreateStandardProperty(StandardPropertyID.TrayDescription, strType);

      // Read-only for commands: only the driver writes the text, through Update.
      m_TrayDescription.Writeable = false; //not writeable by command
      m_TrayDescription.AuditLevel = AUDIT_LEVEL_TRAY_DESCRIPTION;

      // Every new status calls OnNewStatusUpdateTrayDescription, which rebuilds the text only on
      // changes.
      m_DeviceManager.StatusManager.OnNewSymbolStatus += OnNewStatusUpdateTrayDescription;
    }

    /// <summary>
    /// This CmIntSymbol indicates how often the injector program is repeated in the GC method result.
    /// </summary>
    void CreateInjectCount()
    {
      // Range MinInjectCount..m_maxInjectCount, bound to Injection.LargeVolumeReps and initialised
      // to the minimum. The volume preflight reads it through GetInjectCount.
      m_InjectCount = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null,
        "InjectCount", InjectorResources.HID_INJECT_COUNT,
        Config.ExtendedConfiguration.MinInjectCount, m_maxInjectCount,
        string.Empty, null, null);

      m_InjectCount.CustomizeSymbol(true);
      string driverName = "GC_Method.Sampler." + m_ReflectorLocation + "Injection.LargeVolumeReps";
      m_InjectCount.CustomizeSymbol(driverName, driverName);
      m_InjectCount.InitialUpdate(Config.ExtendedConfiguration.MinInjectCount);
    }

    /// <summary>
    /// This CmIntSymbol indicates how long the pause close to the vial in the GC method result.
    /// </summary>
    void CreateInjectDelay()
    {
      // Delay in seconds within the configured range, bound to Injection.LargeVolumeDelay and
      // initialised to the minimum.
      m_InjectDelay = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null,
        "InjectDelay", InjectorResources.HID_INJECT_DELAY,
        Config.ExtendedConfiguration.MinInjectDelay, Config.ExtendedConfiguration.MaxInjectDelay,
        "s", "s",null,null);

      m_InjectDelay.CustomizeSymbol(true);
      string driverName = "GC_Method.Sampler." + m_ReflectorLocation + "Injection.LargeVolumeDelay";
      m_InjectDelay.CustomizeSymbol(driverName, driverName);
      m_InjectDelay.InitialUpdate(Config.ExtendedConfiguration.MinInjectDelay);
    }

    private void CreatePresent()
    {
      // state symbol
      m_Present = new CmBoolSymbol(m_DDK, m_DdkDevicePointer, null,
        "Present", InjectorResources.HID_PRESENT, typeof(GC7890Client.Bool));
      m_Present.CustomizeSymbol(AUDIT_LEVEL_STATUS);
      m_Present.CustomizeSymbol(false);
      m_Present.CustomizeSymbol("EffectiveConfiguration.Fixed.ALS." + m_ReflectorLocation + "Present");
      // injector removal & reinstallation
      m_Present.OnPropertyUpdated += new PropertyUpdated(m_Present_OnPropertyUpdated);
    }

    private void CreateMounted()
    {
      // Initialised to true (1), so CheckInjectorNeeded passes the mounted test until the
      // configuration reports otherwise.
      m_Mounted = new CmBoolSymbol(m_DDK, m_DdkDevicePointer, null,
        "Mounted", InjectorResources.HID_MOUNTED, typeof(GC7890Client.Bool));
      m_Mounted.CustomizeSymbol(AUDIT_LEVEL_STATUS);
      m_Mounted.CustomizeSymbol("EffectiveConfiguration.Fixed.ALS." + m_ReflectorLocation + "Mounted");
      m_Mounted.InitialUpdate(Convert.ToInt32(true));
    }

    private void CreateBarCode()
    {
      // Logging string of up to 64 characters. Its path uses the bare location, for example
      // GC_Status.ALS.FrontBarcode. It starts empty.
      m_BarCode = new CmStringLoggingSymbol(m_DDK, m_DdkDevicePointer, "BarCode", InjectorResources.HID_BARCODE, 64);

      m_BarCode.CustomizeSymbol("GC_Status.ALS." + Config.ExtendedConfiguration.Location + "Barcode");
      m_BarCode.StringProperty.Update(string.Empty);
    }

    private void CreateBarCodeStatus()
    {
      // Enum.GetValues returns the values sorted by value, so the first and last give the range;
      // the enum names and values become the symbol's labels.
      Array status = Enum.GetValues(typeof(BarcodeStatusEnum));
      int min = Convert.ToInt32(status.GetValue(0));
      int max = Convert.ToInt32(status.GetValue(status.Length - 1));
      m_BarCodeStatus = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null,
        "BarCodeStatus", InjectorResources.HID_BARCODE_STATUS, min, max, string.Empty, Enum.GetNames(typeof(BarcodeStatusEnum)), Enum.GetValues(typeof(BarcodeStatusEnum)));
      m_BarCodeStatus.CustomizeSymbol("GC_Status.ALS." + Config.ExtendedConfiguration.Location + "BarcodeStatus");
      m_BarCodeStatus.CustomizeSymbol(AUDIT_LEVEL_STATUS);
      // Starts as InvalidOrAbsent until the status reports a reading.
      m_BarCodeStatus.InitialUpdate(Convert.ToInt32(BarcodeStatusEnum.InvalidOrAbsent));
    }
    #endregion create_symbols

    #region preflight handler

    /// <summary>
    /// In manual mode this preflight only warns and skips every volume check. Otherwise the allowed
    /// range runs from syringe × MIN_VOLUME_FACTOR to syringe × 0.5 × m_maxInjectCount, using the
    /// program's syringe value if one is set. For example, a 10 µl syringe with nine stops and
    /// m_maxInjectCount 5 allows 0.1 µl to 25 µl.
    /// </summary>
    void OnPreflightSetVolumeProperty(SetPropertyEventArgs args)
    {
      // simulate a preflight error if the context is the manual mode
      if (args.RunContext.IsManual)
      {
        m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InjectorResources.MSG_NOT_MANUAL);
        return;
      }
      SetDoublePropertyEventArgs dargs = args as SetDoublePropertyEventArgs;
      // The inject count from the program, or the current one, decides which total volumes can be
      // reached below.
      int InjectCount = GetInjectCount(args.RunContext);
      double syringeVolume = Preflighting.GetPgmOrActualValue(args.RunContext, m_Syringe.DoubleProperty);
      double minVolume = syringeVolume * MIN_VOLUME_FACTOR;
      double maxVolume = syringeVolume * MAX_VOLUME_FACTOR * m_maxInjectCount;

      // A null new value becomes 0, which fails the minimum check for any positive syringe size.
      double desiredVolume = dargs.NewValue.GetValueOrDefault();
      if (minVolume > desiredVolume || desiredVolume > maxVolume)
      {
        m_DdkDevicePointer.AuditMessage(m_VolumeAuditLevel, string.Format(
          InjectorResources.ERR_WRONG_VOLUME,
          minVolume, maxVolume));
        return;
      }

      // If the hardware cannot draw exactly the requested volume, the volume that will be used is
      // reported. Differences under 1e-10 count as equal, which absorbs floating-point rounding.
      double AdaptedVolume = NearestPossibleVolume(desiredVolume, InjectCount, syringeVolume, Config.FixedConfiguration.NumberOfSampleStops);
      if (Math.Abs(AdaptedVolume - desiredVolume) > 1E-10)
        m_DdkDevicePointer.AuditMessage(m_VolumeAuditLevel, string.Format(InjectorResources.ERR_USED_OTHER_VOLUME, desiredVolume, AdaptedVolume));
    }

    /// <summary>
    /// Creates the inject handler (Position, Volume, Inject) and the wrapper that writes the volume
    /// into the method as a share of the syringe.
    /// </summary>
    void CreateInjectHandlerSymbol()
    {
      // The volume type spans 0 to half of the largest syringe preset, with three decimals.
      // Positions span 1 to 1050, so both tray positions and turret positions (1001 and up) fit.
      double[] syringes = GC7890Client.GC7890LimitsAndValues.GetPresets("Syringe", Config.ExtendedConfiguration.Model);
      ITypeDouble volumeType = m_DDK.CreateDouble(0.0, syringes[syringes.Length - 1] * MAX_VOLUME_FACTOR, 3);
      volumeType.Unit = "µl";
      m_InjectHandler = m_DdkDevicePointer.CreateInjectHandler(volumeType, m_DDK.CreateInt(1, TURRET_OFFSET + 50));
      // The setters store the sample data, and the Inject command posts it to the sequencer.
      m_InjectHandler.VolumeProperty.OnSetProperty += VolumeProperty_OnSetProperty;
      m_InjectHandler.PositionProperty.OnSetProperty += PositionProperty_OnSetProperty;
      m_InjectHandler.InjectCommand.OnCommand += OnInject;
      m_InjectHandler.InjectCommand.OnPreflightCommand += InjectCommand_OnPreflightCommand;
      // The wrapper receives the stop count, this device and the syringe symbol, and is bound to
      // the Injection.Volume method path.
      m_VolumeWrapper = new CmInjectVolumeSymbol(m_InjectHandler.VolumeProperty,
        m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument),
        Config.FixedConfiguration.NumberOfSampleStops, false, this);
      m_VolumeWrapper.Syringe = m_Syringe;
      string volumePath = "GC_Method.Sampler." + m_ReflectorLocation + "Injection.Volume";
      m_VolumeWrapper.CustomizeSymbol(volumePath, volumePath);
    }

    /// <summary>
    /// Inject in manual mode only yields a warning; the command is not blocked here.
    /// </summary>
    void InjectCommand_OnPreflightCommand(CommandEventArgs args)
    {
      // simulate a preflight error if the context is the manual mode
      if (args.RunContext.IsManual)
      {
        m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InjectorResources.ERR_NOT_MANUAL_INJECT);
      }
    }

    /// <summary>
    /// Stores the requested total volume in the wrapper. While a sequence runs
    /// (m_AllowNewSampleData false) every value is rejected with an error, and a null value is
    /// reported as an invalid volume.
    /// </summary>
    void VolumeProperty_OnSetProperty(SetPropertyEventArgs args)
    {
      SetDoublePropertyEventArgs dargs = args as SetDoublePropertyEventArgs;
      if (m_AllowNewSampleData)
      {
        // setting an invalid value the symbol gets a "null" value.
        if (dargs.NewValue != null)    //preflight made sure this is inside bounds
        {
          m_VolumeWrapper.TotalDesiredValue = dargs.NewValue.Value;//save set volume
        }
        else
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_VOLUME);
        }
      }
      else
      {
        m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_UPDATE_SAMPE_NOT_ALLOWED);
        return;
      }

    }

    /// <summary>
    /// Stores the position for OnInject and DesiredSamplePosition. While a sequence runs every
    /// value is rejected with an error, and a null value is reported as an invalid position.
    /// </summary>
    void PositionProperty_OnSetProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs iargs = args as SetIntPropertyEventArgs;
      if (m_AllowNewSampleData)
      {
        // setting an invalid value the symbol gets a "null" value.
        if (iargs.NewValue != null)    //preflight made sure this is inside bounds
        {
          m_SamplePosition = iargs.NewValue.Value;//store value
          m_InjectHandler.PositionProperty.Update(m_SamplePosition); //necessary for inject
        }
        else
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
        }
      }
      else
      {
        m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_UPDATE_SAMPE_NOT_ALLOWED);
        return;
      }
    }

    /// <summary>
    /// Posts the sample location built from the stored position first and the inject transaction
    /// second, so the sample data precedes the inject at the sequencer.
    /// </summary>
    void OnInject(CommandEventArgs args)
    {
      SequenceSampleDataTransaction sampleTransaction = createSampleTransaction(m_SamplePosition);
      m_DeviceManager.Sequencer.PostTransaction(sampleTransaction);
      m_DeviceManager.Sequencer.PostTransaction(new SequenceInjectTransaction());
    }

    /// <summary>
    /// SequenceStarted blocks new Position and Volume values until SequenceStopped; other
    /// broadcasts leave the flag unchanged.
    /// </summary>
    void Injector_OnBroadcast(BroadcastEventArgs args)
    {
      switch (args.Broadcast)
      {
        case Broadcast.SequenceStarted: m_AllowNewSampleData = false; break;
        case Broadcast.SequenceStopped: m_AllowNewSampleData = true; break;
      }
    }

    /// <summary>
    /// Position preflight, tested in this order. Values above TURRET_OFFSET are turret vials
    /// checked against TurretMaxSamples, so 1012 with 8 turret positions fails. If tray information
    /// exists, a position outside 1..Positions, or an injector not compatible with the tray, fails.
    /// Otherwise a missing tray status, sampler device or installed tray is reported. A null value
    /// is not checked.
    /// </summary>
    void OnPreflightSetPositionProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs iargs = args as SetIntPropertyEventArgs;

      ALSInjectorInfo alsInfo = GetInjectorFixedConfig();
      ALSTrayInfo trayInfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Tray;

      // setting an invalid value the symbol gets a "null" value.
      if (iargs.NewValue != null)
      {
        // Is the injector position valid. Based on the injector configuration.
        if (iargs.NewValue.Value > TURRET_OFFSET)
        {
          if ((iargs.NewValue.Value - TURRET_OFFSET) > alsInfo.TurretMaxSamples)
          {
            m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
          }
        }
        else if ((trayInfo != null) && (iargs.NewValue.Value > trayInfo.Positions || iargs.NewValue.Value < 1 || !alsInfo.CompatibleWithTray))
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
        }
        // does the tray exists at all?
        else if ((trayInfo == null) || (m_DeviceManager.SamplerDevice == null)
          || (!m_DeviceManager.SamplerDevice.Config.TrayConfiguration.ExtendedConfiguration.Installed))
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_NO_TRAY_INSTALLED);
        }
      }
    }

    /// <summary>
    /// During a sequence, volume adjustments are reported as messages instead of warnings;
    /// OnSequenceEnd restores Warning.
    /// </summary>
    void OnSequenceStart(SequencePreflightEventArgs args)
    {
      m_VolumeAuditLevel = AuditLevel.Message;
    }
    void OnSequenceEnd(SequencePreflightEventArgs args)
    {
      m_VolumeAuditLevel = AuditLevel.Warning;
    }

    /// <summary>
    /// Runs when Present is updated. It refreshes the identification strings from the status of
    /// this slot, returning early for any position other than front or back. Then, only if the
    /// property holds a value, it audits installation for 1 and removal for any other value.
    /// </summary>
    void m_Present_OnPropertyUpdated(IIntProperty property, int newValue)
    {

      ALSInjectorInfo info = null;
      // determine the injector slot
      switch (m_InjectorPosition)
      {
        case GC7890Client.InjectorPositionID.FrontInjector:
          info = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.FrontInjector;
          break;
        case GC7890Client.InjectorPositionID.BackInjector:
          info = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.BackInjector;
          break;
        default:
          return;
      }
      // update information
      if (info != null)
      {
        m_FirmwareVersion.Update(info.FirmwareRev);
        m_ModelNumber.Update(info.Model);
        m_SerialNumber.Update(info.ManufacturingID);
      }

      if (property.Value != null)
      {
        // emit audit message that the injector has been removed or reinstalled.
        if (1 == newValue)
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Normal, InjectorResources.MSG_INJECTOR_INSTALLED);
        }
        else
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Normal, InjectorResources.MSG_INJECTOR_REMOVED);
        }
      }
    }
    #endregion

    #region member Helpers
    /// <summary>
    /// Typed view of the base configuration; it is null if m_Config is not an InjectorConfig.
    /// </summary>
    internal InjectorConfig Config
    {
      // this downcast should not fail, so we do not check it.
      get { return m_Config as InjectorConfig; }
    }

    /// <summary>
    /// Creates the sequence transaction data.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    SequenceSampleDataTransaction createSampleTransaction(int position)
    {
      // Positions above TURRET_OFFSET address the turret, so 1007 becomes turret position 7. All
      // others, including exactly 1000, are tray positions.
      StartRequestSampleSource source = new StartRequestSampleSource();
      int ipos;
      bool gcTray;
      // tray or turret
      if (position > InjectorDevice.TURRET_OFFSET)
      {
        // turret
        ipos = position - InjectorDevice.TURRET_OFFSET;
        gcTray = false;
      }
      else
      {
        // tray
        ipos = position;
        gcTray = true;
      }

      int x;

      // An out-of-range position only raises an error audit; the transaction is still built and
      // returned.
      if (gcTray)
      {
        source.ItemElementName = ItemChoiceType1.VialLocation;
        if ((ipos <= 0) || ipos > m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Tray.Positions)
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
        }
      }
      else
      {
        source.ItemElementName = ItemChoiceType1.TurretLocation;
        // Turret capacity comes from the status slot that matches the location text; any location
        // other than Front or Back throws.
        if (Config.ExtendedConfiguration.Location == "Front")
          x = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.FrontInjector.TurretMaxSamples;
        else if (Config.ExtendedConfiguration.Location == "Back")
          x = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.BackInjector.TurretMaxSamples;
        else throw new Exception("Location should be Front or Back");

        if ((ipos <= 0) || ipos > x)
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
        }
      }
      source.Item = ipos;

      // The injector position enum is passed as its integer value.
      return new SequenceSampleDataTransaction(source, (int)m_InjectorPosition);
    }

    /// <summary>
    /// Calculate the correct injector settings, to get the nearest possible volume 
    /// </summary>
    /// <param name="desiredTotalVolume">the currently requested volume</param>
    /// <param name="injectCounts">Injection counts</param>
    /// <param name="syringeSize">the current Syringe settings</param>
    /// <param name="numStops">the number of stops which should be passed to the driver</param>
    /// <returns>the adapted volume</returns>
    internal static double NearestPossibleVolume(
      double desiredTotalVolume, int injectCounts,
      double syringeSize, NumberOfStops numStops)
    {
      // Returns the reachable total volume nearest the request. With nine stops the candidates are
      // 1% to 50% of the syringe times the inject count, so syringe 10, count 1 and request 2.37
      // give 2.4. With six stops the candidates are the fixed fractions times syringe and count,
      // so syringe 10, count 2 and request 5.5 give 6. Any other stop count returns the request
      // unchanged. Because '<=' is used, a tie picks the later, larger candidate.
      double closest = double.MaxValue;
      double result = -1;
      switch (numStops)
      {
        case NumberOfStops.NumberOfStops_9:
          for (int i=1; i<=50; i++)
          {
            double numreps = (syringeSize * i * injectCounts / 100);
            double distance = Math.Abs(numreps - desiredTotalVolume);
            if (distance <= closest)
            {
              result = numreps;
              closest = distance;
            }
          }
          break;
        case NumberOfStops.NumberOfStops_6:
          foreach (double volume in VALID_INJECT_VOLUMES_SIX_STOP)
          {
            double numreps = volume * syringeSize * injectCounts;
            double distance = Math.Abs(numreps - desiredTotalVolume);
            if (distance <= closest)
            {
              result = numreps;
              closest = distance;
            }
          }
          break;
        default:
          result = desiredTotalVolume;
          break;
      }
      return result;
    }

    /// <summary>
    /// Builds a snapshot from the current injector and tray status, with 0 positions and not
    /// present when no tray is reported. It compares all five fields with the stored snapshot, and
    /// only on a difference regenerates the description and stores the new snapshot. It always
    /// returns true.
    /// </summary>
    private bool OnNewStatusUpdateTrayDescription(object NewStatusObject)
    {
      // compare the old and the new values
      ALSInjectorInfo alsInfo = GetInjectorFixedConfig();

      TrayDependencies newDependencies;
      newDependencies.CompatibleWithTray = alsInfo.CompatibleWithTray;
      newDependencies.TurretMaxSamples = alsInfo.TurretMaxSamples;
      newDependencies.TrayPositions = 0;
      newDependencies.InjectorPresent = alsInfo.Present;
      newDependencies.TrayPresent = false;
      ALSTrayInfo trayInfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Tray;
      if (trayInfo != null)
      {
        newDependencies.TrayPositions = trayInfo.Positions;
        newDependencies.TrayPresent = trayInfo.Present;
      }

      if ((m_oldTrayDependencies.CompatibleWithTray != newDependencies.CompatibleWithTray)
        || (m_oldTrayDependencies.TrayPositions != newDependencies.TrayPositions)
        || (m_oldTrayDependencies.TurretMaxSamples != newDependencies.TurretMaxSamples)
        || (m_oldTrayDependencies.InjectorPresent != newDependencies.InjectorPresent)
        || (m_oldTrayDependencies.TrayPresent != newDependencies.TrayPresent))
      {
        UpdateTrayDescription(alsInfo, m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Tray);
        m_oldTrayDependencies = newDependencies;
      }
      return true;
    }

    /// <summary>
    /// Writes zero or more tray lines, depending on the tray type, followed by a turret line when
    /// the injector is present. Numbers are formatted with the invariant culture so that '.'
    /// decimals never clash with the ';' field separators under another locale.
    /// </summary>
    private void UpdateTrayDescription(ALSInjectorInfo alsInfo, ALSTrayInfo trayInfo)
    {
      // Formats to '1.7', which every line below uses as the vial ellipse size.
      string str100 = (1.7).ToString("0.##", CultureInfo.InvariantCulture);
      StringBuilder trayDesc = new StringBuilder(((ITypeString)m_TrayDescription.ValueType).Length);

      // Tray lines are written only if the sampler tray is configured, the status reports a
      // present tray and the injector is compatible with it.
      if ((m_DeviceManager.SamplerDevice.Config.TrayConfiguration.ExtendedConfiguration.Installed)
        && (trayInfo != null) && (trayInfo.Present)
        && (alsInfo.CompatibleWithTray))
      {
        switch (trayInfo.Positions)
        {
          // 100 positions: 20 lines of 5 vials around a circle of radius 6.2, starting at -135°
          // and stepping 18°. Line i starts numbering at 1 + 5i, giving 1, 6, ..., 96.
          case 100: //tray100
            for (int i = 0; i < 20; i++)
            {
              double angle = -135 * (Math.PI / 180.0) + (18 * (Math.PI / 180.0) * i);
              double x = Math.Cos(angle) * 6.2 - 0.85;
              double z = -Math.Sin(angle) * 6.2 - 0.85;
              double boundsX = Math.Cos(angle) * 9.8 / 5.0;
              double boundsZ = -Math.Sin(angle) * 9.8 / 5.0;

              string v = string.Format("tray{{\"\";form{{elli;-15.5;-15.5;15.5;15.5}};tubes{{form{{elli;{5};{5}}};line{{{0};{1};{2};{3};{4};enum{{" + (1 + i * 5) + "}}}}}}}};",
                5.ToString("0.##", CultureInfo.InvariantCulture), x.ToString("0.##", CultureInfo.InvariantCulture), z.ToString("0.##", CultureInfo.InvariantCulture),
                boundsX.ToString("0.##", CultureInfo.InvariantCulture), boundsZ.ToString("0.##", CultureInfo.InvariantCulture), str100);
              trayDesc.AppendLine(v);
            }
            break;
          case 150:
            double vialDistanceMM = 1.95;//value according to the tray drawing font a base config tray
            for (int i150 = 0; i150 < 3; i150++)
            {
              for (int j150 = 0; j150 < 5; j150++)
              {
                string v150 = string.Format("tray{{\"\";form{{rect;-22.0;-10.0;10.5;10.75}};tubes{{form{{elli;{5};{5}}};line{{{0};{1};{2};{3};{4};enum{{" + (1 + (j150 * 10) + (50 * i150)) + "}}}}}}}};",
                  10.ToString("0.##", CultureInfo.InvariantCulture), (-vialDistanceMM * j150 - i150 * (vialDistanceMM * 5 + 1) + 8).ToString("0.##", CultureInfo.InvariantCulture), (10 * vialDistanceMM / 2 - 1.5).ToString("0.##", CultureInfo.InvariantCulture), 0.ToString("0.##", CultureInfo.InvariantCulture),
                  (-vialDistanceMM).ToString("0.##", CultureInfo.InvariantCulture), str100);
                trayDesc.AppendLine(v150);
              }
            }
            break;
          // Any other count: a single straight line of all positions, 2.04 apart, in a rectangle
          // sized to the count. For example, 10 positions give a right edge of 1.02 + 2.04 × 9 =
          // 19.38.
          default: // other trays
            string vx = string.Format("tray{{\"\";form{{rect;{0};{1};{2};{0} }};tubes{{form{{elli;{3};{3}}};line{{{4};{5};{5};{6};0;enum{{1}}}}}}}};",
              (-1.02).ToString("0.##", CultureInfo.InvariantCulture), 1.02.ToString("0.##", CultureInfo.InvariantCulture),
              (1.02 + 2.04 * (trayInfo.Positions - 1)).ToString("0.##", CultureInfo.InvariantCulture), str100, trayInfo.Positions,
              (-0.85).ToString("0.##", CultureInfo.InvariantCulture), 2.04.ToString("0.##", CultureInfo.InvariantCulture));
            trayDesc.AppendLine(vx);
            break;
        }
      }

      // plus turret
      if (alsInfo.Present)
      {
        double regionPosY;
        // The turret of a back injector is placed at -20 and any other at 10 on the second axis;
        // the 50-vial turret branch uses its own fixed position instead.
        if (Config.ExtendedConfiguration.Location.Contains("Back"))
          regionPosY = -20;
        else
          regionPosY = 10;

        string turret;
        // A 50-vial turret is drawn as two arcs of 25 vials numbered from 1 and from 26. Other
        // turrets are one arc of TurretMaxSamples vials, with a larger ellipse and spacing above 8
        // vials.
        if (alsInfo.TurretMaxSamples == 50)
        {
          turret = string.Format("tray{{\"{2}\";PosPrefix{{\"{2}\"}};pos{{10;10}};form{{elli;23.5;23.5}}; tubes{{form{{elli;{0};{0}}}; arc{{{1}; 10.8; 10.9; 10.5; -72.5; 11.2; enum{{1}}}}}}}};",
          str100, alsInfo.TurretMaxSamples / 2, InjectorDevice.TURRET_PREFIX);
          turret += string.Format("tray{{\"{2}\";PosPrefix{{\"{2}\"}};pos{{10;10}};form{{elli;23.5;23.5}}; tubes{{form{{elli;{0};{0}}}; arc{{{1}; 10.8; 10.9; 9; -67; 11.2; enum{{26}}}}}}}};",
          str100, alsInfo.TurretMaxSamples / 2, InjectorDevice.TURRET_PREFIX);
        }
        else if (alsInfo.TurretMaxSamples > 8)
        {
          turret = string.Format("tray{{\"{3}\";PosPrefix{{\"{3}\"}};pos{{10;{4} }};form{{elli;12;12}}; tubes{{form{{elli;{0};{0} }}; arc{{{2};{1};{1};5.0;0;20.3; enum{{1}}}}}}}};",
          str100, (5.15).ToString("0.##", CultureInfo.InvariantCulture), alsInfo.TurretMaxSamples, InjectorDevice.TURRET_PREFIX, regionPosY);
        }
        else
        {
          turret = string.Format("tray{{\"{3}\";PosPrefix{{\"{3}\"}};pos{{10;{4} }};form{{elli;10;10}}; tubes{{form{{elli;{0};{0} }}; arc{{{2};{1};{1};4.0;0;25.7; enum{{1}}}}}}}};",
          str100, (4.15).ToString("0.##", CultureInfo.InvariantCulture), alsInfo.TurretMaxSamples, InjectorDevice.TURRET_PREFIX, regionPosY);
        }
        trayDesc.AppendLine(turret);
      }

      // An empty string is written when neither the tray nor the injector qualifies.
      m_TrayDescription.Update(trayDesc.ToString());
    }

    #endregion

    #region program semantic and modify check

    /// <summary> Checking not present constraints. </summary>
    /// <param name="pgmContext">preflighteventargs</param>

    public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
    {
      // Position and volume must not appear in program constraints; after that, negative speed
      // values are checked against the presets.
      base.PreflightEndSemanticCheck(pgmContext);
      Preflighting.NotPresentConstraints(m_DdkDevicePointer, pgmContext,
        m_InjectHandler.PositionProperty);
      Preflighting.NotPresentConstraints(m_DdkDevicePointer, pgmContext,
        m_InjectHandler.VolumeProperty);
      SemanticCheckRanges(pgmContext);
    }

    /// <summary> Checking ready constrains. </summary>
    /// <param name="pgmContext">pgmcontext</param>
    public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
    {
      // Syringe may only be changed in manual mode; after that the speed range and injector
      // presence are checked.
      base.PreflightEndReadyCheck(pgmContext);
      // all symbols that can be accessed by the instrument run concurrently should only be
      // settable in manual mode

      Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext, m_Syringe.DoubleProperty);
      ReadyCheckRanges(pgmContext);
      CheckInjectorNeeded(pgmContext);
    }

    /// <summary>
    /// Speeds of 0 and above are real speeds, and their limits come from the current syringe value
    /// (0 if unset), not the program's. Negative speeds are handled by SemanticCheckRanges.
    /// </summary>
    private void ReadyCheckRanges(PreflightEventArgs pgmContext)
    {
      double? injectionSpeed = Preflighting.GetValue(pgmContext.RunContext, m_InjectionSpeed.DoubleProperty);
      if (injectionSpeed.HasValue && injectionSpeed.Value >= 0)
      {
        double[] speedLimits = GC7890Client.GC7890LimitsAndValues.GetInjectSpeedLimit(m_Syringe.DoubleProperty.Value.GetValueOrDefault(), GC7890Client.GC7890LimitsAndValues.SpeedType.Injector);
        if (injectionSpeed.Value < speedLimits[0] || injectionSpeed.Value > speedLimits[1])
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error,
            string.Format(InjectorResources.ERR_LIMIT_EXCEEDED, m_InjectionSpeed.DoubleProperty.Name, speedLimits[0], speedLimits[1],
              (m_InjectionSpeed.DoubleProperty.ValueType as ITypeDouble).Unit));
        }
      }
    }

    /// <summary>
    /// A negative speed value must equal one of the dispense presets exactly.
    /// </summary>
    private void SemanticCheckRanges(PreflightEventArgs pgmContext)
    {
      // ranges
      {
        double? injectionSpeed = Preflighting.GetValue(pgmContext.RunContext, m_InjectionSpeed.DoubleProperty);
        // negative values must be one of the presets
        if (injectionSpeed.HasValue && injectionSpeed.Value < 0)
        {
          double[] presets = GC7890Client.GC7890LimitsAndValues.GetPresets("Injector", "dispense");
          if (!Array.Exists(presets, item =>
            item == injectionSpeed.Value))
          {
            m_DdkDevicePointer.AuditMessage(AuditLevel.Error, string.Format(
              InjectorResources.ERR_NOT_A_PRESET, m_InjectionSpeed.DoubleProperty.Name));
          }
        }
      }
    }

    /// <summary>
    /// Applies only when the program uses the Inject command. A non-present injector is an error,
    /// and a present one must not be unmounted; a null Mounted reads as 0 and fails.
    /// </summary>
    private void CheckInjectorNeeded(PreflightEventArgs pgmContext)
    {
      // preflight on the inject symbol
      if (Preflighting.IsUsed(pgmContext.RunContext, m_InjectHandler.InjectCommand))
      {
        if (m_Present.IntProperty.Value.GetValueOrDefault() == Convert.ToInt32(true))
        {
          if (m_Mounted.IntProperty.Value.GetValueOrDefault() == Convert.ToInt32(false))
          {
            m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.ERR_NOT_MOUNTED);
          }
        }
        else
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.ERR_NOT_PRESENT);
        }
      }
    }
    #endregion

    #region Connect OnlineMode Helper methods

    /// <summary>
    /// After the base connection handling, refreshes identification from the status, notifies the
    /// volume wrapper and resets TrayPositions to -10 so the next status update rebuilds the tray
    /// description. It returns the base result.
    /// </summary>
    internal override bool OnConnectionEstablished()
    {
      // update the base
      bool connection = base.OnConnectionEstablished();

      // update offline symbol (sampler is always online - so we can take it from the sampler).
      ALSInjectorInfo info = GetInjectorFixedConfig();
      if (info != null)
      {
        m_FirmwareVersion.Update(info.FirmwareRev);
        m_ModelNumber.Update(info.Model);
        m_SerialNumber.Update(info.ManufacturingID);
      }

      m_VolumeWrapper.Connected();
      m_oldTrayDependencies.TrayPositions = -10; //next CmStatus is updating
      return connection;
    }

    /// <summary>
    /// Returns the status entry of this slot, or null for any position other than front and back.
    /// </summary>
    private ALSInjectorInfo GetInjectorFixedConfig()
    {
      ALSInjectorInfo alsInjectorInfo = null;
      switch (m_InjectorPosition)
      {
        case GC7890Client.InjectorPositionID.FrontInjector:
          alsInjectorInfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.FrontInjector;
          break;
        case GC7890Client.InjectorPositionID.BackInjector:
          alsInjectorInfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.BackInjector;
          break;
      }
      return alsInjectorInfo;
    }
    #endregion
    #region compare all configuration

    /// <summary>
    /// When the new configuration has this location installed, the model must match, and an
    /// unmounted or unaligned injector yields messages. When it is not installed, the check fails
    /// unless an installed configuration and a device exist at another location and the device has
    /// the same model, which only yields a message.
    /// </summary>
    public override bool CompareConfig(ConfigManager configManager)
    {
      bool returnval = base.CompareConfig(configManager);

      InjectorConfig injectorConfig = configManager.GetInjectorConfig().Find(config => { return (Config.ExtendedConfiguration.Location == config.ExtendedConfiguration.Location); });
      if (injectorConfig != null && injectorConfig.ExtendedConfiguration.Installed)
      {
        // match injector according to new  gc7890 config
        returnval = GC7890Helper.ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, Config.ExtendedConfiguration.Model, injectorConfig.ExtendedConfiguration.Model, Resources.DEVICE) && returnval;
        if (!injectorConfig.FixedConfiguration.Mounted)
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Message, InjectorResources.WARN_NOT_MOUNTED);
        }
        if (!injectorConfig.FixedConfiguration.Aligned)
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Message, InjectorResources.WARN_NOT_ALIGNED);
        }
      }
      else
      {
        InjectorConfig OtherInjectorConfig = configManager.GetInjectorConfig().Find(
                config => { return (Config.ExtendedConfiguration.Location != config.ExtendedConfiguration.Location); });
        InjectorDevice OtherInjector = m_DeviceManager.InjectorDeviceList.Find(
                injectDevice => { return (Config.ExtendedConfiguration.Location != injectDevice.Config.ExtendedConfiguration.Location); });
        if ( (OtherInjector != null) && (OtherInjectorConfig != null) && (OtherInjectorConfig.ExtendedConfiguration.Installed) )
        {
          if (OtherInjector.Config.ExtendedConfiguration.Model == Config.ExtendedConfiguration.Model)
          {
            m_DdkDevicePointer.AuditMessage(AuditLevel.Message, Resources.WARN_DEVICE_NOT_INSTALLED);
          }
          else
          {
            m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.ERR_INJECTOR_TYPES_NOT_IDENTICAL);
            returnval = false;
          }
        }
        else
        {
          m_DdkDevicePointer.AuditMessage(AuditLevel.Error, Resources.ERR_DEVICE_NOT_INSTALLED);
          returnval = false;
        }
      }
      return returnval;
    }
    #endregion

    /// <summary>
    /// Program value if the run context sets one, otherwise the current value; subclasses may
    /// override.
    /// </summary>
    internal virtual int GetInjectCount(IRunContext context)
    {
      return Preflighting.GetPgmOrActualValue(context, m_InjectCount.IntProperty);
    }

    /// <summary>
    /// Current inject count, or 1 when unset.
    /// </summary>
    internal virtual int GetInjectCountUsed()
    {
      return m_InjectCount.IntProperty.Value.GetValueOrDefault(1);
    }

    #region IInjector Members

    /// <summary>
    /// Always ALS for this device.
    /// </summary>
    public InjectorType Type
    {
      get { return InjectorType.ALS; }
    }

    /// <summary>
    /// True if the Inject command is used in either of the two run contexts being compared.
    /// </summary>
    public bool InjectCommandFound(CompareProgramEventHandlerArgs args)
    {
      return Preflighting.IsUsed(args.RunContext(1), m_InjectHandler.InjectCommand) ||
             Preflighting.IsUsed(args.RunContext(2), m_InjectHandler.InjectCommand);
    }
    #endregion
  }
  #endregion intern_methods
}
