/*
 * Exposes one ICF module as a DDK device. The device is created under a name mapped from the
 * module's display name. It gets module type, serial number and display name properties plus
 * TurnOn/TurnOff commands, and it receives forwarded audit calls. Commands go to the driver's
 * Control object with this module's DeviceID. Every audit method except WriteTubeInformation
 * replaces null strings with empty ones before passing them on. Subclasses reach the driver, DDK,
 * device and description through the protected fields.
 */
using Agilent.ICF.Common;
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Framework;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
	/// <summary>
	/// Used for devices that do not require more specific handling.
	/// See member InstrumentControl.Interface.IICInstrumentControlInfo.AllModuleDescriptions
	/// for a list of devices.
	/// </summary>
	internal class ICFGenericDevice : IAuditTrailProcessor
	{
		/// <summary>
		/// Supplies the configurations used for name mapping and the Control object that executes
		/// TurnOn and TurnOff.
		/// </summary>
		protected ICFDriver m_driver;
		protected IDDK m_ddk;
		protected IDevice m_device;
		protected IICDeviceDescription m_deviceDescription;
		/// <summary>
		/// Built as RoleID.IndexWithinRole; for example, role R with index 2 gives "R.2".
		/// </summary>
		protected string m_prefixForSignalID;
		/// <summary>
		/// Built as ModuleType:SerialNumber followed by " P"; for example, type T and serial S give
		/// "T:S P".
		/// </summary>
		protected string m_peakDetectorID;
		/// <summary>
		/// Created in CreateGenericProperties; their OnCommand handlers call the driver.
		/// </summary>
		private ICommand m_turnOn;
		private ICommand m_turnOff;

		internal ICFGenericDevice(ICFDriver driver, IDDK ddk, IICDeviceDescription deviceDescription, string helpText)
		{
			m_driver = driver;
			m_ddk = ddk;
			m_deviceDescription = deviceDescription;
			m_prefixForSignalID = string.Format("{0}.{1}", deviceDescription.RoleID, deviceDescription.IndexWithinRole);
			m_peakDetectorID = string.Format("{0}:{1} P", deviceDescription.ModuleType, deviceDescription.SerialNumber);
			// The DDK device name is not the display name itself but the name DeviceNameMapper
			// derives from the driver configuration and the ICF configuration.
			DeviceNameMapper mapper = new DeviceNameMapper(((IDriver)m_driver).Configuration, m_driver.ICFConfiguration);
			string name = mapper.DeviceNameFromDisplayName(deviceDescription.DisplayName);
			// The device must exist before CreateGenericProperties runs, because that method adds
			// properties and commands to m_device.
			m_device = m_ddk.CreateDevice(name, helpText);
			CreateGenericProperties(deviceDescription.ModuleType, deviceDescription.SerialNumber, deviceDescription.DisplayName);
		}

		internal IICDeviceDescription DeviceDescription
		{
			get { return m_deviceDescription; }
		}

		internal string DeviceID
		{
			get { return m_deviceDescription.DeviceID; }
		}

		internal string PrefixForSignalID
		{
			get { return m_prefixForSignalID; }
		}

		internal string PeakDetectorID
		{
			get { return m_peakDetectorID; }
		}

		/// <summary>
		/// Forwards to the DDK device, placing it under the given owner device.
		/// </summary>
		internal void SetOwner(IDevice owner)
		{
			m_device.SetOwner(owner);
		}

		internal IAuditTrailProcessor AsIAuditTrailProcessor()
		{
			return this;
		}

		internal void CreateGenericProperties(string moduleType, string serialNumber, string displayName)
		{
			// The stored value is moduleType with an underscore on each side, so a module type of
			// up to 7 characters fits the 9-character string.
			ITypeString typeStrModuleType = m_ddk.CreateString(9); // maximum length does not interfere with underscores added
			IStringProperty genericModuleType = m_device.CreateStandardProperty(StandardPropertyID.ModuleType, typeStrModuleType);
			// All three properties and both commands use AuditLevel.DEFAULT.
			genericModuleType.AuditLevel = AuditLevel.DEFAULT;
			genericModuleType.Update("_" + moduleType + "_");

			ITypeString typeStrSerial = m_ddk.CreateString(11); // maximum length as specified in visndcfg.xsd
			IStringProperty genericSerial = m_device.CreateProperty("SerialNumber", Resources.HID_SerialNumber, typeStrSerial);
			genericSerial.AuditLevel = AuditLevel.DEFAULT;
			genericSerial.Update(serialNumber);

			ITypeString typeStrDisplayName = m_ddk.CreateString(128); // maximum length of CM is 128
			IStringProperty genericDisplayName = m_device.CreateProperty("AgilentDisplayName", Resources.HID_AgilentDisplayName, typeStrDisplayName);
			genericDisplayName.AuditLevel = AuditLevel.DEFAULT;
			genericDisplayName.Update(displayName);

			m_turnOn = m_device.CreateCommand("TurnOn", Resources.HID_TurnOnDevice);
			m_turnOn.AuditLevel = AuditLevel.DEFAULT;
			m_turnOn.OnCommand += new CommandEventHandler(m_turnOn_OnCommand);

			m_turnOff = m_device.CreateCommand("TurnOff", Resources.HID_TurnOffDevice);
			m_turnOff.AuditLevel = AuditLevel.DEFAULT;
			m_turnOff.OnCommand += new CommandEventHandler(m_turnOff_OnCommand);
		}

		void m_turnOn_OnCommand(CommandEventArgs args)
		{
			// Runs when the DDK TurnOn command is issued; the driver's Control object receives
			// this module's DeviceID.
			m_driver.Control.TurnOn(this.DeviceID);
		}

		void m_turnOff_OnCommand(CommandEventArgs args)
		{
			m_driver.Control.TurnOff(this.DeviceID);
		}

		#region IAuditTrailProcessor Members

		public void AuditGradientStart(RetentionTime time, AuditLevel auditLevel, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve)
		{
			// Null strings become empty before reaching the DDK device; the same substitution
			// appears in each audit method below.
			if (propertyName == null) propertyName = string.Empty;
			if (unit == null) unit = string.Empty;
			m_device.AuditGradientStart(time, auditLevel, propertyName, duration, start, end, unit, digits, curve);
		}

		public void AuditMessage(AuditLevel auditLevel, string messageText)
		{
			if (messageText == null) messageText = string.Empty;
			m_device.AuditMessage(auditLevel, messageText);
		}

		public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, int value)
		{
			if (propertyName == null) propertyName = string.Empty;
			m_device.AuditSetProperty(time, auditLevel, propertyName, value);
		}

		public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, string value)
		{
			if (propertyName == null) propertyName = string.Empty;
			if (value == null) value = string.Empty;
			m_device.AuditSetProperty(time, auditLevel, propertyName, value);
		}

		public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, double value, string unit, int digits)
		{
			if (propertyName == null) propertyName = string.Empty;
			if (unit == null) unit = string.Empty;
			m_device.AuditSetProperty(time, auditLevel, propertyName, value, unit, digits);
		}

		public void WriteTubeInformation(int? fractionID, string fractionPosition, double? fractionVolume, double? maximumVolume, double? fractionStartTime, double? fractionEndTime, FractionTriggerReason fractionStartReason, FractionTriggerReason fractionEndReason, 
			PeakDetectorFractionInfo[] peakDetectorInfos)
		{
			// Forwarded unchanged, so null fraction values and arrays reach the device as given.
			m_device.WriteTubeInformation(fractionID, fractionPosition, fractionVolume, maximumVolume, fractionStartTime, fractionEndTime, fractionStartReason, fractionEndReason, peakDetectorInfos);
		}

		#endregion
	}
}
