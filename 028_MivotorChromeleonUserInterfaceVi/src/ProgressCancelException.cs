using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Carries only a message; it adds no fields beyond Exception.
    /// </summary>
    internal class ProgressCancelException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ProgressCancelException class.
        /// </summary>
        /// <param name="message">error message</param>
        public ProgressCancelException(string message) : base(message)
        {
        }
    }
}
