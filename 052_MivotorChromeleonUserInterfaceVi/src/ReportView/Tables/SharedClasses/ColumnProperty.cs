/*
 * Ten column properties in fixed order; Body is the default value, 0.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
	public enum ColumnProperty
	{
		Body,
		Header,
		Unit,
		Format,
		FixedChannel,
		FixedComponent,
		Injection,
		InjectionHeader,
		ChannelHeader,
		ComponentHeader
	}
}
