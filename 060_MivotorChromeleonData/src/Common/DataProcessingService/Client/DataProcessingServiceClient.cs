/*
 * Wraps a WCF channel to the data processing service: each operation sends one command object
 * through ExecuteCommandAsync and casts the response to the expected result type, which yields
 * null when the response is of another type. BuildChromatograms keeps requesting follow-up chunks
 * keyed by the previous response's ResultId, merges them into one result and reports progress as
 * it goes. The static Create methods build the binding and endpoint address from a client
 * transport security strategy, add protobuf serialization to the endpoint, and apply a certificate
 * where the strategy requires one.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.DataProcessing;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common.WcfHosts;
using System.ServiceModel.Description;
using ProtoBuf.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Mivotor.Chromeleon.Data.Common.DataProcessingService.Client
{
    /// <summary>
    /// Provides a strongly-typed interface to the DataProcessingService.
    /// </summary>
    public class DataProcessingServiceClient
        : ClientBase<IDataProcessingService>
        , IDataProcessingServiceClient
    {
        private DataProcessingServiceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public async Task<BuildChromatogramsResult> BuildChromatograms(BuildChromatogramsCommand command, CancellationToken cancellationToken, Action<int> updateProgress = null)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var aggregatedResults = new BuildChromatogramsResult();

            // The first request sends the caller's full command; every later request carries only
            // the ResultId of the previous response, and the loop runs while that ID is non-empty.
            var result = await this.Channel.ExecuteCommandAsync(command);

            // Holds the last count reported, so the callback fires only when the completed
            // injection count grows; for example, counts 3, 3, 5 across chunks report 3 and then
            // 5.
            int fromPrevious = 0;
            while (result != null && result.ResultId != Guid.Empty)
            {
                var partialResult = result as BuildChromatogramsResult;
                aggregatedResults.AddResult(partialResult);
                var nextCommand = new BuildChromatogramsCommand(result.ResultId);
                // Cancellation is only checked between chunks. When it is set, the service is
                // asked to cancel using the pending ResultId and the loop exits, so the final
                // chunk is never fetched and the partial aggregate is returned.
                if (cancellationToken.IsCancellationRequested) // Check In situ Cancellation
                {
                    this.Channel.CancelCommand(nextCommand);
                    break;
                }

                if (updateProgress != null && aggregatedResults.CompletedInjectionCount > fromPrevious)
                {
                    updateProgress(aggregatedResults.CompletedInjectionCount);
                    fromPrevious = aggregatedResults.CompletedInjectionCount;
                }
                result = await this.Channel.ExecuteCommandAsync(nextCommand);

            }
            // The final result carries an empty result ID
            if (result != null && result.ResultId == Guid.Empty)
            {
                var lastResult = result as BuildChromatogramsResult;
                aggregatedResults.AddResult(lastResult);
            }

            return aggregatedResults;
        }

        public async Task<ValidateParametersResult> ValidateParameters(ValidateParametersCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var response = await this.Channel.ExecuteCommandAsync(command);
            return response as ValidateParametersResult;
        }

        public async Task<IntactProteinDeconvolutionProcessingResults> ProcessIntactDeconvolution(IntactProteinDeconvolutionCommand command, CancellationToken cancellationToken)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // Cancellation is checked once, before sending: an already-cancelled token cancels the
            // command on the service and returns null without executing it, and the token is not
            // observed during the await.
            if (cancellationToken.IsCancellationRequested)
            {
                this.Channel.CancelCommand(command);
                return null;
            }
            var response = await this.Channel.ExecuteCommandAsync(command);
            return response as IntactProteinDeconvolutionProcessingResults;
        }

        public async Task<GetSourceSpectrumResult> GetSourceSpectrum(GetSourceSpectrumCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var response = await this.Channel.ExecuteCommandAsync(command);
            return response as GetSourceSpectrumResult;
        }

        public async Task<GetResolutionAt400Result> GetResolutionAt400(GetResolutionAt400Command command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var response = await this.Channel.ExecuteCommandAsync(command);
            return response as GetResolutionAt400Result;
        }

        public async Task<NonTargetedMSProcessingResult> ProcessSieve(NonTargetedMSProcessingCommand command, CancellationToken cancellationToken)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // Same single pre-send cancellation check as ProcessIntactDeconvolution, returning
            // null when the token is already cancelled.
            if (cancellationToken.IsCancellationRequested)
            {
                this.Channel.CancelCommand(command);
                return null;
            }
            var response = await this.Channel.ExecuteCommandAsync(command);
            return response as NonTargetedMSProcessingResult;
        }

        /// <summary>
        /// Creates a new instance of <see cref="DataProcessingServiceClient"/>
        /// </summary>
        public static DataProcessingServiceClient Create()
        {
            return Create(null);
        }

        /// <summary>
        /// Creates a new instance of <see cref="DataProcessingServiceClient"/>
        /// </summary>
        /// <param name="serverHostName">Name of the server to which to connect.</param>
        public static DataProcessingServiceClient Create(string serverHostName)
        {
            // A null, empty or whitespace host name selects the parameterless input; any other
            // value is passed through to the input.
            ITransportSecurityStrategyParameters input;
            if (string.IsNullOrWhiteSpace(serverHostName))
            {
                input = new DataProcessingTransportSecurityInput();
            }
            else
            {
                input = new DataProcessingTransportSecurityInput(serverHostName);
            }
            var factory = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
            var strategy = factory.CreateClientStrategy(input);
            ITransportSecurityContext<IDataProcessingService> context = new TransportSecurityContext<IDataProcessingService>(strategy);
            var binding = context.GetBinding();
            var address = context.GetEndPointAddress(binding.Scheme);

            // When the strategy yields no endpoint address, null is returned instead of a client,
            // so callers of Create must check the result for null.
            if (null == address)
            {
                return null;
            }

            var retVal = new DataProcessingServiceClient(binding, address);
            // ProtoEndpointBehavior switches the endpoint's serialization to protobuf-net for the
            // command and result contracts.
            retVal.Endpoint.Behaviors.Add(new ProtoEndpointBehavior());

            // Applied after construction because it needs both the binding and the client
            // instance.
            context.ApplyCertificateIfRequired(binding, retVal);

            return retVal;

        }
    }
}
