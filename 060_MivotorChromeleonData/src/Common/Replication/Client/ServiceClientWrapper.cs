/*
 * Wraps a WCF ClientBase proxy so callers can reach its channel and shut it down without close
 * failures escaping. ServiceClientFactory builds wrappers either from endpoint configuration or
 * from an explicit binding and address. InvokeMethod creates a wrapper, runs one call against its
 * channel, then disposes it, which closes or aborts the connection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    public class ServiceClientWrapper<TChannel> : ClientBase<TChannel>, IDisposable where TChannel : class
    {
        public ServiceClientWrapper()
        {
        }

        public ServiceClientWrapper(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public TChannel Client
        {
            get { return Channel; }
        }

        /// <summary>
        /// Goes through Dispose rather than the base Close, so a failing close ends in Abort
        /// instead of reaching the caller as a communication error or timeout.
        /// </summary>
        public void Close()
        {
            ((IDisposable) this).Dispose();
        }

        /// <summary>
        /// Lets a wrapper be passed wherever the channel interface is expected; a null wrapper
        /// throws NullReferenceException here.
        /// </summary>
        public static implicit operator TChannel(ServiceClientWrapper<TChannel> value)
        {
            return value.Client;
        }

        /// <summary>
        /// Closes only when the state is not already Closed. A close that fails with a
        /// CommunicationException or TimeoutException, as on a faulted channel, is aborted and
        /// swallowed; any other exception aborts the channel and is rethrown.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (State != CommunicationState.Closed)
                {
                    base.Close();
                }
            }
            catch (CommunicationException)
            {
                Abort();
            }
            catch (TimeoutException)
            {
                Abort();
            }
            catch (Exception)
            {
                Abort();
                throw;
            }
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public static class ServiceClientFactory
    {
        public static ServiceClientWrapper<TChannel> CreateAndWrap<TChannel>() where TChannel : class
        {
            return new ServiceClientWrapper<TChannel>();
        }

        public static ServiceClientWrapper<TChannel> CreateAndWrap<TChannel>(Binding binding,
            EndpointAddress remoteAddress)
            where TChannel : class
        {
            return new ServiceClientWrapper<TChannel>(binding, remoteAddress);
        }

        public static void InvokeMethod<TChannel>(Action<TChannel> invocation,
            Func<ServiceClientWrapper<TChannel>> initializer) where TChannel : class
        {
            if (invocation == null) throw new ArgumentNullException("invocation");
            // A null initializer falls back to the parameterless constructor, which takes binding
            // and address from the endpoint configuration.
            Func<ServiceClientWrapper<TChannel>> wrapperMaker =
                initializer ?? (() => CreateAndWrap<TChannel>());
            // The using block disposes the wrapper even when the invocation throws, so the
            // connection is closed or aborted on every path.
            using (ServiceClientWrapper<TChannel> wrapper = wrapperMaker())
            {
                invocation(wrapper.Client);
            }
        }

        public static TResult InvokeMethod<TChannel, TResult>(Func<TChannel, TResult> invocation,
            Func<ServiceClientWrapper<TChannel>> initializer) where TChannel : class
        {
            if (invocation == null) throw new ArgumentNullException("invocation");
            Func<ServiceClientWrapper<TChannel>> wrapperMaker =
                initializer ?? (() => CreateAndWrap<TChannel>());
            using (ServiceClientWrapper<TChannel> wrapper = wrapperMaker())
            {
                return invocation(wrapper.Client);
            }
        }
    }
}
