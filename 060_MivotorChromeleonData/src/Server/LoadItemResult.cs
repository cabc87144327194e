using Mivotor.Chromeleon.Data.Common;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Container for item and version data
	/// </summary>
	internal class LoadItemResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoadItemResult"/> class
		/// </summary>
		public LoadItemResult()
		{
			// Starts with an empty version list; ItemData stays null until assigned.
			VersionData = new List<VersionTransferData>();
		}

		#region Properties

		/// <summary>
		/// Gets or sets the item data
		/// </summary>
		public ItemTransferData ItemData { get; set; }

		/// <summary>
		/// Gets the version data
		/// </summary>
		public List<VersionTransferData> VersionData { get; private set; }

		#endregion
	}
}
