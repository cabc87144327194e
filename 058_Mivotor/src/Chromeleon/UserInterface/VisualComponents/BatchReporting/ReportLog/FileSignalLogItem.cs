/*
 * Builds the one-line log text for exporting one signal of an injection to a file, adding a signal
 * name to the file log entry. When output is grouped by file formats, it fills a resource template
 * with the injection name, the signal name and, when set, the file name, then appends the message.
 * Any other format is left to the base class text.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using System.Text;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    public class FileSignalLogItem : FileLogItem
    {
        private readonly string m_SignalName;

        public FileSignalLogItem(string signalName,
            string fileName,
            FileFormat fileFormat,
            Data.IInjection injection,
            bool reportSucceeded,
            string message)
            : base(fileName, fileFormat, injection, reportSucceeded, message)
        {
            m_SignalName = signalName;
        }

        public string SignalName
        {
            get { return m_SignalName; }
        }

        public override string ToString(OutputFormat format)
        {
            // Only this grouping shows the signal name; other formats return the base text
            // unchanged.
            if (format == OutputFormat.GroupByFileFormats)
            {
                var builder = new StringBuilder();
                // A null or empty file name selects the template without a path.
                if (!string.IsNullOrEmpty(FileName))
                {
                    builder.Append(string.Format(Resources.ExportLog_InjectionSignalFilePath,
                        Injection.Name,
                        SignalName,
                        FileName));
                }
                else
                {
                    builder.Append(string.Format(Resources.ExportLog_InjectionSignal,
                        Injection.Name,
                        SignalName));
                }

                // only add the message when it is not empty
                if (!string.IsNullOrEmpty(this.Message))
                {
                    builder.Append(": " + this.Message);
                }

                return builder.ToString();
            }
            else
            {
                return base.ToString(format);
            }
        }
    }
}
