namespace Mivotor.UpdaterInterfaces
{
	/// <summary>
	/// An installer of an updatable package: names the product, offers its installation options
	/// and starts the installation with the options the user selected.
	/// </summary>
	public interface IUpdaterInstaller
	{
		/// <summary>Gets the product name.</summary>
		string ProductName { get; }

		/// <summary>Returns the installation options available to the user.</summary>
		UpdaterInstallationOption[] GetInstallationOptions();

		/// <summary>Starts installing the package; <c>true</c> if the installer started.</summary>
		bool InstallPackage(string mappedDrive, string fullSetupRootFolder, UpdaterInstallationOption[] selectedOptions);
	}
}
