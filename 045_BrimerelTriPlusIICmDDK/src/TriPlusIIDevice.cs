/*
 * Creates a Chromeleon DDK device node with configuration and read-only status properties, and
 * hands the shared configuration objects to a Sampler, which adds further symbols under the same
 * device. Create must run before Initialize, because Initialize writes to properties that Create
 * makes. The VirtualInstrumentManager present when Create runs is the one the Sampler receives.
 * OnConnect configures and initializes the virtual instrument, then starts a one-second polling
 * timer. Each tick pushes the current status into the properties and the Sampler, and if the
 * instrument is no longer alive it disconnects both the service and the DDK. OnDisconnect and
 * Shutdown stop the timer and disconnect the service.
 */
using System;
using System.Timers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.GCMS.Xcalibur;

namespace Brimerel.TriPlusII.CmDDK
{
	internal class TriPlusIIDevice
	{
		private IDDK m_DDK;
		private VirtualInstrumentManager m_VirtualInstrumentManager;
		private IDevice m_Device;

		private IStringProperty m_ConfigDataInfoProperty;
		private IStringProperty m_ServerNameProperty;
		private IIntProperty m_InstIDProperty;
		private IStringProperty m_StatusMessageProperty;
		private IStringProperty m_LastErrorProperty;
		private IStringProperty m_HardwareVersionProperty;
		private IStringProperty m_FirmwareVersionProperty;
		private IIntProperty m_IsDisableHandheldProperty;
		private Sampler	m_Sampler;

		private TriPlusIIConfigurationData m_TriPlusIIConfigurationData = new TriPlusIIConfigurationData();
		private global::TriPlusII.CmDDK.Common.ConfigurationSettingsValue m_ConfigurationSettingsValue = new global::TriPlusII.CmDDK.Common.ConfigurationSettingsValue (); 
		private AppEnvironment	m_AppEnvironment = new AppEnvironment();
		/// <summary>
		/// Fires every 1000 ms on thread-pool threads while enabled; it stays disabled until
		/// SetupTimer sees a live instrument.
		/// </summary>
		private System.Timers.Timer m_timer	= new System.Timers.Timer(1000);

		internal IDevice Create(IDDK cmDDK, string name)
		{
			ITypeInt				 typeInt;

			try
			{	
				LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::Create");

				m_DDK = cmDDK;
				// Create device node
				m_Device = cmDDK.CreateDevice(name, "TriPlus 100 LS Autosampler");
				m_Device.ImmediateNotReady = true;

				// Device symbols
				m_ConfigDataInfoProperty = m_Device.CreateProperty("ConfigurationData", "", cmDDK.CreateString("Configuration Data".Length));
				// The bitwise complement keeps every audit flag except Verbose and Info.
				m_ConfigDataInfoProperty.AuditLevel = ~(AuditLevel.Verbose | AuditLevel.Info);
				m_ConfigDataInfoProperty.Update("Configuration Data");

				m_ServerNameProperty = m_Device.CreateProperty("ServerAddress", "", cmDDK.CreateString(1024));
				m_ServerNameProperty.AuditLevel = ~(AuditLevel.Verbose | AuditLevel.Info);

				// InstID accepts only values from 300 to 400.
				m_InstIDProperty = m_Device.CreateProperty("InstID", "", cmDDK.CreateInt(300, 400));
				m_InstIDProperty.AuditLevel = ~(AuditLevel.Verbose | AuditLevel.Info);


				m_StatusMessageProperty = m_Device.CreateProperty("StatusMessage", "Status message", cmDDK.CreateString(1024));
				m_StatusMessageProperty.Writeable = false;

				m_LastErrorProperty = m_Device.CreateProperty("LastError", "Last error", cmDDK.CreateString(1024));
				m_LastErrorProperty.Writeable = false;

				m_HardwareVersionProperty = m_Device.CreateProperty("HardwareVersion", "Hardware version", cmDDK.CreateString(1024));
				m_HardwareVersionProperty.Writeable = false;

				m_FirmwareVersionProperty = m_Device.CreateProperty("FirmwareVersion", "Firmware version", cmDDK.CreateString(1024));
				m_FirmwareVersionProperty.Writeable = false;

				typeInt = m_DDK.CreateInt(0, 1);	
				typeInt.AddNamedValue("No", 0);
				typeInt.AddNamedValue("Yes", 1);
				m_IsDisableHandheldProperty = m_Device.CreateProperty("IsDisableHandheld", "Disable hand-held control", typeInt);
				m_IsDisableHandheldProperty.Writeable = false;
				// Reads the configuration object that exists at this moment; replacing it later
				// through the property setter does not refresh this value.
				m_IsDisableHandheldProperty.Update(m_TriPlusIIConfigurationData.IsDisableHandheldControl?1:0);

				// Further symbols are created inside Sampler
				m_Sampler = new Sampler();
				// The Sampler receives the same references, so later calls to the setters on this
				// class do not reach the Sampler.
				m_Sampler.VirtualInstrumentManager = m_VirtualInstrumentManager;
				m_Sampler.ConfigurationSettingsValue =  m_ConfigurationSettingsValue;
				m_Sampler.TriPlusIIConfigurationData = m_TriPlusIIConfigurationData;

				m_Sampler.Create(cmDDK, m_Device);
			}
			catch (Exception e)
			{
				LogUtility.LogError (e);
				// Create logs the error and propagates it, unlike Initialize, Shutdown and
				// OnDisconnect, which only log.
				throw e;
			}
			
			return m_Device;
		}


		internal void Initialize()
		{
			try
			{	
				LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::Initialize");

				//Set timer to handle function.
				m_timer.Enabled = false;
				m_timer.AutoReset = true;
				m_timer.Elapsed+= new ElapsedEventHandler( m_timer_Elapsed);


				//Adding the TriPlusIIConfigurationData into the Attribute of the m_ConfigDataInfoProperty
				IAttributeDefinition ad = m_ConfigDataInfoProperty as IAttributeDefinition;
				// If the property is not an IAttributeDefinition, ad is null and the resulting
				// exception is caught and logged below.
				ad.AddString(293, m_TriPlusIIConfigurationData.ToString());

				//Update the Server Name
				m_ServerNameProperty.Update(System.Environment.MachineName);
				m_InstIDProperty.Update(AppEnvironment.InstID);
			}
			catch (Exception e)
			{
				LogUtility.LogError (e);
				System.Diagnostics.Trace.WriteLine( e.Message );
			}
		}

		internal void Shutdown()
		{
			try
			{
				LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::Shutdown");

				// We won't care the status we get.
				OnDisconnect();

				//Stop timer handle.
				m_timer.Enabled = false; 

			}
			catch (Exception e)
			{
				LogUtility.LogError (e);
				System.Diagnostics.Trace.WriteLine( e.Message );
			}
		}

		internal void OnConnect()
		{
			LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::OnConnect");
			// Auto-connect is switched off and the configuration is pushed before Initialize, so
			// Initialize works with the current settings.
			m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetIsAutoConnect(false);
			m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetConfiguration (m_TriPlusIIConfigurationData);

			// Initialize the virtual instrument
			if(m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.Initialize () == false)
			{
				string sMessage = ResourceUtility.GetString("Configuration_CheckAvailabilityFail");
				LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::OnConnect - " + sMessage);
				// When initialization fails the timer is never started; exceptions from the proxy
				// calls also propagate to the caller.
				throw new System.ApplicationException(sMessage);
			}
			// Setup timer to check instrument connection
			SetupTimer(m_VirtualInstrumentManager.TriPlusIIStatusData);
		}

		internal void OnDisconnect()
		{
			try
			{
				// Disable the timer check connection
				LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::OnDisconnect");
				m_timer.Enabled = false;
				m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.Disconnect();
				// Pushes whatever status the manager holds after the disconnect, so the displayed
				// properties match the disconnected state.
				UpdateStatus(m_VirtualInstrumentManager.TriPlusIIStatusData);
			}
			catch(Exception e)
			{
				LogUtility.LogError (e);
				System.Diagnostics.Trace.WriteLine( e.Message );
			}
		}

		/// <summary>
		/// Exposes the m_Device
		/// </summary>
		internal IDevice Device
		{
			get
			{
				return m_Device;
			}
		}

		/// <summary>
		/// Write-only; Create passes the current value to the Sampler.
		/// </summary>
		internal VirtualInstrumentManager VirtualInstrumentManager
		{
			set
			{
				m_VirtualInstrumentManager = value;
			}
		}

		internal global::TriPlusII.CmDDK.Common.ConfigurationSettingsValue ConfigurationSettingsValue
		{
			set
			{
				m_ConfigurationSettingsValue = value;
			}
		}

		/// <summary>
		/// Exposes the m_TriPlusIIConfigurationData
		/// </summary>
		public TriPlusIIConfigurationData TriPlusIIConfigurationData
		{
			get
			{
				return m_TriPlusIIConfigurationData;
			}
			set
			{
				m_TriPlusIIConfigurationData = value;
			}
		}

		/// <summary>
		/// Exposes the m_AppEnvironment
		/// </summary>
		public AppEnvironment AppEnvironment
		{
			get
			{
				return m_AppEnvironment;
			}
			set
			{
				m_AppEnvironment = value;
			}
		}

		/// <summary>
		/// The timer is timeout
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// The lock, together with disabling the timer, keeps ticks from overlapping when
				// an Elapsed event was already queued on another thread.
				lock (m_timer)
				{	
					// We must disable timer events before changing this. 
					//Othewise, we may have more than on thread here.
					m_timer.Enabled = false;

					// One status reference is used for the update, the liveness check and
					// SetupTimer within this tick.
					TriPlusIIStatusData status = m_VirtualInstrumentManager.TriPlusIIStatusData;
					// Update the status
					UpdateStatus(status); 

					//Cehck Instrument Connection
					if(IsInstrumentAlive(status) == false) 
					{
						LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIDevice::m_timer_Elapsed - Notify Chromeleon of lost connection" );
						m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.Disconnect();
						m_DDK.Disconnect();
					}

					// Setup timer to check instrument connection
					SetupTimer(status);
				}
			}
			catch(Exception ex)
			{
				LogUtility.LogError (ex);
				// Keep checking the instrument connection after a failed tick.
				try
				{
					// Re-evaluates with fresh status so a single failed tick does not stop
					// polling.
					SetupTimer(m_VirtualInstrumentManager.TriPlusIIStatusData);
				}
				catch(Exception exSetup)
				{
					LogUtility.LogError (exSetup);
					// If even that fails, the timer is forced on so checks continue.
					m_timer.Enabled = true;
				}
			}
		}

		private void UpdateStatus(TriPlusIIStatusData status)
		{
			// Copies four status strings into the read-only properties, then lets the Sampler
			// update its own symbols.
			m_StatusMessageProperty.Update(status.StatusMessage);
			m_LastErrorProperty.Update(status.LastError);
			m_HardwareVersionProperty.Update(status.HardwareVersion);
			m_FirmwareVersionProperty.Update(status.FirmwareVersion);
			m_Sampler.UpdateStatus(status);
		}


		/// <summary>
		/// Determs wether to exercise the timer.
		/// </summary>
		/// <param name="status"></param>
		private void SetupTimer(TriPlusIIStatusData status)
		{
			// Any status that IsInstrumentAlive rejects, including one whose read throws, turns
			// polling off.
			if (IsInstrumentAlive(status) == false) 
			{
				m_timer.Enabled = false;
				return;
			}
			m_timer.Enabled = true;
		}

		/// <summary>
		/// Determine if the Instrument is Alive
		/// </summary>
		/// <param name="status"></param>
		/// <returns></returns>
		public bool IsInstrumentAlive(TriPlusIIStatusData status)
		{
			bool bAble = false;
			try
			{
				// Alive only when the virtual-instrument status is not Off and IsAlive is true.
				// For example, Off with IsAlive true gives false. A null status throws, is logged,
				// and also gives false.
				if((status.VirInstStatus != VirInstStatus.Off) && (status.IsAlive == true))
				{
					bAble = true;
				}
			}
			catch (Exception ex)
			{
				LogUtility.LogError (ex);
			}

			return bAble;
		}
	}
}
