/*
 * Describes one external process to run, filled in by XmlSerializer from the XML string given to
 * Deserialize. Each public Xml* property maps one element onto an internal property; the plain
 * elements first pass through ArgumentFormatter.Format, which fills the {0}-{3} placeholders and
 * expands environment variables, while the Formatted* elements are stored as written. The internal
 * setters keep only the first usable value, so when both forms of an element appear, whichever the
 * serializer sets first wins. ProcessRunner then reads ProcessStartInfo, LogConsoleOutput and
 * WaitTime to launch and watch the process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Distribution.Helper
{
    [Serializable]
    public class ProcessParameter : WixBundleActionParameter
    {
        /// <summary>
        /// Seconds ProcessRunner pauses after the process exits when no positive WaitTime was
        /// given.
        /// </summary>
        private const int DefaultWaitTime = 3;
        private string m_Arguments;
        private string m_Executable;
        private bool? m_LogConsoleOutput;
        private ProcessStartInfo m_ProcessStartInfo;
        private int? m_WaitTime;
        private string m_WorkingDirectory;

        [XmlElement(ElementName = "Arguments")]
        public string XmlArguments
        {
            get { return Arguments; }

            set
            {
                // Blank values are dropped here, so an empty Arguments element leaves an earlier
                // value, or the empty default, in place.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Arguments = ArgumentFormatter.Format(value);
                }
            }
        }

        [XmlElement(ElementName = "Executable")]
        public string XmlExecutable
        {
            get { return Executable; }

            set
            {
                // Unlike arguments, a blank executable is rejected, and the exception stops
                // deserialization.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("value");
                }

                Executable = ArgumentFormatter.Format(value);
            }
        }

        [XmlElement(ElementName = "FormattedArguments")]
        public string XmlFormattedArguments
        {
            // Reads the field directly, so an unset value serializes as null rather than the empty
            // string the Arguments getter would create.
            get { return m_Arguments; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Arguments = value;
                }
            }
        }

        [XmlElement(ElementName = "FormattedExecutable")]
        public string XmlFormattedExecutable
        {
            get { return Executable; }

            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("value");
                }

                Executable = value;
            }
        }

        [XmlElement(ElementName = "FormattedWorkingDirectory")]
        public string XmlFormattedWorkingDirectory
        {
            get { return WorkingDirectory; }

            // No blank check is needed here because the WorkingDirectory setter ignores blank
            // values itself.
            set { WorkingDirectory = value; }
        }

        [XmlElement(ElementName = "LogConsoleOutput")]
        public bool XmlLogConsoleOutput
        {
            get { return LogConsoleOutput; }

            set { LogConsoleOutput = value; }
        }

        [XmlElement(ElementName = "WaitTime")]
        public int XmlWaitTime
        {
            get { return WaitTime; }

            // Zero or negative values are ignored by WaitTime, which then keeps returning
            // DefaultWaitTime.
            set { WaitTime = value; }
        }

        [XmlElement(ElementName = "WorkingDirectory")]
        public string XmlWorkingDirectory
        {
            get { return WorkingDirectory; }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    WorkingDirectory = ArgumentFormatter.Format(value);
                }
            }
        }

        [XmlIgnore]
        internal string Arguments
        {
            get { return m_Arguments ?? (m_Arguments = string.Empty); }

            set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting arguments: {0}", value));

                // only set once
                if (string.IsNullOrWhiteSpace(m_Arguments) && !string.IsNullOrWhiteSpace(value))
                {
                    m_Arguments = value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Arguments: {0}", m_Arguments));
            }
        }

        [XmlIgnore]
        internal string Executable
        {
            get { return m_Executable ?? (m_Executable = string.Empty); }

            set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting executable: {0}", value));

                // only set once
                if (string.IsNullOrWhiteSpace(m_Executable) && !string.IsNullOrWhiteSpace(value))
                {
                    m_Executable = value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Executable: {0}", m_Executable));
            }
        }

        [XmlIgnore]
        internal ProcessStartInfo ProcessStartInfo
        {
            get
            {
                // Built once on first read from the current Arguments, Executable and
                // WorkingDirectory; later changes to those are not reflected. Both console streams
                // are redirected and the shell is bypassed, which redirection requires, so
                // ProcessRunner can log or drain them.
                return m_ProcessStartInfo ?? (m_ProcessStartInfo = new ProcessStartInfo
                                                                       {
                                                                           Arguments = Arguments,
                                                                           CreateNoWindow = true,
                                                                           ErrorDialog = false,
                                                                           FileName = Executable,
                                                                           RedirectStandardError = true,
                                                                           RedirectStandardOutput = true,
                                                                           UseShellExecute = false,
                                                                           WindowStyle = ProcessWindowStyle.Hidden,
                                                                           WorkingDirectory = WorkingDirectory
                                                                       });
            }
        }

        [XmlIgnore]
        internal bool LogConsoleOutput
        {
            // An unset flag reads as false.
            get { return m_LogConsoleOutput.HasValue && m_LogConsoleOutput.Value; }

            private set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting log console output: {0}", value));

                // only set once
                if (!m_LogConsoleOutput.HasValue)
                {
                    m_LogConsoleOutput = value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Log console output: {0}", m_LogConsoleOutput));
            }
        }

        [XmlIgnore]
        internal int WaitTime
        {
            // m_WaitTime is only stored for positive input, so the result is at least 1, and 3
            // when nothing was set.
            get { return m_WaitTime ?? DefaultWaitTime; }

            set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting wait time: {0}", value));

                // only set once
                if (!m_WaitTime.HasValue && 0 < value)
                {
                    m_WaitTime = value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Wait time: {0}", m_WaitTime));
            }
        }

        [XmlIgnore]
        internal string WorkingDirectory
        {
            get
            {
                // An explicit directory wins; otherwise it follows Executable on every read:
                // "C:\tools\a.exe" gives "C:\tools", while "a.exe" has no folder part and gives
                // the empty string.
                if (m_WorkingDirectory != null)
                {
                    return m_WorkingDirectory;
                }

                // ReSharper disable PossibleNullReferenceException
                // The possible null reference is handled in the if clause.
                return !string.IsNullOrWhiteSpace(Executable) && !string.IsNullOrWhiteSpace(Path.GetDirectoryName(Executable))
                           ? Path.GetDirectoryName(Executable)
                           : string.Empty;
                // ReSharper restore PossibleNullReferenceException
            }

            private set
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Setting working directory: {0}", value));

                // only set once
                if (string.IsNullOrWhiteSpace(m_WorkingDirectory) && !string.IsNullOrWhiteSpace(value))
                {
                    m_WorkingDirectory = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
                }

                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Working directory: {0}", m_WorkingDirectory));
            }
        }

        internal bool HasExecutable()
        {
            return !string.IsNullOrWhiteSpace(Executable);
        }

        internal static ProcessParameter Deserialize(string xmlString)
        {
            // Ampersands and quotes are escaped across the whole string before parsing, so a raw
            // "&" in a path inside element text does not break the XML reader.
            xmlString = ArgumentFormatter.EscapeSpecialPathChars(xmlString);
            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Deserializing: {0}", xmlString));

            if (string.IsNullOrEmpty(xmlString))
            {
                throw new ArgumentException("xmlString");
            }

            var xmlSerializer = new XmlSerializer(typeof (ProcessParameter));
            XmlSerializerEvents.InjectEvents(xmlSerializer);
            return xmlSerializer.Deserialize(new StringReader(xmlString)) as ProcessParameter;
        }
    }
}
