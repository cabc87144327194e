/*
 * Exposes one auxiliary pressure channel of the gas chromatograph as a Chromeleon device with
 * actual and nominal pressure, a pressure on/off switch and a gas type. The static factory
 * registers the channel's pneumatic connection with the device manager and builds the object, and
 * CreateCmSymbols later creates the DDK device and its symbols in a fixed order. The configuration
 * index picks both the method array slot and the APC module and channel in status and
 * configuration paths. Preflight overrides add ramp, setpoint, manual-mode and column-protection
 * constraints, and CompareConfig checks the device against a freshly read configuration.
 */
using System;
using System.Collections.Generic;

using GC7890Helper;
using GC7890ConfigHelper;
using GC7890Client;
using System.Diagnostics;

using Agilent.Analytical.WS7890.Client;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;

using GC7890Driver.Properties;


using IDevice = Mivotor.Chromeleon.Symbols.IDevice;

namespace GC7890Driver
{
internal class AuxEPCDevice : CmDevice, IPressureControlDevice, IControlDevice
{
	/// <summary>
	/// Pressure struct holding the actual and nominal symbols; it is created in CreatePress.
	/// </summary>
	private IStruct		m_PressStruct;
	private CmDoubleSymbol	m_PressVal;
	private CmDoubleSymbol	m_PressNom;
	private CmOnOffSymbol	m_PressCtrl;
	
	private CmIntSymbol	m_GasType;
	
	/// <summary>
	/// Set only by RefreshConnectedColumn; while null, PreflightEndReadyCheck adds no
	/// column-protection constraints.
	/// </summary>
	protected ColumnDevice m_connectedColumn;
	
	public CmDoubleSymbol PressNom {
		get { return m_PressNom; }
	}
	
	public CmOnOffSymbol PressCtrl {
		get { return m_PressCtrl; }
	}
	#region IPressureDevice implementation
	public bool hasPressureControl {
		get { return true; }
	}
	
	public bool hasFlowControl {
		get { return false; }
	}
	#endregion

	internal override TimebaseLocation InstalledOnTimebase
	{
		get { return Config.ExtendedConfiguration.InstalledOnInstrument;}
	}
	
	internal int MethodIndex
	{
		get { return Config.ExtendedConfiguration.Index; }
	}

	/// <summary>
	/// Three channels per APC module, so the flat index splits into module and channel: index 4
	/// gives APC 1, channel 1.
	/// </summary>
	internal int APCIndex {
		get { return Config.ExtendedConfiguration.Index / 3; }
	}

	internal int ChannelIndex {
		get { return Config.ExtendedConfiguration.Index % 3; }
	}

	/// <summary>
	/// Returns null for a channel that is not installed, so callers must expect no device.
	/// </summary>
	public static AuxEPCDevice CreateDevice(IDDK ddk, AuxEPCConfig AuxEPCCfg, DeviceManager DeviceMgr)
	{
		if (AuxEPCCfg.ExtendedConfiguration.Installed == false) {
			return null;
		}
		
		// Connections are consecutive enum values starting at APC1_Aux1, so index 2 maps to the
		// value two places after it.
		PneumaticConnectionEnum activeGasConnection =
			(PneumaticConnectionEnum) ((int) ( PneumaticConnectionEnum.APC1_Aux1 ) + AuxEPCCfg.ExtendedConfiguration.Index);
				
		DeviceMgr.AvailableInletConnections.Add(activeGasConnection);
		DeviceMgr.AvailableOutletConnections.Add(activeGasConnection);

		
		return new AuxEPCDevice(ddk, AuxEPCCfg, DeviceMgr);
	}
	
	protected AuxEPCDevice(IDDK ddk, AuxEPCConfig AuxEPCCfg, DeviceManager DeviceMgr) : base(ddk, AuxEPCCfg, DeviceMgr)
	{
		
	}
	
	public override bool CreateCmSymbols(IDevice ParentDevice)
	{
		// The base call stores the parent as owner and fails on a null parent; SetOwner below
		// relies on it.
		if (!base.CreateCmSymbols(ParentDevice)) {
			return false;
		}
		
		try {
			m_DdkDevicePointer = CreateDevice(((ExtendedConfig)Config.ExtendedConfiguration).DeviceName, AuxEPCResouces.HID_AUXEPC, ((ExtendedConfig)Config.ExtendedConfiguration).InstalledOnInstrument);
			
			IAttributeDefinition definition = m_DdkDevicePointer as IAttributeDefinition;
			definition.AddVoid(1024);
			definition.AddSmall(1045, (char)2);
			definition.AddSmall(1055, (char)MethodIndex);

			// Pressure must exist before the control switch and both before the Attach call, which
			// ties the nominal to the switch state.
			CreatePress();
			CreatePressCtrl();
			
			// don't allow changing nominal settings when the aux-pressure is not controlled by ChromCom
			m_PressNom.Attach(new DependendPropertyCallback(m_PressCtrl.OnPropertyCallback_OnOff), OnOffState.Off);

			CreateGasType();
			
			SetOwner();
		} catch (Exception e) {
			Trace.WriteLine(e.Message);
			return false;
		}
		return true;
	}
	
	void CreatePress()
	{
		double minPress = Config.ExtendedConfiguration.MinPressure; 
		double maxPress = Config.ExtendedConfiguration.MaxPressure; 
		
		// The method value path uses MethodIndex directly, while the actual value uses the APC and
		// channel split of the same index.
		m_PressStruct = m_DdkDevicePointer.CreateStruct("Pressure", InletResources.HID_PRESS);
				
		m_PressVal = new CmDoubleSymbol(m_DDK, m_PressStruct, StandardPropertyID.ActualValue, "Value", InletResources.HID_PRESSVAL,
		                                minPress, maxPress, 4,
		                                SymbolUnitPressure, null, null,
		                                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
		
		m_PressVal.CustomizeSymbol(@"GC_Status.APC[" + APCIndex + @"].Channel[" + ChannelIndex + @"].Actual");

		m_PressNom = new CmDoubleSymbol(m_DDK, m_PressStruct, StandardPropertyID.MethodValue, "Nominal",
		                                InletResources.HID_PRESSNOM,
		                                minPress, maxPress, 4,
		                                SymbolUnitPressure, null, null,
		                                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
		
		m_PressNom.CustomizeSymbol(@"GC_Method.GC.AuxPressure[" + MethodIndex + @"].Pressure.InitialValue",
		                           @"GC_Method.GC.AuxPressure[" + MethodIndex + @"].Pressure.InitialValue");
		
		// Ramp syntax lets a program set the nominal as a time ramp; its limits come from
		// MaxPressureRate.
		m_PressNom.DoubleProperty.RampSyntax = true;
		m_PressNom.CustomizeRamp(@"GC_Method.GC.AuxPressure[" + MethodIndex + @"].Pressure");
		m_PressNom.CustomizeSymbol(true);
		
		IAttributeDefinition definition = m_PressStruct as IAttributeDefinition;
		definition.AddVoid(1024);
		
		m_PressNom.InitializeRampHandling(m_PressNom.DoubleProperty, Config.ExtendedConfiguration.MaxPressureRate, 3, 4, 3);
		
		// Reading the struct itself yields the actual value, and writing it sets the nominal.
		m_PressStruct.DefaultGetProperty = m_PressVal.DoubleProperty;
		m_PressStruct.DefaultSetProperty = m_PressNom.DoubleProperty;

		m_PressNom.DebugBreak(false, false, false);
		
		// all symbols of this device are initialized with their default value
		m_PressVal.InitialUpdate(0.0);
		m_PressNom.InitialUpdate(0.0);
	}
	
	void CreatePressCtrl()
	{
		m_PressCtrl = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer, "PressCtrl", InletResources.HID_PRESSCTRL);
	
		m_PressCtrl.CustomizeSymbol(@"GC_Method.GC.AuxPressure[" + MethodIndex + @"].Pressure.State",
		                            @"GC_Method.GC.AuxPressure[" + MethodIndex + @"].Pressure.State");
		m_PressCtrl.CustomizeSymbol(true);
		
		// all symbols of this device are initialized with their default value
		m_PressCtrl.InitialUpdate(0);
	}
	
	void CreateGasType()
	{
		// Offered gases, including None; the initial value is N2.
		List<GasID> newEnumList = new List<GasID>(){GasID.He, GasID.H2, GasID.N2, GasID.Air, GasID.None};
		
		m_GasType = new CmGasTypeSymbol(m_DDK, m_DdkDevicePointer, null, "GasType", InletResources.HID_GASTYPE, newEnumList);
	
		// Reads the effective configuration but writes the configuration path, both addressed by
		// APC and channel.
		m_GasType.CustomizeSymbol(@"EffectiveConfiguration.Variable.APC[" + APCIndex + @"].Channel[" + ChannelIndex + @"].Gas",
		                          @"GC_Config.Variable.APC[" + APCIndex + @"].Channel[" + ChannelIndex + @"].Gas");
		m_GasType.CustomizeSymbol(true);
		
		// all symbols of this device are initialized with their default value
		m_GasType.InitialUpdate((int)GasID.N2);
	}
	
	internal AuxEPCConfig Config {
		get { return m_Config as AuxEPCConfig; }
	}
	
    /// <summary>
    /// Performs the semantic check by comparing the device instances from the run program and the expert system
    /// and creating tests for all long range constraint (like ramp or controlled command expressions).
    /// </summary>
    /// <param name="pgmContext">the preflight arguments containing further informations about the program and called symbols</param>
    public override void PreflightEndSemanticCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext)
    {
    	base.PreflightEndSemanticCheck(pgmContext);
    	
    	// Checks ramps on the nominal and that the nominal is only set in ways allowed by the
    	// on/off switch.
    	Preflighting.RampConstraints(m_DdkDevicePointer, pgmContext, m_PressNom);
    	Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_PressCtrl.IntProperty,
    	                                        m_PressNom.DoubleProperty);
    }
    
	/// <summary>
	/// Perform the ready check by comparing the symbols that can be modified by the instrument driver (locked and readonly symbols) and the static
	/// symbol constraints defined at initialization
	/// </summary>
	/// <param name="pgmContext">the preflight arguments containing further informations about the program and called symbols</param>
	public override void PreflightEndReadyCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext)
	{
		base.PreflightEndReadyCheck(pgmContext);
		
		// Gas type may be changed only in manual mode, not from a running program.
		Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext, m_GasType.IntProperty);
		
		// Column protection ties both the switch and the nominal pressure to the oven temperature
		// settings, so pressure changes are checked against the column's oven state.
		if (m_connectedColumn != null) {
			Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_PressCtrl.IntProperty,
			                                    m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
			Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_PressNom.DoubleProperty,
			                                    m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
		}
	}

	
	public override bool CompareConfig(ConfigManager configManager) {
		bool b;
		b = base.CompareConfig(configManager);
		
		// Matches on the configuration index, so a renumbered channel is treated as not installed.
		AuxEPCConfig foundAuxEPCCfg = configManager.GetAuxEPCConfig().Find(delegate(AuxEPCConfig config) {
			return Config.ExtendedConfiguration.Index == config.ExtendedConfiguration.Index;
		});
		
		if (foundAuxEPCCfg != null &&
			foundAuxEPCCfg.ExtendedConfiguration.Installed) {
			
			Standard2FixedConfig fixedCfg = (Standard2FixedConfig)foundAuxEPCCfg.FixedConfiguration;
			

			// CheckModelName runs first, so its check happens even when the base result is already
			// false.
			b = ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, DeviceTypeID.ModuleAuxEPC.ToString(), fixedCfg.TypeID.ToString(), Resources.DEVICE) && b;
		} else {
			// A channel that vanished or is no longer installed fails the comparison with a
			// warning.
			m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, Resources.ERR_DEVICE_NOT_INSTALLED);
			b = false;
		}

		return b;
	}
	
	internal void RefreshConnectedColumn() {
		m_connectedColumn = null;
		
		// Scans all columns without stopping; if several name this channel as inlet, the last one
		// wins.
		foreach (ColumnDevice devColumn in m_DeviceManager.ColumnDeviceList) {
			if (devColumn.ConnectedInlet == this) {
				m_connectedColumn = devColumn;
			}
		}
	}
	
    public bool FlowOrPressureAreSet(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext)
    {
    	// Only pressure is tested, matching hasFlowControl being false.
    	return (Preflighting.IsUsed(pgmContext.RunContext, m_PressCtrl.IntProperty)||
	            Preflighting.IsUsed(pgmContext.RunContext, m_PressNom.DoubleProperty));
    }
}
}
