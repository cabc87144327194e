// Written from the callers in 005 (ShellApplication) and 063 (the report manager's Program), shared by both:
// "Initialize CmSdk, which also initializes Registry" (the add-in registry of the SDK's add-ins).
using System;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Common.Addins;

namespace Brimerel.Chromeleon.Sdk.Common
{
    /// <summary>
    /// The SDK's scope in a process: it starts the add-in infrastructure on the SDK's directory (unless the process
    /// started it already, whose directory then stays) and ends it when disposed, if it started it.
    /// </summary>
    public sealed class CmSdkScope : IDisposable
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(CmSdkScope));
        private readonly IAddinScope m_AddinScope = new AddinScope(s_Log);

        /// <summary>The SDK in the add-in configuration the process already uses, or else in the program's directory.</summary>
        public CmSdkScope()
        {
            m_AddinScope.Initialize(ProgramDirectory, false);
        }

        private static string ProgramDirectory
        {
            get
            {
                var entry = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(CmSdkScope).Assembly;
                return Path.GetDirectoryName(entry.Location);
            }
        }

        public void Dispose()
        {
            m_AddinScope.Dispose();
        }
    }
}
