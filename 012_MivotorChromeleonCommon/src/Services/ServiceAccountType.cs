namespace Mivotor.Chromeleon.Common.Services
{
    /// <summary>
    /// The account a Windows service runs under.
    /// </summary>
    public enum ServiceAccountType
    {
        Unknown,
        LocalSystem,
        DomainUser,
        // An account given by domain, user name and password.
        Specified = DomainUser
    }
}
