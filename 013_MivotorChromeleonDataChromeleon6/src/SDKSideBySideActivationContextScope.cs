/*
 * Makes the SDK's COM classes creatable by activating a side-by-side activation context for the
 * lifetime of each instance, which is meant to wrap SDK calls in using blocks. The context is
 * built lazily once and kept in static fields. If the application manifest already references the
 * SDK class, no context is needed and the scope does nothing; otherwise one is created from a
 * manifest file in the installation path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    public sealed class SDKSideBySideActivationContextScope : IDisposable
    {
        public const String DynamicActivationContextManifestName = "CM6SDKSideBySideActivationContext.manifest";
        private static ComActivationContext s_ActivationContext;
        private static Boolean s_IsActivationContextInitialized;
        /// <summary>
        /// Once set, initialization is never retried, and every later scope creation throws
        /// InvalidOperationException.
        /// </summary>
        private static Boolean s_IsError;

        private ComActivationContext.Activation m_Activation;

        private static ComActivationContext GetActivationContext()
        {
            if (s_IsError)
            {
                throw new InvalidOperationException();
            }
            try
            {
                // After a successful check, a null s_ActivationContext is cached as well, meaning
                // the application manifest already covers the SDK.
                if (!s_IsActivationContextInitialized)
                {
                    Boolean isSDKReferenced = IsSDKReferencedInApplicationManifest();
                    if (!isSDKReferenced)
                    {
                        String dynamicActivationContextManifestPath = GetDynamicActivationContextManifestPath();
                        s_ActivationContext = new ComActivationContext(dynamicActivationContextManifestPath);
                    }
                    s_IsActivationContextInitialized = true;
                }
                return s_ActivationContext;
            }
            catch
            {
                s_IsError = true;
                throw;
            }
        }

        private static Boolean IsSDKReferencedInApplicationManifest()
        {
            // A fixed class GUID that is looked up in the application manifest.
            Guid instanceClassGuid = new Guid(@"{7BB4FE6B-1488-4B94-8B8C-C0925DC27CD8}");
            Boolean isAnySDKVersionActivatable = ComActivationContext.IsReferencedInApplicationManifest(instanceClassGuid);
            return isAnySDKVersionActivatable;
        }

        private static String GetDynamicActivationContextManifestPath()
        {
            String assemblyPath = AssemblyHelper.InstallationPath;
            String activationContextFilePath = Path.Combine(assemblyPath, DynamicActivationContextManifestName);
            return activationContextFilePath;
        }

        public SDKSideBySideActivationContextScope()
        {
            var activationContext = GetActivationContext();
            if (activationContext != null)
            {
                m_Activation = activationContext.Activate();
            }
        }

        /// <summary>
        /// Clearing m_Activation makes a second Dispose do nothing. A scope that activated nothing
        /// does nothing here either.
        /// </summary>
        public void Dispose()
        {
            if (m_Activation != null)
            {
                ComActivationContext activationContext = GetActivationContext();
                activationContext.Deactivate(m_Activation);
                m_Activation = null;
            }
        }
    }
}
