/*
 * Runs a caller-supplied block of code against a WCF client channel for service contract T,
 * retrying up to five times on communication failures. Each attempt either uses the channel given
 * to the constructor or builds a new one from Address, the fixed licensing path, a certificate
 * identity and the binding from the ChannelFactory property. After the block succeeds the channel
 * is closed; after a retryable exception it is aborted and the thread sleeps for a growing delay.
 * Exceptions of other types are rethrown at once. Running out of retries throws a LicenseException
 * wrapping the last error.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Threading;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Utilities
{
    internal class Service<T> where T : class
    {
        #region Constants

        /// <summary>
        /// Attempts per call; it is also the count quoted in the final error log.
        /// </summary>
        internal const int MAX_RETRIES = 5;
        /// <summary>
        /// Base delay: attempt n, counted from 0, sleeps MILLISECONDS_TO_SLEEP * (n + 1), so five
        /// failures sleep 1, 2, 3, 4 and 5 seconds, 15 seconds in all.
        /// </summary>
        internal const int MILLISECONDS_TO_SLEEP = 1000;

        #endregion Constants

        #region Constructors

        /// <summary>
        /// A channel passed here is used by every attempt instead of one built from Address; it
        /// must also implement IClientChannel, because it is cast to that type.
        /// </summary>
        public Service(T channel = null)
        {
            m_UnitTestChannel = channel;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Base URI of the service; only its scheme, host and port are kept, because
        /// PerformChannelCall replaces the path.
        /// </summary>
        internal string Address;
        internal T m_UnitTestChannel;
        /// <summary>
        /// Set on the channel's OperationTimeout before each attempt; 60 seconds unless changed.
        /// </summary>
        internal TimeSpan OperationTimeout = new TimeSpan(0, 0, 60);

        #endregion Fields

        #region External Call

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Service<T>));

        /// <remarks>
        /// Do not return IClientChannel to the caller. The client could call close on the channel
        /// and generate faulted exceptions. Only the <c>codeBlock</c> may knows about timeouts
        /// and exceptions that should be retried. 
        /// </remarks>
        public void PerformOneWayChannelCall(UseOneWayServiceDelegate<T> codeBlock)
        {
            // Wraps the void block in one that returns true, so it goes through the same retry
            // path.
            this.PerformChannelCall(proxy => { codeBlock.Invoke(proxy); return true; });
        }

        /// <remarks>
        /// Do not return IClientChannel to the caller. The client could call close on the channel
        /// and generate faulted exceptions. Only the <c>codeBlock</c> may knows about timeouts
        /// and exceptions that should be retried. 
        /// </remarks>
        public TResult PerformChannelCall<TResult>(UseServiceDelegate<T, TResult> codeBlock)
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat(
                    "PerformChannelCall for {0}",
                    codeBlock.GetMethodInfo().Name);
            }

            // success stays false if every attempt fails; exception holds the last retryable error
            // for the final LicenseException.
            bool success = false;
            TResult result = default(TResult);

            Exception exception = null;

            IClientChannel channel = null;
            for (int counter = 0; counter < MAX_RETRIES; counter++)
            {
                if (m_UnitTestChannel != null)
                    channel = (IClientChannel)m_UnitTestChannel;
                else
                {
                    // Any path in Address is replaced by the fixed licensing endpoint path.
                    var builder = new UriBuilder(Address) { Path = "/Chromeleon/Licensing/V2" };
                    string address = builder.ToString();
                    s_Logger.DebugFormat("Channel connect to: {0}", address);

                    // The endpoint identity is built from the same certificate that the channel
                    // factory is given.
                    EndpointIdentity identity = EndpointIdentity.CreateX509CertificateIdentity(LicenseUtilities.Certificate);
                    var endpoint = new EndpointAddress(new Uri(address), identity);
                    var proxy = m_UnitTestChannel ?? ChannelFactory.CreateChannel(endpoint);
                    channel = (IClientChannel)proxy;
                    s_Logger.DebugFormat("Channel created successfully");
                }

                if (channel != null)
                {
                    s_Logger.DebugFormat("Defining channel operation timeout: {0}", OperationTimeout);
                    channel.OperationTimeout = OperationTimeout;

                    try
                    {
                        result = codeBlock.Invoke((T)channel);
                        // Close runs only after the block has returned; if Close itself throws,
                        // the catch clauses below treat it like a failure of the block.
                        channel.Close();
                        s_Logger.DebugFormat("Channel closed successfully");
                        success = true;
                    }
                    catch (FaultException fex)
                    {
                        // FaultException, ChannelTerminatedException, EndpointNotFoundException
                        // and ServerTooBusyException derive from CommunicationException, so they
                        // must be caught before the general CommunicationException clause;
                        // TimeoutException is a separate retryable case.
                        s_Logger.Debug("FaultException:", fex);
                        exception = fex;
                        // Abort rather than Close, because a channel that has failed may be
                        // faulted, and Close on a faulted channel throws.
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (ChannelTerminatedException tex)
                    {
                        s_Logger.Error("ChannelTerminatedException:", tex);
                        exception = tex;
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (EndpointNotFoundException enfEx)
                    {
                        s_Logger.Error("EndpointNotFoundException:", enfEx);
                        exception = enfEx;
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (ServerTooBusyException stbEx)
                    {
                        s_Logger.Error("ServerTooBusyException:", stbEx);
                        exception = stbEx;
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (TimeoutException tEx)
                    {
                        s_Logger.Error("TimeoutException:", tEx);
                        exception = tEx;
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (CommunicationException cEx)
                    {
                        s_Logger.Error("CommunicationException:", cEx);
                        exception = cEx;
                        channel.Abort();
                        // keep retry
                        Thread.Sleep(MILLISECONDS_TO_SLEEP * (counter + 1));
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception ends the call at once without a retry; the channel
                        // is aborted and the original exception propagates.
                        s_Logger.Error("Exception:", ex);
                        channel.Abort();
                        throw;
                    }

                    // Reached only after a success, and leaves the retry loop.
                    break;
                }
            }

            // Returns the result after a success, and also when no retryable exception was ever
            // recorded.
            if (success || exception == null)
                return result;

            // Aborts the last channel once more before reporting the failure.
            if (channel != null)
                channel.Abort();

            s_Logger.Error("WCF call failed after 5 retries.", exception);
            // The last retryable exception becomes the inner exception of a LicenseException of
            // type CommunicationException.
            throw new LicenseException(LicenseExceptionType.CommunicationException, exception);
        }

        /// <summary>
        /// Returns Channel Factory depending on the current service object type.
        /// </summary>
        private static ChannelFactory<T> ChannelFactory
        {
            // Builds a new factory on each access, using the binding from LicenseConstants and
            // passing the license certificate to SetCertificate.
            get
            {
                ChannelFactory<T> channelFactory = new ChannelFactory<T>(LicenseConstants.GetBinding());
                channelFactory.SetCertificate(LicenseUtilities.Certificate);
                return channelFactory;
            }
        }

        #endregion External Call
    }
}
