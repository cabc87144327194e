/*
 * A contained object that raises property-change notifications, must be disposed, and reports how
 * far its loading has come.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	public interface IContainedExternalObject : IContainedObject, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
	{
		ExternalObjectLoadingState LoadingState { get; }
	}
}
