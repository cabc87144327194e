using System;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    ///  Helper functions to simplify common WCF service host setup tasks.
    /// </summary>
    public static class ServiceHostHelper
    {
        /// <summary>
        /// Configures service throttling.
        /// </summary>
        /// <param name="serviceHost">The service host.</param>
        /// <param name="maxConcurrentCalls">The maximum number of concurrent calls.</param>
        /// <param name="maxConcurrentInstances">The maximum number of concurrent instances.</param>
        /// <param name="maxConcurrentSessions">The maximum number of concurrent sessions.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="serviceHost"/> is null.</exception>
        public static void SetThrottling(this ServiceHostBase serviceHost, int maxConcurrentCalls, int maxConcurrentInstances, int maxConcurrentSessions)
        {
            if (serviceHost == null)
            {
                throw new ArgumentNullException("serviceHost");
            }
            // Reuse a throttling behavior already in the description so the host never holds two
            // of the same behavior type, which WCF rejects when opening.
            ServiceThrottlingBehavior throttleBehavior = serviceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttleBehavior == null)
            {
                // Values are copied as given with no range check; WCF validates them when the
                // properties are set.
                throttleBehavior = 
                    new ServiceThrottlingBehavior()
                    {
                        MaxConcurrentCalls = maxConcurrentCalls,
                        MaxConcurrentInstances = maxConcurrentInstances,
                        MaxConcurrentSessions = maxConcurrentSessions
                    };
                serviceHost.Description.Behaviors.Add(throttleBehavior);
            }
            else
            {
                // An existing behavior is overwritten in place, so the last call wins over any
                // configuration-file values.
                throttleBehavior.MaxConcurrentCalls = maxConcurrentCalls;
                throttleBehavior.MaxConcurrentInstances = maxConcurrentInstances;
                throttleBehavior.MaxConcurrentSessions = maxConcurrentSessions;
            }
        }

        /// <summary>
        /// Configures service throttling with the given <paramref name="maxConcurrentCalls"/> for
        /// all three WCF metrics: concurrent calls, instances, and sessions.
        /// For more sophisticated throttling see <see cref="SetThrottling(ServiceHostBase,int,int,int)"/>.
        /// </summary>
        /// <param name="serviceHost">The service host.</param>
        /// <param name="maxConcurrentCalls">The maximum number of concurrent calls.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="serviceHost"/> is null.</exception>
        public static void SetThrottling(this ServiceHostBase serviceHost, int maxConcurrentCalls)
        {
            // One number caps all three limits; for example 10 allows 10 calls, 10 instances and
            // 10 sessions.
            SetThrottling(serviceHost, maxConcurrentCalls, maxConcurrentCalls, maxConcurrentCalls);
        }

        /// <summary>
        /// Sets the certificate used by WCF services to host service, as well as
        /// the certificate used to validate clients.
        /// </summary>
        /// <param name="serviceHost">The service host.</param>
        /// <param name="certificate">The certificate.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="serviceHost"/> is null.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", 
            Justification = "Clients will usually first validate that certificate exists separately before calling this method and reporting a better error to the operator.")]
        public static void SetCertificate(this ServiceHostBase serviceHost, X509Certificate2 certificate)
        {
            if (serviceHost == null)
            {
                throw new ArgumentNullException("serviceHost");
            }
            // The same certificate serves as the host identity and as the only client certificate
            // the custom validator is given.
            serviceHost.Credentials.ServiceCertificate.Certificate = certificate;
            // Custom mode makes WCF call the validator below instead of chain or peer trust
            // checks.
            serviceHost.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            // Revocation is not checked, so validation does not depend on reaching a revocation
            // list.
            serviceHost.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
            serviceHost.Credentials.ClientCertificate.Authentication.CustomCertificateValidator = new CustomCertificateValidator(new[] { certificate });
        }
    }
}
