#region Using directives

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using log4net;
using System;

#endregion

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Base type of all data items that gives then ability to carry extension data.
	/// </summary>
	[CmDataContract]
	public partial class ExtensibleItemData : ICmExtensibleDataObject, ICloneable
	{
		#region Protected static members

		private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

		/// <summary>
		/// The logger of the data items.
		/// </summary>
		protected static ILog Log
		{
			get { return s_Log; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Defines whether the extension data is default. False in any cases.
		/// </summary>
		public virtual bool IsDefault
		{
			// Always false here; derived types may override it.
			get { return false; }
		}

		#endregion

		// Clone and the constructors are in ExtensibleData.cs (the other part of this class).

#region ICmExtensibleDataObject Members

		/// <inheritdoc />
		public CmExtensionDataObject ExtensionData { get; set; }

#endregion

#region Public constants

		public const string LoadSaveDataVaultCondition = "LoadSaveDataVault";
		
#endregion
	}
}
