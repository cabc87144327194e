using System.Diagnostics;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provides the logging mechanism for the Data Server Subsystem.
    /// </summary>
    public static class Tracing
    {
        #region Sql Tracing

        /// <summary>
        /// ID for SQL command text tracing.
        /// </summary>
        public const int SqlCommandText = 1001;

        /// <summary>
        /// ID for SQL parameter tracing.
        /// </summary>
        public const int SqlParameter = 1002;

        /// <summary>
        /// ID for SQL result set tracing.
        /// </summary>
        public const int SqlResultSet = 1003;

        /// <summary>
        /// ID for SQL schema changes tracing.
        /// </summary>
        public const int SqlSchemaChange = 1004;

        /// <summary>
        /// ID for SQL begin transaction tracing.
        /// </summary>
        public const int SqlBeginTransaction = 1005;

        /// <summary>
        /// ID for SQL commit tracing.
        /// </summary>
        public const int SqlCommit = 1006;

        /// <summary>
        /// ID for SQL rollback tracing.
        /// </summary>
        public const int SqlRollback = 1007;

        /// <summary>
        /// ID for SQL open tracing.
        /// </summary>
        public const int SqlOpen = 1008;

        /// <summary>
        /// ID for SQL close tracing.
        /// </summary>
        public const int SqlClose = 1009;

        #endregion Sql Tracing

        #region CM6 Tracing

        /// <summary>
        /// ID for loading a CM6 dataset.
        /// </summary>
        public const int CM6LoadSpectrum = 2002;

        /// <summary>
        /// ID for loading a CM6 dataset.
        /// </summary>
        public const int CM6LoadSample = 2003;

        /// <summary>
        /// ID for loading a CM6 dataset.
        /// </summary>
        public const int CM6LoadChromatogram = 2004;

        /// <summary>
        /// ID for loading a CM6 dataset.
        /// </summary>
        public const int CM6LoadChild = 2005;

        /// <summary>
        /// ID for loading a CM6 dataset.
        /// </summary>
        public const int CM6LoadProcessingMethod = 2006;

        #endregion CM6 Tracing

        #region Event Tracing

        /// <summary>
        /// ID for firing a nested event.
        /// </summary>
        public const int EventPropertyChanged = 3001;

        /// <summary>
        /// ID for firing a nested event.
        /// </summary>
        public const int EventNestedEvent = 3002;

        #endregion Event Tracing

        #region Adapter Tracing

        /// <summary>
        /// ID for an adapter read.
        /// </summary>
        public const int AdapterRead = 4001;

        /// <summary>
        /// ID for an adapter write.
        /// </summary>
        public const int AdapterWrite = 4002;

        /// <summary>
        /// ID for an operation of an item adapter (load, get item); traced as an adapter read.
        /// </summary>
        public const int Operation = AdapterRead;

        #endregion Adapter Tracing

        #region Static Fields

        /// <summary>
        /// Source names that are looked up in the application configuration to decide listeners and
        /// levels.
        /// </summary>
        private static TraceSource m_sqlSource = new TraceSource("Data.Sql");
        private static TraceSource m_cm6Source = new TraceSource("Data.CM6");
        private static TraceSource m_eventSource = new TraceSource("Data.Event");
        private static TraceSource m_adapterSource = new TraceSource("Data.Adapter");

        #endregion Static Fields

        #region Static Properties

        /// <summary>
        /// Gets the trace source for SQL events.
        /// </summary>
        public static TraceSource Sql
        {
            get
            {
                return m_sqlSource;
            }
        }

        /// <summary>
        /// Gets the trace source for CM6 events.
        /// </summary>
        public static TraceSource CM6
        {
            get
            {
                return m_cm6Source;
            }
        }

        /// <summary>
        /// Gets the trace source for event events.
        /// </summary>
        public static TraceSource Event
        {
            get
            {
                return m_eventSource;
            }
        }

        /// <summary>
        /// Gets the trace source for adapter events.
        /// </summary>
        public static TraceSource Adapter
        {
            get
            {
                return m_adapterSource;
            }
        }

        #endregion Static Properties
    }
}
