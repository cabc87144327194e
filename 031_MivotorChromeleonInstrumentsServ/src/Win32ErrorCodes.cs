namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>The error codes a pipe exception carries.</summary>
    internal static class Win32ErrorCodes
    {
        /// <summary>The other side of the pipe has gone.</summary>
        public const int ERROR_BROKEN_PIPE = 109;

        /// <summary>The pipe is being closed.</summary>
        public const int ERROR_NO_DATA = 232;
    }
}
