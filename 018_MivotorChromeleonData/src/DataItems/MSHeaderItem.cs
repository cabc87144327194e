using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataItems
{
	/// <summary>
	/// This class represents an MS log file header in the Chromeleon DataAccess.
	/// </summary>
	internal class MSHeaderItem : IMSLogHeaderItem
	{
		#region Construction Methods

		/// <summary>
		/// Header for an MS log file; only a label is held, with no persistence of its own.
		/// </summary>
		public MSHeaderItem()
		{
		}

		#endregion

		#region Properties

		public string Label { get; set; }
		#endregion
	}
}
