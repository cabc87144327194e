/*
 * Adds a layered-injection mode, extra layer volumes and air gaps, and a ready flag to the base
 * injector, then checks their program values during preflight. CreateCmSymbols must run first: it
 * builds the mode symbol, one air gap for each of the three layers, and volumes for layers 2 and
 * 3, and it hooks the per-sample preflight handler. The semantic check rejects values that fall
 * outside a syringe-derived range or off the GC step grid. The ready check passes each property
 * the modes it belongs to. The sample check warns when the summed layers overflow the syringe.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;
using GC7890Driver.Properties;
using GC7890Client;

namespace GC7890Driver
{
    class Injector_7650A_Device : InjectorDevice
    {
        /// <summary>
        /// Fallback capacity used when no syringe size is set, so the preflight limits still have a
        /// value to work with.
        /// </summary>
        private const double DUMMY_SYRINGE_SIZE = 42.0;
        /// <summary>
        /// Share of the syringe volume that an air gap may take. It is applied both to the largest
        /// preset syringe and to the syringe actually configured.
        /// </summary>
        private const double MAX_AIR_GAP_FACTOR = 0.1;

        /// <summary>
        /// Injection mode. Its value decides which layer symbols and inject-count settings apply.
        /// </summary>
        protected CmIntSymbol m_Mode;
        protected CmAirGapSymbol m_AirGap;
        /// <summary>
        /// Layer 2 and layer 3 settings are used by the L2 and L3 modes; the L3 mode also uses the
        /// layer 2 pair.
        /// </summary>
        protected CmAirGapSymbol m_L2AirGap;
        protected CmInjectVolumeSymbol m_L2Volume;
        protected CmAirGapSymbol m_L3AirGap;
        protected CmInjectVolumeSymbol m_L3Volume;
        /// <summary>
        /// Device-ready standard property. It is set to Ready when it is created and is not changed
        /// again in this class.
        /// </summary>
        protected IIntProperty m_Ready;

        public Injector_7650A_Device(IDDK ddk, InjectorConfig InjectorCfg, DeviceManager DeviceMgr)
            : base(ddk, InjectorCfg, DeviceMgr)
        {
        }

        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // The base class must create m_Syringe, m_InjectHandler and the other shared symbols
            // first, because every Create call below reads them.
            if (!base.CreateCmSymbols(ParentDevice))
                return false;
            // Any exception while the symbols are built is traced and turned into a false result.
            // In that case the preflight handler is never subscribed.
            try
            {
                m_DdkDevicePointer.HelpText = InjectorResources.HID_INJECTOR7650A;
                CreateMode();
                // The last argument is the Sample[] index in the command identifier: 0 for the
                // first layer, 1 for layer 2 and 2 for layer 3.
                CreateAirGap(out m_AirGap, "AirGap",       0);
                CreateLxVolume(out m_L2Volume, "L2Volume", 1);
                CreateAirGap(out m_L2AirGap, "L2AirGap",   1);
                CreateLxVolume(out m_L3Volume, "L3Volume", 2);
                CreateAirGap(out m_L3AirGap, "L3AirGap",   2);
                CreateReady();

                // Runs CheckAccumulateSyringeVolume once for each sample in a batch preflight.
                m_DdkDevicePointer.OnBatchPreflightSample += new SamplePreflightEventHandler(OnBatchPreflightSample);
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return false;
            }
        }

        private void CreateMode()
        {
            // Labels and values are paired by index. The symbol's range runs from the first to the
            // last entry of sModes, so new modes must keep that ordering.
            string[] sModeLabels = new string[]
            {
                "Normal","Layer_2","Layer_3","LVI"
            };

            int[] sModes = new int[]
            {
                Convert.ToInt32(ALSInjModeEnum.PSSL),
                Convert.ToInt32(ALSInjModeEnum.L2),
                Convert.ToInt32(ALSInjModeEnum.L3),
                Convert.ToInt32(ALSInjModeEnum.LVI)
            };

            m_Mode = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null, "Mode", InjectorResources.HID_MODE, sModes[0], sModes[sModes.Length - 1], "", sModeLabels, sModes);
            m_Mode.CustomizeSymbol("GC_Method.Sampler." + m_ReflectorLocation + "injmode", "GC_Method.Sampler." + m_ReflectorLocation + "injmode");
            m_Mode.CustomizeSymbol(true);
            // Defaults to the PSSL value, labelled Normal.
            m_Mode.InitialUpdate(Convert.ToInt32(ALSInjModeEnum.PSSL));
        }

        private void CreateAirGap(out CmAirGapSymbol symbol, string symbolName, int reflectionIndex)
        {
            // Set the upper limit. We're taking 10th of largest possible syringe
            double[] localPresets = GC7890LimitsAndValues.GetPresets("Syringe", Config.ExtendedConfiguration.Model);
            // Example: if the last preset were 500, the limit would be 500 × 0.1 = 50. The
            // preflight check later narrows this to the installed syringe.
            double maxAirGap = localPresets[localPresets.Length - 1] * MAX_AIR_GAP_FACTOR;

            symbol = new CmAirGapSymbol(m_DDK, m_DdkDevicePointer, symbolName, InjectorResources.HID_AIRGAP,
                                        0.0, maxAirGap, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            // The syringe defines a volume factor for these symbols at runtime.
            symbol.Syringe = m_Syringe;
            symbol.CustomizeSymbol(true);

            string strRoot = Config.ExtendedConfiguration.Location + "Injector";
            // For example, a Location of "Front" with index 1 would give
            // GC_Method.Sampler.FrontInjector.Sample[1].Airgap.
            string commandIdentifier = String.Format("GC_Method.Sampler.{0}.Sample[{1}].Airgap", strRoot, reflectionIndex);
            symbol.CustomizeSymbol(commandIdentifier, commandIdentifier);
            symbol.InitialUpdate(0.0);
        }

        private void CreateLxVolume(out CmInjectVolumeSymbol symbol, string symbolName, int reflectionIndex)
        {
            // The help text shows a one-based layer number, so index 1 displays as layer 2. The
            // symbol is bound to the main inject volume and syringe properties and to the
            // sample-stop count.
            symbol = new CmInjectVolumeSymbol(m_DDK, m_DdkDevicePointer, symbolName,
                String.Format(InjectorResources.HID_LxVOLUME, reflectionIndex + 1),
                m_InjectHandler.VolumeProperty, m_Syringe.DoubleProperty, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument),
                Config.FixedConfiguration.NumberOfSampleStops, true, this);

            // The syringe defines a volume factor for these symbols at runtime.
            symbol.Syringe = m_Syringe;
            symbol.CustomizeSymbol(true);

            string strRoot = Config.ExtendedConfiguration.Location + "Injector";
            string commandIdentifier = String.Format("GC_Method.Sampler.{0}.Sample[{1}].Volume", strRoot, reflectionIndex);
            symbol.CustomizeSymbol(commandIdentifier, commandIdentifier);
            // Starts with the same value as the main inject volume.
            symbol.InitialUpdate(m_InjectHandler.VolumeProperty.Value.Value);
        }

        private void CreateReady()
        {
            // Integer type limited to 0..1, with names so the value shows as NotReady or Ready.
            ITypeInt type = m_DDK.CreateInt(0, 1);
            type.AddNamedValue("NotReady", 0);
            type.AddNamedValue("Ready", 1);

            m_Ready = m_DdkDevicePointer.CreateStandardProperty(StandardPropertyID.DeviceReady, type);
            m_Ready.Update(1);
        }

        internal override int GetInjectCount(IRunContext context)
        {
            int mode = Preflighting.GetPgmOrActualValue(context, m_Mode.IntProperty);
            // Only LVI mode injects more than once. Every other mode reports a single injection
            // whatever the inject count is set to.
            return mode == (int)ALSInjModeEnum.LVI ? Preflighting.GetPgmOrActualValue(context, m_InjectCount.IntProperty) : 1;
        }

        internal override int GetInjectCountUsed()
        {
            // A null mode becomes 0 and a null inject count becomes 1, so the result always has a
            // value.
            int mode = m_Mode.IntProperty.Value ?? 0;
            return mode == (int)ALSInjModeEnum.LVI ? m_InjectCount.IntProperty.Value ?? 1 : 1;
        }

        public override bool CompareConfig(ConfigManager configManager)
        {
            bool match = base.CompareConfig(configManager);

            // Checks the version only when the new configuration has an installed injector at this
            // same location.
            InjectorConfig injector = configManager.GetInjectorConfig().Find(config => Config.ExtendedConfiguration.Location == config.ExtendedConfiguration.Location);
            if (injector != null && injector.ExtendedConfiguration.Installed)
            {
                // Case-insensitive invariant comparison of the fixed version string with the GC's
                // WSDL version. A reported version that sorts before the constant is an error and
                // makes the configs mismatch.
                if (string.Compare("2008-12-12",
                                   GC7890Communication.Communication.GetCommunication().GcWsdlVersion, 
                                   true, 
                                   CultureInfo.InvariantCulture) > 0)
                {
                    AuditMessage(AuditLevel.Error, InjectorResources.MSG_FW_VERSION_TOO_OLD);
                    match = false;                   
                }
            }
            return match;
        }

        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);

            CheckValidAirgapValues(pgmContext, m_AirGap);
            CheckValidLxVolume(pgmContext, m_L2Volume);
            CheckValidAirgapValues(pgmContext, m_L2AirGap);
            CheckValidLxVolume(pgmContext, m_L3Volume);
            CheckValidAirgapValues(pgmContext, m_L3AirGap);
        }

        /// <summary>
        /// Check against GC firmware.
        /// </summary>
        private void CheckValidAirgapValues(PreflightEventArgs pgmContext, CmAirGapSymbol airGapSymbol)
        {
            // A null value means the air gap is not set in this run, so nothing is checked.
            double? airGap = Preflighting.GetValue(pgmContext.RunContext, airGapSymbol.DoubleProperty);
            if (airGap != null)
            {
                // Example: a 10 syringe allows air gaps from 0 to 1. Without a syringe size the
                // dummy capacity sets the limit.
                double maxAirGap = (m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE) * MAX_AIR_GAP_FACTOR; // If no syringe is defined check against dummy syringe
                if (airGap.Value < 0 || airGap.Value > maxAirGap)
                {
                    AuditMessage(AuditLevel.Error, String.Format(Resources.ERR_SINGLE_PROP_OUT_OF_RANGE, airGapSymbol.DoubleProperty.Name,
                                                               airGapSymbol.DoubleProperty.DataType.Minimum, maxAirGap, airGapSymbol.DoubleProperty.DataType.Unit));
                    // Returns after a range error so that the step check does not report a second
                    // error for the same value.
                    return;
                }

                // Check whether the used value is a reasonable value corresponding to GC steps
                double gcValue = CmAirGapSymbol.ConvertCMtoGC(airGap.Value, m_Syringe.DoubleProperty);
                // (int)(x + 0.5) rounds to the nearest whole GC step, which is valid because the
                // value is non-negative here. rest is the distance from that step.
                double rest = Math.Abs(gcValue - (int)(gcValue + 0.5));
                // Half of the smallest displayed digit. For example, Digits = 2 gives 0.005.
                double epsilon = Math.Pow(10, -airGapSymbol.DoubleProperty.DataType.Digits) / 2;
                // Example: a gcValue of 12.3 rounds to 12, and 0.3 ≥ 0.005 raises an error. The
                // message names the air gap that step 12 converts back to, rounded to the display
                // digits.
                if (rest >= epsilon)
                {
                    double expectedvalue = Math.Round(CmAirGapSymbol.ConvertGCtoCM((int)(gcValue + 0.5), m_Syringe.DoubleProperty),
                        airGapSymbol.DoubleProperty.DataType.Digits);

                    AuditMessage(AuditLevel.Error, String.Format(Resources.ERR_USED_OTHER_VALUE, airGapSymbol.DoubleProperty.Name,
                                                               airGap.Value,
                                                               expectedvalue, airGapSymbol.DoubleProperty.DataType.Unit));
                }
            }
        }

        /// <summary>
        /// Check against GC firmware.
        /// </summary>
        private void CheckValidLxVolume(PreflightEventArgs pgmContext, CmInjectVolumeSymbol volumeSymbol)
        {
            // "pgmContext" might be a virtual program! So we need to get the exact value from "context".
            double? volume = Preflighting.GetValue(pgmContext.RunContext, volumeSymbol.DoubleProperty);
            if (volume != null)
            {
                // Asks the base helper for the volume it can actually reach for this syringe and
                // sample-stop count. The dummy size stands in when no syringe is set.
                double possibleVolume = InjectorDevice.NearestPossibleVolume(volume.Value, 1,
                        m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE, Config.FixedConfiguration.NumberOfSampleStops);

                double epsilon = Math.Pow(10, -volumeSymbol.DoubleProperty.DataType.Digits) / 2;
                double expectedPos = Math.Abs(volume.Value - possibleVolume);
                // Reports an error when the requested volume differs from the reachable one by at
                // least half of the last displayed digit. For example, with one digit the gap must
                // stay below 0.05.
                if (expectedPos >= epsilon)
                {
                    AuditMessage(AuditLevel.Error, String.Format(Resources.ERR_USED_OTHER_VALUE, volumeSymbol.DoubleProperty.Name,
                                                               volume.Value,
                                                               possibleVolume, volumeSymbol.DoubleProperty.DataType.Unit));
                }
            }
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
            // Inject count and inject delay belong only to LVI mode.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_InjectCount.IntProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.LVI);
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_InjectDelay.IntProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.LVI);

            // The layer 2 properties belong to both L2 and L3 modes, while the layer 3 properties
            // belong only to L3.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L2AirGap.DoubleProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.L2, (int)ALSInjModeEnum.L3);
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L2Volume.DoubleProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.L2, (int)ALSInjModeEnum.L3);

            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L3AirGap.DoubleProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.L3);
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L3Volume.DoubleProperty, m_Mode.IntProperty, (int)ALSInjModeEnum.L3);
        }

        private void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            // The syringe check runs only when the inject command is used and the sample is not a
            // blank without a vial.
            if (Preflighting.IsUsed(args.SamplePreflight.RunContext, m_InjectHandler.InjectCommand) &&
                !IsBlankRun(args))
            {
                CheckAccumulateSyringeVolume(args);
            }
        }

        private bool IsBlankRun(SamplePreflightEventArgs args)
        {
            // Looks for a vial position parameter assigned on the inject command in this run.
            bool isVialPosAssigned = Preflighting.IsCommandParameterValueAssigned(args.SamplePreflight.RunContext,
                                m_InjectHandler.InjectCommand, StandardPropertyID.VialPosition.ToString(), 1);
            // Only a Blank sample with no vial position counts as a blank run. A blank that names
            // a vial is still checked.
            return args.SamplePreflight.SampleType == SampleType.Blank && !isVialPosAssigned;
        }

        private void CheckAccumulateSyringeVolume(SamplePreflightEventArgs args)
        {
            IRunContext context = args.SamplePreflight.RunContext;
            int mode = Preflighting.GetPgmOrActualValue(context, m_Mode.IntProperty);
            // Starts from the sample's inject volume, but a volume set in the program overrides
            // it.
            double volume = args.SamplePreflight.InjectVolume;
            double? yetSetValue = Preflighting.GetValue(context, m_InjectHandler.VolumeProperty);
            if (yetSetValue != null)
                volume = (double)yetSetValue;

            // Only layered modes are summed. Normal and LVI injections are not checked here.
            if (mode == (int)ALSInjModeEnum.L2 || mode == (int)ALSInjModeEnum.L3)
            {
                switch (mode)
                {
                    case (int)ALSInjModeEnum.L2:
                        // Example: an inject volume of 5 plus an air gap of 0.5, an L2 volume of 2
                        // and an L2 air gap of 0.5 gives 8.
                        volume += Preflighting.GetPgmOrActualValue(context, m_AirGap.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L2Volume.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L2AirGap.DoubleProperty);
                        break;
                    case (int)ALSInjModeEnum.L3:
                        volume += Preflighting.GetPgmOrActualValue(context, m_AirGap.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L2Volume.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L2AirGap.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L3Volume.DoubleProperty) +
                            Preflighting.GetPgmOrActualValue(context, m_L3AirGap.DoubleProperty);
                        break;
                }
                int Digits = m_Syringe.DoubleProperty.DataType.Digits;
                // Both sides are rounded to the syringe's digits so that display-level noise does
                // not trigger the check. Exceeding the capacity gives a warning naming the sample
                // number, not an error.
                if (Math.Round(volume, Digits) > Math.Round(m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE, Digits))
                    AuditMessage(AuditLevel.Warning, String.Format(InjectorResources.ERR_SYRINGE_SIZE_EXCEEDED, args.SamplePreflight.Number));
            }
        }
    }
}
