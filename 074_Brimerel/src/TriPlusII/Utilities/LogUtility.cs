/*
 * Routes diagnostic messages and exceptions to log sinks according to the InstEnvironment
 * settings. The static constructor builds one Logger holding a single FileLog named from
 * DebugFileName, with a timestamped per-run name when MultipleLogFiles is set. LogError and
 * LogMessage prefix a source string, show a message box when ShowDebugInfo is set, pass the record
 * to the Logger when LogDebugInfo is set, and swallow any exception. FileLog appends timestamped
 * lines and caps file size by truncating one file or moving on to numbered files. EventLog writes
 * to the Windows event log, and Logger forwards each record to every sink in its list.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Utilities
{
    public class LogUtility
    {

        /// <summary>
        /// The debug information Logger
        /// </summary>
        private static Logger m_logger;


        /// <summary>
        /// Initializes the <see cref="LogUtility"/> class.
        /// </summary>
        static LogUtility()
        {
            m_logger = new Logger();
            FileLog filelog = new FileLog();
            // With an empty location, the setter's LastIndexOf returns -1, which equals Length - 1
            // = -1. No backslash is added and the location stays empty, so the path from
            // GetLogFilePath below stands alone as the full file path.
            filelog.FileLocation = "";

            if (InstEnvironment.Instance.MultipleLogFiles)
            {
                // Joins process name, short date, long time and DebugFileName with underscores,
                // turning '/', ':' and spaces into '_' so each run gets its own file. Other
                // characters from the culture's date or time format are kept. If any of them is
                // invalid in a file name, the FileName setter falls back to TriPlusII.txt.
                string strFileName = (System.Diagnostics.Process.GetCurrentProcess().ProcessName + "_" + DateTime.Now.ToShortDateString().Replace('/', '_') + "_" + System.DateTime.Now.ToLongTimeString().Replace(':', '_') + "_" + InstEnvironment.Instance.DebugFileName).Replace(' ', '_');
                filelog.FileName = GenericUtilities.GetLogFilePath(strFileName);
                // FileNameBase keeps the unnumbered name that FileLog uses to build numbered
                // rollover files.
                filelog.FileNameBase = GenericUtilities.GetLogFilePath(strFileName);
            }
            else
            {
                filelog.FileName = GenericUtilities.GetLogFilePath(InstEnvironment.Instance.DebugFileName);
                filelog.FileNameBase = GenericUtilities.GetLogFilePath(InstEnvironment.Instance.DebugFileName);
            }

            // The single FileLog is the only sink; nothing else in this class adds to the list.
            m_logger.Loggers.Add(filelog);
        }

        /// <summary>
        /// Logs the specified exception.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="ex">The exception.</param>
        public static void LogError(string source, Exception ex)
        {
            // Any failure here, including from the message box or a sink, is swallowed so logging
            // does not throw to the caller.
            try
            {
                string exmsg = source + " " + ex.Message;
                if (InstEnvironment.Instance.ShowDebugInfo)
                    System.Windows.Forms.MessageBox.Show(exmsg, InstEnvironment.Instance.DeviceName);
                if (InstEnvironment.Instance.LogDebugInfo && (m_logger != null))
                    m_logger.RecordMessage(ex, LogUtility.Log.MessageType.Error);
            }
            catch
            {
            }
        }

        public static void LogError(Exception ex)
        {
            // The default source is "CDSSystemName::DeviceName", which is "Brimerel::TriPlus RSH"
            // with the built-in defaults.
            LogError(InstEnvironment.Instance.CDSSystemName + "::" + InstEnvironment.Instance.DeviceName, ex);
        }


        /// <summary>
        /// Logs the message.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        public static void LogMessage(string source, string message, Log.MessageType type)
        {
            // Unlike LogError, the source prefix is part of what the sinks record.
            try
            {
                string exmsg = source + " " + message;

                if (InstEnvironment.Instance.ShowDebugInfo)
                    System.Windows.Forms.MessageBox.Show(exmsg, InstEnvironment.Instance.DeviceName);
                if (InstEnvironment.Instance.LogDebugInfo && (m_logger != null))
                    m_logger.RecordMessage(exmsg, type);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the same CDSSystemName::DeviceName source as LogError(Exception) and records at
        /// Informational level.
        /// </summary>
        public static void LogMessage(string message)
        {
            LogMessage(InstEnvironment.Instance.CDSSystemName + "::" + InstEnvironment.Instance.DeviceName, message, Log.MessageType.Informational);
        }

        public static void LogMessage(string message, Log.MessageType type)
        {
            LogMessage(InstEnvironment.Instance.CDSSystemName + "::" + InstEnvironment.Instance.DeviceName, message, type);
        }

        #region Nested type: Log

        /// <summary>
        /// Base for log sinks: each sink must accept both a raw exception and a ready-made text at
        /// a given severity.
        /// </summary>
        public abstract class Log
        {
            #region MessageType enum

            /// <summary>
            /// FileLog adds a banner line for Failure, Warning and Error but not for Informational;
            /// EventLog maps each value by its name.
            /// </summary>
            public enum MessageType
            {
                Informational = 1,
                Failure = 2,
                Warning = 3,
                Error = 4
            }

            #endregion

            public abstract void RecordMessage(Exception Message, MessageType Severity);
            public abstract void RecordMessage(string Message, MessageType Severity);
        }

        #endregion

        #region Nested type: Logger

        /// <summary>
        /// File sink: every record opens, appends to and closes the file. Before appending, a size
        /// check either empties the file or switches to the next numbered file.
        /// </summary>
        public class FileLog : LogUtility.Log
        {
            /// <summary>
            /// Counts rollovers in multi-file mode; it starts at 0, so the first rollover file gets
            /// suffix _1.
            /// </summary>
            private int _NextLogFileInIndex;
            private string _FileLocation = "";
            private string _FileName = "";
            private string _FileNameBase = "";

            public string FileName
            {
                get { return _FileName; }
                // If the name part without extension holds any character from
                // GetInvalidFileNameChars, the whole name is replaced by TriPlusII.txt in the same
                // directory. For example, a|b.txt in C:\logs becomes C:\logs\TriPlusII.txt.
                set
                {
                    _FileName = value;
                    char[] invalidchars = System.IO.Path.GetInvalidFileNameChars();
                    string filename = System.IO.Path.GetFileNameWithoutExtension(_FileName);
                    string directoryname = System.IO.Path.GetDirectoryName(_FileName);
                    foreach (char c in filename)
                    {
                        foreach (char invalidchar in invalidchars)
                        {
                            if (c.CompareTo(invalidchar) == 0)
                            {
                                _FileName = Path.Combine(directoryname, "TriPlusII.txt");
                                break;
                            }
                        }
                    }
                }
            }

            public string FileNameBase
            {
                get { return _FileNameBase; }
                // Same sanitizing as FileName, applied to the base name used for numbered files.
                set
                {
                    _FileNameBase = value;
                    char[] invalidchars = System.IO.Path.GetInvalidFileNameChars();
                    string filename = System.IO.Path.GetFileNameWithoutExtension(_FileNameBase);
                    string directoryname = System.IO.Path.GetDirectoryName(_FileNameBase);
                    foreach (char c in filename)
                    {
                        foreach (char invalidchar in invalidchars)
                        {
                            if (c.CompareTo(invalidchar) == 0)
                            {
                                _FileNameBase = Path.Combine(directoryname, "TriPlusII.txt");
                                break;
                            }
                        }
                    }
                }
            }

            public string FileLocation
            {
                get { return _FileLocation; }
                // Appends a trailing backslash unless one is already last, so FileLocation +
                // FileName forms a path. C:\logs becomes C:\logs\, while an empty string stays
                // empty because -1 equals Length - 1.
                set
                {
                    _FileLocation = value;
                    if (_FileLocation.LastIndexOf("\\") != _FileLocation.Length - 1)
                    {
                        _FileLocation = _FileLocation + "\\";
                    }
                }
            }

            /// <summary>
            /// Defaults to C:\ and MyDebugLog.txt; LogUtility's static constructor overrides all
            /// three.
            /// </summary>
            public FileLog()
            {
                this.FileLocation = "C:\\";
                this.FileName = "MyDebugLog.txt";
                this.FileNameBase = "MyDebugLog.txt";
            }

            /// <summary>
            /// Flattens the exception and at most nine inner exceptions (ten in all) into one text,
            /// each with its message, the items from its Data collection and its stack trace. It
            /// then writes this as a normal record; any failure is swallowed.
            /// </summary>
            public override void RecordMessage(Exception Message, MessageType Severity)
            {
                try
                {
                    string strExceptionMessage = "";
                    Exception ex = Message;
                    for (int count = 0; ex != null && count < 10; ex = ex.InnerException, count++)
                    {
                        strExceptionMessage += Environment.NewLine;
                        strExceptionMessage += Environment.NewLine + "Error Message: " + ex.Message;

                        if (ex.Data != null)
                        {
                            foreach (object value in ex.Data)
                            {
                                strExceptionMessage += " " + value.ToString();
                            }
                        }

                        strExceptionMessage += Environment.NewLine + "Stack Trace: ";
                        strExceptionMessage += Environment.NewLine + ex.StackTrace;
                    }
                    RecordMessage(strExceptionMessage, Severity);
                }
                catch
                {
                }
            }

            public override void RecordMessage(string Message, MessageType Severity)
            {
                FileStream fs = null;
                StreamWriter sw = null;
                // Locking the instance keeps concurrent writers from interleaving the size check,
                // rollover and append on the same file.
                lock (this)
                {
                    try
                    {
                        StringBuilder strb = new StringBuilder();
                        string pathFileName = _FileLocation + _FileName;

                        if (InstEnvironment.Instance.MultipleLogFiles)
                        {
                            // OpenOrCreate creates the file if needed so its length can be
                            // checked. The length is checked before appending, so a file can end
                            // up past the limit by one record.
                            using (FileStream fsr = new FileStream(pathFileName, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                if (fsr.Length > InstEnvironment.Instance.DebugFileNameSize)
                                {
                                    string pathFileNameBase = _FileLocation + _FileNameBase;
                                    string strFilePathBase = Path.GetFileNameWithoutExtension(pathFileNameBase);
                                    string strDirectoryPath = Path.GetDirectoryName(pathFileName);
                                    string strExtension = Path.GetExtension(pathFileName);
                                    // Example: with base TriPlusRSH.txt and the default
                                    // DebugFileNameSize of 10240, the first write that finds the
                                    // file over 10240 bytes moves to TriPlusRSH_1.txt in the
                                    // current file's directory, then _2 and so on. _FileName is
                                    // updated so later writes follow.
                                    this._NextLogFileInIndex++;
                                    string strNameExt = strFilePathBase + "_" + this._NextLogFileInIndex.ToString() + strExtension;
                                    pathFileName = Path.Combine(strDirectoryPath, strNameExt);
                                    this._FileName = pathFileName;
                                }
                                fsr.Close();
                            }
                        }
                        else
                        {
                            using (FileStream fsr = new FileStream(pathFileName, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                if (fsr.Length > InstEnvironment.Instance.DebugFileNameSize)
                                {
                                    // Single-file mode: once the file passes the limit it is
                                    // emptied, losing earlier entries, and writing starts over.
                                    fsr.SetLength(0);
                                }
                                fsr.Close();
                            }
                        }
                        fs = new FileStream(pathFileName, FileMode.OpenOrCreate, FileAccess.Write);
                        sw = new StreamWriter(fs);
                        // Seeking to the end makes the writer append instead of overwriting
                        // existing bytes from the start.
                        sw.BaseStream.Seek(0, SeekOrigin.End);
                        strb.Append(DateTime.Now.ToString());
                        // Record layout for Error, Failure and Warning is "<timestamp>, *** Error
                        // ***" followed by the message on the next line. For Informational it is
                        // "<timestamp>,<message>" on one line.
                        if (Severity == LogUtility.Log.MessageType.Error || Severity == LogUtility.Log.MessageType.Failure || Severity == LogUtility.Log.MessageType.Warning)
                        {
                            strb.Append(", *** ").Append(Severity.ToString()).Append(" ***").AppendLine().Append(Message);
                        }
                        else
                        {
                            strb.Append(",").Append(Message);
                        }
                        sw.WriteLine(strb.ToString());
                        sw.Flush();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                        }
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Windows event log sink: the source is created under EventLogName on first use, and each
        /// record becomes one entry.
        /// </summary>
        public class EventLog : LogUtility.Log
        {
            private string _EventLogName = "";
            private string _EventLogSource = "";
            private string _MachineName = "";

            public string EventLogName
            {
                get { return _EventLogName; }
                set { _EventLogName = value; }
            }

            public string EventLogSource
            {
                get { return _EventLogSource; }
                set { _EventLogSource = value; }
            }

            /// <summary>
            /// Property that returns or sets the machine name the application will run on.
            /// </summary>
            /// <value></value>
            /// This is a read-write property.
            public string MachineName
            {
                get { return _MachineName; }
                set { _MachineName = value; }
            }

            public EventLog()
            {
                // "." means the local machine.
                _MachineName = ".";
                _EventLogName = "MyEventLog";
                _EventLogSource = "MyApplication";
            }

            /// <summary>
            /// Only the top-level exception message is written; inner exceptions and stack traces
            /// are dropped.
            /// </summary>
            public override void RecordMessage(Exception Message, MessageType Severity)
            {
                RecordMessage(Message.Message, Severity);
            }

            public override void RecordMessage(string Message, MessageType Severity)
            {
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                System.Diagnostics.EventLog evl = new System.Diagnostics.EventLog();

                // Check if this is the event source.
                if (!System.Diagnostics.EventLog.SourceExists(_EventLogSource))
                {
                    System.Diagnostics.EventLog.CreateEventSource(_EventLogSource, _EventLogName);
                }

                // Register the application.
                evl.Source = _EventLogSource;

                // The machine to log to.
                evl.MachineName = _MachineName;

                System.Diagnostics.EventLogEntryType EventT = System.Diagnostics.EventLogEntryType.Information;
                // Severity is matched by its upper-cased name. Failure maps to FailureAudit, and
                // any unmatched value keeps the Information default.
                switch (Severity.ToString().ToUpper())
                {
                    case "INFORMATIONAL":
                        {
                            EventT = System.Diagnostics.EventLogEntryType.Information;
                            break;
                        }
                    case "FAILURE":
                        {
                            EventT = System.Diagnostics.EventLogEntryType.FailureAudit;
                            break;
                        }
                    case "WARNING":
                        {
                            EventT = System.Diagnostics.EventLogEntryType.Warning;
                            break;
                        }
                    case "ERROR":
                        {
                            EventT = System.Diagnostics.EventLogEntryType.Error;
                            break;
                        }
                }

                // Entry text is severity, timestamp and message separated by commas, e.g.
                // Error,<time>,message.
                strb.Append(Severity.ToString()).Append(",").Append(DateTime.Now).Append(",").Append(Message);

                evl.WriteEntry(strb.ToString(), EventT);
            }
        }

        /// <summary>
        /// Fans each record out to the sinks in Loggers in list order; an exception from a sink
        /// propagates to the caller and skips the rest.
        /// </summary>
        public class Logger
        {
            public List<LogUtility.Log> Loggers;

            public Logger()
            {
                Loggers = new List<LogUtility.Log>();
            }

            public void RecordMessage(Exception Message, Log.MessageType Severity)
            {
                foreach (Log l in Loggers)
                    l.RecordMessage(Message, Severity);
            }

            public void RecordMessage(string Message, Log.MessageType Severity)
            {
                foreach (Log l in Loggers)
                    l.RecordMessage(Message, Severity);
            }
        }

        #endregion
    }
}
