using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Container for child item references and child item order information
	/// </summary>
	internal class LoadChildrenResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoadChildrenResult"/> class
		/// </summary>
		public LoadChildrenResult()
		{
			// Both dictionaries start empty and cannot be replaced from outside, but callers fill
			// them in place.
			Children = new Dictionary<Guid, IList<ChildTransferData>>();
			Order = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
		}

		#region Properties

		/// <summary>
		/// Gets information about child items.
		/// </summary>
		public IDictionary<Guid, IList<ChildTransferData>> Children { get; private set; }

		/// <summary>
		/// Gets information about item order
		/// </summary>
		public IDictionary<ChildCollectionKey, IList<ItemOrderTransferData>> Order { get; private set; }

		#endregion
	}
}
