namespace Mivotor.Chromeleon.Common.AdminConsole
{
	/// <summary>
	/// Service interface intended only for the Chromeleon management console initialization.
	/// </summary>
	public interface IAdminConsoleService
	{
		/// <summary>
		/// Called when starting the Admin Console.
		/// </summary>
		void StartUp();

		/// <summary>
		/// Called when stopping the Admin Console.
		/// </summary>
		void ShutDown();
	}
}
