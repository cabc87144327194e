namespace Brimerel.Chromeleon.ReportManager
{
    using System.IO;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Discovery.Client;

    /// <summary>
    /// The other half of Program (written from Main and Reset): what the monitor needs before it starts.
    /// </summary>
    internal partial class Program
    {
        /// <summary>
        /// Starts the add-ins of the report manager's directory and registers the discovery access with the
        /// service scope, so that the monitor's instrument access (DiscoveryAccess.Ambient) and Reset use this one.
        /// </summary>
        private static void Initialize()
        {
            s_AddinScope.Initialize(Path.GetDirectoryName(typeof(Program).Assembly.Location), true);
            s_ServiceScope.AddService<IDiscoveryAccess>(s_DiscoveryAccess);
        }
    }
}
