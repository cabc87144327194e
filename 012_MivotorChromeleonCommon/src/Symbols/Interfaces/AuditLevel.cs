namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>
    /// Severity of an audit trail message, in ascending order: the highest severity of a list is
    /// the greatest level of its messages.
    /// </summary>
    public enum AuditLevel
    {
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        // The least severity a message of the audit trail has.
        CmtInformation = Information
    }
}
