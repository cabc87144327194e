namespace Mivotor.Chromeleon.Common.UserProfiles
{
    /// <summary>
    /// The settings of the logged-on user's profile. Written from its callers (020 hides the
    /// service level signals while the user is not in service mode).
    /// </summary>
    public static class UserProfiles
    {
        /// <summary>
        /// True while the user works in service mode, which shows the service level signals.
        /// </summary>
        public static bool ServiceMode { get; set; }
    }
}
