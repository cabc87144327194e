using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    /// <summary>
    /// One item of the report log.
    /// </summary>
    public class LogItem
    {
        #region Private Readonly Fields
        private readonly LogItemType m_LogItemType;
        private readonly string m_Message;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LogItem"/> class.
        /// </summary>
        /// <param name="logItemType">Type of the log item.</param>
        /// <param name="message">The log message.</param>
        public LogItem(LogItemType logItemType, string message)
        {
            m_LogItemType = logItemType;
            m_Message = message;
        }

        /// <summary>
        /// Gets the type of the log item.
        /// </summary>
        public LogItemType LogItemType
        {
            get { return m_LogItemType; }
        }

        /// <summary>
        /// Gets the log message.
        /// </summary>
        public string Message
        {
            get { return m_Message; }
        }

        /// <summary>
        /// Returns the printable log message string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>
    /// One item of the report log containing an <see cref="IInjection" />.
    /// </summary>
    public abstract class InjectionLogItem : LogItem
    {
        #region Private Readonly Fields
        private readonly IInjection m_Injection;
        private readonly bool m_ReportSucceeded;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionLogItem"/> class.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="reportSucceeded">True when the report was successful.</param>
        /// <param name="message">The log message.</param>
        protected InjectionLogItem(IInjection injection, bool reportSucceeded, string message)
            : base(reportSucceeded ? LogItemType.Info : LogItemType.Error, message)
        {
            m_Injection = injection;
            m_ReportSucceeded = reportSucceeded;
        }

        /// <summary>
        /// Gets the injection.
        /// </summary>
        public IInjection Injection
        {
            get { return m_Injection; }
        }

        /// <summary>
        /// Gets a value indicating whether the report succeeded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [report succeeded]; otherwise, <c>false</c>.
        /// </value>
        public bool ReportSucceeded
        {
            get { return m_ReportSucceeded; }
        }
    }

    /// <summary>
    /// One item of the report log which is related to a file.
    /// </summary>
    public class FileLogItem : InjectionLogItem
    {
        #region Private Readonly Fields
        private readonly string m_FileName;
        private readonly FileFormat m_FileFormat;
        private readonly bool m_ConcatenateFiles;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FileLogItem"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileFormat">The file format.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="reportSucceeded">True when the report was successful.</param>
        /// <param name="message">The log message.</param>
        public FileLogItem(string fileName, FileFormat fileFormat, IInjection injection, bool reportSucceeded, string message)
            : base(injection, reportSucceeded, message)
        {
            m_FileName = fileName;
            m_FileFormat = fileFormat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileLogItem"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileFormat">The file format.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="reportSucceeded">True when the report was successful.</param>
        /// <param name="message">The log message.</param>
        /// <param name="concatenateFiles">True, when the injections will be/were exported to a concatenated file.</param>
        public FileLogItem(string fileName, FileFormat fileFormat, IInjection injection, bool reportSucceeded, string message, bool concatenateFiles)
            : this(fileName, fileFormat, injection, reportSucceeded, message)
        {
            // Chains to the shorter constructor, so the two constructors differ only in this flag.
            m_ConcatenateFiles = concatenateFiles;
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
        }

        /// <summary>
        /// Gets the file format.
        /// </summary>
        public FileFormat FileFormat
        {
            get { return m_FileFormat; }
        }

        /// <summary>
        /// Gets a value indicating whether the injections will be concatenated to a single file.
        /// </summary>
        public bool ConcatenateFiles
        {
            get { return m_ConcatenateFiles; }
        }

        /// <summary>
        /// Enumeration for output format
        /// </summary>
        public enum OutputFormat
        {
            /// <summary>
            /// Output format group or ordered by injections.
            /// </summary>
            GroupByInjections,
            /// <summary>
            /// Output format group by file formats.
            /// </summary>
            GroupByFileFormats,
            /// <summary>
            /// Output format group by file formats and concatenated file name.
            /// </summary>
            GroupByFileFormats_ConcatenatedFile,
        }

        /// <summary>
        /// Returns the printable log message string in different formats.
        /// </summary>
        /// <param name="format">See <see cref="OutputFormat"/>.</param>
        /// <returns></returns>
        public virtual string ToString(OutputFormat format)
        {
            var result = new System.Text.StringBuilder();
            // These two formats show the bare file name, because the group heading already
            // identifies the injection or the concatenated file.
            if (format == OutputFormat.GroupByInjections || format == OutputFormat.GroupByFileFormats_ConcatenatedFile)
            {
                // format is ordered by injections or grouped by formats + concatenated
                if (!string.IsNullOrEmpty(FileName))
                {
                    result.Append(FileName);
                }
            }
            else if (format == OutputFormat.GroupByFileFormats)
            {
                // format is grouped by file formats
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Only this format names the injection, since items are grouped under file
                    // formats here.
                    result.Append(string.Format(Properties.Resources.ExportLog_InjectionFilePath, Injection.Name, FileName));
                }
                else
                {
                    result.Append(string.Format(Properties.Resources.ExportLog_Injection, Injection.Name));
                }
            }
            if (!string.IsNullOrEmpty(Message))
            {
                // The ": " separator is added only when something comes before it, so an item
                // without a file name shows just the message.
                if (result.Length > 0)
                {
                    result.Append(": ");
                }

                result.Append(Message);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns the printable log message string.
        /// </summary>
        public override string ToString()
        {
            // The parameterless ToString uses the file-format grouping, which always names the
            // injection.
            return this.ToString(OutputFormat.GroupByFileFormats);
        }
    }

    /// <summary>
    /// One item of the report log which is related to an external program.
    /// </summary>
    public class ExternalProgramLogItem : FileLogItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalProgramLogItem"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="reportSucceeded">True when the report was successful.</param>
        /// <param name="message">The log message.</param>
        public ExternalProgramLogItem(string fileName, IInjection injection, bool reportSucceeded, string message)
            : base(fileName, FileFormat.ExternalProgram, injection, reportSucceeded, message)
        {
        }

        /// <summary>
        /// Returns the printable log message string in different formats.
        /// </summary>
        /// <param name="format">See <see cref="OutputFormat"/>.</param>
        /// <returns></returns>
        public override string ToString(OutputFormat format)
        {
            var result = new System.Text.StringBuilder();
            if (ReportSucceeded)
            {
                // Only successful runs get the success prefix; a failure shows the program and the
                // error message.
                result.Append(Properties.Resources.ExportLog_ProgramExecutionSucceeded + " ");
            };

            if (format == OutputFormat.GroupByInjections || format == OutputFormat.GroupByFileFormats_ConcatenatedFile)
            {
                // format is ordered by injections or grouped by formats + concatenated
                if (!string.IsNullOrEmpty(FileName))
                {
                    result.Append(FileName);
                }
            }
            else if (format == OutputFormat.GroupByFileFormats)
            {
                // format is grouped by file formats
                if (!string.IsNullOrEmpty(FileName))
                {
                    result.Append(string.Format(Properties.Resources.ExportLog_InjectionFilePath, Injection.Name, FileName));
                }
                else
                {
                    result.Append(string.Format(Properties.Resources.ExportLog_Injection, Injection.Name));
                }
            }
            if (!string.IsNullOrEmpty(Message))
            {
                // Unlike the base class, the ": " separator is always added, even when nothing
                // comes before it.
                result.Append(": " + Message);
            }

            return result.ToString();
        }
    }
}
