// Part of ConnectionManager (DataUtil.cs): the timeout constants it reads.

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class ConnectionManager
    {
        /// <summary>Command timeout in seconds when the application settings give none (ADO.NET's own default).</summary>
        private const int DefaultCommandTimeout = 30;

        /// <summary>A per-call timeout at or below this value means "use the configured timeout".</summary>
        private const int NoTimeout = 0;
    }
}
