namespace Mivotor.Chromeleon.Instruments.Server
{
  using Mivotor.InstrumentServerInterfaces;
  using System;
  using System.Diagnostics.CodeAnalysis;
  using Bridge;
  using log4net;

  /// <summary>
  /// This type is provided for automatic messages between the data thread and the preflight thread.
  /// </summary>
  internal class DataThreadToPreflightDispatcher : PipeMessageDispatcher
  {
    private static log4net.ILog sm_Log = LogManager.GetLogger(Data.Common.LogNames.ShortName(typeof(DataThreadToPreflightDispatcher)));
    #region Fields

    /// <summary>
    /// The collection of queues.
    /// </summary>
    private InstrumentServerQueueCollection m_Queues;

    private WcfRequestDispatcher m_WcfRequestDispatcher;

    #endregion

    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="DataThreadToPreflightDispatcher"/> class.
    /// </summary>
    /// <param name="queues">The collection of queues.</param>
    public DataThreadToPreflightDispatcher(InstrumentServerQueueCollection queues)
      : this(queues, "DataToPreflight")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataThreadToPreflightDispatcher"/> class.
    /// </summary>
    /// <param name="queues">The collection of queues.</param>
    /// <param name="pipeId">The pipe identifier.</param>
    internal DataThreadToPreflightDispatcher(InstrumentServerQueueCollection queues, string pipeId)
      : base(pipeId)
    {
      if (queues == null)
      {
        throw new ArgumentNullException("queues");
      }

      m_Queues = queues;
      // Registers this dispatcher with the queues; DataAccessThread.DataToPreflightDispatcher
      // reads it back from there.
      m_Queues.DataToPreflightDispatcher = this;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the instrument queues.
    /// </summary>
    /// <value>The instrument queues.</value>
    [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    internal InstrumentServerQueueCollection Queues
    {
      get
      {
        return m_Queues;
      }
    }

    /// <summary>
    /// Gets the WCF request pipe dispatcher which is used for sending WCF reply messages.
    /// </summary>
    /// <value>
    /// The WCF request pipe dispatcher.
    /// </value>
    public WcfRequestDispatcher WcfRequestDispatcher
    {
      get
      {
        return m_WcfRequestDispatcher;
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        m_WcfRequestDispatcher = value;
      }
    }

    /// <summary>
    /// Gets the name of the log audit trail message command.
    /// </summary>
    /// <value>The name of the log audit trail message command.</value>
    protected internal override string LogAuditTrailMessageCommand
    {
      get
      {
        return "LogMessage";
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// This method attempts to connect the pipe with an optional wait timeout.
    /// </summary>
    /// <param name="waitTimeoutInMS">
    /// Wait timeout in ms.  If this is specified as -1 (Infinite), this attempts to wait indefinitely.
    /// </param>
    /// <returns>True if the connection succeeds; otherwise false.</returns>
    /// <exception cref="PipeException">The exception that is thrown if the connection fails.</exception>
    public bool ConnectPipe(int waitTimeoutInMS)
    {
      bool result = Pipe.ConnectClientSide(PipeDirection.Out, PipeMode.Message, waitTimeoutInMS);

      return result;
    }

    /// <summary>
    /// Reconnects the pipe.
    /// </summary>
    /// <param name="errorCode">The error code.</param>
    public override void ReconnectPipe(int errorCode)
    {
      ClosePipe();
      // A zero timeout makes this a single non-blocking attempt; if it fails, the next
      // DispatchMessages call tries again.
      ConnectPipe(0);
    }

    /// <summary>
    /// This method reads and processes messages sent from the instrument connection threads.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "An unexpected exception should be logged as an error.")]
    public override void DispatchMessages()
    {
      bool success;
      bool loop = true;

      try
      {
        success = Pipe.IsOpen;

        if (!success)
        {
          // A non-blocking connect attempt, so an absent preflight thread never stalls the data
          // thread loop.
          success = ConnectPipe(0);
        }

        if (success)
        {
          // Queued outgoing messages are flushed before reading so the peer sees them before any
          // replies are processed.
          SendWaitingMessages();

          while (loop && Pipe.IsOpen)
          {
            // Receive a message but do not block for input.
            InstrumentServerMessage message = Pipe.Receive();

            if (message != null)
            {
              Dispatch(message);
            }
            else
            {
              // No messages exist, so stop looping.
              loop = false;
            }
          }

          // Messages may be null because they may be in the queue as a result of a dispatch function.
          SendWaitingMessages();
        }
      }
      catch (System.IO.PipeException pipeException)
      {
        const int ErrorBrokenPipe = 109;
        // 109 is the Win32 broken-pipe error code; any other pipe error is rethrown to the thread
        // loop.
        if (pipeException.ErrorCode == ErrorBrokenPipe)
        {
          // Although this is a client thread, the paired thread is terminated at this
          // point (because that's what causes broken pipe) and therefore the "server"
          // has to attempt to reconnect.
          ReconnectPipe(pipeException.ErrorCode);
        }
        else
        {
          throw;
        }
      }
      catch (Exception exception)
      {
        // Non-pipe errors are logged with an empty instrument name and the dispatcher keeps
        // running.
        LogSimpleError(string.Empty, exception);
      }
    }

    /// <summary>
    /// Dispatches an instrument server message.
    /// </summary>
    /// <param name="message">The message.</param>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "An exception should not terminate the data thread.")]
    internal void Dispatch(InstrumentServerMessage message)
    {
      try
      {
        switch (message.Type)
        {
          case "ReadyCheckResult":
          case "ReadyCheckResponse":
          // These three result types go to the WCF client unchanged.
          case "StartSmartXResult":
            {
              ForwardToWcfThread(message);
              break;
            }

          case "SetEmergencyMethodResult":
            {
              ProcessSetEmergencyMethodResult(message);
              break;
            }

          case "Online3rdPartyCommand":
          {
            ForwardOnline3rdPartyResonseToWcfThread(message);
            break;
          }

          default:
            {
              string error = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Properties.Resources.ErrorUnknownMessageFormat,
                message.Type,
                this.Pipe.Id,
                message.ToString());
              throw new InstrumentServerException(error);
            }
        }
      }
      catch (Exception exception)
      {
        System.Diagnostics.Trace.TraceError(
          "Exception in DataThreadToPreflightDispatcher.Dispatch:\r\n" +
          InstrumentServerException.AllErrorMessages(exception));
        // Unknown message types end up here too; errors are logged per instrument and never
        // propagate to the data thread.
        LogAbortError(message.Instrument, exception);
      }
    }

    /// <summary>
    /// Helper method to forward a response to a new message being sent from a WCF client (RC).
    /// </summary>
    /// <param name="message">The response message.</param>
    private void ForwardToWcfThread(InstrumentServerMessage message)
    {
      try
      {
        SendToWcfThread(message);
      }
      catch (InstrumentServerException instrumentServerException)
      {
        // A client that has not connected is only logged; the response is dropped.
        LogSimpleError(message.Instrument, instrumentServerException);
      }
    }

    /// <summary>
    /// Forwards the Online3rdParty response to the WCF thread.
    /// </summary>
    /// <param name="message">The command to arrive from RTK.</param>
    private void ForwardOnline3rdPartyResonseToWcfThread(InstrumentServerMessage message)
    {
      // The recipient parameter is removed before the response is forwarded to the client.
      message.SetParameter("Success", true);
      message.RemoveParameter("Online3rdPartyRecipient");

      // Move large payloads to the shared data store and send their ID instead.
      if (message.SerializedSize > 4 * 1024 && message.PayloadSize > 80)
      {
          System.Guid Id = System.Guid.NewGuid();
          byte[] payload = message.Payload();
          // The payload is cleared so the pipe message stays small.
          message.SetPayload(null);
          message.SetParameter("DataId", Id.ToString());
          WcfInstrument.SharedData.Add(Id, payload);
      }

      ForwardToWcfThread(message);
    }

    /// <summary>
    /// Sends a new message being sent from a WCF client (RC).
    /// </summary>
    /// <param name="message">The reply message to send to a WCF client.</param>
    /// <exception cref="InstrumentServerException">The exception that is thrown if the connection fails.</exception>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "Re-thrown in an InstrumentServerException.")]
    private void SendToWcfThread(InstrumentServerMessage message)
    {
      WcfResponseDispatcher wcfRequestPipeServer;

      try
      {
        string responsePipeId = message.ResponsePipeId;

        // This method throws if the Remote Command Server has not yet connected to the associated
        // WfcRequestResponse pipe.
        wcfRequestPipeServer = WcfRequestDispatcher.GetConnectedResponsePipe(responsePipeId);

        // Do not include the response ID in the forwarded message because only one
        // server exists to handle reply messages.  To send a reply to another client,
        // simply clear the pipe specific reply ID.
        message.ResponsePipeId = string.Empty;
      }
      catch (Exception exception)
      {
        string errorHeader = InstrumentServerException.AllErrorMessages(exception);

        string errorMessage = string.Format(
          System.Globalization.CultureInfo.CurrentCulture,
          Properties.Resources.ErrorCommunicationFailureFormat,
          errorHeader);

        sm_Log.Error(exception.Message, exception);

        // The inner exception is not attached; its text appears only through errorHeader.
        throw new InstrumentServerException(errorMessage);
      }

      // This send is outside the try, so its failures are not wrapped in
      // InstrumentServerException.
      wcfRequestPipeServer.Send(message);
    }

    private void ProcessSetEmergencyMethodResult(InstrumentServerMessage message)
    {
      // A missing ReadyCheckHasErrors parameter counts as success.
      bool errors = message.ParameterValue("ReadyCheckHasErrors", false);
      bool transientMethod;
      // The RTK only sends the original file name - it does not send the transient file name.
      System.Uri localUrl = message.ParameterValueAsUri("LocalUrl");
      System.Uri originalUrl = message.ParameterValueAsUri("OriginalUrl");
      // Assumes the instrument has a queue; the error branch and the transient clean-up both
      // dereference it.
      var queue = this.m_Queues.GetQueue(message.Instrument);
      if (localUrl != null)
      {
        // Both URLs are stripped so the forwarded reply carries neither of them.
        message.RemoveParameter("LocalUrl");
      }
      if (originalUrl != null)
      {
        message.RemoveParameter("OriginalUrl");
      }
      transientMethod = InstrumentDataItemUtilities.IsTransient(localUrl);

      if (errors)
      {
        // The downloaded copy is deleted only when it differs from the original.
        if (localUrl != (System.Uri)null && originalUrl != (System.Uri)null && localUrl != originalUrl)
        {
          try
          {
            //delete original file / entry if downloaded
            InstrumentDataItemUtilities.DeleteDownloadedMethod(localUrl, originalUrl);
          }
          catch (InstrumentServerException e)
          {
            // Log an audit trail message to notify the user that their file has *not* been deleted.
            // This audit trail message will be checked for by unit tests.
            LogAuditTrailMessage(queue.InstrumentName, e.AllMessages, Common.Symbols.Interfaces.AuditLevel.Warning);
          }
        }
      }
      else
      {
        EmergencyMethod emergencyMethod;
        // Without an original URL the local file is itself the method.
        if (originalUrl == null)
        {//same file
          emergencyMethod = new EmergencyMethod(localUrl);
        }
        else
        {//different file
          emergencyMethod = new EmergencyMethod(originalUrl, localUrl);
        }
        if (transientMethod)
        {
          emergencyMethod.TransientMethod = queue.InstrumentData.TransientEmergencyMethod;
        }
        queue.SetEmergencyMethod(emergencyMethod);
      }
      // The transient method is cleared after both success and failure, so it is not reused for a
      // later result.
      if (transientMethod)
      {
        queue.InstrumentData.TransientEmergencyMethod = null;
      }

      // The client receives the result whether or not the method was applied.
      ForwardToWcfThread(message);
    }
    #endregion
  }
}
