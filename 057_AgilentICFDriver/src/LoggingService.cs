using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Takes the log lines of the instrument control framework and writes them to the audit trail of the
    /// system device: errors as errors, everything else at debug level.
    /// </summary>
    internal class LoggingService : IICLoggingService
    {
        private readonly IAuditTrailProcessor m_auditTrail;

        public LoggingService(IAuditTrailProcessor auditTrail)
        {
            m_auditTrail = auditTrail;
        }

        public void Log(bool isError, string message)
        {
            m_auditTrail.AuditMessage(isError ? AuditLevel.Error : AuditLevel.Debug, message);
        }
    }
}
