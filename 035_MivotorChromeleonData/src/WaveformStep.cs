using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines a single waveform step described by time, voltage and flags.
    /// </summary>
    public class WaveformStep
    {
        /// <summary>
        /// Bit values of the integer flags field used by the constructors; several can be set
        /// together, for example 0x05 means Integration plus Ramp.
        /// </summary>
        [Flags]
        private enum WaveformStepFlags
        {
            None = 0,
            Integration = 0x01,
            GainRegion = 0x02,
            Ramp = 0x04,
            LastStep = 0x08
        }

        #region Private Members
        private WaveformStepFlags m_Flags;
        #endregion // Private Members

        #region Properties
        /// <summary>
        /// Gets or sets the time stamp in ms.
        /// </summary>
        public int Time { get; set; }
        /// <summary>
        /// Gets or sets the voltage value in mV.
        /// </summary>
        public int Voltage { get; set; }
        /// <summary>
        /// Gets or sets the value indicating if the waveform step is part of the integration region.
        /// </summary>
        public Boolean Integration
        {
            get
            {
                // Each flag property reads and writes only its own bit, so setting one leaves the
                // other flags unchanged.
                return ((m_Flags & WaveformStepFlags.Integration) == WaveformStepFlags.Integration);
            }
            set
            {
                if (value)
                {
                    m_Flags |= WaveformStepFlags.Integration;
                }
                else
                {
                    m_Flags &= ~(WaveformStepFlags.Integration);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value indicating if the waveform step is part of the sensitivity region.
        /// </summary>
        public Boolean GainRegion
        {
            get
            {
                return ((m_Flags & WaveformStepFlags.GainRegion) == WaveformStepFlags.GainRegion);
            }
            set
            {
                if (value)
                {
                    m_Flags |= WaveformStepFlags.GainRegion;
                }
                else
                {
                    m_Flags &= ~(WaveformStepFlags.GainRegion);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value indicating if the waveform step is starting a ramp operation.
        /// </summary>
        public Boolean Ramp
        {
            get
            {
                return ((m_Flags & WaveformStepFlags.Ramp) == WaveformStepFlags.Ramp);
            }
            set
            {
                if (value)
                {
                    m_Flags |= WaveformStepFlags.Ramp;
                }
                else
                {
                    m_Flags &= ~(WaveformStepFlags.Ramp);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value indicating whether the waveform step is the last step.
        /// </summary>
        public Boolean LastStep
        {
            get
            {
                return ((m_Flags & WaveformStepFlags.LastStep) == WaveformStepFlags.LastStep);
            }
            set
            {
                if (value)
                {
                    m_Flags |= WaveformStepFlags.LastStep;
                }
                else
                {
                    m_Flags &= ~(WaveformStepFlags.LastStep);
                }
            }
        }
        #endregion // Properties

        #region Construction
        /// <summary>
        /// Constructs a new WaveformStep instance with all values set to 0.
        /// </summary>
        public WaveformStep() : this(0, 0, 0)
        {
        }

        /// <summary>
        /// Constructs a new WaveformStep instance based on the given time, voltage and flags values.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="voltage"></param>
        /// <param name="flags"></param>
        public WaveformStep(int time, int voltage, int flags)
        {
            Time = time;
            Voltage = voltage;
            // The integer is cast without checking, so bits above 0x08 are kept in m_Flags and are
            // still visible to the flag properties.
            m_Flags = (WaveformStepFlags)flags;
        }

        /// <summary>
        /// Constructs a new WaveformStep instance based on a description provided in the given metadata string.
        /// </summary>
        /// <param name="metadata"></param>
        public WaveformStep(string metadata)
        {
            if (string.IsNullOrEmpty(metadata))
            {
                throw new ArgumentNullException("metadata");
            }
            // The expected form is "time,voltage,flags", for example "100,-250,9" gives Time 100,
            // Voltage -250, Integration and LastStep. Empty fields are dropped before the count
            // check, so "100,,-250,9" is also read as three tokens.
            string [] tokens = metadata.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            int time;
            int voltage;
            int flags;
            // With any other token count, or when any token fails to parse, nothing is assigned
            // and the step stays all 0 without an error. Values are assigned only after all three
            // parse, so a step is never partly set.
            if (tokens.Length == 3)
            {
                if (int.TryParse(tokens[0], out time) && int.TryParse(tokens[1], out voltage) && int.TryParse(tokens[2], out flags))
                {
                    Time = time;
                    Voltage = voltage;
                    m_Flags = (WaveformStepFlags)flags;
                }
            }
        }
        #endregion // Construction
    }
}
