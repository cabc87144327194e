using System;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// Base class for detector channels provided as SEB (Sensor Expansion Board) option
    /// </summary>
    internal class SEBBaseChannelDevice : IFilterable
    {
        #region IFilterable implementation

        private IIR_Filter m_filter;

        #endregion

        #region private member variables
        
        /// <summary>
        /// Timestamp of the last point handed to the channel. After a gap it advances in 100 ms
        /// steps, so the data stays on the 10 Hz grid.
        /// </summary>
        private int m_sentTimestampMs;
        private double m_previousValue;
        /// <summary>
        /// Null means no sample has arrived since acquisition start, so the next sample is sent as
        /// it is and nothing is interpolated.
        /// </summary>
        private int? m_previousTimestampMs = null;

        /// <summary>
        /// Channel object
        /// </summary>
        protected IChannel m_channel;

        /// <summary>
        /// Properties and commands for this device.
        /// Set in the Create method.
        /// </summary>
        protected IDDK m_ddk;

        /// <summary>
        /// VWD3000 Driver object - singleton that provides access to instrument communication, alarms
        /// and audit messages.
        /// </summary>
        protected Driver m_driver;

        /// <summary>
        /// Offset added to every incoming timestamp. It is set from the retention time in
        /// hundredths of a second times 10. For example, 9000 hundredths (1.5 min) gives 90000.
        /// </summary>
        private int m_acqStartMicroSec;

        
        /// <summary>
        /// Filter for the channel
        /// </summary>
        private IIntProperty m_prop_filter;

        /// <summary>
        /// Filter coefficients a_0 to a_10
        /// </summary>
        private IDoubleProperty[] m_prop_iirCoefficientsA;

        /// <summary>
        /// Filter coefficients b_0 to b_10
        /// </summary>
        private IDoubleProperty[] m_prop_iirCoefficientsB;

        /// <summary>stores the response time</summary>
        private double m_responseTimeInSek;



         
        #endregion

        #region ctor & methods

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="driver">The driver instance</param>
        public SEBBaseChannelDevice(Driver driver)
        {
            m_driver = driver;
        }

        /// <summary>
        /// Initialize channel
        /// </summary>
        protected void InitializeChannel()
        {
            m_channel.NeedsIntegration = false;

            // This device generates MDF files to maintain compatibility with CFX 
            // and CDS, which require the data to be recorded in this format.
            //		TimeStepFactor:  1..10
            //		TimeStepDivisor: 1..10
            // We generate a channel with fixed settings "TimeStepFactor" = 10 and
            // "TimeStepDivisor" = 1, which make a valid MDF file.
            m_channel.TimeStepFactorProperty.DataType.Minimum = 10;
            // Minimum and maximum are both 10, and the property is not writeable, so the factor
            // stays fixed at 10. The divisor below is pinned to 1 the same way.
            m_channel.TimeStepFactorProperty.DataType.Maximum = 10;
            m_channel.TimeStepFactorProperty.Writeable = false;
            m_channel.TimeStepFactorProperty.AuditLevel = AuditLevel.AuditOff;
            m_channel.TimeStepDivisorProperty.DataType.Minimum = 1;
            m_channel.TimeStepDivisorProperty.DataType.Maximum = 1;
            m_channel.TimeStepDivisorProperty.Writeable = false;
            m_channel.TimeStepDivisorProperty.AuditLevel = AuditLevel.AuditOff;
            // A step of 0.1 s matches the 10 Hz rate at which points are emitted.
            m_channel.StepProperty.Update(0.1);
            m_channel.StepProperty.AuditLevel = AuditLevel.AuditOff;

            m_channel.MaxAutoStepProperty.Update(0.1);
            m_channel.MaxAutoStepProperty.AuditLevel = AuditLevel.AuditOff;
            m_channel.AverageProperty.Update(0);
            m_channel.StepProperty.AuditLevel = AuditLevel.AuditOff;
            m_channel.SignalFactorProperty.Update(1.0);
        }

        /// <summary>
        /// Startup an acquisition
        /// </summary>
        /// <param name="args">Arguments of the "acquisition on" command</param>
        protected void StartAcquisition(CommandEventArgs args)
        {
            if (args != null && args.RetentionTime != null && args.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
            {
                // For example, a retention time of 30.00 s is 3000 hundredths, which gives an
                // offset of 30000.
                m_acqStartMicroSec = args.RetentionTime.HundredthSeconds * 10;
            }
            else
            {
                m_acqStartMicroSec = 0;
            }
            // Cleared so the first sample of a new run is not interpolated against the last sample
            // of the previous run.
            m_previousTimestampMs = null;
            if (m_filter != null)
            {
                 m_filter.Reset_IIR();
                 // The first argument is the response time times 2.2, so a 2 s response time
                 // passes 4.4. Resetting first drops filter history left over from an earlier run.
                 m_filter.CalculateCoefficientsForPass1(m_responseTimeInSek * 2.2, 10.000);
            }
        }

        /// <summary>
        /// Set the new filter time and update IIR coefficients
        /// </summary>
        /// <param name="newValue">The new filter value</param>
        protected void SetFilterTime(int newValue)
        {
            // A value of 0 sets the filter type to Off and any other value sets it to Lowpass.
            // This overwrites a UserDefined or Bessel choice.
            m_responseTimeInSek = newValue;

            if (newValue == 0)
            {
                m_prop_filter.Update(0);
            }
            else
            {
                m_prop_filter.Update(1);
            }
            // Requires CreateFilter to have run first, since m_filter is not checked for null
            // here.
            m_filter.Reset_IIR();
            m_filter.CalculateCoefficientsForPass1(m_responseTimeInSek * 2.2, 10.000);
        }

        /// <summary>
        /// Send 10Hz data to Chromeleon, optionally after sliding filtering
        /// </summary>
        /// <param name="timestampMs">current timestamp (msec)</param>
        /// <param name="measurementValue">measured value (unit: siemens)</param>
        protected void Send10HzMeasurementData(int timestampMs, double measurementValue)
        {
            // Add channel data acquisition start timestamp
            timestampMs += m_acqStartMicroSec;

            // Gap filling runs only when a previous sample exists and the timestamp has changed. A
            // repeated timestamp takes the direct path below.
            if (m_previousTimestampMs.HasValue && (m_previousTimestampMs.Value != timestampMs))
            {
                // If there has been an error affecting the 10Hz grid,
                // update skipped data. This will indicate a missing
                // measurement in Chromeleon 

                // The variation of the measurement value during the time when the new data was
                // not sent (lost in a communication error) is estimated by linear interpolation
                // of the available data points on the absolute time axis.
                double slope = (measurementValue - m_previousValue) / (timestampMs - m_previousTimestampMs.Value);

                // Emits every 100 ms grid point up to and including the new timestamp. For
                // example, last sent 1000 and new 1300 emits 1100, 1200 and 1300. If the timestamp
                // went backwards, nothing is emitted.
                while (m_sentTimestampMs + 100 <= timestampMs)
                {
                    m_sentTimestampMs += 100;
                    double interpolatedValue = slope * (m_sentTimestampMs - m_previousTimestampMs.Value) + m_previousValue;

                    // Filter interpolated value
                    DoubleDataPoint dataPoint = CreateFilteredDataPoint(m_sentTimestampMs, interpolatedValue);
                    // Scaled by the signal factor and rounded to int. With the factor of 0.001 set
                    // in Connect, 0.5 becomes 500.
                    int scaledData = (int)Math.Round(dataPoint.Data / m_channel.SignalFactorProperty.Value.Value);
                    m_channel.UpdateData(new DataPoint(dataPoint.Retention, scaledData));
                }
            }
            else
            {
                // Only the first sample (or a repeated timestamp) sets the grid origin directly.
                m_sentTimestampMs = timestampMs;
                DoubleDataPoint dataPoint = CreateFilteredDataPoint(m_sentTimestampMs, measurementValue);
                int scaledData = (int)Math.Round(dataPoint.Data / m_channel.SignalFactorProperty.Value.Value);
                m_channel.UpdateData(new DataPoint(dataPoint.Retention, scaledData));
            }

            // Stored unscaled and unfiltered, so the next interpolation starts from the measured
            // value.
            m_previousTimestampMs = timestampMs;
            m_previousValue = measurementValue;
        }  //  Send10HzMeasurementData

        /// <summary>
        /// Create filter object and default properties (disabled) for IIR filter
        /// </summary>
        protected void CreateFilter()
        {
            // Default of 1 s matches the default CondResponseTime of 1.
            m_responseTimeInSek = 1;

            m_filter = new IIR_Filter(this);

            //
            // Filter function
            //
            ITypeInt type_filter = m_ddk.CreateInt(-1, 3);
            // The type range is -1 to 3, but only -1 to 2 have names.
            type_filter.AddNamedValue("UserDefined", -1);
            type_filter.AddNamedValue("Off", 0);
            type_filter.AddNamedValue("Lowpass", 1);
            type_filter.AddNamedValue("2ndOrderBessel", 2);

            m_prop_filter = m_channel.CreateProperty("FilterType", Resources.hidFilterType, type_filter);
            m_prop_filter.AuditLevel = AuditLevel.AuditOff; // Device changes FilterTime property at runtime
            m_prop_filter.OnSetProperty += new SetPropertyEventHandler(On_Filter);
            // Any nonzero type enables the IIR path in CreateFilteredDataPoint, UserDefined
            // included.
            m_prop_filter.Update(1);         // Default = Lowpass

            //
            // 1Hz IIR chebychev filter coefficients
            //
            ITypeDouble type_iir_coefficient = m_ddk.CreateDouble(float.MinValue, float.MaxValue, 12);

            // Eleven coefficients each, indices 0 to 10.
            m_prop_iirCoefficientsA  = new IDoubleProperty[11];
            m_prop_iirCoefficientsB  = new IDoubleProperty[11];

             for (int i = 0; i < 11; i++)
             {
                 m_prop_iirCoefficientsA[i] = m_channel.CreateProperty("a_" + i, "a_" + i, type_iir_coefficient);
                 // Coefficient properties are hidden from the symbol table unless additional debug
                 // info is configured.
                 m_prop_iirCoefficientsA[i].ExcludeFromSymbolTable = !m_driver.Cfg.IsAdditionalDebugInfoConfigured();
                 m_prop_iirCoefficientsA[i].AuditLevel = AuditLevel.AuditOff;
                 m_prop_iirCoefficientsA[i].OnSetProperty += new SetPropertyEventHandler(On_SetDblProperty);
             }
             for (int i = 0; i < 11; i++)
             {
                 m_prop_iirCoefficientsB[i] = m_channel.CreateProperty("b_" + i, "b_" + i, type_iir_coefficient);
                 m_prop_iirCoefficientsB[i].ExcludeFromSymbolTable = !m_driver.Cfg.IsAdditionalDebugInfoConfigured();
                 m_prop_iirCoefficientsB[i].AuditLevel = AuditLevel.AuditOff;
                 m_prop_iirCoefficientsB[i].OnSetProperty += new SetPropertyEventHandler(On_SetDblProperty);
             }
        }

        
        /// <summary>
        /// Filter has been changed by the user in the method
        /// </summary>
        /// <param name="e"></param>
        private void On_Filter(SetPropertyEventArgs e)
        {
            var e2 = e as SetIntPropertyEventArgs;

            // An undefined expression value is rejected rather than mapped to a default.
            if (!e2.NewValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            int newValue = e2.NewValue.Value;

            // assume it always succeeds, no error message
            m_prop_filter.Update(newValue);
        }

        
        /// <summary>
        /// Received double value from Chromeleon
        /// </summary>
        /// <param name="e"></param>
        private void On_SetDblProperty(SetPropertyEventArgs e)
        {
            var e2 = e as SetDoublePropertyEventArgs;
            var channelProperty = e.Property as IDoubleProperty;

            if (!e2.NewValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            // Properties that are not doubles are ignored.
            if (channelProperty != null)
            {
                // Update this DDK property
                var newValueLocal = (double)e2.NewValue.Value;
                channelProperty.Update(newValueLocal);
            }
        }
        
        /// <summary>
        /// Create a filtered data point.
        /// </summary>
        /// <param name="sentTimestamp">original timestamp (msec)</param>
        /// <param name="value">original value with filter artifact</param>
        /// <returns>filtered data point</returns>
        DoubleDataPoint CreateFilteredDataPoint(int sentTimestamp, double value)
        {
            // Dividing milliseconds by 10 gives hundredths of a second. For example, 1250 becomes
            // 125.
            DoubleDataPoint dataPoint = new DoubleDataPoint(sentTimestamp / 10, value);
            DoubleDataPoint filteredDataPoint;

            // The filter is bypassed when the type is Off or the response time is 0. Both
            // conditions are needed because a type can be set without changing the time.
            if ((m_filter != null) && (m_prop_filter.Value.Value != 0) && (m_responseTimeInSek != 0.0))
            {
                DoubleDataPoint newFilteredDataPoint;
                m_filter.Next_IIR(dataPoint, out newFilteredDataPoint);
                filteredDataPoint = new DoubleDataPoint(newFilteredDataPoint.Retention, newFilteredDataPoint.Data);
            }
            else
            {
                filteredDataPoint = new DoubleDataPoint(sentTimestamp / 10, value);
            }

            return filteredDataPoint;
        }  //  CreateFilteredDataPoint

        /// <summary>
        /// Getter for filter coefficients A
        /// </summary>
        public IDoubleProperty[] IirCoefficientsA { get { return m_prop_iirCoefficientsA; } }
        
        /// <summary>
        /// Getter for filter coefficients B
        /// </summary>
        public IDoubleProperty[] IirCoefficientsB { get { return m_prop_iirCoefficientsB; } }
        
        /// <summary>
        /// Getter for filter type property
        /// </summary>
        public int? Filter { get { return m_prop_filter.Value; } }
        #endregion
    }
}
