/*
 * WCF duplex service that lets a client register or drop its callback channel with the shared
 * event dispatcher, so that it gets events for a named instrument. Both operations first fetch the
 * dispatcher, which fails while the instrument controller is starting or stopping. Any failure is
 * logged, except during unit tests, and rethrown to the client as a typed fault carrying all error
 * messages.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using Mivotor.InstrumentServerInterfaces;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// With UseSynchronizationContext false, WCF does not marshal calls onto a captured
    /// synchronization context.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false)]
    class WcfInstrumentDxControl : IWcfInstrumentDxControl
    {
        /// <summary>The log for this class</summary> 
        private static readonly log4net.ILog sm_Log = log4net.LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName(typeof(WcfInstrumentDxControl)));

        public int InterfaceVersion()
        {
            return 1;
        }

        public string Subscribe(SubscriptionParameters parameters)
        {
            try
            {
                OperationContext ctx = OperationContext.Current;
                // The dispatcher is fetched before the null check, so a null argument during
                // startup or shutdown reports the starting-or-stopping error instead of
                // ArgumentNullException.
                EventMessageDispatcher dispatcher = GetEventMessageDispatcher();

                if (parameters == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                // Callback channel is the connection with the client
                var callbackChannel = ctx.GetCallbackChannel<IWcfInstrumentDxControlCallback>();

                // The caller's channel is registered under the instrument name.
                dispatcher.AddSubscriber(parameters.InstrumentName, callbackChannel);
            }
            catch (System.Exception e)
            {
                var faultMsg = InstrumentServerException.AllErrorMessages(e);
                var fault = new InstrumentServerFault(faultMsg);

                // Logging is skipped under unit tests, but the fault is still thrown.
                if (!InstrumentData.ExecutingUnitTests)
                {
                    sm_Log.Error(e.Message, e);
                }

                // Expose the exception as a fault to the client
                throw new FaultException<InstrumentServerFault>(fault, faultMsg);
            }

            // Success always returns null; no subscription token is issued.
            return null;
        }

        public bool Unsubscribe(UnsubscriptionParameters parameters)
        {
            bool ret = false;

            try
            {
                OperationContext ctx = OperationContext.Current;
                EventMessageDispatcher dispatcher = GetEventMessageDispatcher();

                if (parameters == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                var callbackChannel = ctx.GetCallbackChannel<IWcfInstrumentDxControlCallback>();
                // The removal is found by the caller's callback channel alone, and its result
                // comes from RemoveSubscriber.
                ret = dispatcher.RemoveSubscriber(callbackChannel);
            }
            catch (Exception e)
            {
                String faultMsg = InstrumentServerException.AllErrorMessages(e);
                InstrumentServerFault fault = new InstrumentServerFault(faultMsg);

                if (!InstrumentData.ExecutingUnitTests)
                {
                    sm_Log.Error(e.Message, e);
                }

                // Expose the exception as a fault to the client
                throw new FaultException<InstrumentServerFault>(fault, faultMsg);
            }

            return ret;
        }

        private static EventMessageDispatcher GetEventMessageDispatcher()
        {
            // A null singleton is read as the controller starting or stopping.
            var dispatcher = EventMessageDispatcher.Instance;
            if (dispatcher == null)
            {
                string strFmt = Properties.Resources.ErrorInstrumentControllerStartingOrStopping;
                throw new InstrumentServerException(strFmt);
            }

            return dispatcher;
        }
    }
}
