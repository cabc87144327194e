namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Indicator about what to do on an exception.
    /// </summary>
    internal enum ExceptionTestResult
    {
        /// <summary>
        /// If we encountered a recoverable exception (i.e. a deadlock), just retry the query
        /// </summary>
        Retry,

        /// <summary>
        /// if we encountered a non-recoverable exception (i.e. a syntax error), don't retry and throw a database exception
        /// </summary>
        Abort,

        /// <summary>
        /// We can ignore the exception.
        /// </summary>
        Success,

        /// <summary>Leaves the try loop at once (the exception is thrown on).</summary>
        ExitLoop = Abort
    }
}
