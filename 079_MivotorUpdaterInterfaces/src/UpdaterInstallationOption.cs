using System;

namespace Mivotor.UpdaterInterfaces
{
	/// <summary>
	/// One installation option of an update: the component identifier handed to the installer
	/// and its bit code, combined with those of other selected options.
	/// </summary>
	[Serializable]
	public class UpdaterInstallationOption
	{
		public string Identifier { get; set; }

		public long Code { get; set; }
	}
}
