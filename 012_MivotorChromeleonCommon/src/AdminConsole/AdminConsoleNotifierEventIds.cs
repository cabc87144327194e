namespace Mivotor.Chromeleon.Common.AdminConsole
{
	/// <summary>
	/// Notifier events.
	/// </summary>
	public static class AdminConsoleNotifierEventIds
	{
		/// <summary>
		/// Notifier event signaling that the user mode had been changed
		/// </summary>
		public const string NOTIFYID_USER_MODE_CHANGED = "UserModeChanged";

        /// <summary>
        /// Notifier event signaling that the org unit mode had been changed
        /// </summary>
        public const string NOTIFYID_ORG_UNIT_MODE_CHANGED = "OrgUnitModeChanged";

		/// <summary>
		/// User preferences, except the user mode, were changed.
		/// </summary>
		public const string NOTIFYID_GLOBAL_POLICIES_CHANGED = "GlobalPoliciesChanged";

	}
}
