namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// An abstraction of strategy to decide the timeout value when executing DB commands.
    /// </summary>
    internal interface ICommandTimeoutConfig
    {
        /// <summary>
        /// Get timeout value in seconds.
        /// </summary>
        /// <returns>Timeout value in seconds.</returns>
        int GetTimeout();
    }
}
