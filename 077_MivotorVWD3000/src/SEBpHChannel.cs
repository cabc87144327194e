/*
 * Exposes the pH reading from the sensor expansion board as a data-acquisition channel, limited to
 * 0 to 14 with three decimals, plus a response-time property that is forwarded to the device.
 * Create must run first, because it stores the device and DDK and builds the channel that every
 * other member uses. Switching acquisition on sets both flags and starts the channel in the
 * communication layer. Incoming samples then pass through OnDataPackageReceived, which clamps
 * out-of-range values before sending them. Finished data, board loss, sensor loss or an abort each
 * stop the channel; the last three also end the data and log why.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using DDK = Mivotor.Chromeleon.DDK;

namespace Mivotor.VWD3000
{
	internal class SEBpHChannel : SEBBaseChannelDevice
	{
		private SEBDevice m_sebDevice;

		/// <summary>
		/// True while the latest sample was in range, and at acquisition start, so only the first
		/// sample of an out-of-range stretch produces an audit message.
		/// </summary>
		private bool m_validDataPackage;
		/// <summary>
		/// Set when acquisition goes on and cleared by the loss and abort notifications, so each of
		/// them acts only once per run.
		/// </summary>
		private bool m_acquisitionRunning;

		private IIntProperty m_prop_responseTime;
		public SEBpHChannel(Driver driver)
			: base(driver)
		{
		}

		public void Create(DDK.IDDK ddk, SEBDevice device, string deviceName, string helpText)
		{
			m_sebDevice = device;
			m_ddk = ddk;

			// Channel values span 0.0 to 14.0 with three decimals, the same limits
			// OnDataPackageReceived clamps to.
			ITypeDouble type = m_ddk.CreateDouble(0.0, 14.0, 3);
			m_channel = m_ddk.CreateChannel(deviceName, helpText, type);
			m_channel.NeedsIntegration = false;
			m_channel.PhysicalQuantity = "pH";
			m_channel.SetOwner(m_driver.Main.Device);
			// disable auditlabel and audit settings
			m_channel.AuditLevel = AuditLevel.Off;
			InitializeChannel();
			CreateFilter();

			// "pHResponseTime":"Off"|"1"|"2"|"5"|"10"|"20" - Enumeration of possible Response time values ; selecting "Off" switches the  response time filter off
			ITypeInt responseTimeType = m_ddk.CreateInt(0, 20);
			CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();
			responseTimeType.Unit = uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.UnitTime);
			responseTimeType.AddNamedValue("Off", 0);
			responseTimeType.AddNamedValue("1", 1);
			responseTimeType.AddNamedValue("2", 2);
			responseTimeType.AddNamedValue("5", 5);
			responseTimeType.AddNamedValue("10", 10);
			responseTimeType.AddNamedValue("20", 20);
			m_prop_responseTime = m_channel.CreateProperty("pHResponseTime", Mivotor.VWD3000.Properties.Resources.hidResponseTime, responseTimeType);
			// Starts at 1 until InitializeResponseTime supplies the device's value.
			m_prop_responseTime.Update(1);
			m_prop_responseTime.OnSetProperty += new SetPropertyEventHandler(On_SetFilterProperty);

			m_channel.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
			m_channel.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
			m_channel.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);
			m_channel.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);
		}

		/// <summary>
		/// Null, empty, "*" and "-" replies leave the property unchanged; any other reply is
		/// parsed, so "5" sets it to 5.
		/// </summary>
		internal void InitializeResponseTime(string message)
		{
			if (!string.IsNullOrEmpty(message) && message != "*" && message != "-")
			{
				m_prop_responseTime.Update(VWD3000_Main.ParseInt32(message));
			}
		}

		private void On_SetFilterProperty(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs args = e as SetIntPropertyEventArgs;
			int? value = args.NewValue;
			// An undefined value throws before anything is sent, leaving the device and the local
			// filter unchanged.
			if(value == null)
			{
				throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			}
			int newValue = args.NewValue.Value;
			// The new time goes to the device as "SpRT" first and is then applied to the local
			// filter.
			m_sebDevice.MainDevice.TaskSend("SpRT", newValue);
			SetFilterTime(newValue);
		}

		public void Connect()
		{
			// With the state Off, IsAcquisitionRunning returns false until acquisition is switched
			// on again.
			m_channel.AcquisitionStateProperty.Update((int)AcquisitionState.Off);
			m_channel.SignalFactorProperty.Update(0.001);
		}

		public void Disconnect()
		{
		}

		private void On_AcquisitionOn(CommandEventArgs args)
		{
			StartAcquisition(args);
			// Starting as valid lets the first out-of-range sample of the run produce a message.
			m_validDataPackage = true;
			m_acquisitionRunning = true;
			m_driver.Comm.StartChannel(args.RetentionTime, this);

			m_sebDevice.ResetAuditMessageCount();
		}

		private void OnPreflight_AcquisitionOn(CommandEventArgs args)
		{
			// Only ready checks and pre-execution checks ask the device whether pH can be
			// acquired.
			if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
			{
				m_sebDevice.CheckpHAquirable(m_channel);
			}
		}

		private void On_AcquisitionOff(CommandEventArgs e)
		{
		}

		private void On_DataFinished(DataFinishedEventArgs e)
		{
			m_driver.Comm.StopChannel(this);
		}

		internal void OnDataPackageReceived(int timestamp, double pHValue)
		{
			if (IsAcquisitionRunning())
			{
				// Example after a valid sample: -0.2 logs a message and is sent as 0.0, a
				// following -0.5 is sent as 0.0 with no message, and 7.0 restores the flag and is
				// sent unchanged.
				if (pHValue < 0.0)
				{
					if (m_validDataPackage)
					{
						String msg = string.Format(Mivotor.VWD3000.SensorExpansionBoard.Resources.ErrorpHOutsideRange, pHValue, 0, 14);
						m_sebDevice.OutputLimitedAuditMessage(AuditLevel.Info, msg);
					}

					m_validDataPackage = false;
					pHValue = 0.0;
				}
				else if (pHValue > 14.0)
				{
					if (m_validDataPackage)
					{
						String msg = string.Format(Mivotor.VWD3000.SensorExpansionBoard.Resources.ErrorpHOutsideRange, pHValue, 0, 14);
						m_sebDevice.OutputLimitedAuditMessage(AuditLevel.Info, msg);
					}

					m_validDataPackage = false;
					pHValue = 14.0;
				}
				else
				{
					m_validDataPackage = true;
				}
				Send10HzMeasurementData(timestamp, pHValue);
			}
		}

		internal bool IsAcquisitionRunning()
		{
			AcquisitionState acqState;
			// A null state counts as not running.
			if (m_channel.AcquisitionStateProperty.Value != null)
				acqState = (AcquisitionState)(m_channel.AcquisitionStateProperty.Value.Value);
			else
				return false;
			return m_acquisitionRunning
				&& (acqState == AcquisitionState.On
				|| acqState == AcquisitionState.CancelPending
				|| acqState == AcquisitionState.FinishPending);
		}

		internal void BoardConnectionLostNotification()
		{
			try
			{
				// Clearing the flag inside this check means repeated notifications do nothing, and
				// any exception raised while stopping is swallowed.
				if (IsAcquisitionRunning())
				{
					m_acquisitionRunning = false;
					m_channel.AuditMessage(AuditLevel.Info, Mivotor.VWD3000.SensorExpansionBoard.Resources.WarningBoardConnectionLost);
					m_channel.AuditMessage(AuditLevel.Info, Mivotor.VWD3000.SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
					m_driver.Comm.StopChannel(this);
					m_channel.NoMoreData();
				}
			}
			catch
			{ /*in case a main or driver exception is thrown we ignore it - this is not to be expected at all*/ }
		}

		internal void pHSensorConnectionLostNotification()
		{
			try
			{
				if (IsAcquisitionRunning())
				{
					m_acquisitionRunning = false;
					m_channel.AuditMessage(AuditLevel.Info, Mivotor.VWD3000.SensorExpansionBoard.Resources.WarningpHConnectionLost);
					m_channel.AuditMessage(AuditLevel.Info, Mivotor.VWD3000.SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
					m_driver.Comm.StopChannel(this);
					m_channel.NoMoreData();
				}
			}
			catch
			{ /*in case a main or driver exception is thrown we ignore it - this is not to be expected at all*/ }
		}

		internal void AbortAcquisitionNotification(string message)
		{
			try
			{
				// Same shutdown as the connection-loss notifications, but logging the given
				// message as the reason.
				if (IsAcquisitionRunning())
				{
					m_acquisitionRunning = false;
					m_channel.AuditMessage(AuditLevel.Info, message);
					m_channel.AuditMessage(AuditLevel.Info, Mivotor.VWD3000.SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
					m_driver.Comm.StopChannel(this);
					m_channel.NoMoreData();
				}
			}
			catch
			{ /*in case a main or driver exception is thrown we ignore it - this is not to be expected at all*/ }
		}
	}
}
