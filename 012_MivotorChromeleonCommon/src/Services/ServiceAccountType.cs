namespace Mivotor.Chromeleon.Common.Services
{
    /// <summary>
    /// The account a Windows service runs under.
    /// </summary>
    public enum ServiceAccountType
    {
        Unknown,
        LocalSystem,
        DomainUser
    }
}
