using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    /// <summary>
    /// Log of the report process telling which exported/printed file/sheet/programm were successful and which not.
    /// </summary>
    public abstract class ReportLog
    {
        #region Private Readonly Fields
        private readonly IList<LogItem> m_LogItemList;
        /// <summary>
        /// Set by AddLogItem and never cleared, so one error marks the whole run.
        /// </summary>
        private bool m_HasError;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportLog"/> class.
        /// </summary>
        protected ReportLog()
        {
            m_LogItemList = new List<LogItem>();
        }

        /// <summary>
        /// Gets all the log items.
        /// </summary>
        public IEnumerable<LogItem> LogItems
        {
            // Exposes the live list; items appear in the order they were added.
            get { return m_LogItemList; }
        }

        /// <summary>
        /// Gets a value indicating whether an error happened during the process.
        /// </summary>
        public bool HasError
        {
            get { return m_HasError; }
        }

        /// <summary>
        /// Gets the message of the first error.
        /// </summary>
        public string FirstError
        {
            get
            {
                if (!HasError)
                {
                    return string.Empty;
                }

                // Returns the earliest error in the order items were added. Because HasError was
                // checked first, this lookup runs only when an error exists.
                var firstError = m_LogItemList.FirstOrDefault(l => l.LogItemType == LogItemType.Error);
                if (firstError != null)
                {
                    return firstError.Message;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Adds a new log item.
        /// </summary>
        /// <param name="logItem">The log item.</param>
        public void AddLogItem(LogItem logItem)
        {
            m_LogItemList.Add(logItem);

            // Only the item type decides HasError; Info items never clear it.
            if (logItem.LogItemType == LogItemType.Error)
            {
                m_HasError = true;
            }
        }
    }

    /// <summary>
    /// Log of the export process telling which exported file/programm were successful and which not.
    /// </summary>
    public class ExportLog : ReportLog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportLog"/> class.
        /// </summary>
        public ExportLog()
        {
        }
    }

    /// <summary>
    /// Log of the print process telling which sheets were successful and which not.
    /// </summary>
    public class PrintLog : ReportLog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintLog"/> class.
        /// </summary>
        public PrintLog()
        {
        }
    }

    /// <summary>
    /// One item of an export log which is related to a sheet in Excel / OpenOffice.Calc.
    /// </summary>
    public class FileSheetLogItem : FileLogItem
    {
        #region Private Readonly Fields
        private readonly string m_SheetName;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSheetLogItem"/> class.
        /// </summary>
        /// <param name="sheetName">The name of the sheet.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileFormat">The file format.</param>
        /// <param name="injection">The injection.</param>
        /// <param name="reportSucceeded">True when the report was successful.</param>
        /// <param name="message">The log message.</param>
        public FileSheetLogItem(string sheetName, string fileName, FileFormat fileFormat, IInjection injection, bool reportSucceeded, string message)
            : base(fileName, fileFormat, injection, reportSucceeded, message)
        {
            m_SheetName = sheetName;
        }

        /// <summary>
        /// Gets the name of the sheet.
        /// </summary>
        public string SheetName
        {
            get { return m_SheetName; }
        }

        /// <summary>
        /// Returns the printable log message string in different formats.
        /// </summary>
        /// <param name="format">See <see cref="FileLogItem.OutputFormat"/>.</param>
        /// <returns></returns>
        public override string ToString(OutputFormat format)
        {
            // The other formats fall through to the base, which shows the file name without the
            // sheet.
            if (format == OutputFormat.GroupByFileFormats) // the other ones use the ToString() of the base class
            {
                var result = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(FileName))
                {
                    // The sheet name is always included, so several sheets of one injection can be
                    // told apart.
                    result.Append(string.Format(Properties.Resources.ExportLog_InjectionSheetFilePath, Injection.Name, SheetName, FileName));
                }
                else
                {
                    result.Append(string.Format(Properties.Resources.ExportLog_InjectionSheet, Injection.Name, SheetName));
                }
                if (!string.IsNullOrEmpty(Message))
                {
                    result.Append(": " + Message);
                }

                return result.ToString();
            }

            return base.ToString(format);
        }
    }
}
