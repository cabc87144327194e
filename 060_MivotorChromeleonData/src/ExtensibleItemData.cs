#region Using directives

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using Mivotor.FrameworkExtensions;
using log4net;
using System;

#endregion

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Base type of all data items that gives then ability to carry extension data.
	/// </summary>
	[CmDataContract]
	public class ExtensibleItemData : ICmExtensibleDataObject, ICloneable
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

		#region Public methods

		/// <summary>
		/// Creates a default copy of the extension.
		/// </summary>
		/// <returns>Always an empty extension.</returns>
		public virtual object Clone()
		{
			// Only ExtensionData is carried over; derived types must override Clone to copy their
			// own state.
			return new ExtensibleItemData(this);
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtensibleItemData" /> class.
		/// </summary>
		public ExtensibleItemData() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtensibleItemData" /> class.
		/// </summary>
		/// <param name="other">
		/// The other item from which this object is copied.
		/// </param>
		public ExtensibleItemData(ExtensibleItemData other)
		{
			// A null source throws rather than yielding an item with no extension data.
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			// The reference is shared, not deep-copied, so both items point at the same extension
			// data object.
			ExtensionData = other.ExtensionData;
		}

#endregion

#region ICmExtensibleDataObject Members

		/// <inheritdoc />
		public CmExtensionDataObject ExtensionData { get; set; }

#endregion

#region Public constants

		public const string LoadSaveDataVaultCondition = "LoadSaveDataVault";
		
#endregion
	}
}
