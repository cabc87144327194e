/*
 * Client-side entry point for asking the console scheduler service to copy one item to one or many
 * targets. Callers get an instance through New and use the explicit IConsoleSchedulerClient Copy
 * methods. Each call builds a fresh ConsoleScheduler proxy for the local server address, opens it,
 * performs the copy and closes it. Any of the listed communication failures ends in one
 * CreateCopyTaskFailedException, and a proxy that was not closed normally is aborted.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Contracts.Data;
    using Mivotor.Common.Utilities;
    using Exceptions;

    public class ConsoleSchedulerAccess : BaseSchedulerAccessBase, IConsoleSchedulerClient
    {
        /// <summary>
        /// The private constructor means instances are only created through New.
        /// </summary>
        private ConsoleSchedulerAccess() { }

        public static ConsoleSchedulerAccess New()
        {
            return new ConsoleSchedulerAccess();
        }

        void IConsoleSchedulerClient.Copy(Uri sourceUri, Uri targetUri)
        {
            CreateCopy(sourceUri, targetUri);
        }

        void IConsoleSchedulerClient.Copy(Uri sourceUri, Uri[] targetUris)
        {
            CreateCopy(sourceUri, targetUris);
        }

        private void CreateCopy(Uri sourceUri, Uri targetUri)
        {
            // success becomes true only after Close returns; any swallowed exception leaves it
            // false, which leads to the throw after the finally block.
            bool success = false;
            ConsoleScheduler schedulerClient = null;
            try
            {
                schedulerClient = GetConsoleScheduler();
                schedulerClient.Open();
                schedulerClient.Copy(sourceUri, targetUri);
                schedulerClient.Close();
                // Clearing the reference after a successful Close stops finally from aborting a
                // closed proxy; if GetConsoleScheduler, Open, Copy or Close throws, the reference
                // is still set (or null if creation failed) and finally decides accordingly.
                schedulerClient = null;
                success = true;
            }
            catch (ConsoleTcpAddressException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (EndpointNotFoundException)
            {
            }
            catch (CommunicationException)
            {
            }
            finally
            {
                if (schedulerClient != null)
                {
                    schedulerClient.Abort();
                }
            }
            if (!success)
            {
                // The caught exception is not passed on; the caller sees only the source and
                // target URIs.
                throw new CreateCopyTaskFailedException(sourceUri, targetUri);
            }
        }

        /// <summary>
        /// Same open, copy, close and abort sequence as the single-target overload, with the
        /// failure exception carrying the whole target array.
        /// </summary>
        private void CreateCopy(Uri sourceUri, Uri[] targetUris)
        {
            bool success = false;
            ConsoleScheduler schedulerClient = null;
            try
            {
                schedulerClient = GetConsoleScheduler();
                schedulerClient.Open();
                schedulerClient.Copy(sourceUri, targetUris);
                schedulerClient.Close();
                schedulerClient = null;
                success = true;
            }
            catch (ConsoleTcpAddressException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (EndpointNotFoundException)
            {
            }
            catch (CommunicationException)
            {
            }
            finally
            {
                if (schedulerClient != null)
                {
                    schedulerClient.Abort();
                }
            }
            if (!success)
            {
                throw new CreateCopyTaskFailedException(sourceUri, targetUris);
            }
        }

        /// <summary>
        /// Throws ConsoleTcpAddressException when no address is resolved; since CreateCopy catches
        /// that type, the caller receives CreateCopyTaskFailedException.
        /// </summary>
        private ConsoleScheduler GetConsoleScheduler()
        {
            var tcpUri = GetServerAddress();
            if (null != tcpUri)
            {
                Binding binding = GetBinding(tcpUri);
                var endpointAddress = GetEndpointAddress(tcpUri);
                var consoleScheduler = new ConsoleScheduler(binding, endpointAddress);

                return consoleScheduler;
            }
            throw new ConsoleTcpAddressException("Console Tcp Address must not be null.");
        }

        private Uri GetServerAddress()
        {
            // The address is resolved again on every call and stored in the static ServerUrl, so
            // all instances share the last resolved value.
            ServerUrl = GetLocalServerUrl(SchedulerClient.Default.consoleAddressExtension, false);
            return ServerUrl;
        }

        private static Uri ServerUrl { get; set; }
    }
}
