using Mivotor.Chromeleon.Data.Configuration;
using System;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// RedirectInfoData holds necessary information for redirection
	/// </summary>
	public class RedirectInfoData
	{
		/// <summary>
		/// All URLs, versions and ids start as null or empty and must be set by the caller.
		/// </summary>
		public RedirectInfoData()
		{
			// The settings object is created up front because its setter is private; callers fill
			// it in rather than replace it.
			OriginalDataVaultSettings = new Chromeleon7DataVaultSettings();
		}

		/// <summary>
		/// Redirect vault URL
		/// </summary>
		public Uri RedirectUrl { get; set; }

		/// <summary>
		/// Original vault URL
		/// </summary>
		public Uri OriginalUrl { get; set; }

		/// <summary>
		/// User doing the redirect
		/// </summary>
		public Guid User { get; set; }

		/// <summary>
		/// The original datavault settings from the master registry
		/// </summary>
		public Chromeleon7DataVaultSettings OriginalDataVaultSettings
		{
			get;
			private set;
		}

		/// <summary>
		/// Xvault Schema Version
		/// </summary>
		public Version OriginalDataVaultSchemaVersion
		{
			get; set;
		}

		/// <summary>
		/// DataVaultService version from the original vault.
		/// </summary>
		public Version OriginalDataVaultServiceVersion
		{
			get; set;
		}

		/// <summary>
		/// XVaultService Version
		/// </summary>
		public Version XVaultServiceVersion
		{
			get; set;
		}

		/// <summary>
		/// Specific item being accessed
		/// </summary>
		public Guid OriginalItemId
		{
			get; set;
		}

		/// <summary>
		/// Specific item being accessed
		/// </summary>
		public Guid RedirectedItemId
		{
			get; set;
		}

		/// <summary>
		/// Indicates whether the XVault service is using the MS devices table or the CM Devices table.
		/// </summary>
		public bool UsesMSDevice
		{
			// Chooses between the MS devices table and the CM devices table on the XVault side.
			get; set;
		}
	}
}
