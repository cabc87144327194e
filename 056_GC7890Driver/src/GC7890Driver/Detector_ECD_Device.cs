/*
 * Adds an electrometer on/off symbol to the common detector device and uses it during preflight.
 * CreateCmSymbols builds the base symbols first and creates the electrometer only if that
 * succeeds. PreflightEndReadyCheck needs that symbol to exist, because it checks the electrometer
 * state against the channel's acquisition-on command.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;
using GC7890Driver.Properties;

namespace GC7890Driver
{
	/// <summary>
	/// Class for the ECD detector.<para />
	/// Adds the specific ECD symbol for the Electrometer.
	/// </summary>
	internal class Detector_ECD_Device : DetectorDevice
	{
		/// <summary>
		/// Electrometer state; stays null until CreateCmSymbols has passed the base symbol
		/// creation.
		/// </summary>
		protected CmOnOffSymbol m_Electronics;

		public Detector_ECD_Device(IDDK ddk, DetectorConfig DetectorCfg, ChannelInfoConfig[] ChannelInfoConfigList, DeviceManager DeviceMgr, string signalSinkIP) 
      : base(ddk, DetectorCfg, ChannelInfoConfigList, DeviceMgr, signalSinkIP)
      {
      }

      #region DDK overloads

		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			// If the base symbols failed, nothing is added, so m_Electronics stays unset.
			if (!base.CreateCmSymbols(ParentDevice))
			{
				return false;
			}

			try
			{
				m_Electronics = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer, "Electrometer", DetectorResources.HID_Electrometer);

            m_Electronics.CustomizeSymbol(AuditLevel.Default);
				m_Electronics.CustomizeSymbol(true);
				// Both paths use m_DetectorIndex; for example, index 2 gives
				// "GC_Method.GC.Detector[2].Setpoints.Electronics".
				m_Electronics.CustomizeSymbol(
					"GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics", 
					"GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics");
				// Starts the symbol at 0 until a real value arrives.
				m_Electronics.InitialUpdate(0);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				// A failure while building the symbol is reported as false rather than thrown to
				// the caller.
				return false;
			}

			return true;
		}

		public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
		{
			base.PreflightEndReadyCheck(pgmContext);

			//do we have any commands running, that rely on a launched Electronics?
			Preflighting.CheckSwitchedOnIfCommandPresent(
				m_DdkDevicePointer,
				pgmContext,
				m_Electronics.IntProperty,
				m_Channel.AcquisitionOnCommand);
		}
#endregion
	}

}
