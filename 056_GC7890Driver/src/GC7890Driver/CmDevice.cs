/*
 * Provides the shared base for the driver's devices plus small contracts for gas-control devices.
 * CmDevice keeps the DDK handle, configuration, device manager, the created DDK device and its
 * owner, and supplies helpers that place devices and channels on the right timebase. Subclasses
 * call CreateCmSymbols first to record the owner, create their DDK device, then call SetOwner.
 * Virtual no-op hooks for status, connection, method preparation and preflight stages let each
 * device override only what it needs, and IsSharingPossible compares registered sharable symbols
 * between programs.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;

namespace GC7890Driver
{
/// <summary>A sharable symbol whose value itself (no command parameters) is compared.</summary>
internal static class SharableSymbolsExtensions
{
	/// <summary>
	/// Stores null as the parameter array, which marks the entry as comparing the symbol value
	/// only.
	/// </summary>
	internal static void Add(this Dictionary<Mivotor.Chromeleon.Symbols.ISymbol, Mivotor.Chromeleon.Symbols.IParameter[]> symbols, Mivotor.Chromeleon.Symbols.ISymbol symbol)
	{
		symbols.Add(symbol, null);
	}
}

/// <summary>A device that controls gas: it says whether it sets pressure or flow, and whether a program sets either.</summary>
internal interface IControlDevice
{
	bool hasPressureControl { get; }
	bool hasFlowControl { get; }
	bool FlowOrPressureAreSet(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext);
}

/// <summary>
/// Gives access to the nominal pressure and its on/off switch, used together in preflight
/// constraints.
/// </summary>
internal interface IPressureControlDevice
{
	CmDoubleSymbol PressNom { get; }
	CmOnOffSymbol PressCtrl { get; }
}

internal interface IFlowControlDevice
{
	CmDoubleSymbol FlowNom { get; }
	CmOnOffSymbol FlowCtrl { get; }
}

internal abstract class CmDevice : GC7890Helper.ICmDevice
{
	protected IDDK m_DDK;
	protected GC7890ConfigHelper.DeviceConfig m_Config;
	protected DeviceManager m_DeviceManager;
	protected Mivotor.Chromeleon.Symbols.IDevice m_DdkDevicePointer;
	protected Mivotor.Chromeleon.Symbols.IDevice m_DdkOwnerDevice;
	
	/// <summary>
	/// Empty unless a subclass adds entries; an empty map makes sharing always possible.
	/// </summary>
	Dictionary<Mivotor.Chromeleon.Symbols.ISymbol, Mivotor.Chromeleon.Symbols.IParameter[]>
		m_SharableSymbols = new Dictionary<Mivotor.Chromeleon.Symbols.ISymbol, Mivotor.Chromeleon.Symbols.IParameter[]>();
	
	/// <summary>
	/// Decides whether sharing checks apply; only main-system devices compare sharable symbols.
	/// </summary>
	internal abstract GC7890Client.TimebaseLocation InstalledOnTimebase { get; } 
	
	internal DeviceManager DeviceManager {
		get { return m_DeviceManager; }
	}
	
	public Mivotor.Chromeleon.Symbols.IDevice DdkDevicePointer {
		get { return m_DdkDevicePointer; }
	}
	
	public Dictionary<Mivotor.Chromeleon.Symbols.ISymbol, Mivotor.Chromeleon.Symbols.IParameter[]> SharableSymbols {
		get { return m_SharableSymbols; }
	}
	
	public CmDevice (IDDK ddk, GC7890ConfigHelper.DeviceConfig DeviceCfg, DeviceManager DeviceMgr)
	{
		m_DDK = ddk;
		m_Config = DeviceCfg;
		m_DeviceManager = DeviceMgr;
	}

	/// <summary>
	/// Must run before SetOwner, since it records the owner that SetOwner assigns.
	/// </summary>
	public virtual bool CreateCmSymbols(Mivotor.Chromeleon.Symbols.IDevice ParentDevice) {
		if (ParentDevice == null) {
			return false;
		}
		
		m_DdkOwnerDevice = ParentDevice;
		return true;
		
	}
	protected void SetOwner()
	{
		// Skips owner assignment when no DDK device was created yet.
		if (m_DdkDevicePointer == null) {
			return;
		}
		
		m_DdkDevicePointer.SetOwner(m_DdkOwnerDevice);
	}

	/// <summary>
	/// Unit strings come from the shared device manager instance, so all devices use the same
	/// units.
	/// </summary>
	protected string SymbolUnitPressure {
		get { return DeviceManager.GetDeviceManager.SymbolUnitPressure; }
	}

	protected string SymbolUnitTemperature {
		get { return DeviceManager.GetDeviceManager.SymbolUnitTemperature; }
	}

	protected string SymbolUnitFlow {
		get { return DeviceManager.GetDeviceManager.SymbolUnitFlow; }
	}

	protected string SymbolUnitDistance {
		get { return DeviceManager.GetDeviceManager.SymbolUnitDistance; }
	}

	protected void AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel Level, string sMsg) {
		m_DdkDevicePointer.AuditMessage(Level, sMsg);
	}

	/// <summary>
	/// Messages without a level are logged at the Always level.
	/// </summary>
	protected void AuditMessage(string sMsg) {
		AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Always, sMsg);
	}
	
	/// <summary>
	/// create a device and assign it to the desired timebase
	/// </summary>
	/// <returns>a new device</returns>
	protected Mivotor.Chromeleon.Symbols.IDevice CreateDevice(string deviceName, string helpText, GC7890Client.TimebaseLocation installedOnInstrument)
	{
		long tbId = m_DeviceManager.GetInstrumentMap(installedOnInstrument);
		
		Mivotor.Chromeleon.Symbols.IDevice dev = null;
		// Timebase id 0 means the default timebase, which uses the plain create call; other ids
		// place the device on that instrument.
		if (tbId == 0) { // under timebase 0
			dev = m_DDK.CreateDevice(deviceName, helpText);
		} else {
			dev = m_DDK.CreateDeviceOnInstrument(deviceName, helpText, tbId);
		}
		return dev;
	}
	
	/// <summary>
	/// create a channel and assign it to the desired timebase
	/// </summary>
	/// <returns>a new channel</returns>
	protected Mivotor.Chromeleon.Symbols.IChannel CreateChannel(string ChannelName, string helpText,
	                                                           Mivotor.Chromeleon.Symbols.IType signalType, GC7890Client.TimebaseLocation installedOnInstrument)
	{
		long tbId = m_DeviceManager.GetInstrumentMap(installedOnInstrument);

		Mivotor.Chromeleon.Symbols.IChannel channel = null;
		if (tbId == 0) { // under timebase 0
			channel = m_DDK.CreateChannel(ChannelName, helpText, signalType);
		} else {
			channel = m_DDK.CreateChannelOnInstrument(ChannelName, helpText, signalType, tbId);
		}
		return channel;
	}
	
	internal virtual void PrepareMethod(GC7890Helper.PreflightData Data)
	{
		
	}
	
	internal virtual void OnNewStatus(GC7890Communication.Transaction_HandleGCStatusRequest StatusTransaction)
	{
		
	}
	
	internal virtual bool OnConnectionEstablished()
	{
		return true;
	}
	
	/// <summary>
	/// Needs DdkDevicePointer to be created already, since it logs a Test-level audit message
	/// before subclasses add their checks.
	/// </summary>
	public virtual bool CompareConfig(GC7890ConfigHelper.ConfigManager configManager) {
		DdkDevicePointer.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Test, GC7890Driver.Properties.Resources.HID_CHECK_CONFIG);
		
		return true;
	}
	
	public virtual void PreflightEndSemanticCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
	{
		
	}

	public virtual void PreflightEndReadyCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
	{
		
	}

    public virtual void PreflightEndPreExecCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs args)
    {

    }
	/// <summary>
	/// Devices on another timebase, or with nothing registered to share, always allow sharing.
	/// </summary>
	internal virtual bool IsSharingPossible(Mivotor.Chromeleon.Symbols.CompareProgramEventHandlerArgs args) {
		bool b;
		if (InstalledOnTimebase == GC7890Client.TimebaseLocation.MainSystem) {
			if (SharableSymbols.Count > 0) {
				b = Preflighting.CompareSharable (SharableSymbols, args);
			} else {
				 b = true;
			}
		} else {
			b = true;
		}
		return b;
	}
}
}
