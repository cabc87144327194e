/*
 * Declares the exception types for batch reporting, with a subtype used when a report file name is
 * not valid.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    internal class BatchReportException : Exception
    {
        #region Constructors

        public BatchReportException(string message) : base(message) {}

        #endregion
    }

    internal class BatchReportInvalidFileNameException : BatchReportException
    {
        #region Constructors
        
        public BatchReportInvalidFileNameException(string message) : base(message) { }
        #endregion
    }
}
