/*
 * Holds the default, lower and upper bounds for an area reject value, as decimals.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	public class IntegrationTableConstants
	{
		#region Constainers Limits

		/// <summary>
		/// The default equals the minimum.
		/// </summary>
		public static readonly decimal AREA_REJECT_DEFAULT_LIMIT = 0.001m;
		public static readonly decimal AREA_REJECT_MINIMUM = 0.001m;
		public static readonly decimal AREA_REJECT_MAXIMUM = 100000m;
		#endregion
	}
}
