/*
 * Common base for client strategies that hold one ITransportSecurityStrategyParameters and forward
 * OriginalAddress and IsSupportedScheme to it, so subclasses only choose the binding creator.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
    internal abstract class TransportSecurityStrategyBase : TransportSecurityStrategy
    {
        protected readonly ITransportSecurityStrategyParameters StrategyParameters;

        protected TransportSecurityStrategyBase(ITransportSecurityStrategyParameters strategyParameters)
        {
            // Validated before it is stored, so an instance is never built around parameters that
            // the factory rejects.
            TransportSecurityStrategyFactory.ValidateStrategyInputParameter(strategyParameters);

            StrategyParameters = strategyParameters;
        }

        public override string OriginalAddress
        {
            get
            {
                return StrategyParameters.OriginalAddress;
            }
        }

        public override bool IsSupportedScheme(string scheme)
        {
            return StrategyParameters.IsSupportedScheme(scheme);
        }
    }
}
