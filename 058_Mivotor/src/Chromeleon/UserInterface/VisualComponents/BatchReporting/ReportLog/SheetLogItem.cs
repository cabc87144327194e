/*
 * Builds log lines that pair an injection with a named sheet. The formatted variant writes only
 * the counterpart of the current grouping, while the parameterless ToString writes both names.
 * Each appends ": " and the message only when the message is non-empty.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using System.Text;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    public class SheetLogItem : InjectionLogItem
    {
        private readonly string m_SheetName;

        public SheetLogItem(string sheetName, IInjection injection, bool reportSucceeded, string message)
            : base(injection, reportSucceeded, message)
        {
            m_SheetName = sheetName;
        }

        public string SheetName
        {
            get { return m_SheetName; }
        }

        public string ToString(OutputFormat format)
        {
            var builder = new StringBuilder();

            // The two checks are independent, so only these two enum values add a name; a value
            // outside the enum yields just the message, or an empty string if there is none.
            if (format == OutputFormat.GroupBySheets)
            {
                builder.Append(string.Format(Resources.PrintLog_Injection, Injection.Name));
            }

            if (format == OutputFormat.GroupByInjections)
            {
                builder.Append(string.Format(Resources.PrintLog_Sheet, SheetName));
            }

            // only add the message when it is not empty
            if (!string.IsNullOrEmpty(this.Message))
            {
                builder.Append(": " + this.Message);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Ungrouped form: one template holds both the injection and sheet names.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(string.Format(Resources.PrintLog_InjectionAndSheet, Injection.Name, SheetName));

            // only add the message when it is not empty
            if (!string.IsNullOrEmpty(this.Message))
            {
                builder.Append(": " + this.Message);
            }

            return builder.ToString();
        }

        public enum OutputFormat
        {
            GroupByInjections,
            GroupBySheets,
        }
    }
}
