using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Data;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
    /// <summary>
    /// This is a generic exception for the Scheduler task.
    /// </summary>
    public abstract class TaskInstanceErrorExceptionBase : Exception
    {
        #region Constructor
        protected TaskInstanceErrorExceptionBase(string message)
                    : base(message)
        {

        }

        protected TaskInstanceErrorExceptionBase(string message, Exception innerException)
              : base(message, innerException)
        {

        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// This is the ErrorCode being provided in the generic exceptions.
        /// </summary>
        public abstract ErrorCode ErrorCode
        {
            get;
        }
        #endregion Properties
        #region Methods

        /// <summary>
        /// This method will gather all the messages throughout the whole chain of exceptions
        /// </summary>
        /// <param name="message">This is the message of the TaskInstanceErrorExceptionBase exception.</param>
        /// <param name="exception">This is the exception to process.</param>
        internal static void CollectAllMessages(ref string message, Exception exception)
        {
            if (exception != null)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    // The check is a substring match, so a message already contained anywhere in
                    // the collected text, even inside a longer one, is skipped rather than
                    // repeated.
                    if (!message.Contains(exception.Message))
                    {
                        message = message + "\n";
                        message = message + exception.Message;
                    }
                }
                else
                {
                    // With a null or empty starting message, the first exception's message is
                    // taken as is, with no leading newline.
                    message = message + exception.Message;
                }

                if (exception.InnerException != null)
                {
                    // Recursion walks the inner chain outermost first, one call per nested
                    // exception.
                    CollectAllMessages(ref message, exception.InnerException);
                }
            }
        }


        /// <summary>
        /// This method will search for the meaningful Exception and if found one
        /// we will append its message to the given message to
        /// help the user solve the issue.
        /// </summary>
        /// <param name="message">This is the message of the TaskInstanceErrorExceptionBase exception.</param>
        /// <returns>Append the message received by this methods and the message of the meaningful exception.</returns>
        protected string GetFirstMessage(string message)
        {
            // The search starts from this exception itself.
            return GetFirstMessage(this, message);
        }

        /// <summary>
        /// This method will search for the meaningful Exception and if found one
        /// we will append its message to the given message to
        /// help the user solve the issue.
        /// </summary>
        /// <param name="exception">Exception being raised</param>
        /// <param name="message">This is the message of the TaskInstanceErrorExceptionBase exception.</param>
        /// <returns>Append the message received by this methods and the message of the meaningful exception.</returns>
        protected string GetFirstMessage(Exception exception, string message)
        {
            Exception meaningful = exception.GetMeaningfulDataException();

            // Without a meaningful exception the given message is returned unchanged.
            if (meaningful != null)
            {
                // Only a trailing newline is added, so the given message must already end with any
                // separator it needs, e.g. "Failed.\n" + "X" gives "Failed.\nX\n".
                message += string.Format("{0}\n", meaningful.Message);
            }

            return message;
        }
        #endregion Methods
    }
}
