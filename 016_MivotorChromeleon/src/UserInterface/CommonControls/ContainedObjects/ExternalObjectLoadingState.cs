/*
 * Loading progress of an external object; Unknown is the default value 0.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	public enum ExternalObjectLoadingState
	{
		Unknown,
		Loading,
		NotAvailable,
		Available
	}
}
