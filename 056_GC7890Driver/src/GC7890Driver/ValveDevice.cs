/*
 * Builds and configures valve devices. CreateDevice returns null when the valve is not installed
 * or its type is Undefined or None, a dedicated subclass for gas-sampling and multiposition
 * valves, and the on/off subclass for any other type. CreateCmSymbols creates the DDK device under
 * the configured name on the configured instrument and sets its owner. CompareConfig looks up the
 * same valve by index in a fresh configuration and checks its type.
 */
using System;
using GC7890ConfigHelper;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using GC7890Client;
using GC7890Communication;
using GC7890Driver.Properties;
using GC7890Helper;
using Agilent.Analytical.WS7890.Client;


namespace GC7890Driver
{
	internal class ValveDevice : CmDevice
	{
		protected IStringProperty		m_Type;

		#region factory

		public static ValveDevice CreateDevice(IDDK ddk, ValveConfig valveConfig, DeviceManager DeviceMgr)
		{
			// Uninstalled valves produce no device at all, so callers must handle null.
			if (!valveConfig.ExtendedConfiguration.Installed)
			{
				return null;
			}

			switch (valveConfig.ExtendedConfiguration.Type)
			{
				case ValveType.GasSampler:
					return new Valve_GasSamplingDevice(ddk, valveConfig, DeviceMgr);
				case ValveType.Multiposition:
					return new Valve_Multiposition_Device(ddk, valveConfig, DeviceMgr);
				case ValveType.Undefined:
				case ValveType.None:
					return null;
				// Any type not listed above, including types added later, falls back to on/off.
				default:
					return new Valve_OnOff_Device(ddk, valveConfig, DeviceMgr);
			}
		}

		#endregion factory

		#region constructor

		/// <summary>
		/// Constructor
		/// </summary>
		protected ValveDevice(IDDK ddk, ValveConfig valveConfig, DeviceManager DeviceMgr)
			: base(ddk, valveConfig, DeviceMgr)
		{
		}

		#endregion constructor

		#region CreateCmSymbols

		/// <summary>
		/// Create Cm Symbols.
		/// </summary>
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			if( !base.CreateCmSymbols(ParentDevice) )
			{
				return false;
			}
			try
			{
				// The base creation must succeed first. The device is then named and placed on the
				// instrument from the extended configuration.
				m_DdkDevicePointer = base.CreateDevice(Config.ExtendedConfiguration.DeviceName, ValveResources.HID_VALVE_DEVICE,
					Config.ExtendedConfiguration.InstalledOnInstrument);

				// Set Owner in parent Symbol tree
				SetOwner();
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				return false;
			}
			return true;
		}

		protected void CreateType()
		{
			string friendlyValveTypename = GC7890ValveTypeEnumHelper.GetFriendlyName(Config.ExtendedConfiguration.Type);

			// The type property holds the friendly name of the configured valve type, not the raw
			// enum text.
			m_Type = RenmeVikProperties.CreateTypeProperty(m_DDK, m_DdkDevicePointer, ValveResources.VALVE);	

			m_Type.Update(friendlyValveTypename);
		}
		#endregion


		internal override TimebaseLocation InstalledOnTimebase
		{
			get
			{
				return Config.ExtendedConfiguration.InstalledOnInstrument;
			}
		}

		public override bool CompareConfig(ConfigManager configManager)
		{
			bool retVal = base.CompareConfig(configManager);
			// Matches by Index, so the lookup gives null if that index is absent from the current
			// configuration.
			ValveConfig valveConfig = configManager.GetValveConfig().Find(
				delegate(ValveConfig item) { return item.ExtendedConfiguration.Index == Config.ExtendedConfiguration.Index; } );

			if (valveConfig != null && valveConfig.FixedConfiguration.ConfiguredForGC)
			{

				// CheckModelName runs before "&& retVal", so it is called and can report a
				// mismatch even when the base comparison already failed.
				retVal = ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, Config.ExtendedConfiguration.Type.ToString(),
					valveConfig.VariableConfiguration.Type.ToString(), Resources.DEVICE)
					&& retVal;
			}
			else
			{
				// Covers both a missing valve and one not configured for the GC.
				m_DdkDevicePointer.AuditMessage(AuditLevel.ApplicationError, Resources.ERR_DEVICE_NOT_INSTALLED);
				retVal = false; // requested device type not installed
			}

			return retVal;
		}

		/// <summary>
		/// Null if the stored configuration is not a ValveConfig.
		/// </summary>
		internal ValveConfig Config { get { return (m_Config as ValveConfig); } }

	}
}//EndOfFile
