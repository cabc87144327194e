namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Settings that influence how the Chromeleon Data service works.
    /// </summary>
    public class DataVaultServiceSettings
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="loadBalancingEnabled">Specifies whether raw data imports should be distributed to all available nodes using the
        /// Chromeleon "Load Balancer" or whether they should always be processed on the main Chromeleon Data service.</param>
        public DataVaultServiceSettings(bool loadBalancingEnabled)
        {
            // The flag is fixed at construction; there is no setter, so a changed setting needs a
            // new instance.
            LoadBalancingEnabled = loadBalancingEnabled;
        }

        /// <summary>
        /// Specifies whether raw data imports should be distributed to all available nodes using the
        /// Chromeleon "Load Balancer" or whether they should always be processed on the main Chromeleon Data service.
        /// </summary>
        public bool LoadBalancingEnabled { get; private set; }
    }
}
