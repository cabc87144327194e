using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Sql;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines the Exception Extensions class.
    /// </summary>    
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the exception extended message.
        /// </summary>
        /// <param name="exception">Root exception.</param>
        /// <param name="environmentStack">Environment stack at the time of exception.</param>
        /// <returns>Extended message.</returns>
        public static string ExtendedMessage(this Exception exception, string environmentStack)
        {
            string message = string.Empty;
            string stack = string.Empty;

            // A null or empty environment stack adds nothing. A non-empty one that cleans to empty
            // still adds a lone line break.
            if (!string.IsNullOrEmpty(environmentStack))
            {
                environmentStack = CleanupEnvironmentStack(environmentStack);
                // The environment stack is seeded first so it ends up after all exception stacks
                // once they are prepended.
                stack = "\r\n" + environmentStack;
            }

            Exception innerException = exception;
            int counter = 1;
            
            // Retrieve the message and stack trace from each inner exception
            while (innerException != null)
            {
                // The annotation is 1 for the outer exception and grows by one per InnerException
                // level. It ties each message to its stack section.
                string annotation = string.Format(CultureInfo.InvariantCulture, "{0}", counter);
                GetExtendedMessageString(innerException, annotation, ref message, ref stack);
                innerException = innerException.InnerException;
                counter++;
            }

            return message + stack;
        }

        /// <summary>
        /// Gets only the messages in a string from the exception and all its inner exceptions.
        /// </summary>
        /// <param name="exception">The exception for which to get messages.</param>
        /// <returns>The messages in a string.</returns>
        public static string ShortMessage(this Exception exception)
        {
            string message = string.Empty;
            // This stack is built up but thrown away. Only the messages are returned.
            string stack = string.Empty; // won't be used, but GetExtendedMessageString(...) expects it

            Exception innerException = exception;
            int counter = 1;

            // Retrieve the message and stack trace from each inner exception
            while (innerException != null)
            {
                string annotation = string.Format(CultureInfo.InvariantCulture, "{0}", counter);
                GetExtendedMessageString(innerException, annotation, ref message, ref stack);
                innerException = innerException.InnerException;
                counter++;
            }

            return message;
        }

        /// <summary>
        /// Combine message from all of the inner exception in plain text format.
        /// </summary>
        /// <param name="exception">Exception to parse.</param>
        /// <returns>Concantianated messages.</returns>
        public static string GetAllMessages(this Exception exception)
        {
            string combinedMessage = string.Empty;

            while (exception != null)
            {
                // Messages are joined by "\n" with no leading or trailing separator. A null
                // exception gives an empty string.
                if (combinedMessage.Length > 0)
                {
                    combinedMessage += "\n";
                }

                combinedMessage += exception.Message;
                exception = exception.InnerException;
            }

            return combinedMessage;
        }

        /// <summary>
        /// Gets the message string for a single caught exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="annotation">Annotation index.</param>
        /// <param name="message">The message.</param>
        /// <param name="stack">The stack.</param>
        private static void GetExtendedMessageString(Exception exception, string annotation, ref string message, ref string stack)
        {
            // A line break goes only between entries, so the message never starts with one.
            if (message.Length > 0)
            {
                message += "\r\n";
            }

            // An SqlException gets per-error details added. All other types only get the type and
            // message line.
            if (exception is SqlException)
            {
                message += GetSqlMessage(exception as SqlException, annotation);
            }
            else
            {
                message += GetMessage(exception, annotation);
            }

            // Each deeper exception's stack is put in front of the ones gathered so far. For a
            // chain of depth 3 the output reads (3), (2), (1), then the cleaned environment stack
            // that was seeded last.
            stack = GetStack(exception, annotation) + stack;
        }

        /// <summary>
        /// Gets the message for a caught exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="annotation">Annotation index.</param>
        /// <returns>Message string.</returns>
        private static string GetMessage(Exception exception, string annotation)
        {
            string message = string.Format(
                CultureInfo.InvariantCulture,
                "({0}): {1}: {2}",
                annotation,
                exception.GetType().ToString(),
                exception.Message);

            return message;
        }

        /// <summary>
        /// Gets the message for a Valid SQL database exception.
        /// </summary>
        /// <param name="exception">SQL exception.</param>
        /// <param name="annotation">Annotation index.</param>
        /// <returns>SQL message string.</returns>
        private static string GetSqlMessage(SqlException exception, string annotation)
        {
            string message = GetMessage(exception, annotation);

            // get SQL specific parameters with each inner sql error message
            int index = 1;
            // Each SqlError is numbered below its exception's annotation. The second error of the
            // first exception is "(1.2)".
            foreach (SqlError error in exception.Errors)
            {
                // The placeholders are out of order on purpose: {2} is the message and is printed
                // last, after Number, Class, Server and State.
                message += string.Format(
                    CultureInfo.InvariantCulture,
                    "\r\n({0}.{1}): Number=\"{3}\" Class=\"{4}\" Server=\"{5}\" State=\"{6}\" Message=\"{2}\"",
                    annotation,
                    index,
                    error.Message,
                    error.Number,
                    error.Class,
                    error.Server,
                    error.State);

                index++;
            }

            return message;
        }

        /// <summary>
        /// Gets the stack trace for an exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="annotation">Annotation index.</param>
        /// <returns>Concantianated stack trace.</returns>
        private static string GetStack(Exception exception, string annotation)
        {
            string stack = "\r\n --- Stack trace for (" + annotation + ") ---";

            // A thrown-but-never-rethrown or constructed exception has a null StackTrace. Then
            // only the header line is kept.
            if (exception.StackTrace != null)
            {
                stack += "\r\n" + exception.StackTrace;
            }

            return stack;
        }

        /// <summary>
        /// Removes any occurances of the anonymous instantiation in Environment.StackTrace in the stack. This is done because:
        /// An exception may be thrown at points of stack which might not lead to failure.  but having these environment stack 
        /// messages in the final stacktrace, it gets hard for the partner to igonore it. So, the decision is made to remove it
        /// completely which  is better than going some hack way in terms of code mantainence.                     
        /// 
        /// e.g stack provided by client call context looks something like
        ///    at System.Activator.CreateInstance[T]()
        ///    at System.Threading.AsyncLocal`1..ctor()
        ///    at System.Runtime.Remoting.Messaging.CallContext.set_LogicalData(LogicalCallContext value)
        ///    at System.Runtime.Remoting.Messaging.CallContext.SetLogicalCallContext(LogicalCallContext callCtx)
        ///    at System.ServiceModel.Dispatcher.ClientOperation.ClientOperationInvoker.Invoke(Object instance, Object[] inputs, Object[]& outputs)
        ///    at System.ServiceModel.Dispatcher.ProxyOperationRuntime.InvokeBegin(ProxyRpc& rpc)
        ///    at System.ServiceModel.Channels.ServiceChannelProxy.InvokeService(IMethodCallMessage methodCall, ProxyOperationRuntime operation)
        ///    at System.ServiceModel.Channels.ServiceChannelProxy.Invoke(IMessage message)
        ///    at System.System.Environment.get_StackTrace()
        ///    at ServiceHostCore.ExceptionHandling.ServiceExceptionExtensions.GetCallStack(Exception ex)
        ///    at ServiceHostCore.ExceptionHandling.ServiceExceptionExtensions.UpdateExceptionInformationToExtractOriginalMessage(Exception ex, Guid identifier)
        /// </summary>
        public static string CleanupEnvironmentStack(this string stack)
        {
            // Drops leading lines while the first line holds "System.Environment". It stops at the
            // first line without it, so later matches stay. Example: "at
            // A.System.Environment.get_StackTrace()\nat B.Run()" becomes "at B.Run()".
            int environmentIndex = stack.IndexOf("System.Environment");
            int newlineIndex = stack.IndexOf('\n');
            // Only a match before the first newline counts, so a "System.Environment" further down
            // never removes the current top line.
            while (environmentIndex > -1 && (newlineIndex == -1 || environmentIndex < newlineIndex))
            {
                // With no newline left, the last line matched, so the result is empty.
                if (newlineIndex == -1)
                {
                    // all the remaining lines are environment stack...
                    stack = string.Empty;
                }
                else
                {
                    // remove the line containing the environment stack
                    stack = stack.Substring(newlineIndex + 1, stack.Length - newlineIndex - 1);
                }

                environmentIndex = stack.IndexOf("System.Environment");
                newlineIndex = stack.IndexOf('\n');
            }

            return stack;
        }

        /// <summary>
        /// Convert DataVaultError to its localized display string.
        /// </summary>
        /// <param name="errorCode">Error code to get localized string for.</param>
        /// <returns>Localized error string.</returns>
        public static string ToLocalizedString(this DataVaultError errorCode)
        {
            switch (errorCode)
            {
                case DataVaultError.None:
                    // None means no error, so it shows no text.
                    return string.Empty;
                case DataVaultError.UnknownError:
                    return ErrorMessages.ErrorDataVaultUnknownException;
                case DataVaultError.ServerInternalError:
                    return ErrorMessages.ErrorDataVaultInternalError;
                case DataVaultError.CommunicationException:
                    return ErrorMessages.ErrorDataVaultCommunication;
                default:
                    // Codes without a localized text fall back to the enum name, or to the number
                    // if the value is not defined.
                    return errorCode.ToString();
            }
        }
    }
}
