namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The choices a host makes when it publishes itself in discovery.
    /// </summary>
    internal static class DataServiceHost
    {
        /// <summary>Whether the host is published as online (registered) or as offline.</summary>
        public enum PublishAction
        {
            Offline,
            Online
        }

        /// <summary>Whether the published data may be read from the data vault's database.</summary>
        public enum AccessDb
        {
            False,
            Allowed
        }

        /// <summary>Whether publishing waits until discovery received it.</summary>
        public enum PublishSync
        {
            Synchronous,
            Asynchronous
        }
    }
}
