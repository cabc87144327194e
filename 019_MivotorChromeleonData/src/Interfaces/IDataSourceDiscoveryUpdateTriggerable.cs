namespace Mivotor.Chromeleon.Data.Interfaces
{
	/// <summary>
	/// Indicates that this <see cref="IDataSource"/> object implements a WindowsManager that
	/// supports triggering discoveries.
	/// </summary>
	public interface IDataSourceDiscoveryUpdateTriggerable
	{
		/// <summary>
		/// Tells the window manager to call it's TriggerDiscoveryUpdate method
		/// on itself at the next available opportunity
		/// </summary>
		/// <returns>Whether or not the update request was successfully triggered</returns>
		bool TriggerDiscoveryUpdate();
	}
}
