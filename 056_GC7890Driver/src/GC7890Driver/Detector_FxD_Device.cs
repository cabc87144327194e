/*
 * Adds flame, electrometer and lit-offset symbols to the shared detector device, plus a
 * second-tube state symbol for FPD and dual-plane FPD types. CreateCmSymbols runs only after the
 * base class has built its symbols, because it uses base fields such as the fuel and utility flow
 * controls and registers their property callbacks on the flame symbol. The two preflight overrides
 * run the base checks first. They then pass the flame, electrometer, lit-offset and fuel-flow
 * properties to Preflighting helpers, and report an error if the flame is set off while data is
 * being acquired.
 */
using System;
using System.Diagnostics;
using Agilent.Analytical.WS7890.Client;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    class Detector_FxD_Device : DetectorDevice
    {
        /// <summary>
        /// Flame, lit-offset and electrometer stay null if CreateCmSymbols fails before reaching
        /// them, yet the preflight overrides use them without a null check.
        /// </summary>
        protected CmOnOffSymbol m_FlameCtrl;
        protected CmDoubleSymbol m_LitOffset;
        protected CmOnOffSymbol m_Electronics;
        /// <summary>
        /// Assigned only for FPD and dual-plane FPD types and null for every other type.
        /// </summary>
        protected CmDetectorStateCtrlSymbol m_HighVoltageSecondTube;

        public Detector_FxD_Device(IDDK ddk, GC7890ConfigHelper.DetectorConfig DetectorCfg,
            GC7890ConfigHelper.ChannelInfoConfig[] ChannelInfoConfigList, DeviceManager DeviceMgr, string signalSinkIP)
            : base(ddk, DetectorCfg, ChannelInfoConfigList, DeviceMgr, signalSinkIP)
        {
        }

        #region Overridden IDeviceImplementation methods

        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // If the base symbols fail, nothing here is created and the failure passes up.
            if (!base.CreateCmSymbols(ParentDevice))
            {
                return false;
            }

            // An exception is traced and turned into false, but symbols assigned before it stay in
            // their fields.
            try
            {
                CmHelpers.UnitConversion unitConversion = new CmHelpers.UnitConversion();

                //
                // Create the "Flame" symbol in $Method and $Result
                // 
                m_FlameCtrl = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer,
                    "Flame", DetectorResources.HID_FlameCtrl);

                // The two volatility flags are combined and cast to the audit-level overload, so
                // flame counts as volatile both in the method and in the result.
                m_FlameCtrl.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileMethodInCtl | VolatilityLevel.VolatileResultInCtl));
                m_FlameCtrl.CustomizeSymbol(true);
                m_FlameCtrl.CustomizeSymbol("GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Flame",
                        "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Flame");

                //
                // Create the "LitOffset" symbol in $Configuration and $Status only
                // 

                m_LitOffset = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, 
                    null, "LitOffset", DetectorResources.HID_LitOffset,
                    Config.ExtendedConfiguration.MinLitOffset, 
                    Config.ExtendedConfiguration.MaxLitOffset, 
                    1,
                    unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.umol_mol),
                    new string[] { "Off" }, new int[] { 0 }, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

                // Unlike flame, lit offset is marked volatile only for configuration; its range
                // comes from the extended configuration and 0 is shown as "Off".
                m_LitOffset.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileConfigInCtl));
                m_LitOffset.CustomizeSymbol(true);
                m_LitOffset.CustomizeSymbol("EffectiveConfiguration.Variable.Detector[" + m_DetectorIndex.ToString() + "].LitOffset",
                        "GC_Config.Variable.Detector[" + m_DetectorIndex.ToString() + "].LitOffset");


                //
                // Create the "Electronics" symbol in $Method Setpoints and $Status Setpoints
                // 
                m_Electronics = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer,
                    "Electrometer", DetectorResources.HID_Electrometer);

                m_Electronics.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileConfigInCtl));
                m_Electronics.CustomizeSymbol(true);
                m_Electronics.CustomizeSymbol("GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics",
                        "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Electronics");

                // Create the HIV symbol only for FPD
                if (Config.ExtendedConfiguration.TypeID == DeviceTypeID.FPD || Config.ExtendedConfiguration.TypeID == DeviceTypeID.DualPlaneFPD)
                {
                    //
                    // Create the "HIVSecondTube" symbol in $Method.Setpoints and $Status.Setpoints
                    // 
                    m_HighVoltageSecondTube = new CmDetectorStateCtrlSymbol(m_DDK, m_DdkDevicePointer,
                        "HIVSecondTube", DetectorResources.HID_FPD_HIVSecondTube, Config.ExtendedConfiguration.TypeID,
                        typeof(FPDDetectorState));

                    // The null check has no effect on a freshly constructed object, so the block
                    // always runs once the constructor returns.
                    if (m_HighVoltageSecondTube != null)
                    {
                        m_HighVoltageSecondTube.CustomizeSymbol((AuditLevel)(VolatilityLevel.VolatileConfigInCtl));
                        m_HighVoltageSecondTube.CustomizeSymbol(true);
                        m_HighVoltageSecondTube.CustomizeSymbol("GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.State",
                                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.State");
                        // Second-tube state starts at the Off member of FPDDetectorState.
                        m_HighVoltageSecondTube.InitialUpdate((int)(FPDDetectorState.Off));
                    }
                }

                // make the FuelFlowCtrl symbol dependend on the FID flame

                if (m_FuelFlowCtrl != null)
                {
                    // Attaching the flow controls' callbacks lets a flame property change reach
                    // them; the attach is skipped when the base created no such control.
                    m_FlameCtrl.Attach(m_FuelFlowCtrl.OnPropertyCallback, null);
                }
                if (m_UtilFlowCtrl != null)
                {
                    m_FlameCtrl.Attach(m_UtilFlowCtrl.OnPropertyCallback, null);
                }

                // Initial values are set only after the callbacks are attached.
                m_FlameCtrl.InitialUpdate((int)(OnOffState.Off));
                m_LitOffset.InitialUpdate(5d);
                m_Electronics.InitialUpdate((int)(OnOffState.Off));

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);

            if (m_FuelFlowCtrl != null)
            {
                // Runs only when a fuel flow control exists, and pairs its on/off property with
                // the nominal fuel flow value from m_FuelFlowNom.
                Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_FuelFlowCtrl.IntProperty,
                    m_FuelFlowNom.DoubleProperty);
            }
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);

            // Electrometer and flame are each checked against the channel's acquisition-on
            // command.
            Preflighting.CheckSwitchedOnIfCommandPresent(m_DdkDevicePointer, pgmContext, 
                m_Electronics.IntProperty, m_Channel.AcquisitionOnCommand);

            Preflighting.CheckSwitchedOnIfCommandPresent(m_DdkDevicePointer, pgmContext, m_FlameCtrl.IntProperty,
                m_Channel.AcquisitionOnCommand);

            // in acquisition the flame must not be off!
            NoFlameOffDuringAcqusition(pgmContext);

            // Lit offset is passed to the manual-mode-only check, matching its configuration-only
            // volatility.
            Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext, m_LitOffset.DoubleProperty);
        }

        /// <summary>
        /// Applies only while m_acquiringData is set; otherwise no check is made.
        /// </summary>
        private void NoFlameOffDuringAcqusition(PreflightEventArgs pgmContext)
        {
            if (m_acquiringData)
            {
                int? flameState = Preflighting.GetValue(pgmContext.RunContext, m_FlameCtrl.IntProperty);
                // A null result means the run context holds no flame value, which raises no error.
                if (flameState.HasValue && (flameState.Value == (int)(OnOffState.Off)))
                {
                    // Writes an error audit message without throwing, so the preflight carries on.
                    m_DdkDevicePointer.AuditMessage(AuditLevel.Error, DetectorResources.ERR_NoFlameOffDuringAcqusition);
                }
            }
        }

        #endregion // Overridden IDeviceImplementation
    }
}
