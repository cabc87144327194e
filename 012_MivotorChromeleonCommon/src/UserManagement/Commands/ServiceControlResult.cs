using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    /// <summary>
    /// The constructor is skipped on deserialization, so both lists may be null until their getters
    /// create them.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ServiceControlResult : CmUserResultBase
    {
        public ServiceControlResult() { }

        public Dictionary<string, string> ResultValues
        {
            get
            {
                if (m_ResultValues == null)
                    m_ResultValues = new Dictionary<string, string>();
                return m_ResultValues;
            }
        }

        /// <summary>
        /// Gets the collection of log line entries.
        /// </summary>
        public IList<string> LogLines
        {
            get
            {
                // Created on first access, so Log can add even after deserialization left the
                // field null.
                if (null == m_LogLines)
                    m_LogLines = new List<string>();
                return m_LogLines;
            }
        }

        /// <summary>
        /// Adds a simple text line to the collection of log line entries.
        /// </summary>
        public void Log(string line)
        {
            // Null lines are dropped silently rather than stored.
            if (null == line)
                return;
            LogLines.Add(line);
        }

        /// <summary>
        /// Adds a formatted string to the collection of log line entries.
        /// </summary>
        /// <param name="label">The text to prepend to the parameter value.</param>
        /// <param name="parameter">An <see cref="System.Object"/>.</param>
        public void Log(string label, object parameter)
        {
            // For example, label "Port" and parameter 80 give "Port: 80". A null label gives just
            // the value, and a null value gives "(null)".
            string line = (null == label) ? String.Empty : label + ": ";
            line += (null == parameter) ? "(null)" : parameter.ToString();
            LogLines.Add(line);
        }

        /// <summary>
        /// Adds a formatted string to the collection of log line entries.
        /// </summary>
        /// <param name="label">The text to prepend to the parameter value.</param>
        /// <param name="parameter">An <see cref="System.Object"/>.</param>
        public void Log(string label, object parameter, string appendix)
        {
            string line = (null == label) ? String.Empty : label + ": ";
            line += (null == parameter) ? "(null)" : parameter.ToString();
            // The appendix is joined without a separator, so it must carry its own spacing.
            if (false == String.IsNullOrEmpty(appendix))
                line += appendix;
            LogLines.Add(line);
        }

        /// <summary>
        /// Adds a formatted string consisting of the message and the stack trace of the exception to the collection of log line entries.
        /// </summary>
        public void Log(Exception ex)
        {
            // Adds one line per exception in the inner chain, outermost first, each as the
            // message, a newline, then the stack trace.
            for (; ex != null; ex = ex.InnerException)
                LogLines.Add(ex.Message + "\n" + ex.StackTrace);
        }

        /// <summary>
        /// OverwriteList makes deserialization replace any existing contents instead of appending
        /// to them.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private Dictionary<string, string> m_ResultValues;

        [ProtoMember(2, OverwriteList = true)]
        private List<string> m_LogLines;
    }
}
