/*
 * Sends TxP creation requests to a remote WCF service. Each public operation checks its argument,
 * splits a Uri or TransactionPackage into chunks with ChunkUtil, builds a command header and hands
 * both to ExecuteChunkedCommand. That method sends the header with the first chunk as a Start
 * command, then sends each later chunk as AddData, and repeats the final send while the service
 * answers Continue. Create builds the binding, endpoint and certificate from a transport security
 * strategy, and returns null when no endpoint matches the binding scheme. SetRedirectInfo also
 * rebuilds and deserializes its chunks locally before anything goes over the wire.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ProtoBuf.ServiceModel;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Common;
using JetBrains.Annotations;
using log4net;
using Mivotor.Chromeleon.Common.TxpCreation.Services;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.TxpCreation.Client
{
   public class TxpCreationServiceClient : ClientBase<ITxpCreationService>, ITxpCreationServiceClient
   {
      private static readonly ILog s_Log =
         LogManager.GetLogger( typeof(TxpCreationServiceClient) );

      [UsedImplicitly] private IDataVaultLoadBalancer m_DataVaultLoadBalancer;

      private TxpCreationServiceClient( Binding         binding,
                                        EndpointAddress remoteAddress,
                                        IDataVaultLoadBalancer balancer = null )
         : base( binding, remoteAddress )
      {
         m_DataVaultLoadBalancer = balancer;
      }

      /// <summary>
      /// Holds the balancer's CurrentLoadBalancer as it was when Create ran; it is not refreshed
      /// later.
      /// </summary>
      public LoadBalancer LoadBalancerInUse { get; private set; }

      private TxpCreationServiceResult ExecuteCommand( TxpCreationServiceCommand command )
      {
         // Each call is one synchronous round trip through the ClientBase channel.
         return Channel.ExecuteCommand( command );
      }

      private TxpCreationServiceResult ExecuteChunkedCommand( CommandHeaderBase    commandHeader,
                                                              IList<Chunk> chunks )
      {
         var result = new TxpCreationServiceResult();
         result.SetToError( new TxpCreationServiceFault(
                                ErrorMessages.TxpCreationServiceClient_ExecuteChunkedCommand_Not_implemented_ ) );

         // The header is sent only once, with chunk 0 in the Start command. An empty chunk list
         // throws on chunks[0] before anything is sent.
         var chunkNumber = 0;

         var command = new TxpCreationServiceCommand( commandHeader, OperationTypeEnum.Start )
         {
            CommandData = chunks[ chunkNumber ]
         };
         chunkNumber++;

         result = ExecuteCommand( command );

         // A failed Start stops the method before any data chunk is sent.
         if( result.ResultType == OperationResultTypeEnum.Error )
         {
            return result;
         }

         while( chunkNumber < chunks.Count )
         {
            // Data chunks are sent with a null header, so the header reaches the service only
            // through Start.
            command = new TxpCreationServiceCommand( null, OperationTypeEnum.AddData )
            {
               CommandData = chunks[ chunkNumber ]
            };
            result      = ExecuteCommand( command );
            chunkNumber = chunkNumber + 1;

            // After the last chunk, the same command is re-sent until the result is no longer
            // Continue. For example, with three chunks the calls are Start(chunk 0), AddData(chunk
            // 1), then AddData(chunk 2) repeated while the result is Continue. With a single chunk
            // this loop never runs, so a Continue result from Start is returned as is.
            if( command.CommandData.IsLast )
            {
               while( result.ResultType == OperationResultTypeEnum.Continue )
               {
                  result = ExecuteCommand( command );

                  if( result.ResultType == OperationResultTypeEnum.Error )
                  {
                     return result;
                  }
               }
            }
            else if( result.ResultType == OperationResultTypeEnum.Error )
            {
               break;
            }
         }

         return result;
      }

      internal static TxpCreationServiceClient Create(IDataVaultLoadBalancer loadBalancer)
      {
         ITransportSecurityStrategyParameters parameters = new TxpCreationServiceTransportSecurityInput( loadBalancer );
         ITransportSecurityStrategyFactory transportSecurityFactory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
         TransportSecurityStrategy strategy = transportSecurityFactory.CreateClientStrategy( parameters );

         ITransportSecurityContext<ITxpCreationService> transportSecurityContext = new TransportSecurityContext<ITxpCreationService>( strategy );

         // The strategy chooses the binding, and the endpoint address is looked up by that
         // binding's scheme.
         Binding binding = transportSecurityContext.GetBinding();
         var endpointAddress = transportSecurityContext.GetEndPointAddress( binding.Scheme );

         if( null == endpointAddress )
         {
            // Means that we can't connect to the server via this binding.
            return null;
         }

         var result = new TxpCreationServiceClient( binding, endpointAddress, loadBalancer )
            {
               LoadBalancerInUse = loadBalancer.CurrentLoadBalancer
            };

         // Makes this endpoint use protobuf-net serialization. It is added before the channel is
         // first used.
         result.Endpoint.Behaviors.Add( new ProtoEndpointBehavior() );
         transportSecurityContext.ApplyCertificateIfRequired( binding, result );

         if( s_Log.IsDebugEnabled )
         {
            s_Log.Debug( string.Format( "TxP creation client uses: '{0}'", endpointAddress.Uri ) );
         }

         return result;
      }

      public TxpCreationServiceResult RequestTxp( Uri sequenceUri, Uri controllerUri )
      {
         if( null == sequenceUri )
         {
            throw new ArgumentNullException( "sequenceUri" );
         }

         // The sequence Uri is always chunked in binary form. controllerUri is not checked and may
         // be null.
         var chunks = ChunkUtil.CreateDataChunks( sequenceUri, "Bad sequence Uri", true );
         var commandHeader = new RequestTxpCommand
                             {
                                IsUsingBinarySerializedChunks = true,
                                SequenceUrl                   = sequenceUri,
                                ControllerUrl                 = controllerUri
                             };

         return ExecuteChunkedCommand( commandHeader, chunks );
      }

      public TxpCreationServiceResult SetRedirectInfo( TransactionPackage txp, Uri url, bool useBinary )
      {
         if( null == txp )
         {
            throw new ArgumentNullException( "txp" );
         }

         var stopWatch = new Stopwatch();
         stopWatch.Start();

         // The elapsed-time logs let slow chunking or a slow preflight step be seen at debug
         // level.
         var chunks = ChunkUtil.CreateDataChunks( txp, ErrorMessages.TxpCreationServiceClient_SetRedirectInfo_Empty_byte_array_of_transaction_log_record_, useBinary );
         s_Log.DebugFormat( "CreateDataChunks - elapsed time, {0}", stopWatch.ElapsedMilliseconds );

         stopWatch.Restart();
         // Throws if the chunks do not rebuild into a readable TransactionPackage, so a bad
         // payload is never sent.
         PreflightCheck( chunks, useBinary );
         s_Log.DebugFormat( "PreflightCheck - elapsed time, {0}", stopWatch.ElapsedMilliseconds );

         // The header carries the chunk count and the serialization mode the service needs to
         // reassemble the data.
         var commandHeader = new SetRedirectInfoCommand( useBinary, url, chunks.Count );

         return ExecuteChunkedCommand( commandHeader, chunks );
      }

      private static void PreflightCheck( ICollection<Chunk> chunks, bool useBinary )
      {
         try
         {
            // Treats every chunk except the last as being the size of the first. For chunks of
            // 100, 100 and 40 bytes this gives 2*100 + 40 = 240. Each chunk is copied to its own
            // Position within that buffer. An empty collection makes First() throw, and that
            // exception is wrapped below.
            var lengthWithoutLast = ( chunks.Count - 1 ) * chunks.First().Bytes.Length;
            var actualLength = lengthWithoutLast + chunks.Last().Bytes.Length;
            var byteArray = new byte[ actualLength ];

            foreach( var chunk in chunks )
            {
               Buffer.BlockCopy( chunk.Bytes, 0, byteArray, ( int ) chunk.Position, chunk.Bytes.Length );
            }
            try
            {
               using( var memStream = new System.IO.MemoryStream( byteArray ) )
               {
                  // The deserialized object is thrown away; only the fact that it reads without
                  // error matters.
                  SerializationHelper.ReadFromStream<TransactionPackage>( memStream, useBinary );
               }
            }
            catch( Exception ex )
            {
               // Logs the binary flag and a hex dump of the rebuilt bytes, then rethrows to the
               // outer handler.
               s_Log.Error( useBinary + "Byte array " + ByteArrayToString( byteArray ), ex );
               throw;
            }
         }
         catch( Exception ex )
         {
            // Every failure, including a sizing or copy error, reaches callers as a general
            // Exception with the original as its inner exception.
            throw new Exception( "Preflight check failed", ex );
         }
      }

      private static string ByteArrayToString(byte[] ba)
      {
        // Writes two lowercase hex digits per byte, so byte 0x0A becomes "0a".
        var hex = new System.Text.StringBuilder(ba.Length * 2);
        foreach (byte b in ba)

        hex.AppendFormat("{0:x2}", b);
     
        return hex.ToString();
      }

      public TxpCreationServiceResult CleanupXVaultSequence( Uri xVaultSequenceUri )
      {
         // Uses the normal removal rather than the failed-download variant.
         return CleanupXVaultSequence( xVaultSequenceUri, false );
      }

      public TxpCreationServiceResult CleanupXVaultSequence( Uri xVaultSequenceUri, bool isFailedDownload )
      {
         if( null == xVaultSequenceUri )
         {
            throw new ArgumentNullException( "xVaultSequenceUri" );
         }

         var chunks = ChunkUtil.CreateDataChunks( xVaultSequenceUri, ErrorMessages.TxpCreationServiceClient_CleanupXVaultSequence_Bad_xVault_sequence_Uri, true );

         // The flag selects which removal command is sent; both kinds use binary-serialized
         // chunks, to match the binary chunking above.
         CommandHeaderBase commandHeader = isFailedDownload ? new RemoveDownloadedXVaultSequenceCommand()
                                                              {
                                                                 IsUsingBinarySerializedChunks = true,
                                                              }
                                                            : new RemoveXVaultSequenceCommand()
                                                              {
                                                                 IsUsingBinarySerializedChunks = true,
                                                              };

         return ExecuteChunkedCommand( commandHeader, chunks );
      }
   }
}
