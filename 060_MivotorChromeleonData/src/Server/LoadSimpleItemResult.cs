using Mivotor.Chromeleon.Data.Common;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Container for simple item data
	/// </summary>
	internal class LoadSimpleItemResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoadSimpleItemResult"/> class
		/// </summary>
		public LoadSimpleItemResult()
		{
			// The list is created here so callers can add versions without a null check; ItemData
			// remains null until it is set.
			VersionData = new List<SimpleVersionTransferData>();
		}

		#region Properties

		/// <summary>
		/// Gets or sets the item data
		/// </summary>
		public SimpleItemTransferData ItemData { get; set; }

		/// <summary>
		/// Gets the version data
		/// </summary>
		public List<SimpleVersionTransferData> VersionData { get; private set; }

		#endregion
	}
}
