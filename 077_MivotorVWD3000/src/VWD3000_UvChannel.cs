/*
 * Handles one UV absorbance channel of the detector driver, from property setup through to the
 * signal points it sends. Create must run first, because it builds the channel and all its
 * properties and hooks the event handlers. After that, acquisition-on resets the filter history
 * and asks Driver.Comm to start the channel. Each incoming sample goes through StorePoint or
 * StoreFakePoint, which turn it into absorbance, clamp it and pass it through the optional IIR
 * filter in Next_IIR before scaling it for UpdateDataEx. The preflight handlers check Average,
 * Step and the acquisition state before a run, using values held by Driver.Main.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    internal class VWD3000_UvChannel
    {
        /// <summary>
        /// The step level is given to StepProperty and MaxAutoStepProperty in Create; the
        /// not-logged level is given to the status and diagnostic properties created there.
        /// </summary>
        private const AuditLevel c_auditLevelNotLogged = unchecked((AuditLevel)(-64)); // not saved in audit trail
        private const AuditLevel c_auditLevelStep = unchecked((AuditLevel)(-48));

        private IChannel m_dev; // The channel device instance
        private Driver m_driver; // The driver instance corresponding to this UvChannel instance
        /// <summary>
        /// Task_SetWavelength throws for any other id, and Create derives the default wavelength
        /// from it.
        /// </summary>
        private UInt32 m_channel_id; // Channel Id 1..4
        /// <summary>
        /// Connect publishes this value divided by 1e8 as SignalFactorProperty, and StorePoint
        /// divides by that property again. So while neither changes, each absorbance unit is
        /// multiplied by 1000 * 1e8.
        /// </summary>
        private double m_signalFactor; // Settable factor to change sensitivity
        private ITypeDouble m_signalType;

        private IDoubleProperty m_prop_Wavelength;
        private IIntProperty m_prop_WavelengthE;
        private IDoubleProperty m_prop_AU;
        private IIntProperty m_prop_IntTime;
        private IDoubleProperty m_prop_AutozeroAU;
        private IDoubleProperty m_prop_AutozeroTR;

        /// <summary>
        /// StorePoint subtracts this from every computed absorbance and drops the point while it is
        /// null.
        /// </summary>
        private Nullable<double> m_AZAU = null; // received autozero value; converted to AU
        private Nullable<double> m_AZTR = null; // received autozero value; scaled by 1e-8
        private Nullable<Int32> m_TInt = null;

        /// <summary>
        /// A one-element buffer reused for every UpdateDataEx call.
        /// </summary>
        private DataPointInt64[] m_data = new DataPointInt64[1];

        /// <summary>
        /// IIR history: the x queue holds the last 11 input points and the y queue the last 10
        /// outputs, oldest first. The arrays are copies of them that allow indexed access, with the
        /// newest input at index 10 and the newest output at index 9.
        /// </summary>
        private Queue<DoubleDataPoint> m_iir_xq;
        private Queue<double> m_iir_yq;
        private DoubleDataPoint[] m_iir_xa;
        private double[] m_iir_ya;

        /// <summary>
        /// Clamp bounds for StorePoint; the signal type in Create uses the same range, so clamped
        /// points stay in range.
        /// </summary>
        private double m_minAUBL;
        private double m_maxAUBL;

        
        /// <summary>
        /// Only stores the driver and empty queues; the properties stay null until Create runs.
        /// </summary>
        public VWD3000_UvChannel(Driver driver)
        {
            m_driver = driver;
            m_iir_xq = new Queue<DoubleDataPoint>();
            m_iir_yq = new Queue<double>();
        }

        public void Create(IDDK ddk, string deviceName, string signalUnit, double signalFactor, UInt32 channel_id)
        {
            UnitConversion uc = new UnitConversion();

            m_minAUBL = -5.0;
            m_maxAUBL = +5.0;

            // Five decimals, with the same ±5 bounds that StorePoint clamps to.
            m_signalType = ddk.CreateDouble(m_minAUBL, m_maxAUBL, 5);
            m_signalType.Unit = signalUnit;
            m_signalFactor = signalFactor;

            m_dev = ddk.CreateChannel(deviceName, Resources.hidUVchannel, m_signalType);
            m_dev.NeedsIntegration = true;
            m_dev.PhysicalQuantity = "Absorbance";
            m_dev.SetOwner(Driver.Main.Device);

            m_dev.CreateNoiseDriftCalculator(0.1, 3.0, 0.03, 2.0, 2, 0.8, 20.0, 1);
            
            m_channel_id = channel_id;
          
            // Change default audit levels of standard properties
            Device.StepProperty.AuditLevel = c_auditLevelStep;
            Device.MaxAutoStepProperty.AuditLevel = c_auditLevelStep;
            // The time step factor and divisor are pinned to single values (1 and 10) and made
            // read-only.
            Device.TimeStepFactorProperty.DataType.Minimum = 1;
            Device.TimeStepFactorProperty.DataType.Maximum = 1;
            Device.TimeStepFactorProperty.Writeable = false;
            Device.TimeStepDivisorProperty.DataType.Minimum = 10;
            Device.TimeStepDivisorProperty.DataType.Maximum = 10;
            Device.TimeStepDivisorProperty.Writeable = false;

            ITypeDouble tWavelength = ddk.CreateDouble(190.0, 900.0, 0);
            tWavelength.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNITS_Wavelength);
            m_prop_Wavelength = Device.CreateStandardProperty(StandardPropertyID.Wavelength, tWavelength);
            // Default wavelength is 200 + 25 * id, so channel 1 starts at 225 nm and channel 4 at
            // 300 nm.
            m_prop_Wavelength.Update((200 + 25 * m_channel_id));
            // A new value set by the user goes through On_Wavelength, which sends it to the
            // instrument.
            m_prop_Wavelength.OnSetProperty += new SetPropertyEventHandler(On_Wavelength);
            Device.AddPropertyToChannelInfo(m_prop_Wavelength);

            ITypeInt tWavelengthE = ddk.CreateInt(0, 1);
            tWavelengthE.AddNamedValue("Off", 0);
            tWavelengthE.AddNamedValue("On", 1);                 
            m_prop_WavelengthE = Device.CreateProperty("WavelengthEnabled", Resources.hidWavelengthEnabled, tWavelengthE);
            m_prop_WavelengthE.AuditLevel = c_auditLevelNotLogged;

            ITypeDouble tAU = ddk.CreateDouble(0.0, +1.0, 6);
            tAU.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNITS_Absorbance);
            m_prop_AU = Device.CreateProperty("Absorbance", Resources.hidAbsorbance, tAU);
            m_prop_AU.AuditLevel = c_auditLevelNotLogged;

            ITypeInt tInt = ddk.CreateInt(1000, 63500);
            tInt.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNITS_Time);
            m_prop_IntTime = Device.CreateProperty("AdcIntegrationTime", Resources.hidAdcIntegrationTime, tInt);
            m_prop_IntTime.AuditLevel = c_auditLevelNotLogged;

            // The limits equal the Int32 range divided by 1e8, with 8 decimals, matching the
            // AutozeroTR and AutozeroAU setters that divide a raw Int32 by 1e8.
            ITypeDouble tTR = ddk.CreateDouble(-21.47483648, +21.47483647, 8);
            tTR.Unit = "TR";
            m_prop_AutozeroTR = Device.CreateProperty("BaselineTransmittance", Resources.hidBaselineTransmittance, tTR);
            m_prop_AutozeroTR.AuditLevel = c_auditLevelNotLogged;

            ITypeDouble tAZAU = ddk.CreateDouble(-21.47483648, +21.47483647, 8);
            tAZAU.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNITS_Absorbance);
            m_prop_AutozeroAU = Device.CreateProperty("BaselineAbsorbance", Resources.hidBaselineAbsorbance, tAZAU);
            m_prop_AutozeroAU.AuditLevel = c_auditLevelNotLogged;

            // Run-time flow: acquisition-on starts the channel, data-finished stops it, and the
            // preflight handlers validate the program beforehand.
            Device.OnTransferPreflightToRun += new PreflightEventHandler(On_PreflightToRun);
            Device.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            Device.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);
            Device.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            Device.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOff);
            Device.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);
            Device.SignalFactorProperty.AuditLevel = c_auditLevelNotLogged; // not saved in audit trail
            Device.TimeStepFactorProperty.AuditLevel = c_auditLevelNotLogged; // not saved in audit trail
            Device.TimeStepDivisorProperty.AuditLevel = c_auditLevelNotLogged; // not saved in audit trail
            Device.AcquisitionStateProperty.AuditLevel = c_auditLevelNotLogged; // not saved in audit trail
            // Default step 0.4 and average 0; the run preflight raises Average to 1 when the
            // program turns acquisition on.
            Device.StepProperty.Update(0.400);
            Device.AverageProperty.Update(0);
            
        }

        public void Connect()
        {
            // With m_signalFactor 1.0 this publishes 1e-8. The acquisition state is reset to 0, so
            // isAcqRunning returns false until it changes.
            Device.SignalFactorProperty.Update(m_signalFactor/1e8);
            Device.AcquisitionStateProperty.Update(0);
        }

        public void Disconnect()
        {
        }

        internal IChannel Device
        {
            get { return m_dev; }
        }

        internal Driver Driver
        {
            get { return m_driver; }
        }

        /// <summary>
        /// Reads and writes the Wavelength property directly, in nm.
        /// </summary>
        internal Nullable<double> Wavelength
        {
            get { return m_prop_Wavelength.Value; }
            set { m_prop_Wavelength.Update(value); }
        }

        internal IDoubleProperty PropWavelength
        {
            get { return m_prop_Wavelength; }
        }

        internal int WavelengthE
        {
            set { m_prop_WavelengthE.Update(value); }
        }

        /// <summary>
        /// Keeps the raw value in m_TInt and publishes it unchanged to AdcIntegrationTime.
        /// </summary>
        internal Nullable<Int32> IntegrationTime
        {
            set
            {
                m_TInt = value;
                m_prop_IntTime.Update(m_TInt);
            }
        }

        internal Nullable<Int32> AutozeroAU
        {
            get
            {
                // Undoes the setter's scaling; null stays null, and the cast to Int32 truncates
                // toward zero.
                Nullable<double> x = m_AZAU * 1e8; 
                return (Nullable<Int32>) x;
            }
            
            set
            {
                // An int divided by 1e8 gives AU, e.g. -50000000 becomes -0.5; a null input stores
                // and publishes null.
                m_AZAU = value / 1e8;
                m_prop_AutozeroAU.Update(m_AZAU);
            }
        }

        internal Nullable<Int32> AutozeroTR
        {
            set
            {
                // Same scaling as AutozeroAU, but the value is only published and is not used in
                // signal calculation.
                m_AZTR = value / 1e8;
                m_prop_AutozeroTR.Update(m_AZTR);
            }
        }

        private void On_Wavelength(SetPropertyEventArgs e)
        {
            // Converts the requested nm value into tenths of nm, e.g. 254.0 becomes 2540, before
            // sending it.
            Task_SetWavelength(Int32FromDoubleEventArgs(e, 1));
        }

        /// <summary>
        /// Rounds to the given number of decimals, away from zero, and then shifts them into the
        /// integer. With decimals 1, 254.36 becomes 254.4 and then 2544, and 254.25 becomes 254.3
        /// and then 2543. An undefined new value throws an ArgumentException.
        /// </summary>
        private static Int32 Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
        {
            SetDoublePropertyEventArgs x = e as SetDoublePropertyEventArgs;
            double? x1 = x.NewValue;
            if (!x1.HasValue)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            double y = (double) x.NewValue;
            return (Int32) (Math.Round(y, decimals, MidpointRounding.AwayFromZero) * Math.Pow(10.0, decimals));
        }

        private void On_AcquisitionOn(CommandEventArgs e)
        {
            // Clears the filter history first, so the next Next_IIR call primes it from the new
            // run's first sample rather than continuing from older data.
            Reset_IIR();
            
            Driver.Comm.StartChannel(e.RetentionTime, this);
        }

        private void On_AcquisitionOff(CommandEventArgs e)
        {
        }

        private void On_DataFinished(DataFinishedEventArgs e)
        {
            // Stopping the channel happens here; the acquisition-off command handler itself does
            // nothing.
            Driver.Comm.StopChannel(this);
        }

        /// <summary>
        /// Sends GMP with a comma-separated list of five fields, putting the wavelength in the
        /// field of this channel and leaving the others empty. For example, channel 3 with 2540
        /// sends ",,2540,,". For channels 2 to 4 nothing is sent unless Cfg.IsVWD3400() is true,
        /// because each break sits outside its if.
        /// </summary>
        private void Task_SetWavelength(int newWavelength)
        {
            switch (m_channel_id)
            {
                case 1:
                    Driver.Main.TaskSend("GMP", newWavelength.ToString() + ",,,,"); break;
                case 2:
                    if (Driver.Cfg.IsVWD3400())
                        Driver.Main.TaskSend("GMP", "," + newWavelength.ToString() + ",,,"); break;
                case 3:
                    if (Driver.Cfg.IsVWD3400())
                        Driver.Main.TaskSend("GMP", ",," + newWavelength.ToString() + ",,"); break;
                case 4:
                    if (Driver.Cfg.IsVWD3400())
                        Driver.Main.TaskSend("GMP", ",,," + newWavelength.ToString() + ","); break;
                default:
                    throw new ArgumentException(Resources.ae_taskSetWavelength_improperChannelId);
            }
        }

        /// <summary>
        /// Scans the run program to see whether it turns acquisition on and whether it assigns
        /// Step. Only when acquisition is on does it adjust properties: Average 0 is raised to 1,
        /// and an unassigned Step may be replaced by a derived value. Each change is logged.
        /// </summary>
        private void On_PreflightToRun(PreflightEventArgs e)
        {
            bool xsampR_found = false;
            bool xstep_found = false;

            foreach (IProgramStep p in e.RunContext.ProgramSteps)
            {
                ICommandStep cs = p as ICommandStep;
                if (cs != null)
                    if (cs.Command == Device.AcquisitionOnCommand)
                        xsampR_found = true;

                IPropertyAssignmentStep pas = p as IPropertyAssignmentStep;
                if (pas != null)
                    if (pas.Value.Property == Device.StepProperty)
                        xstep_found = true;
            }

            if(xsampR_found)
            {
                if ((Device.AverageProperty.Value == 0))
                {
                    Device.AverageProperty.Update(1);
                    Device.AverageProperty.LogValue();
                }
                
                if (!xstep_found)
                {
                    // The step is derived as 1 divided by the value from Preflight_DCR; a null
                    // result leaves Step unchanged.
                    Nullable<double> x = Driver.Main.Preflight_DCR(e.RunContext);

                    Nullable<double> y = x.HasValue ? 
                                        (1.0 / (double) x.GetValueOrDefault()) :
                                        null;
                    
                    if (y.HasValue)
                    {
                        // The derived and current steps are compared in truncated hundredths. For
                        // example, 5 gives y = 0.2 and z = 20, and with Step 0.4 q is 40, so Step
                        // is updated to 0.2. With 2.5, y = 0.4 matches and nothing is logged.
                        int z = (int) ((double) y * 100.0);
                        Nullable<double> d = Device.StepProperty.Value;
                        Nullable<double> q = d.HasValue ? (((double) d.GetValueOrDefault()) * 100.0) : null;
                        if (z != (int) q)
                        {
                            Device.StepProperty.Update((double)y);
                            Device.StepProperty.LogValue();
                        }
                    }
                }            
            }
        }

        private void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
            // Same derivation as in the run preflight: the recommended step is 1 divided by the
            // value from Preflight_DCR.
            Nullable<double> x = Driver.Main.Preflight_DCR(e.RunContext);

            Nullable<double> y = x.HasValue ? 
                                (1.0 / (double) x.Value) :
                                null;

            PreflightTracker t = new PreflightTracker(e.RunContext);
            // The Step value the program assigns, if any; a warning is raised only when both
            // values exist and the assigned step is larger.
            Nullable<double> z = t.AssignedValue(Device.StepProperty);

            if ((z.HasValue && (y.HasValue)))
                if (((double) z) > (double) y)
                    Device.AuditMessage(AuditLevel.Warning, Resources.recommended_Step);

            Nullable<int> u = t.CurrentValue(Driver.Main.m_prop_acqState);

            // Warns in manual runs when the acquisition state tracked at this point is nonzero or
            // unknown (null).
            if (u.GetValueOrDefault() != 0 || !u.HasValue)
                if (e.RunContext.IsManual)
                    Device.AuditMessage(AuditLevel.Warning, Resources.Cannot_change_nof_channels_while_acq);
        }

        private void OnPreflight_AcquisitionOff(CommandEventArgs e)
        {
            // nop
        }

        /// <summary>
        /// Turns one block of summed detector readings into a clamped, filtered and scaled point.
        /// When nofSamples is 0 no absorbance is calculated, and the point is sent as 0 AU after
        /// filtering.
        /// </summary>
        internal void StorePoint(int timeStampMs, int intTime500us, UInt32 measmDataSum, UInt32 refDataSum, UInt32 nofSamples, double gratingPositionNm)
        {
            double rawData = 0.0;
            if (nofSamples != 0)
            {
                // If any dark-current or correction value from Driver.Main, or the autozero, is
                // missing, an error is logged and the point is dropped. The filter history is not
                // advanced in that case.
                if (!Driver.Main.DCRef.HasValue ||
                    !Driver.Main.DCMeasm.HasValue ||
                    !Driver.Main.DCSlopeRef.HasValue ||
                    !Driver.Main.DCSlopeMeasm.HasValue ||
                    !Driver.Main.DCCorr.HasValue ||
                    !m_AZAU.HasValue)
                {
                    Driver.Main.Device.AuditMessage(AuditLevel.Error, Resources.undefined_value);
                    return;
                }

                // The grating position is passed through Driver.Main.FlowCell to an integer before
                // the absorption is calculated.
                Int32 gratingPositionSteps = Driver.Main.FlowCell(gratingPositionNm);

                double resultAU = VWD3000_Main.CalculateAbsorption(intTime500us, measmDataSum, refDataSum, nofSamples, 
                                                               Driver.Main.DCMeasm.Value, Driver.Main.DCRef.Value, 
                                                               Driver.Main.DCSlopeMeasm.Value, Driver.Main.DCSlopeRef.Value, 
                                                               Driver.Main.DCCorr.Value, gratingPositionSteps);

                // Subtracting the autozero makes it the zero line of the signal.
                rawData = resultAU - m_AZAU.Value;
            }

            // Clamping keeps the value inside the ±5 range of the channel's signal type.
            if (rawData < m_minAUBL)
                rawData = m_minAUBL;

            if (rawData > m_maxAUBL)
                rawData = m_maxAUBL;

            DoubleDataPoint draw = new DoubleDataPoint(timeStampMs, rawData);
            DoubleDataPoint[] filtered = new DoubleDataPoint[1];

            // Next_IIR may withhold a point. A sent point has its ms time stamp multiplied by 1e6
            // and its data scaled as described for m_signalFactor: with the defaults from Connect,
            // 0.001 AU becomes 100000000. The cast to Int64 truncates.
            if (Next_IIR(draw, out filtered[0]))
            {
                m_data[0] = new DataPointInt64(filtered[0].Retention * 1000 * 1000, (Int64)(filtered[0].Data * 1000.0 * m_signalFactor / Device.SignalFactorProperty.Value));

                if (!double.IsNaN(m_data[0].Data) && !double.IsInfinity(m_data[0].Data))
                    Device.UpdateDataEx(m_data);
            }
        }

        /// <summary>
        /// Sends the value of the Absorbance property as the signal instead of measured data, with
        /// no autozero and no clamping. It sends nothing while that property has no value.
        /// </summary>
        internal void StoreFakePoint(int timeStampMs)
        {
            if (m_prop_AU.Value == null)
                return;

            double rawData;

            rawData = m_prop_AU.Value.Value;

            DoubleDataPoint draw = new DoubleDataPoint(timeStampMs, rawData);
            DoubleDataPoint[] filtered = new DoubleDataPoint[1];

            if (Next_IIR(draw, out filtered[0]))
            {
                m_data[0] = new DataPointInt64(filtered[0].Retention * 1000 * 1000, (Int64)(filtered[0].Data * 1000.0 * m_signalFactor / Device.SignalFactorProperty.Value));

                if (!double.IsNaN(m_data[0].Data) && !double.IsInfinity(m_data[0].Data))
                    Device.UpdateDataEx(m_data);
            }

        }

        /// <summary>
        /// Empty queues make the next Next_IIR call prime the history from its input.
        /// </summary>
        private void Reset_IIR()
        {
            m_iir_xq = new Queue<DoubleDataPoint>(11);
            m_iir_yq = new Queue<double>(10);
        }

        /// <summary>
        /// Returns true with yOut set when a point is ready. Filter 0 or a response time of 0
        /// passes the input through unchanged and leaves the history untouched. Otherwise the
        /// filter coefficients are recomputed for every sample from the time gap between the last
        /// two inputs. They are written into the shared Driver.Main coefficient properties and then
        /// read back to compute the output.
        /// </summary>
        private bool Next_IIR(DoubleDataPoint xIn, out DoubleDataPoint yOut)
        {
            yOut = null;

            if ((Driver.Main.Filter == 0) || (Driver.Main.ResponseTimeS == 0.0))
            {
                yOut = xIn;
                return true;
            }

            // Priming fills the history with ten copies of the first sample as both input and
            // output, so the filter starts settled. Because the gap between the last two inputs is
            // then 0, the first output equals the first input.
            if (m_iir_yq.Count == 0)
            {
                m_iir_xa = new DoubleDataPoint[11];
                m_iir_ya = new double[10];

                for (int i = 0; i < 10; i++)
                    m_iir_xq.Enqueue(xIn);

                for (int i = 0; i < 10; i++)
                    m_iir_yq.Enqueue(xIn.Data);
            }

            m_iir_xq.Enqueue(xIn);

            // After priming, or after any earlier full call, the queues hold 11 inputs and 10
            // outputs here, so these checks pass.
            if (m_iir_xq.Count < 11)
            {
                return false;
            }

            if (m_iir_xq.Count != 11)
            {
                return false;
            }

            if (m_iir_yq.Count != 10)
            {
                return false;
            }

            m_iir_xq.CopyTo(m_iir_xa, 0);
            m_iir_yq.CopyTo(m_iir_ya, 0);

            switch(Driver.Main.Filter)
            {
                // Filter -1 leaves the shared coefficient properties as they are and uses whatever
                // values they already hold.
                case -1: break;

                // First order: y = (1 - a) * x + a * y_prev, with a = exp(-2.2 * dt /
                // ResponseTimeS) and dt in seconds from the ms time stamps. For example, dt 0.1 s
                // and a response time of 1 s give a ≈ 0.8025 and an input weight of ≈ 0.1975.
                case  1:
                    {
                        Int64 t = m_iir_xa[10].Retention - m_iir_xa[9].Retention;
                        double dt = t / 1000.0;

                        double b11 = 1 - Math.Exp(-2.2 * dt / (double)(Driver.Main.ResponseTimeS));
                        double a11 = Math.Exp(-2.2 * dt / (double)(Driver.Main.ResponseTimeS));

                        Driver.Main.IirCoefficientsA[ 0].Update(b11);
                        Driver.Main.IirCoefficientsA[ 1].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 2].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 3].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 4].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 5].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 6].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 7].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 8].Update(0.0);
                        Driver.Main.IirCoefficientsA[ 9].Update(0.0);
                        Driver.Main.IirCoefficientsA[10].Update(0.0);

                        Driver.Main.IirCoefficientsB[ 1].Update(a11);
                        Driver.Main.IirCoefficientsB[ 2].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 3].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 4].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 5].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 6].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 7].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 8].Update(0.0);
                        Driver.Main.IirCoefficientsB[ 9].Update(0.0);
                        Driver.Main.IirCoefficientsB[10].Update(0.0);
                    }
                    break;

                // Second order: two of the first-order stages in series, so y = (1 - a)^2 * x + 2a
                // * y1 - a^2 * y2, using the same a as the first-order case.
                case  2:
                    {
                        Int64 t = m_iir_xa[10].Retention - m_iir_xa[9].Retention;
                        double dt = t / 1000.0;

                        double b11 = Math.Pow(1 - Math.Exp(-2.2 * dt / (double)(Driver.Main.ResponseTimeS)), 2);
                        double b12 = 0.0;
                        double b13 = 0.0;

                        double a11 = 2 * Math.Exp(-2.2 * dt / (double)(Driver.Main.ResponseTimeS));
                        double a12 = -Math.Pow(Math.Exp(-2.2 * dt / (double)(Driver.Main.ResponseTimeS)), 2);

                        Driver.Main.IirCoefficientsA[0].Update(b11);
                        Driver.Main.IirCoefficientsA[1].Update(b12);
                        Driver.Main.IirCoefficientsA[2].Update(b13);
                        Driver.Main.IirCoefficientsA[3].Update(0.0);
                        Driver.Main.IirCoefficientsA[4].Update(0.0);
                        Driver.Main.IirCoefficientsA[5].Update(0.0);
                        Driver.Main.IirCoefficientsA[6].Update(0.0);
                        Driver.Main.IirCoefficientsA[7].Update(0.0);
                        Driver.Main.IirCoefficientsA[8].Update(0.0);
                        Driver.Main.IirCoefficientsA[9].Update(0.0);
                        Driver.Main.IirCoefficientsA[10].Update(0.0);

                        Driver.Main.IirCoefficientsB[1].Update(a11);
                        Driver.Main.IirCoefficientsB[2].Update(a12);
                        Driver.Main.IirCoefficientsB[3].Update(0.0);
                        Driver.Main.IirCoefficientsB[4].Update(0.0);
                        Driver.Main.IirCoefficientsB[5].Update(0.0);
                        Driver.Main.IirCoefficientsB[6].Update(0.0);
                        Driver.Main.IirCoefficientsB[7].Update(0.0);
                        Driver.Main.IirCoefficientsB[8].Update(0.0);
                        Driver.Main.IirCoefficientsB[9].Update(0.0);
                        Driver.Main.IirCoefficientsB[10].Update(0.0);
                    }
                    break;

                // Any other filter value throws; 0 was already handled by the pass-through check.
                default: throw new ArgumentException(Resources.ae_nextIIR_improperFilterValue);
            }

            double yk =   Driver.Main.IirCoefficientsA[ 0].Value.Value * m_iir_xa[10].Data
                        + Driver.Main.IirCoefficientsA[ 1].Value.Value * m_iir_xa[ 9].Data
                        + Driver.Main.IirCoefficientsA[ 2].Value.Value * m_iir_xa[ 8].Data
                        + Driver.Main.IirCoefficientsA[ 3].Value.Value * m_iir_xa[ 7].Data
                        + Driver.Main.IirCoefficientsA[ 4].Value.Value * m_iir_xa[ 6].Data
                        + Driver.Main.IirCoefficientsA[ 5].Value.Value * m_iir_xa[ 5].Data
                        + Driver.Main.IirCoefficientsA[ 6].Value.Value * m_iir_xa[ 4].Data
                        + Driver.Main.IirCoefficientsA[ 7].Value.Value * m_iir_xa[ 3].Data
                        + Driver.Main.IirCoefficientsA[ 8].Value.Value * m_iir_xa[ 2].Data
                        + Driver.Main.IirCoefficientsA[ 9].Value.Value * m_iir_xa[ 1].Data
                        + Driver.Main.IirCoefficientsA[10].Value.Value * m_iir_xa[ 0].Data
                        + Driver.Main.IirCoefficientsB[ 1].Value.Value * m_iir_ya[9]
                        + Driver.Main.IirCoefficientsB[ 2].Value.Value * m_iir_ya[8]
                        + Driver.Main.IirCoefficientsB[ 3].Value.Value * m_iir_ya[7]
                        + Driver.Main.IirCoefficientsB[ 4].Value.Value * m_iir_ya[6]
                        + Driver.Main.IirCoefficientsB[ 5].Value.Value * m_iir_ya[5]
                        + Driver.Main.IirCoefficientsB[ 6].Value.Value * m_iir_ya[4]
                        + Driver.Main.IirCoefficientsB[ 7].Value.Value * m_iir_ya[3]
                        + Driver.Main.IirCoefficientsB[ 8].Value.Value * m_iir_ya[2]
                        + Driver.Main.IirCoefficientsB[ 9].Value.Value * m_iir_ya[1]
                        + Driver.Main.IirCoefficientsB[10].Value.Value * m_iir_ya[0];

            yOut = new DoubleDataPoint(xIn.Retention, yk);
                
            // Adding the new output and removing the oldest input and output brings the queues
            // back to 10 each, ready for the next call's enqueue.
            m_iir_yq.Enqueue(yk);
            m_iir_xq.Dequeue();
            m_iir_yq.Dequeue();

            return true;
        }

        internal bool isAcqRunning()
        {
            // Any nonzero acquisition state counts as running; Connect sets it to 0.
            return (Device.AcquisitionStateProperty.Value.Value != 0);
        }
    }
}
