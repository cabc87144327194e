/*
 * Records a replication engine's status as read-only values. EngineErrorInfo pairs an error code
 * with its text, an optional exception and the moment it was created. EngineInformation bundles
 * the engine state, a copy of the last error and the pending package count.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common.Replication.Server
{
    public class EngineErrorInfo
    {
        public EngineErrorInfo(EngineError error, string errorText,
                               Exception ex = null)
        {
            // Both null and empty text are rejected, and either case throws ArgumentNullException.
            if (string.IsNullOrEmpty(errorText))
            {
                throw new System.ArgumentNullException(nameof(errorText));
            }
            Error = error;
            ErrorText = errorText;
            Exception = ex;
            // The local time with its offset is taken when the record is built.
            TimeStamp = DateTimeOffset.Now;
        }


        public EngineErrorInfo(EngineError error, Exception ex = null)
        {
            Error = error;
            // Without explicit text, the code's localized string becomes the text.
            ErrorText = error.ToLocalizedString();
            Exception = ex;
            TimeStamp = DateTimeOffset.Now;
        }


        /// <summary>
        /// The copy keeps the original timestamp. A null argument fails when it is dereferenced.
        /// </summary>
        public EngineErrorInfo(EngineErrorInfo other)
        {
            Error = other.Error;
            ErrorText = other.ErrorText;
            Exception = other.Exception;
            TimeStamp = other.TimeStamp;
        }


        public EngineError Error { get; private set; }
        public string ErrorText { get; private set; }
        public Exception Exception { get; private set; }
        public DateTimeOffset TimeStamp { get; private set; }


        public override string ToString()
        {
            // A null Exception is formatted as an empty string.
            return string.Format("Timestamp '{0}', Error: '{1}', ErrorText: '{2}'; Exception: '{3}'",
                                 TimeStamp, Error, ErrorText, Exception);
        }
    }


    public class EngineInformation
    {
        public EngineInformation(EngineState state, EngineErrorInfo errorInfo, int pendingPackages)
        {
            this.EngineState = state;


            // A null errorInfo leaves LastEngineError null, which means no error.
            if (errorInfo != null)
            {
                this.LastEngineError = new EngineErrorInfo(errorInfo);
            }
            this.PendingPackages = pendingPackages;
        }


        public EngineState EngineState { get; private set; }


        /// <summary>
        /// null if no error occured
        /// </summary>
        public EngineErrorInfo LastEngineError { get; private set; }


        public int PendingPackages { get; private set; }
    }
}
