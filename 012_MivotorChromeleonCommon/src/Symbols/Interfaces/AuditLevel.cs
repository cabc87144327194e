namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    /// <summary>
    /// Severity of an audit trail message, in ascending order: the highest severity of a list is
    /// the greatest level of its messages.
    /// </summary>
    public enum AuditLevel
    {
        // Masked messages (the older data system's mask levels) stay in the trail but sit below
        // every plain level, so they never raise the highest severity of a list.
        NoneMask = -4,
        InformationMask = -3,
        WarningMask = -2,
        ErrorMask = -1,
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        // A finding above an error.
        SevereError = 4,
        // A signal that is audited only when forced (hidden from the user outside service mode).
        NoAuditForceSuggested = -5,
        // The least severity a message of the audit trail has.
        CmtInformation = Information
    }
}
