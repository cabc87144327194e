namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public enum AuditLevel
    {
    }
}
