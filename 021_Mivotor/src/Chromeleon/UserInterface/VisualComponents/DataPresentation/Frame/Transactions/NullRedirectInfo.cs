/*
 * An IRedirectInfo that holds no redirect data of its own: every property except one is a plain
 * auto-property that keeps its default (null Uris and versions, empty Guids, false) unless a
 * caller sets it. OriginalDataVaultSettings has no setter and always returns null.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
	/// <summary>
	/// A dummy implementation of IRedirectInfo when the user cancelled a dialog that needs a new IRedirectInfo.
	/// </summary>
	internal class NullRedirectInfo : IRedirectInfo
	{
		#region Properties

		public Uri RedirectUrl { get; set; }
		public Uri OriginalUrl { get; set; }
		public IIdentity User { get; set; }
		public Chromeleon7DataVaultSettings OriginalDataVaultSettings
		{
			get { return null; }
		}

		public Version OriginalDataVaultSchemaVersion { get; set; }
		public Version OriginalDataVaultServiceVersion { get; set; }
		public Version XVaultServiceVersion { get; set; }
		public Guid OriginalItemId { get; set; }
		public Guid RedirectedItemId { get; set; }
		public bool UsesMSDevice { get; set; }

		#endregion

		public override string ToString()
		{
			// String.Format writes any null Uri as empty text, so an unset instance still formats
			// without error.
			return String.Format("R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]", OriginalUrl, RedirectUrl, OriginalItemId, RedirectedItemId);
		}
	}
}
