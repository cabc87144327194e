using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The exception thrown by Chromeleon instruments libraries.
    /// </summary>
    [Serializable]
    public class InstrumentServerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InstrumentServerException class.
        /// </summary>
        public InstrumentServerException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentServerException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InstrumentServerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentServerException class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InstrumentServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstrumentServerException class.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected InstrumentServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the text of this exception and all its inner exceptions.
        /// </summary>
        public string AllMessages
        {
            // Lists the messages outermost first, separated by line breaks.
            get { return AllErrorMessages(this); }
        }

        /// <summary>
        /// Gets the text of this exception and its (first level) inner exception.
        /// </summary>
        public string MessageAndDetails
        {
            get { return MessageWithDetails(this); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the text of an exception and all its inner exceptions. 
        /// </summary>
        /// <param name="exception">The non-null exception to get all message from.</param>
        /// <returns>
        /// The error message containing the text of all exceptions.
        /// </returns>
        public static string AllErrorMessages(Exception exception)
        {
            return AllErrorMessages(exception, "\r\n");
        }

        /// <summary>
        /// Returns the text of an exception and all its inner exceptions all in one line separating
        /// the text according to the current culture.
        /// </summary>
        /// <param name="exception">The non-null exception to get all messages from.</param>
        /// <returns>The error message containing the text of all exceptions on a single line.</returns>
        public static string AllErrorMessagesInOneLine(Exception exception)
        {
            string messages;

            // Inner messages that contain line breaks are also joined with this separator, so the
            // result fits on one line.
            string separator = Resources.ErrorMessageSingleLineSeparator;
            messages = AllErrorMessages(exception, separator);

            // Line breaks inside the messages are replaced by the single line separator as well.
            messages = messages.Replace("\r\n", separator);
            // "\r\n" must be replaced before "\n". In the other order each CRLF would leave a
            // stray "\r" in front of the separator.
            messages = messages.Replace("\n", separator);

            return messages;
        }

        /// <summary>
        /// Returns the text of an exception and all of its inner exceptions. 
        /// </summary>
        /// <param name="exception">The non-null exception to get all messages from.</param>
        /// <param name="separator">The separator insert between the text of 2 exceptions.</param>
        /// <returns>
        /// The error messages containing the text of all exceptions.
        /// If the specified separator is null, an empty separator string is used.
        /// </returns>
        public static string AllErrorMessages(Exception exception, string separator)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            if (separator == null)
            {
                // A null separator simply joins the messages with nothing between them. For
                // example, "A", "B" gives "AB".
                separator = String.Empty;
            }

            // Messages are listed from the outermost exception inward. Outer "A", inner "B",
            // innermost "C" with "\r\n" gives "A\r\nB\r\nC".
            StringBuilder messages = new StringBuilder(exception.Message);

            for (Exception innerException = exception.InnerException;
                    innerException != null; innerException = innerException.InnerException)
            {
                messages.Append(separator + innerException.Message);
            }

            return messages.ToString();
        }

        /// <summary>
        /// Return the text of an exception and the first level of its inner exception.
        /// </summary>
        /// <param name="exception">The non-null exception to get message from.</param>
        /// <returns>The message text containing the exception message and the first inner exception message.</returns>
        public static string MessageWithDetails(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            string message;

            // Without an inner exception, the result is just the message itself, with no detail
            // formatting.
            if (exception.InnerException == null)
            {
                message = exception.Message;
            }
            else
            {
                // The detail holds the inner exception and every exception nested below it, joined
                // with line breaks.
                string detail = AllErrorMessages(exception.InnerException);
                message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorWithDetailFormat,
                    exception.Message, detail);
            }

            return message;
        }

        #endregion
    }
}
