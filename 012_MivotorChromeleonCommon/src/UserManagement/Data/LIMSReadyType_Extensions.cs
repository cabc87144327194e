namespace Mivotor.Chromeleon.Common.UserManagement.Data {
    /// <summary>
    /// Provides operations on values of <see cref="LIMSReadyType"/>
    /// </summary>
    public static class LIMSReadyType_Extensions
    {
		/// <summary>
		/// Gets the name of current value of <see cref="LIMSReadyType"/>. The name is localized into current UI culture.
		/// </summary>
		/// <param name="value">A value of <see cref="LIMSReadyType"/>.</param>
		/// <returns>The name of <paramref name="value"/>.</returns>
		public static string ToLocalizedString( this LIMSReadyType value ) {
			// Only the five known states have resource names; any other value falls back to the
			// enum's own name.
			switch( value ) {
				case LIMSReadyType.Never:
					return UserManagementResources.NAME_LIMS_READY_TYPE_NEVER;
				case LIMSReadyType.Submitted:
					return UserManagementResources.NAME_LIMS_READY_TYPE_SUBMITTED;
				case LIMSReadyType.Reviewed:
					return UserManagementResources.NAME_LIMS_READY_TYPE_REVIEWED;
				case LIMSReadyType.Approved:
					return UserManagementResources.NAME_LIMS_READY_TYPE_APPROVED;
				case LIMSReadyType.ReportSaved:
					return UserManagementResources.NAME_LIMS_READY_TYPE_REPORT_SAVED;
				default:
					// Covers values outside the listed cases, such as ones added to the enum
					// later, which then show untranslated.
					return value.ToString();
			}
		}
    }
}
