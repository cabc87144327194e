using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;

using log4net;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Dispatches the pipe message originating from the instrument server process to 
    /// sibling processes.
    /// </summary>
    public abstract class PipeMessageDispatcher : IDisposable
    {
        #region Other Constants

        /// <summary>
        /// The time interval in milliseconds in that the RTK awaits the connection of the client side of the
        /// LogAuditTrailMessagePipe.
        /// </summary>
        /// <remarks>
        /// The timeout for unblocking the dynamic pipe which is NOT the parent of the current thread.
        /// Because this thread of LIC can not know if the dynamic pipe owner is currently 
        /// connecting (and therefore blocking), the code is using an endless loop regarding the 
        /// connect.  The pipe is successfully connected at the first time that the RTK connects 
        /// with the client's side, or the loop continues until this specified timeout expires.
        /// </remarks>
        private const int DynamicRealTimeKernelPipeConnectTimeout = 600000;

        /// <summary>
        /// The error code of a broken pipe.
        /// </summary>
        private const int BrokenPipeErrorCode = 109;

        /// <summary>
        /// The error code of a pipe that is being closed.
        /// </summary>
        private const int PipeClosingErrorCode = 232;

        #endregion

        #region Static Fields

        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(PipeMessageDispatcher)));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new dispatcher using a named pipe with the specified identifier.
        /// </summary>
        /// <param name="pipeId">
        /// The unique pipe identifier used to distinguish a pipe of a process from another one. 
        /// </param>
        protected PipeMessageDispatcher(string pipeId)
        {
            if (pipeId == null)
            {
                throw new ArgumentNullException("pipeId");
            }

            m_Pipe = new InstrumentServerPipe(pipeId);
            m_WaitingMessages = new Queue<InstrumentServerMessage>();
        }

        /// <summary>
        /// The finalizer only closes the pipe and never disposes it, because the pipe object may
        /// already have been finalized by then.
        /// </summary>
        ~PipeMessageDispatcher()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Receives messages from the named pipe and dispatch them to other processes.
        /// </summary>
        public abstract void DispatchMessages();

        /// <summary>
        /// Reconnects the named pipe with a specified error code of a previous PipeException.
        /// </summary>
        /// <param name="errorCode">The error code of a PipeException.</param>
        public abstract void ReconnectPipe(int errorCode);

        #region Protected Properties

        /// <summary>
        /// Gets the open named pipe of this dispatcher.
        /// </summary>
        protected internal InstrumentServerPipe Pipe
        {
            get { return m_Pipe; }
        }

        /// <summary>
        /// Gets the messages waiting in the queue to be sent to the named pipe.
        /// </summary>
        protected internal Queue<InstrumentServerMessage> WaitingMessages
        {
            get { return m_WaitingMessages; }
        }

        /// <summary>
        /// The base class returns null, so LogAuditTrailMessage sends nothing unless a derived
        /// dispatcher overrides this with a command name.
        /// </summary>
        protected internal virtual string LogAuditTrailMessageCommand
        {
            get { return null; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses AuditTrailMessageCategory.None as the category.
        /// </summary>
        public void LogAuditTrailMessage(string instrument, string messageText, AuditLevel level)
        {
            LogAuditTrailMessage(instrument, messageText, level, AuditTrailMessageCategory.None);
        }

        public virtual void LogAuditTrailMessage(string instrument, string messageText, AuditLevel level, AuditTrailMessageCategory category)
        {
            // This check comes before the null check on messageText, so a null text is silently
            // accepted when there is no command.
            if (String.IsNullOrEmpty(LogAuditTrailMessageCommand))
            {
                return;
            }

            if (messageText == null)
            {
                throw new ArgumentNullException("messageText");
            }

            // The message goes through Send, so it is queued behind any waiting messages instead
            // of overtaking them.
            InstrumentServerMessage logMessage =
                AuditTrailMessageConverter.ToPipeMessage(LogAuditTrailMessageCommand, instrument, messageText, level, category);
            Send(logMessage);
        }

        /// <summary>
        ///  Appends an message to the audit trail file of a running RTK. 
        /// </summary>
        /// <param name="instrument">
        ///  The second argument of the Main method.  The name of the instrument controller on which the sequence 
        ///  is running.
        /// </param>
        /// <param name="messageText">The message text array to write to the audit trail file.</param>
        /// <param name="level">
        ///  Identifies the nature of the message and the password level of the user to view it.
        /// </param>
        /// <param name="category">The category of the audit trail message text.</param>
        /// <remarks>
        /// CAUTION: The added audit trail message might get lost because a dynamic named pipe
        /// is NOT guaranteed to be read by the RTK.
        /// </remarks>
        public static async Task LogAuditTrailMessageAsync(string instrument, string messageText, AuditLevel level, AuditTrailMessageCategory category)
        {
            // Implementation Note: 
            // An audit trail message can not be added by opening the file directly, because the
            // RTK family is holding the file open at all times.
            // Using the Eventlog would require extra privileges for Windows user accounts without
            // administrative rights.  
            // To write to the Windows Application Event Log: HKLM 
            // folder:System\CurrentControlSet\Services\Eventlog\Application\CM8 registry key 
            // permissions need granting to each user allowed to write messages.  It behaves
            // as documented by Microsoft: http://msdn.microsoft.com/en-us/library/aa363648(VS.85).aspx
            // Another inter-process mechanism is a named pipe.  Unlike the GUI Server's InstrumentServer
            // named pipes, this pipe must be associated with the RTK.

            if (messageText == null)
            {
                // In an async method this exception is stored in the returned Task, not thrown
                // when the method is called.
                throw new ArgumentNullException("messageText");
            }

            try
            {
                InstrumentServerMessage logMessage =
                    AuditTrailMessageConverter.ToPipeMessage("LogMessage", instrument, messageText, level, category);
                // A new client pipe is opened for every call and is never stored on the
                // dispatcher.
                using (var pipe = new InstrumentServerPipe("DynamicPreflight"))
                {
                    // The timeout is 600000 ms, which is 10 minutes. The caller's Task stays
                    // pending until the connection succeeds or the timeout ends.
                    if (pipe.ConnectClientSide(PipeDirection.InOut, PipeMode.Message, DynamicRealTimeKernelPipeConnectTimeout))
                    {
                        pipe.Send(logMessage);

                        // ClosePipe follows the audit message so the reader knows no more messages
                        // will come on this pipe.
                        logMessage = new InstrumentServerMessage("ClosePipe");
                        pipe.Send(logMessage);

                        // Keep the pipe open until the RTK has read the messages.
                        while (pipe.IsConnectedAndCanRead)
                        {
                            // The loop has no time limit. It ends only when the pipe is no longer
                            // both connected and readable, and disposing the pipe before then
                            // could lose the messages.
                            await Task.Delay(23);
                        }
                    }
                    else
                    {
                        // When the connection fails, the text is kept only in the log; no
                        // exception reaches the caller.
                        sm_Log.Error("A dynamic named pipe to the preflight thread of the RTK cannot be connected.");
                        sm_Log.WarnFormat("Lost audit trail message: {0}", messageText);
                    }
                }
            }
            catch (PipeException pe)
            {
                // Only PipeException is turned into a log entry; every other exception faults the
                // returned Task.
                sm_Log.Error("The attempt to log an audit trail message in a background thread failed.", pe);
                sm_Log.WarnFormat("Lost audit trail message: {0}", messageText);
            }
        }

        /// <summary>
        /// Uses the outer message plus its inner chain, at Critical audit level. LogSimpleError
        /// uses Detail level instead.
        /// </summary>
        public void LogAbortError(string instrument, Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            string messageText = InstrumentServerException.MessageWithDetails(exception);

            // The log4net error entry is skipped during unit tests, but the audit trail entry
            // below is still sent.
            if (InstrumentAcquisitionInfo.ExecutingUnitTests == false &&
                InstrumentData.ExecutingUnitTests == false)
            {
                // During unit tests, ignore error because there is no log pattern file.
                sm_Log.Error(exception.Message, exception);
            }
            LogAuditTrailMessage(instrument, messageText, AuditLevel.Error);
        }

        public void LogSimpleError(string instrument, Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Joins every message in the inner chain, separated by line breaks.
            string message = InstrumentServerException.AllErrorMessages(exception);

            if (InstrumentAcquisitionInfo.ExecutingUnitTests == false &&
                InstrumentData.ExecutingUnitTests == false)
            {
                // During unit tests, ignore error because there is no log pattern file.
                sm_Log.Error(exception.Message, exception);
            }
            LogAuditTrailMessage(instrument, message, AuditLevel.InformationMask);
        }

        /// <summary>
        /// Throws an exception when a message does not specify a required parameter.
        /// </summary>
        /// <param name="message">The message without the required parameter.</param>
        /// <param name="parameterName">The name of the required message parameter.</param>
        /// <returns>The required parameter value.</returns>
        // "ExpResult" is a required parameter but the Chromeleon 6.80 instrument controller did not send it.
        // Allow ExpResult to be null to remain backwards compatible with Chromeleon 6.80 as well as 6.80 SR-1
        // RTKs.  Otherwise, stay consistent by enforcing required message parameters independent of version.
        public static string ExtractRequiredParameter(
            InstrumentServerMessage message, string parameterName)
        {
            // A null value is ambiguous: the parameter may be absent, or present with a null
            // value.
            string parameter = message.ParameterValue(parameterName);

            // The method throws only when the parameter is absent. A parameter that is present
            // with a null value returns null.
            if (parameter == null && message.ContainsParameter(parameterName) == false)
            {
                string detail = String.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat, parameterName);
                throw new ArgumentException(detail);
            }

            return parameter;
        }

        /// <summary>
        /// Sends the instrument server message through the named pipe, or queue it when the message cannot
        /// be sent at the moment.
        /// </summary>
        /// <param name="message">The non-null messages to be sent through the named pipe.</param>
        public void Send(InstrumentServerMessage message)
        {
            bool isSentNow = false;

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Sends at once only when nothing is queued, so messages keep their order. While older
            // messages wait, new ones are always queued behind them, even if the pipe is open.
            if (m_WaitingMessages.Count == 0)
            {
                isSentNow = TrySend(message);
            }
            // A sent message is disposed here. A queued message stays owned by the queue until
            // SendWaitingMessages disposes it.
            if (isSentNow)
            {
                message.Dispose();
            }
            else
            {
                m_WaitingMessages.Enqueue(message);
            }
        }

        /// <summary>
        /// Sends several instrument server messages through the named pipe, or queue them when a message can
        /// not be sent at the moment. 
        /// </summary>
        /// <param name="messages">The non-null set of messages to be sent.</param>
        public void Send(IEnumerable<InstrumentServerMessage> messages)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }

            // A message that cannot be sent leaves it in the queue, so every later message in the
            // sequence is queued behind it.
            foreach (InstrumentServerMessage message in messages)
            {
                Send(message);
            }
        }

        /// <summary>
        /// Sends the messages waiting in the message queue to the open named pipe.
        /// </summary>
        /// <exception cref="InstrumentServerException">
        /// An error occurred while sending messages.</exception>
        /// <remarks>
        /// Messages with the correct format are sent to the GUI Server's instrument named pipe where
        /// they are then dispatched to the corresponding sequencer.
        /// </remarks>
        protected virtual void SendWaitingMessages()
        {
            bool stillConnected = true;

            // Stops at the first message that cannot be sent and leaves it at the head of the
            // queue, ready for the next call.
            while (stillConnected && m_WaitingMessages.Count > 0)
            {
                bool dequeueInFinally = false;
                // Peek rather than Dequeue, so a message that cannot be sent stays first in line.
                InstrumentServerMessage message = m_WaitingMessages.Peek();

                try
                {
                    if (TrySend(message))
                    {
                        message = m_WaitingMessages.Dequeue();
                        // Set after the dequeue, so an exception from Dispose cannot cause a
                        // second message to be removed in the catch block.
                        dequeueInFinally = true;
                        message.Dispose();
                    }
                    else
                    {
                        stillConnected = false;
                    }
                }
                catch
                {
                    // Get rid of message when nothing yet got dequeued, else it would be sent again next
                    // time the waiting messages are sent, which would most likely just create an
                    // unpleasant endless loop of peek-send-boom-repeat.
                    if (!dequeueInFinally)
                    {
                        // The message that failed is dropped from the queue without being
                        // disposed, and the queue is left to the next call.
                        message = m_WaitingMessages.Dequeue();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Closes the open named pipe.
        /// </summary>
        public virtual void ClosePipe()
        {
            if (m_Pipe.IsOpen)
            {
                m_Pipe.Close();
            }
        }

        #endregion

        #region IDisposer Members

        protected virtual void Dispose(bool disposing)
        {
            // m_Pipe is set to null once this has run, so any further Dispose call does nothing.
            if (m_Pipe != null)
            {
                ClosePipe();

                if (disposing)
                {
                    m_Pipe.Dispose();
                }
                m_Pipe = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is not needed once the pipe has been disposed here.
            GC.SuppressFinalize(this);
        }

		#endregion

        #region Private Methods

        /// <summary>
        /// Tries sending the given message through the named pipe and reconnects the pipe if need be,
        /// returns if the message has been sent.
        /// </summary>
        /// <param name="message">The non-null message to be sent.</param>
        /// <returns>Returns true if the message has been sent; otherwise false.</returns>
        private bool TrySend(InstrumentServerMessage message)
        {
            bool isOpen;
            bool isSent = false;

            try
            {
                // If the pipe is closed because the other end disconnected, try to reconnect.
                isOpen = Pipe.IsOpen;
                // A pipe closed from the other side is reconnected before sending. Passing 0 means
                // no PipeException error code applies.
                if (!isOpen)
                {
                    ReconnectPipe(0);
                    isOpen = Pipe.IsOpen;
                }

                // Try to send
                if (isOpen)
                {
                    // A false return, or a pipe that is still closed, makes TrySend return false,
                    // and the caller then queues the message.
                    isSent = Pipe.Send(message);
                }
            }
            catch (PipeException pe)
            {
                // When the service is terminated, the pipe to the service typically breaks.
                // This is a battle on two fronts. It's either breaking sending or receiving.
                // In the sending case, a certain error code (232, the pipe is being closed) takes
                // precedence before the pipe disconnection. Not sure why, but we also need to
                // treat it as break/disconnect to gracefully reconnect.
                int ec = pe.ErrorCode;
                if (ec == BrokenPipeErrorCode || ec == PipeClosingErrorCode)
                {
                    // After a broken or closing pipe, the method reconnects but still returns
                    // false, so the caller queues the message. An exception thrown by
                    // ReconnectPipe here is not wrapped by the catch below.
                    ReconnectPipe(pe.ErrorCode);
                }
                else
                {
                    string exceptionMessage = String.Format(CultureInfo.CurrentCulture, 
                        Resources.ErrorCommunicationFailureFormat, pe.Message);
                    sm_Log.Error(pe.Message, pe);
                    // This exception is thrown from a catch clause, so the general catch below
                    // does not handle it again.
                    throw new InstrumentServerException(exceptionMessage);
                }
            }
            catch (Exception e)
            {
                // Exceptions from ReconnectPipe in the try block also end up here and are reported
                // as a failure to send this message type.
                string detailMessage = InstrumentServerException.AllErrorMessages(e);
                string messageTypeMessage = String.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorSendPipeMessageFailedFormat, message.Type, detailMessage);

                // Log it and then throw an instrument exception.
                string exceptionMessage = String.Format(CultureInfo.CurrentCulture, 
                    Resources.ErrorCommunicationFailureFormat, messageTypeMessage);

                sm_Log.Error(e.Message, e);
                throw new InstrumentServerException(exceptionMessage);
            }

            return isSent;
        }

        #endregion

        #region Private Fields

        private InstrumentServerPipe m_Pipe;
        private Queue<InstrumentServerMessage> m_WaitingMessages;

        #endregion

    }

}
