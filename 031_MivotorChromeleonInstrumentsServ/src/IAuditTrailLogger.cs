namespace Mivotor.Chromeleon.Instruments.Server
{
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.InstrumentServerInterfaces;

    /// <summary>Writes messages into an instrument's audit trail (a queue does so for its runs).</summary>
    public interface IAuditTrailLogger
    {
        void LogAuditTrailMessage(string messageText, AuditLevel level);

        void LogAuditTrailMessage(string messageText, AuditLevel level, AuditTrailMessageCategory category);
    }
}
