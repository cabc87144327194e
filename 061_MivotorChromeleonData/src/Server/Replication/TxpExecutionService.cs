/*
 * Reassembles a command that a client sends in chunks over one WCF session, and runs it once the
 * final chunk arrives. A NewCommand call stores the header and starts a fresh chunk list with its
 * data. CommandContinuation calls append more chunks, and they need an earlier NewCommand. When
 * the newest chunk is flagged last, the chunks are joined into one byte array and passed with the
 * header to the dispatcher. Any exception is logged and returned to the client as a fault with a
 * numeric status code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Services;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Replication;
using log4net;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.Data.Server.Replication
{
  /// <summary>
  /// PerSession keeps the header and chunk list across calls of one client session, and Single
  /// concurrency runs those calls one at a time, since the fields are not synchronized.
  /// </summary>
  [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true, AddressFilterMode = AddressFilterMode.Any, InstanceContextMode = InstanceContextMode.PerSession)]
  public class TxpExecutionService : ITxpExecutionService
  {
    /// <summary>
    /// Only NewCommand sets this, and nothing clears it, so it shows whether the session has
    /// started a command.
    /// </summary>
    private CommandHeaderBase m_CurrentCommandHeader;
    /// <summary>
    /// Holds the current command's chunks in arrival order; only Position 0 is rejected for
    /// continuations, so no other ordering is checked here.
    /// </summary>
    private IList<Chunk> m_ReceivedChunks;

    private static readonly ILog s_Log = LogManager.GetLogger(typeof (TxpExecutionService));

    /// <summary>
    /// ITX execution service. Executes ITX command details.
    /// </summary>
    /// <param name="command">ITX command details.</param>
    /// <returns></returns>
    public TxpExecutionServiceResult Execute(TxpExecutionServiceCommand command)
    {
      TxpExecutionServiceResult txpExcecutionResult = new TxpExecutionServiceResult();
      try
      {
        if (command == null)
        {
          throw new ArgumentNullException("command");
        }

        switch (command.CommandType)
        {
          case OperationTypeEnum.NewCommand:
            if (command.CommandHeader != null)
            {
              m_CurrentCommandHeader = command.CommandHeader;
            }
            else
            {
              throw new InvalidOperationException(string.Format("CommandHeader must be set for {0}", command.CommandType));
            }

            // Replacing the list drops the chunks of any earlier command in this session.
            m_ReceivedChunks = new List<Chunk>
            {
              command.CommandData
            };
            break;
          case OperationTypeEnum.CommandContinuation:
            if (m_CurrentCommandHeader == null)
            {
              throw new InvalidOperationException("Wrong command order. Init session with a command of " + OperationTypeEnum.NewCommand);
            }
            else
            {
              if (command.CommandData != null)
              {
                // Position 0 marks the start of a command, so a continuation chunk there is
                // refused.
                if (command.CommandData.Position == 0)
                {
                  throw new InvalidOperationException("Chunk part does not match to command of " + OperationTypeEnum.CommandContinuation);
                }
                else
                {
                  m_ReceivedChunks.Add(command.CommandData);
                }
              }
              else
              {
                throw new InvalidOperationException("CommandData must be set for " + command.CommandType);
              }
            }
            break;
        }

        // A command sent in three chunks gets an empty result on the first two calls and the
        // dispatcher's result on the third. If the list already ends with a last chunk, a later
        // call that adds nothing runs the command again.
        if (m_ReceivedChunks != null && m_ReceivedChunks.Count > 0 && m_ReceivedChunks.Last() != null && m_ReceivedChunks.Last().IsLast)
        {
          byte[] byteArray = ChunkUtil.CombineChunksToByteArray(m_ReceivedChunks);
          txpExcecutionResult = TxpExecutionCommandDispatcher.Execute(m_CurrentCommandHeader, byteArray);
        }
      }
      catch (Exception ex)
      {
        s_Log.Error("error in txp execution service", ex);
        // A null command raises ArgumentNullException, which matches no case below, so it keeps
        // -1; the InvalidOperationExceptions thrown above map to 2.
        int statusCode = -1;
        switch (ex)
        {
          case ItemAlreadyChangedException e:
            statusCode = 3;
            break;
          case NotImplementedException e:
            statusCode = 2;
            break;
          case NullReferenceException e:
            statusCode = 2;
            break;
          case InvalidOperationException e:
            statusCode = 2;
            break;
          case DataVaultServiceFacadeCreationFailedException e:
            statusCode = 5;
            break;
        }

        // If the failure happens before dispatch, the result is still the empty one built at the
        // start, so it carries only the fault.
        txpExcecutionResult.SetToError(new TxpExecutionServiceFault(ex.Message, statusCode), null);
      }


      return txpExcecutionResult;
    }
  }
}
