using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Contains the entries of the manual integration list.
    /// </summary>
    [CmDataContract]
    public class IntegrationInterval : INotifyPropertyChanged, ICmExtensibleDataObject
    {
        private static readonly PropertyChangedEventArgs m_RetentionTimeArgs = new PropertyChangedEventArgs("RetentionTime");
        private static readonly PropertyChangedEventArgs m_StartTimeArgs = new PropertyChangedEventArgs("StartTime");
        private static readonly PropertyChangedEventArgs m_EndTimeArgs = new PropertyChangedEventArgs("EndTime");

        /// <summary>
        /// Factor to convert integration values to time in minutes.
        /// </summary>
        public const double IntegrationFactor = 0.000999835;

        /// <summary>Name of retention time property.</summary>
        public const string PropertyRetentionTime = "RetentionTime";

        /// <summary>Name of start time property.</summary>
        public const string PropertyStartTime = "StartTime";

        /// <summary>Name of end time property.</summary>
        public const string PropertyEndTime = "EndTime";

        /// <summary>
        /// The field itself is serialized, not the property, so stored data is always in minutes
        /// regardless of TimeInSeconds.
        /// </summary>
        [CmDataMember(MemberName=PropertyRetentionTime)]
        private double m_RetentionTime;
        private double m_StartTime;
        private double m_EndTime;
        /// <summary>
        /// The delegate is not serialized. After deserialization through the protected constructor
        /// it is null, and TimeInSeconds reads false.
        /// </summary>
        private Func<bool> m_GetTimeInSeconds;

        /// <summary>
        /// The retention time of the manual integration line.
        /// </summary>
        public double RetentionTime
        {
            get
            {
                // The value is stored in minutes and converted only for display. For example, 2.5
                // min reads as 150 when TimeInSeconds is true.
                if (!TimeInSeconds)
                    return m_RetentionTime;
                else
                    return m_RetentionTime * 60;
            }
            set
            {
                // The input is converted back to minutes before comparing, so 90 s is stored as
                // 1.5. Re-entering the same time in either unit raises no event.
                double minuteValue = TimeInSeconds ? value / 60 : value;
                if (!NumericExtensions.EpsilonEquals(minuteValue, m_RetentionTime))
                {
                    m_RetentionTime = minuteValue;
                    RaisePropertyChanged(m_RetentionTimeArgs);
                }
            }
        }

        /// <summary>
        /// The start time of the manual integration line.
        /// </summary>
        [CmDataMember]
        public double StartTime
        {
            // Start and end times are stored and returned as given, with no unit conversion.
            get { return m_StartTime; }
            set
            {
                if (!NumericExtensions.EpsilonEquals(value, m_StartTime))
                {
                    m_StartTime = value;
                    RaisePropertyChanged(m_StartTimeArgs);
                }
            }
        }

        /// <summary>
        /// The end time of the manual integration line.
        /// </summary>
        [CmDataMember]
        public double EndTime
        {
            get { return m_EndTime; }
            set
            {
                if (!NumericExtensions.EpsilonEquals(value, m_EndTime))
                {
                    m_EndTime = value;
                    RaisePropertyChanged(m_EndTimeArgs);
                }
            }
        }

        /// <summary>
        /// This flag is supposed to be serialized.  
        /// We need it so that we can remember if this integration time were derived from a waveform.
        /// </summary>
        [CmDataMember]
        public bool IsFromWaveform { get; private set; }

   
        /// <summary>
        /// Whether times are given in seconds, as reported by the time unit delegate.
        /// </summary>
        public bool TimeInSeconds { get {
            // Without a delegate, times are treated as minutes.
            return m_GetTimeInSeconds != null ? m_GetTimeInSeconds() : false;
        } }
        /// <summary>
        /// Constructs the integration list entry from a waveform.
        /// </summary>
        /// <param name="waveform">The waveform from which to create the integration 
        /// list entry.</param>
        /// <param name="getTimeInSeconds">Delegate to access the current setting of time unit.</param>
        public IntegrationInterval(Waveform waveform, Func<bool> getTimeInSeconds)
        {
            if (waveform == null)
                throw new ArgumentNullException("waveform");
            if (getTimeInSeconds == null)
                throw new ArgumentNullException("getTimeInSeconds");
            m_GetTimeInSeconds = getTimeInSeconds;
            IsFromWaveform = true;
            // Always write waveform seconds into minutes m_RetentionTime
            m_RetentionTime = waveform.RetentionTime;

            WaveformStep startStep = null;
            WaveformStep endStep = null;

            // Start is the first step with Integration set. End is the first non-integration step
            // after it. For flags F,T,T,F,T, start is step 2 and end is step 4, and the later T is
            // ignored.
            foreach (WaveformStep step in waveform.Steps)
            {
                if (step.Integration)
                {
                    if (startStep == null)
                        startStep = step;
                }
                else if (endStep == null && startStep != null)
                {
                    endStep = step;
                }
            }
            // With no integration step, both times stay 0. If integration runs to the last step,
            // only EndTime stays 0.
            if (startStep != null)
                m_StartTime = startStep.Time;

            if (endStep != null)
                m_EndTime = endStep.Time;
        }

        /// <summary>
        /// Constructs the integration list entry from another integration interval.
        /// </summary>
        /// <param name="interval">The integration interval from which to create the integration 
        /// list entry.</param>
        /// <param name="getTimeInSeconds">Delegate to access the current setting of time unit.</param>
        public IntegrationInterval(IntegrationInterval interval, Func<bool> getTimeInSeconds)
        {
            if (interval == null)
                throw new ArgumentNullException("interval");
            if (getTimeInSeconds == null)
                throw new ArgumentNullException("getTimeInSeconds");
            m_GetTimeInSeconds = getTimeInSeconds;

            // This constructor keeps the waveform origin, unlike CreateCopy.
            IsFromWaveform = interval.IsFromWaveform;
            m_RetentionTime = interval.m_RetentionTime;
            m_StartTime = interval.m_StartTime;
            m_EndTime = interval.m_EndTime;
        }

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        protected IntegrationInterval()
        {
        }

        /// <summary>
        /// Create a copy of the integration interval.
        /// </summary>
        /// <returns>an independent IntegrationInterval object</returns>
        public IntegrationInterval CreateCopy()
        {
            // The copy shares the time-unit delegate but not the event subscribers. IsFromWaveform
            // is cleared, so IsWaveformInterval is always false for it.
            return new IntegrationInterval
            {
                m_GetTimeInSeconds = this.m_GetTimeInSeconds,
                IsFromWaveform = false,
                m_RetentionTime = m_RetentionTime,
                m_StartTime = m_StartTime,
                m_EndTime = m_EndTime,
            };
        }

        /// <summary>
        /// Determines whether the integration interval is the same as the integration
        /// interval defined in the given waveform.
        /// </summary>
        /// <param name="waveform">The waveform to compare.</param>
        /// <returns><c>true</c> if it was derived from the given waveform.</returns>
        public bool IsWaveformInterval(Waveform waveform)
        {
            if (waveform == null)
                throw new ArgumentNullException("waveform");

            // Both values are raw minutes, compared with an absolute tolerance of 1e-12.
            return IsFromWaveform && EpsilonEquals(m_RetentionTime, waveform.RetentionTime);
        }

        private bool EpsilonEquals(double a, double b)
        {
            double epsilon = 1e-12;
            return Math.Abs(a - b) < epsilon;
        }
        
        /// <summary>
        /// Compares this <see cref="IntegrationInterval"/> to another object for equality (value comparison).
        /// </summary>
        /// <param name="obj">Another <see cref="IntegrationInterval"/> to compare.</param>
        /// <returns>True if the value is equivalent to this <see cref="IntegrationInterval"/>.</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;

            IntegrationInterval other = obj as IntegrationInterval;
            if (other == null)
                return false;

            // RetentionTime is compared in the current display unit, and IsFromWaveform is
            // ignored.
            return RetentionTime.EpsilonEquals(other.RetentionTime)
                && StartTime.EpsilonEquals(other.StartTime)
                && EndTime.EpsilonEquals(other.EndTime);
        }

        /// <summary>
        /// Finds the integration interval valid for the given time.
        /// </summary>
        /// <param name="intervals">Intervals to search.</param>
        /// <param name="time">Time to find interval for.</param>
        /// <returns>Matching interval or Null, if not found.</returns>
        public static IntegrationInterval FindIntegrationInterval(
            System.Collections.Generic.IEnumerable<IntegrationInterval> intervals, double time)
        {
            // Intervals must be sorted by ascending retention time, and time must be in the same
            // unit as RetentionTime. For RTs 1, 3, 5 and time 4, this returns the interval at 3.
            // It returns null for an empty sequence or when the first RT exceeds time.
            return intervals.TakeWhile(item => item.RetentionTime.EpsilonLessOrEqual(time)).LastOrDefault();
        }

        /// <summary>
        /// Gets a hash code for this IntegrationInterval item.
        /// </summary>
        /// <returns>Hash code for this IntegrationInterval item.</returns>
        public override int GetHashCode()
        {
            return RetentionTime.GetHashCode()
                ^ StartTime.GetHashCode()
                ^ EndTime.GetHashCode();
        }

        /// <summary>Returns the string representation of this IntegrationInterval object.</summary>
        /// <returns>Integration interval in the current culture.</returns>
        public override string ToString()
        {
            // Output is retention time, start and end on separate lines, formatted with the
            // current culture.
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{1}{3}", RetentionTime, Environment.NewLine, StartTime, EndTime);
        }

        #region INotifyPropertyChanged 

        /// <summary>
        /// INotifyPropertyChanged member.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }
        #endregion

        /// <summary>
        /// Implements ICmExtensibleDataObject.ExtensionData
        /// </summary>
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }
    }
}
