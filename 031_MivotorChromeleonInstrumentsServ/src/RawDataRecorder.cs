/*
 * Provides an abstract base for recorders that take data messages for one injection on one
 * instrument and end by either saving or aborting. Subclasses supply AppendData,
 * FlushIfReasonable, CloseAndSave and Abort. The base keeps the name, instrument, state and last
 * flush tick count, and raises Flushed when a subclass calls RaiseFlushedEvent. Finish drives the
 * end of recording: it marks the recorder Finished, calls CloseAndSave, and aborts unless State
 * has become FinishedAndSaved. The static helpers read required message parameters and turn a
 * missing one into InvalidMessageParameterException.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using log4net;

    using Bridge;
    using Data.Common;
    using Data;
    using Properties;

    using Environment = System.Environment;

    internal abstract class RawDataRecorder
    {
        static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(RawDataRecorder)));

        readonly String m_Name;
        readonly IInjection m_Injection;
        readonly String m_Instrument;
        RawDataRecorderState m_State;
        readonly RawDataThreadDispatcher m_RawDataDispatcher;

        internal abstract String StartEventName
        {
            get;
        }

        /// <summary>
        /// name may be empty but not null, and instrument must be non-empty. injection and
        /// rawDataDispatcher are stored as given without checks. Every recorder starts in the
        /// Recording state.
        /// </summary>
        protected RawDataRecorder(String name, IInjection injection, String instrument, RawDataThreadDispatcher rawDataDispatcher)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (String.IsNullOrEmpty(instrument))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }

            m_Name = name;
            m_Injection = injection;
            m_Instrument = instrument;
            m_State = RawDataRecorderState.Recording;
            m_RawDataDispatcher = rawDataDispatcher;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public IInjection Injection
        {
            get { return m_Injection; }
        }

        public Uri InjectionUrl
        {
            get
            {
                // Null when the recorder was created without an injection.
                return m_Injection == null
                    ? null
                    : m_Injection.Url;
            }
        }

        public String Instrument
        {
            get { return m_Instrument; }
        }

        /// <summary>
        /// Starts at the tick count taken at construction, so time before the first flush is
        /// measured from creation. The protected setter lets subclasses move it forward.
        /// </summary>
        private int m_LastFlushTickCount = Environment.TickCount;

        public int LastFlushTickCount
        {
            get { return m_LastFlushTickCount; }
            protected set { m_LastFlushTickCount = value; }
        }

        public RawDataRecorderState State
        {
            get { return m_State; }
            // Finish checks this value after CloseAndSave. Unless it has been set to
            // FinishedAndSaved by then, the recording is aborted.
            internal set { m_State = value; }
        }

        public RawDataThreadDispatcher RawDataDispatcher
        {
            get { return m_RawDataDispatcher; }
        }

        /// <summary>
        /// The accessors forward subscriptions to the private m_FlushedEvent, which
        /// RaiseFlushedEvent invokes.
        /// </summary>
        public event EventHandler<EventArgs> Flushed
        {
            add
            {
                m_FlushedEvent += value;
            }

            remove
            {
                m_FlushedEvent -= value;
            }
        }

        private event EventHandler<EventArgs> m_FlushedEvent;

        protected void RaiseFlushedEvent()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            var handler = m_FlushedEvent;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public abstract void AppendData(InstrumentServerMessage message);

        public abstract void FlushIfReasonable(bool immediate);

        /// <summary>
        /// Passes immediate as false, leaving the subclass to decide whether a flush is due.
        /// </summary>
        public virtual void FlushIfReasonable()
        {
            FlushIfReasonable(false);
        }

        /// <summary>
        /// The finally block runs whether CloseAndSave returns or throws. If State is not
        /// FinishedAndSaved afterwards, the recording is aborted, and any exception from
        /// CloseAndSave still propagates to the caller.
        /// </summary>
        public virtual void Finish(InstrumentServerMessage closingMessage)
        {
            m_State = RawDataRecorderState.Finished;

            try
            {
                CloseAndSave();
            }
            finally
            {
                if (m_State != RawDataRecorderState.FinishedAndSaved)
                {
                    AbortSafe();
                }
            }
        }

        public abstract void CloseAndSave();

        public abstract void Abort();

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "This method should catch any exception. Usually it is called after a save error. In this case the original exeption is thrown to the caller.")]
        public void AbortSafe()
        {
            try
            {
                Abort();
            }
            catch (Exception exc)
            {
                sm_Log.Error(exc.Message, exc);
            }
        }

        /// <summary>
        /// Returns the string of a required parameter; a null value becomes
        /// InvalidMessageParameterException with a message naming the parameter. A non-null empty
        /// string passes the check.
        /// </summary>
        protected static String ParameterValue(InstrumentServerMessage message, string parameterName)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            string value = message.ParameterValue(parameterName);
            if (value == null)
            {
                String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat, parameterName);
                throw new InvalidMessageParameterException(errorMessage);
            }

            return value;
        }

        /// <summary>
        /// Same contract as ParameterValue for an int: a null result from ParameterValueAsInt
        /// raises InvalidMessageParameterException naming the parameter.
        /// </summary>
        protected static int ParameterValueAsInt32(InstrumentServerMessage message, String parameterName)
        {
            int? value = message.ParameterValueAsInt(parameterName);
            if (value == null)
            {
                String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat, parameterName);
                throw new InvalidMessageParameterException(errorMessage);
            }

            return value.Value;
        }

        /// <summary>
        /// Int64 variant of the same required-parameter check.
        /// </summary>
        protected static long ParameterValueAsInt64(InstrumentServerMessage message, String parameterName)
        {
            long? value = message.ParameterValueAsInt64(parameterName);
            if (value == null)
            {
                String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat, parameterName);
                throw new InvalidMessageParameterException(errorMessage);
            }

            return value.Value;
        }

        /// <summary>
        /// Double variant of the same required-parameter check.
        /// </summary>
        protected static double ParameterValueAsDouble(InstrumentServerMessage message, String parameterName)
        {
            double? value = message.ParameterValueAsDouble(parameterName);
            if (value == null)
            {
                String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat, parameterName);
                throw new InvalidMessageParameterException(errorMessage);
            }

            return value.Value;
        }
    }
}
