/*
 * Adds a filament on/off symbol and a polarity state symbol to the shared detector device, both
 * bound to this detector's method setpoints. CreateCmSymbols first runs the base symbol creation
 * and stops if that fails. Polarity is also marked as an event carrying this detector's index. The
 * ready check adds a filament check against the channel's acquisition-on command to the base
 * checks.
 */
using System;
using System.Diagnostics;
using Agilent.Analytical.WS7890.Client;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    class Detector_TCD_Device : DetectorDevice
    {
        protected CmOnOffSymbol m_Electronics;
        protected CmDetectorStateCtrlSymbol m_Polarity;

        public Detector_TCD_Device(IDDK ddk, GC7890ConfigHelper.DetectorConfig DetectorCfg,
            GC7890ConfigHelper.ChannelInfoConfig[] ChannelInfoConfigList, DeviceManager DeviceMgr, string signalSinkIP)
            : base(ddk, DetectorCfg, ChannelInfoConfigList, DeviceMgr, signalSinkIP)
        {
        }

        #region Overridden IDeviceImplementation methods

        /// <summary>
        /// Returns false if the base fails or any symbol step throws, and true otherwise.
        /// </summary>
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            if (!base.CreateCmSymbols(ParentDevice))
            {
                return false;
            }

            try
            {
                //
                // Create the "Electronics" symbol in $Method Setpoints and $Status Setpoints
                // 
                m_Electronics = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer,
                    "Filament", DetectorResources.HID_Electrometer);

                // The null check has no effect on a freshly constructed object, so the
                // customisation always runs.
                if (m_Electronics != null)
                {
                    m_Electronics.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileConfigInCtl));
                    m_Electronics.CustomizeSymbol(true);
                    m_Electronics.CustomizeSymbol("GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics",
                            "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics");

                    m_Electronics.InitialUpdate((int)(OnOffState.Off));
                }


                // Polarity values come from the TCDPolarity type and are tied to the configured
                // detector type.
                m_Polarity = new CmDetectorStateCtrlSymbol(m_DDK, m_DdkDevicePointer,
                    "Polarity", DetectorResources.HID_TCD_Polarity, Config.ExtendedConfiguration.TypeID, typeof(TCDPolarity));

                if (m_Polarity != null)
                {
                    m_Polarity.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileConfigInCtl));
                    m_Polarity.CustomizeSymbol(true);
                    // Polarity shares the Setpoints.State path, the same one the FPD second-tube
                    // symbol uses.
                    m_Polarity.CustomizeSymbol("GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.State",
                            "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.State");

                    // Marking polarity as an event and supplying the detector index ties its
                    // changes to EventType.PolarityState for this detector.
                    m_Polarity.SemanticType = BaseCmSymbol.semanticType.EVENT;
                    m_Polarity.SetEventInformation(EventType.PolarityState, m_DetectorIndex.Value);
                    // The initial value is the Off member of OnOffState cast to int, not a
                    // TCDPolarity member.
                    m_Polarity.InitialUpdate((int)(OnOffState.Off));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);

            // The filament is checked against the acquisition-on command, and no flame checks
            // apply to this detector type.
            Preflighting.CheckSwitchedOnIfCommandPresent(m_DdkDevicePointer, pgmContext,
                m_Electronics.IntProperty, m_Channel.AcquisitionOnCommand);
        }

        #endregion // Overridden IDeviceImplementation
    }
}
