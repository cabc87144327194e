namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Class describing the possible reasons for the x-Tau Server to close
    /// </summary>
    public enum ReasonForClosing
    {
        /// <summary>
        /// Not stopped/closed.
        /// </summary>
        None,

        /// <summary>
        /// The X-Tau service is closing (probably because the user executed 'net stop chromeleon7dataservice' in the console).
        /// </summary>
        ServiceStopping,

        /// <summary>
        /// The operating system signalled us about a shutdown
        /// </summary>
        SystemShuttingDown,

        /// <summary>
        /// The process (home.exe) haosts the service started the service stop
        /// sort of an 'emergency close'
        /// </summary>
        NonServiceProcessStopping,

        /// <summary>
        /// The client asks the server to close
        /// i.e. because of a serious FileNotFoundException
        /// </summary>
        InternallyStopping,
        /// <summary>
        /// The service host opened its hosts and no closing was asked for yet.
        /// </summary>
        Synchronous,

        /// <summary>
        /// A user shut the data vault server down for good (its vaults leave discovery).
        /// </summary>
        ManualShutDownByUser,

        // Names the data vault server's service worker uses.
        WindowsShutdown = SystemShuttingDown,
        WindowsStopServiceRequest = ServiceStopping,
        Unknown = None,
    }
}
